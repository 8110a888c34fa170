/*
 * Bridges Android crash reporting. Init binds a Java class by name and enables the agent's
 * exception handler. The setters and crash triggers then call static methods on that class, except
 * NativeCrash, which calls a native function.
 */
using LuaInterface;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

namespace Helpers
{
    [NoToLuaAttribute]
    public class BuglyForAndroid : BuglyAbstractClass, IBugly
    {
        /// <summary>
        /// Shared by every instance and null until Init runs, so Init must come before any other
        /// call.
        /// </summary>
        private static AndroidJavaClass _jc;

        [DllImport("MyC")]
        [NoToLuaAttribute]
        private static extern int Boom();

        public override void Init(string input)
        {
            _jc = new AndroidJavaClass(input);
            BuglyAgent.EnableExceptionHandler();
        }

        //设置渠道号
        public void SetChannel(string channel)
        {
            _jc.CallStatic("SetChannel", channel);
        }

        //设置版本号
        public void SetAppVersion(string appVersion)
        {
            _jc.CallStatic("SetVersion", appVersion);
        }

        //设置应用包名
        public void SetPackage(string package)
        {
            _jc.CallStatic("SetPackage", package);
        }

        //ANR崩溃
        public void ANRCrash()
        {
            _jc.CallStatic("testANRCrash");
        }

        //Java崩溃
        public void JavaCrash()
        {
            _jc.CallStatic("testJavaCrash");
        }

        //Native崩溃
        public void NativeCrash()
        {
            // Calls Boom from the native library MyC rather than going through the Java class.
            BuglyForAndroid.Boom();
        }

    }
}

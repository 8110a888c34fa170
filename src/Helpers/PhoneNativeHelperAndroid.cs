/*
 * Supplies device info on Android: each getter calls a static Java method of the same name and
 * returns its long or string result unchanged.
 */
using LuaInterface;
using UnityEngine;

namespace Helpers
{
    /// <summary>
    /// 手机Native调用-Android方式 调用Android Native代码获取设备信息
    /// </summary>
    [NoToLuaAttribute]
    public class PhoneNativeHelperAndroid : IPhoneNative
    {
        //对应Android类路径
        private static string toolActivityName = "com.solrizo.game.ToolActivity";

        /// <summary>
        /// Static, so each construction replaces the shared handle, and every instance then calls
        /// through the newest one.
        /// </summary>
        private static AndroidJavaClass toolActivity;
        public PhoneNativeHelperAndroid()
        {
            toolActivity = new AndroidJavaClass(toolActivityName);
        }

        /// <summary>
        /// Rom读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetROMTotalSpace()
        {
            // The method name and return type must match the Java side exactly, or the call throws
            // at run time.
            return toolActivity.CallStatic<long>("GetROMTotalSpace");
        }

        /// <summary>
        /// Rom读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetROMFreeSpace()
        {
            return toolActivity.CallStatic<long>("GetROMFreeSpace");
        }

        /// <summary>
        /// Ram读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMTotalSpace()
        {
            return toolActivity.CallStatic<long>("GetRAMTotalSpace");
        }

        /// <summary>
        /// Ram读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMFreeSpace()
        {
            return toolActivity.CallStatic<long>("GetRAMFreeSpace");
        }

        /// <summary>
        /// 获取手机imei
        /// </summary>
        /// <returns></returns>
        public string GetIMEI()
        {
            // The string is whatever the Java method returns; it is passed through without any
            // check.
            return toolActivity.CallStatic<string>("GetIMEI");
        }
    }
}

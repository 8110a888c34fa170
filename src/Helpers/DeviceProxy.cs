/*
 * Platform layer for device commands. The base class does nothing and returns null, and is used on
 * platforms other than Android. The Android subclass gets the current Unity activity, hands it an
 * SDKProxy so Java code can call back into DeviceHelper, and sends commands either to the activity
 * or to a static Java helper class. The names of the proxy interface and the helper class come
 * from app config.
 */
using UnityEngine;

namespace Helpers
{
    public class DeviceProxy
    {
        public virtual void Initialize() { }
        public virtual string ExecCmd(string funcName, string jsonStr) { return null; }
        public virtual string ExecuteReflection(string javaIn, string className, string funcName, string args) { return null; }
    }
    
    public class AndroidDeviceProxy : DeviceProxy
    {
        private AndroidJavaClass m_reflectionHelper;
        private AndroidJavaObject m_androidJavaObject;

        /// <summary>
        /// Java calls these methods by name, and each one only forwards into DeviceHelper, so the
        /// actual handling happens later in Update.
        /// </summary>
        public class SDKProxy : AndroidJavaProxy
        {
            public SDKProxy(string javaInterface) : base(javaInterface) { }
            public void OnDeviceEvent(string funcName, string jsonStr)
            {
                DeviceHelper.OnDeviceEvent(funcName, jsonStr);
            }

            public void OnDeviceMessage(string funcName, string jsonStr)
            {
                DeviceHelper.OnDeviceMessage(funcName, jsonStr);
            }

            /// <summary>
            /// Routed like OnDeviceMessage, so it is dropped when no handler is set.
            /// </summary>
            public void Proxy(string funcName, string jsonStr)
            {
                OnDeviceMessage(funcName, jsonStr);
            }
        };

        public override void Initialize()
        {
            // Java class names are read from app config, with built-in defaults.
            string sdkProxy = AppDataModel.AppConfig_GetString("device.sdkProxy", "com.solrizo.game.CSharpProxy");
            string reflectProxy = AppDataModel.AppConfig_GetString("device.reflectProxy", "com.solrizo.game.ReflectionHelper");

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_androidJavaObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            SDKProxy proxy = new SDKProxy(sdkProxy);
            // Registers the proxy before any command is sent, so that replies have a way back.
            m_androidJavaObject.Call("SetProxy", proxy);

            m_reflectionHelper = new AndroidJavaClass(reflectProxy);

            try
            {
                Debug.Log("HideCustomSplash-C#");
                // A failure here is logged and does not stop initialization.
                ExecCmd("HideCustomSplash", string.Empty);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// Any exception becomes null, so callers cannot tell a failure from an empty result.
        /// </summary>
        public override string ExecCmd(string funcName, string jsonStr)
        {
            try
            {
                return m_androidJavaObject.Call<string>("ExecCmd", funcName, jsonStr);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public override string ExecuteReflection(string javaIn, string className, string funcName, string args)
        {
            try
            {
                // javaIn names the static Java method called on the helper class; className,
                // funcName and args are passed to it as arguments.
                return m_reflectionHelper.CallStatic<string>(javaIn, className, funcName, args);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}

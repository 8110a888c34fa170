/*
 * Gives one access point for device info. The single shared instance picks an Android, iOS or
 * fallback implementation from the running platform when the type is first initialised, and every
 * getter forwards to that choice.
 */
using LuaInterface;

namespace Helpers
{
    /// <summary>
    /// 手机设备调用命周期相关Helper
    /// </summary>
    [NoToLua]
    public class PhoneNativeHelperManager : IPhoneNative
    {

        private IPhoneNative _instance;

        /// <summary>
        /// Created during static initialisation, so the platform choice happens once and stays
        /// fixed for the whole run.
        /// </summary>
        public static readonly PhoneNativeHelperManager Instance = new PhoneNativeHelperManager();

        private PhoneNativeHelperManager()
        {
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    // The Android implementation binds its Java class in its constructor, so that
                    // binding also happens at this point.
                    _instance = new PhoneNativeHelperAndroid();
                    break;
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    _instance = new PhoneNativeHelperIOS();
                    break;
                default:
                    // Every other platform, including the editor, gets the fallback, which returns
                    // 0 and an empty string.
                    _instance = new PhoneNativeHelperDefault();
                    break;
            }
        }

        /// <summary>
        /// Rom读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetROMTotalSpace()
        {
            return _instance.GetROMTotalSpace();
        }

        /// <summary>
        /// Rom读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetROMFreeSpace()
        {
            return _instance.GetROMFreeSpace();
        }

        /// <summary>
        /// Ram读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMTotalSpace()
        {
            return _instance.GetRAMTotalSpace();
        }

        /// <summary>
        /// Ram读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMFreeSpace()
        {
            return _instance.GetRAMFreeSpace();
        }

        /// <summary>
        /// 获取手机imei
        /// </summary>
        /// <returns></returns>
        public string GetIMEI()
        {
            return _instance.GetIMEI();
        }

    }

}

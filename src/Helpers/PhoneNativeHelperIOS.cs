/*
 * Supplies device info on iOS. Both ROM sizes are 0, RAM sizes come from native functions linked
 * into the app binary, and the identifier is Unity's device unique identifier.
 */
using LuaInterface;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Helpers
{
    /// <summary>
    /// 手机Native调用-IOS方式 
    /// </summary>
    [NoToLuaAttribute]
    public class PhoneNativeHelperIOS : IPhoneNative
    {
        /// <summary>
        /// __Internal binds these externs to symbols compiled into the iOS executable itself rather
        /// than to a separate library.
        /// </summary>
        [DllImport("__Internal")]
        internal static extern long getTotalMemorySize();

        [DllImport("__Internal")]
        internal static extern long getAvailableMemorySize();

        [DllImport("__Internal")]
        internal static extern long getUsedMemorySize();

        public PhoneNativeHelperIOS()
        {

        }

        /// <summary>
        /// Rom读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetROMTotalSpace()
        {
            // Both ROM getters return 0, the same as the default implementation.
            return 0;
        }

        /// <summary>
        /// Rom读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetROMFreeSpace()
        {
            return 0;
        }

        /// <summary>
        /// Ram读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMTotalSpace()
        {
            return PhoneNativeHelperIOS.getTotalMemorySize();
        }

        /// <summary>
        /// Ram读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMFreeSpace()
        {
            return PhoneNativeHelperIOS.getAvailableMemorySize();
        }

        /// <summary>
        /// 获取手机imei
        /// </summary>
        /// <returns></returns>
        public string GetIMEI()
        {
            // Returns SystemInfo.deviceUniqueIdentifier, not a hardware IMEI.
            return SystemInfo.deviceUniqueIdentifier;
        }

    }


}

using LuaInterface;

namespace Helpers
{
    /// <summary>
    /// 手机Native调用-Default方式 
    /// </summary>
    [NoToLuaAttribute]
    public class PhoneNativeHelperDefault : IPhoneNative
    {
        /// <summary>
        /// Fallback for platforms with no native bridge. Every value is 0 or empty, so callers
        /// cannot tell these from a real zero reading.
        /// </summary>
        public PhoneNativeHelperDefault()
        {
        }

        /// <summary>
        /// Rom读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetROMTotalSpace()
        {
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
            return 0;
        }

        /// <summary>
        /// Ram读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMFreeSpace()
        {
            return 0;
        }

        /// <summary>
        /// 获取手机imei
        /// </summary>
        /// <returns></returns>
        public string GetIMEI()
        {
            return string.Empty;
        }

    }


}

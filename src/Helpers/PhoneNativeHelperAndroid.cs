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
        private static string jc1Name = "com.solrizo.game.ToolActivity";

        private static AndroidJavaClass jc1;
        public PhoneNativeHelperAndroid()
        {
            jc1 = new AndroidJavaClass(jc1Name);
        }

        /// <summary>
        /// Rom读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetROMTotalSpace()
        {
            return jc1.CallStatic<long>("GetROMTotalSpace");
        }

        /// <summary>
        /// Rom读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetROMFreeSpace()
        {
            return jc1.CallStatic<long>("GetROMFreeSpace");
        }

        /// <summary>
        /// Ram读取总大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMTotalSpace()
        {
            return jc1.CallStatic<long>("GetRAMTotalSpace");
        }

        /// <summary>
        /// Ram读取剩余大小
        /// </summary>
        /// <returns></returns>
        public long GetRAMFreeSpace()
        {
            return jc1.CallStatic<long>("GetRAMFreeSpace");
        }

        /// <summary>
        /// 获取手机imei
        /// </summary>
        /// <returns></returns>
        public string GetIMEI()
        {
            return jc1.CallStatic<string>("GetIMEI");
        }
    }
}

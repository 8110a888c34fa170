/*
 * Holds the callbacks that IOSObserver invokes when SDK results arrive. InitSDK records the
 * platform name and the init callback, and creates the observer GameObject once. Login, Logout and
 * Pay only store their callbacks for the next result. Each call replaces the stored callbacks, so
 * only the latest request's handlers run, and passing null clears them.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Helpers
{
    public static class IOSSDKHelper
    {
        /// <summary>
        /// Name shared by the created GameObject and the lookup that prevents creating duplicates.
        /// </summary>
        private const string OBSERVER_NAME = "IOSObserver";

        /// <summary>
        /// Set by InitSDK and used here only in its log line.
        /// </summary>
        private static string sPlatformName = string.Empty;
        private class OrderInfo
        {
            public string productID = string.Empty;
            public int count = 0;
            public int amount = 0;
            public int ratio = 0;
            public string exInfo = string.Empty;
            public string itemName = string.Empty;
        }
        private static LuaTable sLuaTable;
        /// <summary>
        /// SDK初始化回调
        /// </summary>
        [NoToLua]
        public static Action<string> onInitCallback;
        /// <summary>
        /// 登录成功回调
        /// </summary>
        [NoToLua]
        public static Action<string> onLoginSuccessCallback;
        /// <summary>
        /// 登录失败回调
        /// </summary>
        [NoToLua]
        public static Action<string> onLoginFailedCallback;
        /// <summary>
        /// 登出回调
        /// </summary>
        [NoToLua]
        public static Action<string> onLogoutCallback;
        /// <summary>
        /// 支付成功回调
        /// </summary>
        [NoToLua]
        public static Action<string> onPaySuccessCallback;
        /// <summary>
        /// 支付失败回调
        /// </summary>
        [NoToLua]
        public static Action<string> onPayFailedCallback;

        /// <summary>
        /// SDK初始化
        /// </summary>
        /// <param name="callback">初始化回调</param>
        public static void InitSDK(string platformName, Action<string> callback = null)
        {
            sPlatformName = platformName;
            onInitCallback = callback;
            Debug.LogFormat("InitSDK:{0}, CreateObserver:{1}", sPlatformName, OBSERVER_NAME);
            // The name check keeps a second InitSDK from creating another observer, and
            // DontDestroyOnLoad keeps the observer alive across scene loads.
            if (GameObject.Find(OBSERVER_NAME) == null)
            {
                GameObject.DontDestroyOnLoad(new GameObject(OBSERVER_NAME).AddComponent<IOSObserver>().gameObject);
            }
        }

        /// <summary>
        /// 登录SDK
        /// </summary>
        /// <param name="successCallback">登录成功回调</param>
        /// <param name="failedCallback">登录失败回调</param>
        public static void Login(Action<string> successCallback = null, Action<string> failedCallback = null)
        {
            // Both overwrite any earlier handlers, with null when they are omitted.
            onLoginSuccessCallback = successCallback;
            onLoginFailedCallback = failedCallback;
        }

        /// <summary>
        /// 登出SDK
        /// </summary>
        /// <param name="callback">退出回调</param>
        public static void Logout(Action<string> callback = null)
        {
            onLogoutCallback = callback;
        }

        /// <summary>
        /// 支付SDK
        /// </summary>
        /// <param name="successCallback">支付成功回调</param>
        /// <param name="failedCallback">支付失败回调</param>
        public static void Pay(string orderJson, Action<string> successCallback = null, Action<string> failedCallback = null)
        {
            onPaySuccessCallback = successCallback;
            onPayFailedCallback = failedCallback;
        }

        public static void Upload(string infoJson, int status)
        {
        }

        /// <summary>
        ///  激活键盘
        /// </summary>
        public static void ActiveKeyboard()
        {
        }
    }
}

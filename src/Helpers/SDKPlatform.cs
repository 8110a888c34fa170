/*
 * Links C# and the Android activity in both directions. Initialize fetches the current activity
 * and hands it an AndroidJavaProxy. Java calls that proxy's Proxy method, which only enqueues the
 * function name and JSON. OnUpdate later drains the queue and passes each pair to the handler
 * given at initialisation. ExecCmd calls the activity synchronously and returns its string.
 * Initialisation must succeed before ExecCmd, OnUpdate or CallLua do anything.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace Helpers
{
    #region SDK平台代理类
    public class SDKProxy : AndroidJavaProxy
    {
        private UnityAction<string, string> _cbHandler = null;
        
        /// <summary>
        /// A concurrent queue, because Java may call Proxy on a different thread from the one that
        /// calls OnUpdate.
        /// </summary>
        private readonly ConcurrentQueue<string[]> m_eventQueue = new ConcurrentQueue<string[]>();

        //对应Android类路径
        public SDKProxy(string javaInterface, UnityAction<string, string> callback)
            : base(javaInterface)
        {
            _cbHandler = callback;
        }

        public void OnUpdate()
        {
            string[] e;
            // Dequeues until the queue is empty, so events added while draining are handled in the
            // same call.
            while (m_eventQueue.TryDequeue(out e))
            {
                CallLua(e[0], e[1]); //Call,and remove.
            }
        }

        public void Proxy(string funcName, string jsonStr)
        {
            m_eventQueue.Enqueue(new string[] { funcName, jsonStr });
        }

        public void CallLua(string funcName, string jsonStr)
        {
            _cbHandler(funcName,jsonStr);
        }
    }
    #endregion

    /// <summary>
    /// SDK平台,是整个C#-UnityEngine-UnityAPI-AndroidSDK-LuaState系统接口,是关键
    /// </summary>
    public class SDKPlatform
    {
        private bool m_isInitialized = false;
        private static SDKPlatform _instance;
        private AndroidJavaClass jc;
        private AndroidJavaObject jo;
        SDKProxy m_sdkProxy;
        SDKPlatform() { }

        /// <summary>
        /// The flag is set only after every step succeeds, so if one step throws, a later call
        /// tries again.
        /// </summary>
        public void Initialize(UnityAction<string, string> callBackHandler, string SDKProxyClassName)
        {
            if (m_isInitialized)
                return;
            
            _instance.jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _instance.jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            m_sdkProxy = new SDKProxy(SDKProxyClassName, callBackHandler);
           // The activity's Java class must define SetProxy; otherwise the call throws and
           // initialisation fails.
           _instance.jo.Call("SetProxy",m_sdkProxy);
            m_isInitialized = true;
        }

        /// <summary>
        /// Returns null and shows the exception as a three-second toast when initialisation throws.
        /// </summary>
        public static SDKPlatform CreateSDKPlatformInstance(UnityAction<string, string> callBackHandler, string SDKProxyClassName = "com.solrizo.game.CSharpProxy")
        {
            try
            {
                Instance.Initialize(callBackHandler, SDKProxyClassName);
            }
            catch (Exception ex)
            {
                CSGUI.CSGUIManager.Instance.ShowToast(ex.ToString(), 3.0f);
                return null;
            }
            return _instance;
        }

        public static SDKPlatform Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SDKPlatform();
                return _instance;
            }
        }

        //C#调Android
        public string ExecCmd(string funcName, string jsonStr)
        {
            // Before initialisation, shows a toast and returns null instead of calling Java.
            if (!m_isInitialized)
            {
                CSGUI.CSGUIManager.Instance.ShowToast("SDKPlatform is Not Initialized", 3.0f);
                return null;
            }
            try
            {
                return _instance.jo.Call<string>("ExecCmd", funcName, jsonStr);
            }
            catch (Exception ex)
            {
                CSGUI.CSGUIManager.Instance.ShowToast(ex.ToString(), 3.0f);
                return null;
            }
        }

        [LuaInterface.NoToLua]
        public void OnUpdate()
        {
            if (!m_isInitialized)
                return;
            m_sdkProxy.OnUpdate();
        }

        [LuaInterface.NoToLua]
        public void CallLua(string funcName, string jsonStr)
        {
            if (!m_isInitialized)
                return;
            m_sdkProxy.CallLua(funcName,jsonStr);
        }
    }
}

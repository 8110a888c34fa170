/*
 * Static bridge exposing networking calls to Lua. Protocol-parser setup, connect, disconnect and
 * socket callback registration are forwarded to the NetworkManager and NetWorkProtocolParser
 * singletons. Ping wraps Unity's Ping in a coroutine that polls until the ping finishes or times
 * out, then reports the outcome through a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net.Sockets;
using NetWorkUnit;
using LuaInterface;
using UnityCommon;
using System.Collections.Generic;
using Lua;

namespace Lua
{
    public static class NetworkHelper
    {
        public static void InitNetWorkProtocolParser(string filename)
        {
            var protocol = UnityCommon.Singleton<NetWorkUnit.NetWorkProtocolParser>.Instance();
            protocol.Init();
            protocol.Load(filename);
        }

        public static void Disconnect(int which)
        {
            NetWorkUnit.NetworkManager.Instance.Disconnect(which);
        }

        public static void Connect(string address, int port, int index = 0)
        {
            NetWorkUnit.NetworkManager.Instance.Connect(address, port, index);
        }

        public static void SetOnSocketCommunicateDelegate(Action c1)
        {
            NetworkManager.Instance.SetOnSocketCommunicateDelegate(c1);
        }

        public static void SetOnSocketErrorEventDelegate(NetWorkUnit.NetworkManagerBase.OnSocketErrorEventDelegate c1)
        {
            NetWorkUnit.NetworkManager.Instance.SetOnSocketErrorEventDelegate(c1);
        }

        public static void SetOnSocketTimeoutDelegate(NetWorkUnit.NetworkManagerBase.OnSocketTimeoutDelegate c1)
        {
            NetWorkUnit.NetworkManager.Instance.SetOnSocketTimeoutDelegate(c1);
        }

        /// <summary>
        /// Elapsed time uses realtimeSinceStartup, so Time.timeScale does not stretch the timeout.
        /// With tick 0.5 and timeout 2, the ping is checked about every half second and gives up at
        /// the first check past 2 seconds, near 2.5.
        /// </summary>
        static IEnumerator Ping_Impl(string address, float tick, float timeout, System.Action<string, string, float> resultCallback)
        {
            float timestamp = Time.realtimeSinceStartup;
            
            UnityEngine.Ping ping = new UnityEngine.Ping(address);
            bool isTimeout = false;
            while (!ping.isDone)
            {
                // A tick of zero or less polls every frame instead of waiting.
                if (tick > 0)
                    yield return Yielders.GetWaitForSeconds(tick);
                else
                    yield return null;
                if (Time.realtimeSinceStartup - timestamp > timeout)
                {
                    isTimeout = true;
                    break;
                }
            }

            string result;
            float time;
            // On timeout the callback gets "timeout" and the elapsed seconds. Otherwise it gets
            // the resolved ip and Ping.time, which Unity gives in milliseconds, so the unit of the
            // third argument depends on the outcome.
            if (isTimeout)
            {
                result = "timeout";
                time = Time.realtimeSinceStartup - timestamp;
            }
            else
            {
                result = ping.ip;
                time = ping.time;
            }
            
            ping.DestroyPing();
            
            resultCallback(address, result, time);
        }

        /// <summary>
        /// Ping一个地址，回报结果
        /// </summary>
        /// <param name="address"></param>
        /// <param name="tick">轮询check，间隔时间</param>
        /// <param name="timeout">超时时间(秒)</param>
        /// <param name="resultCallback"></param>
        public static void Ping(string address, float tick, float timeout, System.Action<string, string, float> resultCallback)
        {
            // The coroutine runs on the GameModeManager behaviour, so disabling or destroying that
            // object stops it, and the callback then never fires.
            GameState.GameModeManager.Instance.StartCoroutine(Ping_Impl(address, tick, timeout, resultCallback));
        }
    }
}

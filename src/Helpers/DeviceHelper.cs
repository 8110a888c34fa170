/*
 * Bridges native device events into the game. Initialize picks a platform proxy and creates one
 * persistent DeviceComponent. Native callbacks queue (function, JSON) pairs, which DeviceComponent
 * drains from Update into onDeviceEvent, while key presses go straight to onKeyPressEvent.
 * Commands to the device go through the proxy, so Initialize must run before ExecCmd or
 * ExecuteReflection.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace Helpers
{
    public static class DeviceHelper
    {
        public static Action<string, string> onDeviceEvent = null;
        public static Action<string> onKeyPressEvent = null;
        /// <summary>
        /// Pending events, each stored as a two-element array: function name, then JSON.
        /// </summary>
        private static Queue<string[]> s_deviceEvents = new Queue<string[]>();
        private static DeviceProxy s_deviceProxy = null;

        public static void SetCallbacks(Action<string, string> onDeviceEventCallback, Action<string> onKeyPressEventCallback)
        {
            onDeviceEvent = onDeviceEventCallback;
            onKeyPressEvent = onKeyPressEventCallback;
        }

        public static string ExecCmd(string funcName, string jsonStr)
        {
            return s_deviceProxy.ExecCmd(funcName, jsonStr);
        }

        [LuaInterface.NoToLuaAttribute]
        public static void Initialize()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                s_deviceProxy = new AndroidDeviceProxy();
            }
            else
            {
                s_deviceProxy = new DeviceProxy();
            }
            s_deviceProxy.Initialize();
            // The lookup by name keeps a repeated Initialize from adding a second component.
            if (GameObject.Find("DeviceComponent") == null)
            {
                GameObject.DontDestroyOnLoad(new GameObject("DeviceComponent").AddComponent<DeviceComponent>().gameObject);
            }
        }

        [LuaInterface.NoToLuaAttribute]
        public static void OnDeviceEvent(string func, string json)
        {
            // Always queued, even before a handler is set; such events wait until one is set.
            s_deviceEvents.Enqueue(new string[] { func, json });
        }

        [LuaInterface.NoToLuaAttribute]
        public static void OnDeviceMessage(string func, string json)
        {
            // Messages that arrive while no handler is set are dropped instead of queued.
            if (onDeviceEvent != null)
            {
                s_deviceEvents.Enqueue(new string[] { func, json });
            }
        }

        [LuaInterface.NoToLuaAttribute]
        public static void ProcessDeviceEvent()
        {
            if (onDeviceEvent == null)
            {
                return;
            }

            // Handles at most one event per call, so a burst is spread over several frames.
            if (s_deviceEvents.Count > 0)
            {
                string[] ev = s_deviceEvents.Dequeue();
                onDeviceEvent(ev[0], ev[1]);
            }
        }

        public static string ExecuteReflection(string javaIn, string className, string funcName, string args)
        {
            return s_deviceProxy.ExecuteReflection(javaIn, className, funcName, args);
        }

        [LuaInterface.NoToLuaAttribute]
        public static void OnKeyPressEvent(string KeyCode)
        {
            if (onKeyPressEvent != null)
            {
                onKeyPressEvent(KeyCode);
            }
        }
    }
}

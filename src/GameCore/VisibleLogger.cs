using System.Collections.Generic;
using System.Text;
using UnityCommon;
using UnityEngine;
using UpdateSystem;

namespace GameCore
{
    /// <summary>
    /// 屏幕上显示最近的日志（以及下载中的文件）。
    /// </summary>
    public class VisibleLogger : SharedSingletonBehaviour<VisibleLogger>
    {
        public static bool enableLog = false;
        public static bool logEffect = false;
        public static bool logEntity = false;
        public static bool logWWW = false;

        const int MaxLines = 20;
        static Queue<string> s_Lines = new Queue<string>();

        public static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (s_Lines.Count == 0)
            {
                // 第一条日志时创建显示它们的组件
                Instance.enabled = enableLog;
            }
            s_Lines.Enqueue(type == LogType.Log ? condition : type + ": " + condition);
            while (s_Lines.Count > MaxLines)
            {
                s_Lines.Dequeue();
            }
        }

        void OnGUI()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in s_Lines)
            {
                sb.AppendLine(line);
            }
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), sb.ToString());

            if (logWWW && UpdateDefines.logWWWOnGUI)
            {
                GUI.Label(new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height), WWWLoader.Instance.GetVisibleLog());
            }
        }
    }
}

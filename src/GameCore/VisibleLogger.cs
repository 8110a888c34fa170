/*
 * Buffers recent log lines and draws them on screen in OnGUI. OnLogMessageReceived only records
 * lines, so it has to be registered with Unity's log callback by the caller. Setting enableLog
 * also enables or disables the component, and Unity skips OnGUI on a disabled behaviour. When WWW
 * logging is on and the #Loaders object exists, that loader's log is drawn in the right half of
 * the screen.
 */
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
        static bool s_EnableLog = false;
        public static bool enableLog
        {
            get { return s_EnableLog; }
            // 开启时就有显示组件（只开 visibleLog.www 时也要显示下载）
            set { s_EnableLog = value; Instance.enabled = value; }
        }
        public static bool logEffect = false;
        public static bool logEntity = false;
        public static bool logWWW = false;

        /// <summary>
        /// The buffer holds at most 20 lines: the 21st message drops the oldest.
        /// </summary>
        const int MaxLines = 20;
        static Queue<string> s_Lines = new Queue<string>();

        public static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Plain Log entries are shown as they are; other types get a prefix, e.g. a warning
            // becomes "Warning: text".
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

            // 只显示 UpdateScript 建好的加载器的日志，不在它之前另建一个
            GameObject loaders = GameObject.Find("#Loaders");
            // Both logWWW and UpdateDefines.logWWWOnGUI must be true, and the #Loaders object must
            // already exist.
            if (logWWW && UpdateDefines.logWWWOnGUI && loaders != null)
            {
                GUI.Label(new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height), loaders.GetComponent<WWWLoader>().GetVisibleLog());
            }
        }
    }
}

/*
 * Shows short text toasts under GUI_ROOT. It can also hook the Unity log so that errors and
 * exceptions appear as toasts. The hook is added or removed only when the flag changes, so
 * repeated calls do not subscribe the handler twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    /// <summary>
    /// 提示（toast）与错误弹框。
    /// </summary>
    public class CSGUIManager
    {
        bool m_ShowErrorBox;

        public static CSGUIManager Instance
        {
            get { return UnityCommon.Singleton<CSGUIManager>.Instance(); }
        }

        public void ShowToast(string msg, float duration)
        {
            GameObject toast = new GameObject("Toast");
            GameObject root = GameObject.Find("GUI_ROOT");
            // Without a GUI_ROOT object, the toast stays at the scene root.
            if (root != null)
            {
                toast.transform.SetParent(root.transform, false);
            }
            toast.AddComponent<Text>().text = msg;
            // The delayed Destroy removes the toast after duration seconds; nothing else tracks
            // it.
            Object.Destroy(toast, duration);
        }

        public void RegisterShowErrorBox(bool flag)
        {
            if (flag == m_ShowErrorBox)
            {
                return;
            }
            m_ShowErrorBox = flag;
            if (flag)
            {
                Application.logMessageReceived += OnLogMessage;
            }
            else
            {
                Application.logMessageReceived -= OnLogMessage;
            }
        }

        void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            // Only error and exception entries become toasts, each shown for three seconds.
            if (type == LogType.Error || type == LogType.Exception)
            {
                ShowToast(condition, 3f);
            }
        }
    }
}

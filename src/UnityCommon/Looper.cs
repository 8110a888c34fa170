/*
 * Creates a #Looper object that survives scene loads. Its Update calls OnLoop on each registered
 * object in the order they were added. It also marks GameFrame as quitted when the application
 * exits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityCommon
{
    /// <summary>
    /// 每帧驱动非 MonoBehaviour 对象（消息分发、网络）。
    /// </summary>
    public class Looper : MonoBehaviour
    {
        List<ILoopAble> m_LoopAbles = new List<ILoopAble>();

        public static Looper Create()
        {
            GameObject go = new GameObject("#Looper");
            DontDestroyOnLoad(go);
            return go.AddComponent<Looper>();
        }

        public void AddLoopAble(ILoopAble loopAble)
        {
            // There is no duplicate check, so adding an object twice makes it run twice per frame.
            m_LoopAbles.Add(loopAble);
        }

        void Update()
        {
            // Count is read again on each pass, so an object added during OnLoop runs in the same
            // frame.
            for (int i = 0; i < m_LoopAbles.Count; i++)
            {
                m_LoopAbles[i].OnLoop();
            }
        }

        void OnApplicationQuit()
        {
            Common.GameFrame.IsQuitted = true;
        }
    }
}

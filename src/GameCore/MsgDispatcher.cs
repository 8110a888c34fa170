/*
 * Keeps one static table from event type to listener list. SendMessage calls the event's listeners
 * synchronously, in the order they were added, and does nothing for an event with no listeners.
 * SendMessageDelay only queues the event and its arguments. Queued messages go out only when
 * OnLoop runs on the shared instance, which implements ILoopAble so a Looper can call it each
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityCommon;

namespace GameCore
{
    /// <summary>
    /// 全局事件分发：SendMessage 立即派发，SendMessageDelay 在下一次 OnLoop 派发。
    /// </summary>
    public class MsgDispatcher : ILoopAble
    {
        static MsgDispatcher s_Instance = new MsgDispatcher();
        /// <summary>
        /// Adding the same listener twice keeps both entries, so it runs twice per send;
        /// List.Remove drops only the first matching entry.
        /// </summary>
        static Dictionary<GlobalEventType, List<Action<object[]>>> s_Listeners = new Dictionary<GlobalEventType, List<Action<object[]>>>();
        static Queue<KeyValuePair<GlobalEventType, object[]>> s_DelayQueue = new Queue<KeyValuePair<GlobalEventType, object[]>>();

        public static MsgDispatcher Instance
        {
            get { return s_Instance; }
        }

        public static void AddEventListener(GlobalEventType evt, Action<object[]> listener)
        {
            List<Action<object[]>> list;
            if (!s_Listeners.TryGetValue(evt, out list))
            {
                list = new List<Action<object[]>>();
                s_Listeners.Add(evt, list);
            }
            list.Add(listener);
        }

        public static void RemoveEventListener(GlobalEventType evt, Action<object[]> listener)
        {
            List<Action<object[]>> list;
            if (s_Listeners.TryGetValue(evt, out list))
            {
                list.Remove(listener);
            }
        }

        public static void SendMessage(GlobalEventType evt, params object[] args)
        {
            List<Action<object[]>> list;
            if (s_Listeners.TryGetValue(evt, out list))
            {
                // 监听者可能在回调里移除自己
                foreach (Action<object[]> listener in list.ToArray())
                {
                    listener(args);
                }
            }
        }

        public static void SendMessageDelay(GlobalEventType evt, params object[] args)
        {
            s_DelayQueue.Enqueue(new KeyValuePair<GlobalEventType, object[]>(evt, args));
        }

        public void OnLoop()
        {
            // Count is read once, so messages queued by listeners during this pass wait for the
            // next OnLoop instead of being sent in the same pass.
            int count = s_DelayQueue.Count;
            for (int i = 0; i < count; i++)
            {
                var msg = s_DelayQueue.Dequeue();
                SendMessage(msg.Key, msg.Value);
            }
        }
    }
}

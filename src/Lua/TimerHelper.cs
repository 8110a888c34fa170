/*
 * Lua-facing timer service. Static methods forward to the first instance that ran Awake. That
 * instance builds pooled TimerEntry objects and registers them in the base manager's per-stage
 * update lists. Each entry calls a LuaFunction when game time reaches its due time and counts down
 * its remaining runs. Once finished, the base class kills it and hands it back through OnRecycle
 * for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LuaInterface;

namespace Lua
{
    public class TimerHelper : TimerManagerBase
    {
        private static TimerHelper _instance;
        [LuaInterface.NoToLua]
        public static TimerHelper Instance
        {
            get
            {
                return _instance;
            }
        }

        protected override void Awake()
        {
            // Only the first instance to wake becomes the target of the static API; later
            // instances are ignored by it.
            if (_instance == null)
                _instance = this;
        }

        // --------------------------------------------------------------

        /// <summary>
        /// 创建一个定时器, 返回一个Timer id, 可用于stoptimer
        /// </summary>
        /// <param name="type">定时器的类型, 指的是timer的更新是在哪个update循环中</param>
        /// <param name="time">时间(秒)</param> 
        /// <param name="count">执行的次数, 超过count会自动stop, count小于等于0表示无穷</param>
        /// <param name="callback">回调</param> 
        /// <param name="ignore">是否忽略隔帧渲染, USEFRAME的定时器可以开启此选项进行优化</param> 
        /// <returns>timer的id, StopTimer的时候必须使用timerid, 因为我的Timer可能执行一次会自动销毁</returns>
        public static uint StartTimer(int type, float time, int count, bool ignore, LuaFunction callback)
        {
            // Zero is returned when no instance exists. Real ids start at 1 because TimerID is
            // pre-incremented, so 0 never names a live timer.
            if (_instance==null)
                return 0;
            // A non-positive count becomes Int32.MaxValue, so the timer effectively repeats until
            // it is stopped.
            if (count <= 0)
                count = System.Int32.MaxValue;
            return _instance._StartTimer(type, time, count, callback, ignore);
        }

        /// <summary>
        /// 停掉一个定时器
        /// </summary>
        /// <param name="key">定时器的id, StartTimer的返回值</param>
        public static void StopTimer(uint key)
        {
            _instance._StopTimer(key);
        }

        public static void PauseTimer(uint key, bool flag)
        {
            _instance._PauseTimer(key, flag);
        }

        public static bool IsDead(uint key)
        {
            return _instance._IsDead(key);
        }

        public static uint[] GetRunningID()
        {
            return _instance._GetRunningID();
        }

        public static void StopAllTimer()
        {
            _instance._StopAllTimer();
        }


        // --------------------------------------------------------------

        private uint _StartTimer(int type, float time, int count, LuaFunction callback, bool ignoreIfPass)
        {
            var entry = NewTimeEntry(time, count, callback, Time.time, ignoreIfPass);
            // The int type is cast straight to TimerUpdateStage: 0 is FixedUpdate, 1 is Update and
            // 2 is LateUpdate.
            return _StartTimer(entry, (TimerUpdateStage)type);
        }

        [AdvancedInspector.Inspect]
        protected Queue<TimerEntry> TimerEntryPool = new Queue<TimerEntry>();

        protected class TimerEntry : ITimerEntry
        {
            [AdvancedInspector.Inspect]
            private uint id = 0;

            [AdvancedInspector.Inspect]
            private float duetime = 0;

            [AdvancedInspector.Inspect]
            private LuaInterface.LuaFunction callback = null;

            [AdvancedInspector.Inspect]
            private int count = 0;

            [AdvancedInspector.Inspect]
            private float duration = 0;

            [AdvancedInspector.Inspect]
            private bool pause = false;

            /// <summary>
            /// Set around the Lua call. If the callback throws, the flag stays true, so the next
            /// Update reports the entry finished and the manager retires it instead of calling it
            /// again.
            /// </summary>
            private bool errorFlag = false;

            [AdvancedInspector.Inspect]

            private bool ignoreIfPass = true;

            public bool IsDead { get { return count <= 0; } }
            public uint ID { get { return id; } }
            public bool IsPause
            {
                get { return pause; }
                set { pause = value; }
            }

            public bool Update(float updatetime)
            {
                if (count <= 0 || errorFlag)
                    return true;
                // The callback receives count before the decrement, so a timer started with count
                // 3 passes 3, 2, then 1, and is dead after the third call.
                if (updatetime >= duetime)
                {
                    errorFlag = true;
                    callback.Call(id, updatetime, count--);
                    errorFlag = false;
                    // With duration 1 and duetime 5 reached late at 7.5, ignoreIfPass schedules
                    // the next run at 8.5. Otherwise duetime becomes 6, still past due, so the
                    // timer fires on the following updates to catch up.
                    if (ignoreIfPass)
                        duetime = updatetime + duration;
                    else
                        duetime += duration;
                }
                return count <= 0;
            }

            public void Kill()
            {
                // Disposing releases the Lua function reference. errorFlag is reset so a pooled
                // entry does not start out retired.
                if (callback != null)
                {
                    callback.Dispose();
                    callback = null;
                }
                errorFlag = false;
            }
            public void MarkDead()
            {
                count = 0;
            }

            public void Init(uint _id, float _duration, int _count, LuaFunction _callback, float _nowtime,bool _ignoreIfPass)
            {
                id = _id;
                duration = _duration;
                count = _count;
                callback = _callback;
                // The first run is due one full duration after the start time, never immediately.
                duetime = _nowtime + duration;
                ignoreIfPass = _ignoreIfPass;
            }
        }

        private TimerEntry NewTimeEntry(float time, int count, LuaFunction callback, float nowtime,bool ignoreIfPass)
        {
            TimerEntry entry = null;
            // Entries are reused from the pool when possible; Init overwrites id, timing, count,
            // callback and ignoreIfPass.
            if (TimerEntryPool.Count == 0)
                entry = new TimerEntry();
            else
                entry = TimerEntryPool.Dequeue();
            uint id = ++TimerID;
            entry.Init(id, time, count, callback, nowtime,ignoreIfPass);
            return entry;
        }

        protected override void OnRecycle(ITimerEntry entry)
        {
            // Called by the base class after Kill, so the entry returns to the pool with its
            // callback already disposed.
            TimerEntryPool.Enqueue(entry as TimerEntry);
        }
    }
}

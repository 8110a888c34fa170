/*
 * Timer scheduler driven by Unity's update loop. Each started entry is indexed by id in
 * m_ActiveTimerEntry and appended to one of three lists, ticked in FixedUpdate, Update or
 * LateUpdate. Stop calls only mark entries dead. The next pass of that entry's list finds it
 * finished, removes it from the index and the list, kills it and passes it to OnRecycle.
 * QuitApplication kills everything at once without recycling.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using UnityCommon;

namespace Lua
{
    [LuaInterface.NoToLua]
    public class TimerManagerBase : MonoBehaviour, IGameStateListener
    {
        public interface ITimerEntry
        {
            bool Update(float updatetime);
            void Kill();
            /// <summary>
            /// mark dead manually, duplicate the Kill() has more meaning
            /// </summary>
            void MarkDead();
            uint ID { get; }
            bool IsDead { get; }
            bool IsPause { get; set; }
        }

        public enum TimerUpdateStage
        {
            eFixUpdate,
            eUpdate,
            eLateUpdate,
        }

        protected uint TimerID = 0;

        [AdvancedInspector.Inspect]
        private List<ITimerEntry> FixedUpdateTimerEntryList = new List<ITimerEntry>();

        [AdvancedInspector.Inspect]
        private List<ITimerEntry> UpdateTimerEntryList = new List<ITimerEntry>();

        [AdvancedInspector.Inspect]
        private List<ITimerEntry> LateUpdateTimerEntryList = new List<ITimerEntry>();

        [AdvancedInspector.Inspect]
        protected Dictionary<uint, ITimerEntry> m_ActiveTimerEntry = new Dictionary<uint, ITimerEntry>();

        [LuaInterface.NoToLua]
        public void StartupApplication()
        {
        }

        [LuaInterface.NoToLua]
        public void EnterGameState()
        {
        }

        [LuaInterface.NoToLua]
        public void LeaveGameState()
        {
        }

        [LuaInterface.NoToLua]
        public void QuitApplication()
        {
            // Entries are killed here but never passed to OnRecycle.
            foreach(var pair in m_ActiveTimerEntry)
            {
                pair.Value.Kill();
            }
            m_ActiveTimerEntry.Clear();
            FixedUpdateTimerEntryList.Clear();
            UpdateTimerEntryList.Clear();
            LateUpdateTimerEntryList.Clear();
        }

        protected uint _StartTimer(ITimerEntry entry,TimerUpdateStage updateType)
        {
            // Add throws on a duplicate id, so ids must be unique among registered entries.
            m_ActiveTimerEntry.Add(entry.ID,entry);
            switch (updateType)
            {
                case TimerUpdateStage.eFixUpdate:
                    FixedUpdateTimerEntryList.Add(entry);
                    break;
                case TimerUpdateStage.eUpdate:
                    UpdateTimerEntryList.Add(entry);
                    break;
                case TimerUpdateStage.eLateUpdate:
                    LateUpdateTimerEntryList.Add(entry);
                    break;
            }
            return entry.ID;
        }
        protected void _StopTimer(uint key)
        {
            ITimerEntry entry = null;
            // Stopping only marks the entry dead, so _IsDead reports true at once. The entry stays
            // in the index and its list until the next pass of that list retires it.
            if (m_ActiveTimerEntry.TryGetValue(key,out entry))
            {
                entry.MarkDead();
            }
        }

        protected void _PauseTimer(uint key,bool flag)
        {
            ITimerEntry entry = null;
            if (m_ActiveTimerEntry.TryGetValue(key, out entry))
            {
                entry.IsPause = flag;
            }
        }

        protected bool _IsDead(uint key)
        {
            ITimerEntry entry = null;
            if (m_ActiveTimerEntry.TryGetValue(key, out entry))
            {
                return entry.IsDead;
            }
            // Unknown ids, including ones already retired, count as dead.
            return true;
        }

        protected void _StopAllTimer()
        {
            foreach (var pair in m_ActiveTimerEntry)
            {
                pair.Value.MarkDead();
            }
        }

        protected uint[] _GetRunningID()
        {
            List<uint> list = new List<uint>();
            foreach (var pair in m_ActiveTimerEntry)
            {
                if (!pair.Value.IsDead)
                    list.Add(pair.Key);
            }
            return list.ToArray();
        }

        // ----------------------------------------------------------------------
        protected virtual void Awake()
        {
        }

        protected void FixedUpdate()
        {
            UpdateTimeList(FixedUpdateTimerEntryList);
        }

        protected void Update()
        {
            UpdateTimeList(UpdateTimerEntryList);
        }

        protected void LateUpdate()
        {
            UpdateTimeList(LateUpdateTimerEntryList);
        }

        protected void UpdateTimeList(List<ITimerEntry> timelist)
        {
            bool flag = false;
            // n is fixed when the loop starts, so timers appended by a callback during this pass
            // are first updated on the next pass.
            for (int i = 0, n = timelist.Count; i < n; ++i)
            {
                ITimerEntry entry = timelist[i];
                // Paused entries are skipped unless dead, so a timer stopped while paused is still
                // retired.
                if (entry == null || (entry.IsPause && !entry.IsDead))
                    continue;
                if (entry.Update(Time.time))
                {
                    // 生命周期结束的timer
                    m_ActiveTimerEntry.Remove(entry.ID);
                    // The slot is nulled rather than removed so indices stay valid during the
                    // loop. The nulls are handed to a single RemoveNull call afterwards, and only
                    // when something finished.
                    timelist[i] = null;
                    entry.Kill();
                    flag = true;
                    // Recycling comes after Kill, so a subclass receives the entry with its
                    // callback already released.
                    OnRecycle(entry);
                }
            }
            if (flag)
                CommonHelper.RemoveNull(timelist);
        }

        protected virtual void OnRecycle(ITimerEntry entry)
        {
        }
    }
}

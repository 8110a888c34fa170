/*
 * Drives every AreaTrigger under this GameObject. Each frame it reads the player avatar's position
 * and invokes _onAreaCheck, to which each registered trigger's CheckEventState is subscribed. Init
 * registers child triggers under keys starting at 0, and AddTrigger appends more under continuing
 * keys. Triggers remove themselves when spent, which turns the system off once none remain. The
 * key map lets outside callers run a given trigger's behaviors or actions, and ClearTrigger tears
 * everything down.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using AdvancedInspector;
using GameState;
using SceneMap;

namespace AreaTriggers
{
    public class AreaTriggerManager : MonoBehaviour
    {
        /// <summary>
        /// AreaCheck ignores the subscribers' return values.
        /// </summary>
        public delegate TriggerState CheckEventState(Vector3 mainPos);
        public event CheckEventState _onAreaCheck;

        /// <summary>
        /// Maps each key to its trigger; the keys match the index each trigger holds and reports to
        /// Lua.
        /// </summary>
        private Dictionary<int, AreaTrigger> _areaTriggerMaps;

        /// <summary>
        /// Gates AreaCheck; it becomes true only when registration adds triggers, and false when
        /// the last one unsubscribes or on ClearTrigger.
        /// </summary>
        [Inspect]
        private bool _enableTriggerSys;

        public bool _showTriggers;

        /// <summary>
        /// Roots added through AddTrigger, which ClearTrigger destroys.
        /// </summary>
        public List<GameObject> _addtionTriggerNode = new List<GameObject>();

        void Start()
        {
        }

        private void Update()
        {
            AreaCheck();
        }

        void OnDestroy()
        {
        }

        public void AreaCheck()
        {
            // Checks run only while triggers are registered, a player exists and the scene is
            // fully ready.
            if (_enableTriggerSys && PlayerAvatarControl.HasPlayer && MapManager.Instance.IsSceneAllReady)
            {
                Vector3 mainPos = PlayerAvatarControl.PlayerAvatar.transform.position;
                // Calls each subscriber in turn. A trigger that unsubscribes during this call
                // stays in the invocation list already being run and is dropped from the next
                // frame on.
                _onAreaCheck(mainPos);
            }
        }

        public void SendMessageToLua(TriggerState type, int eventID, int index)
        {
            // The state is passed as its integer value.
            PlayerInput.OnAreaEvent((int)type, eventID, index);
        }

        public void ClearTrigger()
        {
            _enableTriggerSys = false;
            // Drops every subscription at once instead of removing triggers one by one.
            _onAreaCheck = null;
            if (_areaTriggerMaps != null)
            {
                _areaTriggerMaps.Clear();
                _areaTriggerMaps = null;
            }

            for (int i = 0; i < _addtionTriggerNode.Count; ++i)
            {
                // DestroyImmediate removes each root within this call instead of at the end of the
                // frame.
                DestroyImmediate(_addtionTriggerNode[i]);
            }
            _addtionTriggerNode.Clear();
        }

        /*
		*通过模型，创建模型下面所有的AreaTriggers
		*/
        public void Init()
        {
            // Finds active child triggers only; their keys are their array positions, 0 to n-1.
            AreaTrigger[] areaTriggers = gameObject.GetComponentsInChildren<AreaTrigger>();
            if (areaTriggers.Length > 0)
            {
                _areaTriggerMaps = new Dictionary<int, AreaTrigger>();
                for (int i = 0; i < areaTriggers.Length; ++i)
                {
                    AreaTrigger areaTrigger = areaTriggers[i];
                    _onAreaCheck += areaTrigger.CheckEventState;

                    areaTrigger._areaMgr = this;
                    _areaTriggerMaps[i] = areaTrigger;
                    areaTrigger.ResetTrigger(i);
                }
                _enableTriggerSys = true;
            }
            else
            {
                _enableTriggerSys = false;
            }
        }

        /*
		*添加额外触发器
		*/
        public void AddTrigger(GameObject triggerRoot)
        {
            _addtionTriggerNode.Add(triggerRoot);

            // Passing false keeps the root's local position, rotation and scale, now taken
            // relative to this manager.
            triggerRoot.transform.SetParent(transform, false);
            AreaTrigger[] areaTriggers = triggerRoot.GetComponentsInChildren<AreaTrigger>();
            if (_areaTriggerMaps == null)
            {
                _areaTriggerMaps = new Dictionary<int, AreaTrigger>();
            }
            // Example: after Init registered 3 triggers (keys 0 to 2), adding a root that holds 2
            // triggers gives them keys 3 and 4.
            int curGid = _areaTriggerMaps.Count;
            if (areaTriggers.Length > 0)
            {
                _enableTriggerSys = true;
                for (int i = 0; i < areaTriggers.Length; ++i)
                {
                    AreaTrigger areaTrigger = areaTriggers[i];
                    _onAreaCheck += areaTrigger.CheckEventState;

                    areaTrigger._areaMgr = this;
                    _areaTriggerMaps[i + curGid] = areaTrigger;

                    areaTrigger.ResetTrigger(i + curGid);
                }
            }
        }

        /*
		*当Trigger执行完销毁时调用，简单的回收操作
		*/
        public void RemoveCheckEventState(CheckEventState checkEvent)
        {
            if (_onAreaCheck != null)
            {
                _onAreaCheck -= checkEvent;
                // Removing the last subscriber leaves the event null, which switches the system
                // off.
                if (_onAreaCheck == null)
                {
                    _enableTriggerSys = false;
                }
            }
        }

        /*
		*外部调用戏，激活内部行为失主
		*/
        public void EnableBehavior(int triggerIndex, int behaviorID)
        {
            AreaTrigger areaTrigger;
            // Does nothing when no map exists or the index is unknown.
            if (_areaTriggerMaps != null && _areaTriggerMaps.TryGetValue(triggerIndex, out areaTrigger))
            {
                areaTrigger.EnableBehavior(behaviorID);
            }
        }

        /*
		*外部调用，禁用内部行为失主
		*/
        public void DisableBehavior(int index)
        {
            AreaTrigger areaTrigger;
            if (_areaTriggerMaps != null && _areaTriggerMaps.TryGetValue(index, out areaTrigger))
            {
                areaTrigger.DisableBehavior();
            }
        }

        public void DoEnterAction(int index)
        {
            AreaTrigger areaTrigger;
            if (_areaTriggerMaps != null && _areaTriggerMaps.TryGetValue(index, out areaTrigger))
            {
                areaTrigger.DoEnterAction();
            }
        }
        public void DoExitAction(int index)
        {
            AreaTrigger areaTrigger;
            if (_areaTriggerMaps != null && _areaTriggerMaps.TryGetValue(index, out areaTrigger))
            {
                areaTrigger.DoExitAction();
            }
        }

        public void OnLeaveScene()
        {
            // Pushes each child trigger out of range, so the triggers that are inside fire their
            // leave path.
            AreaTrigger[] areaTriggers = gameObject.GetComponentsInChildren<AreaTrigger>();
            if (areaTriggers.Length > 0)
            {
                for (int i = 0; i < areaTriggers.Length; ++i)
                {
                    AreaTrigger areaTrigger = areaTriggers[i];
                    areaTrigger.OnLeaveScene();
                }
            }
        }
    }
}

/*
 * Implements a distance-based trigger zone around a GameObject, tested against the player avatar's
 * position each time the manager runs its checks. AreaTriggerManager subscribes each trigger's
 * CheckEventState to its check event, sets _areaMgr and calls ResetTrigger with the trigger's key.
 * From then on each check moves _triggerState through OutSide, Enter, Inside, Leave and finally
 * Dead. On enter and leave the trigger either forwards the event to Lua through the manager or
 * restarts its own behavior-tree proxies and runs a configured action. Once its use count is
 * spent, it unsubscribes itself from the manager.
 */
using AdvancedInspector;
using ActionSystem;
using GameLogic;
using SceneMap;
using UnityEngine;

namespace AreaTriggers
{
    /// <summary>
    /// The method signature matches AreaTriggerManager.CheckEventState, so implementations can be
    /// added to the manager's check event.
    /// </summary>
    public interface IAreaTrigger
    {
        TriggerState CheckEventState(Vector3 mainPos);
    }

    [SerializeField]
    public class AreaTrigger : MonoBehaviour, IAreaTrigger
    {
        /// <summary>
        /// Counts the Enter transitions fired so far and is compared against _totalUseCount before
        /// each new enter.
        /// </summary>
        [ReadOnly]
        [Inspect]
        [Descriptor("以触发次数", "")]
        [Group("属性")]
        public int _curUseCount;

        /// <summary>
        /// Maximum number of enters; with 0 or less, the first in-range check kills the trigger
        /// without firing anything.
        /// </summary>
        [Inspect]
        [Descriptor("可触发次数", "")]
        [Group("配置")]
        public int _totalUseCount = 1;

        /// <summary>
        /// Sent to Lua with each Enter or Leave when _needSendEventToLua is set.
        /// </summary>
        [Inspect]
        [Descriptor("事件ID", "")]
        [Group("配置")]
        public int _eventID = -1;

        /// <summary>
        /// When set, enter and leave go only to Lua, and the local behavior trees and actions are
        /// not run.
        /// </summary>
        [Inspect]
        [Descriptor("是否发送事件到LUA", "")]
        [Group("配置")]
        public bool _needSendEventToLua;

        /// <summary>
        /// Radius in world units: the player counts as inside only when strictly closer than this,
        /// and the gizmo sphere uses the same radius.
        /// </summary>
        [Inspect]
        [Descriptor("触发范围", "")]
        [Group("配置")]
        public float _triggerSize = 1f;

        /// <summary>
        /// Activated by EnableBehavior when assigned.
        /// </summary>
        public DynamicObjBase _dynamicObj;

        /// <summary>
        /// Action config id run on enter; a value of 0 or less skips the action.
        /// </summary>
        [Inspect]
        [Descriptor("进入时行为ID", "")]
        [Group("配置")]
        public int _enterActionId = 0;
        [Inspect]
        [Descriptor("退出时行为ID", "")]
        [Group("配置")]
        public int _exitActionId = 0;
        /// <summary>
        /// Holds the first ActionManager found on this GameObject, or the one Awake adds.
        /// </summary>
        protected ActionManager _enterActionMgr;
        /// <summary>
        /// Holds the second ActionManager, or the one Awake adds, so enter and exit actions run on
        /// separate managers.
        /// </summary>
        protected ActionManager _exitActionMgr;

        /// <summary>
        /// Starts as Other; ResetTrigger sets OutSide, which is the only state from which an Enter
        /// can fire.
        /// </summary>
        [ReadOnly]
        [Inspect]
        [Descriptor("触发器状态", "")]
        [Group("属性")]
        public TriggerState _triggerState = TriggerState.Other;


        /// <summary>
        /// Key of this trigger in the manager's map, assigned by ResetTrigger and sent to Lua with
        /// events.
        /// </summary>
        [ReadOnly]
        [Inspect]
        [Descriptor("索引", "")]
        [Group("属性")]
        public int _index = -1;

        [ReadOnly]
        public AreaTriggerManager _areaMgr;

        /// <summary>
        /// Collected in Awake; proxies in group 0 restart on enter and those in group 1 on leave.
        /// </summary>
        [ReadOnly]
        public BehaviorTreeProxy[] _behaviorTreeProxy;

        private Transform this_transform;

        /// <summary>
        /// Pairs ActionManagers by component order. With none present, two are added; with exactly
        /// one present, only the exit manager is added.
        /// </summary>
        void Awake()
        {
            _curUseCount = 0;
            this_transform = transform;

            _behaviorTreeProxy = GetComponents<BehaviorTreeProxy>();
            ActionManager[] actions = GetComponents<ActionManager>();
            if (actions.Length > 0)
            {
                _enterActionMgr = actions[0];
            }
            else
            {
                _enterActionMgr = gameObject.AddComponent<ActionManager>();
            }
            if (actions.Length > 1)
            {
                _exitActionMgr = actions[1];
            }
            else
            {
                _exitActionMgr = gameObject.AddComponent<ActionManager>();
            }
        }

        void Start()
        {
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Advances the state one step per call. Example with _totalUseCount 1: far away gives
        /// OutSide; the first call in range turns it to Enter, fires, and sets the count to 1; the
        /// next call in range gives Inside; the first call out of range from Inside gives Leave,
        /// fires, and because 1 &gt;= 1 it unsubscribes and becomes Dead. Leaving straight from
        /// Enter, with no Inside step, gives OutSide and fires no leave.
        /// </summary>
        public TriggerState CheckEventState(Vector3 mainPos)
        {
            // An inactive trigger reports OutSide but keeps its stored state untouched.
            if (!gameObject.activeInHierarchy)
            {
                return TriggerState.OutSide;
            }

            if (_triggerState != TriggerState.Dead)
            {
                if (Vector3.Distance(this_transform.position, mainPos) < _triggerSize)
                {
                    if (_triggerState == TriggerState.OutSide)
                    {
                        if (_curUseCount < _totalUseCount)
                        {
                            _triggerState = TriggerState.Enter;
                            if (_needSendEventToLua)
                            {
                                _areaMgr.SendMessageToLua(_triggerState, _eventID, _index);
                            }
                            else
                            {
                                EnableBehavior(0);
                                DoEnterAction();
                            }
                            ++_curUseCount;
                        }
                        else
                        {
                            // Use count spent: the trigger stops being checked, and the manager
                            // switches itself off once no triggers remain.
                            _areaMgr.RemoveCheckEventState(CheckEventState);
                            _triggerState = TriggerState.Dead;
                        }
                    }
                    else
                    {
                        _triggerState = TriggerState.Inside;
                    }
                }
                else
                {
                    if (_triggerState == TriggerState.Inside)
                    {
                        _triggerState = TriggerState.Leave;
                        if (_needSendEventToLua)
                        {
                            _areaMgr.SendMessageToLua(_triggerState, _eventID, _index);
                        }
                        else
                        {
                            EnableBehavior(1);
                            DoExitAction();
                        }
                        // Dead is set only after the leave event, so the last use still gets its
                        // exit.
                        if (_curUseCount >= _totalUseCount)
                        {
                            _areaMgr.RemoveCheckEventState(CheckEventState);
                            _triggerState = TriggerState.Dead;
                        }
                    }
                    else
                    {
                        _triggerState = TriggerState.OutSide;
                    }
                }
            }

            return _triggerState;
        }

        /// <summary>
        /// Rearms the trigger for a fresh set of uses under a new key.
        /// </summary>
        public void ResetTrigger(int index)
        {
            _curUseCount = 0;
            _triggerState = TriggerState.OutSide;
            _index = index;
        }

        /// <summary>
        /// Disabling before enabling makes a tree that is already running start over.
        /// </summary>
        public void EnableBehavior(int id)
        {
            if (_dynamicObj != null)
            {
                _dynamicObj.SetObjActive(true);
            }

            for (int i = 0; i < _behaviorTreeProxy.Length; ++i)
            {
                BehaviorTreeProxy behaviorTreeProxy = _behaviorTreeProxy[i];
                if (behaviorTreeProxy.Group == id)
                {
                    behaviorTreeProxy.DisableBehavior();
                    behaviorTreeProxy.EnableBehavior();
                }
            }
        }

        /// <summary>
        /// Stops every proxy, whatever its group.
        /// </summary>
        public void DisableBehavior()
        {
            for (int i = 0; i < _behaviorTreeProxy.Length; ++i)
            {
                BehaviorTreeProxy behaviorTreeProxy = _behaviorTreeProxy[i];

                behaviorTreeProxy.DisableBehavior();
            }
        }

        public void DoEnterAction()
        {
            if (_enterActionId <= 0)
            {
                return;
            }
            // SetupCommon configures the manager from the action id, and the action is enabled
            // only when setup reports success.
            if (UnityCommon.Singleton<ActionSystemConfig>.Instance().SetupCommon(_enterActionMgr, _enterActionId, null))
            {
                _enterActionMgr.EnableAction();
            }
        }

        public void DoExitAction()
        {
            if (_exitActionId <= 0)
            {
                return;
            }
            if (UnityCommon.Singleton<ActionSystemConfig>.Instance().SetupCommon(_exitActionMgr, _exitActionId, null))
            {
                _exitActionMgr.EnableAction();
            }
        }

        /// <summary>
        /// A point far from any trigger forces the out-of-range branch, so a trigger that is
        /// currently Inside runs its leave path.
        /// </summary>
        public void OnLeaveScene()
        {
            CheckEventState(new Vector3(-10000, -10000, -10000));
        }

        /// <summary>
        /// In play mode the sphere is drawn only while the manager's _showTriggers is on; in the
        /// editor it is always drawn.
        /// </summary>
        void OnDrawGizmos()
        {
            if (Application.isPlaying)
            {
                if (_areaMgr != null && _areaMgr._showTriggers)
                {
                    Gizmos.color = new Color(1, 0.5f, 0.5f, 0.5f);
                    Gizmos.DrawSphere(transform.position, _triggerSize);
                }
            }
            else
            {

                Gizmos.color = new Color(1, 0.5f, 0.5f, 0.5f);
                Gizmos.DrawSphere(transform.position, _triggerSize);
            }
        }
    }
}

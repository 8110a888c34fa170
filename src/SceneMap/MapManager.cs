/*
 * Controls a map's root object and publishes the most recently awakened one as Instance. Sleep and
 * wake walk the direct children, and share m_SleepingChildren so that waking undoes only what
 * sleeping did. The camera and obstacle children are toggled by name. InitTeleports builds one
 * trigger object per Teleport row of the scene and records it by id, so it can be switched on or
 * off later.
 */
using System.Collections.Generic;
using AreaTriggers;
using UnityEngine;

namespace SceneMap
{
    /// <summary>
    /// 地图根节点：场景唤醒/休眠、地图相机、可选障碍、传送点触发器。
    /// </summary>
    public class MapManager : MonoBehaviour
    {
        public static MapManager Instance { get; private set; }

        const string MapCameraName = "MapCamera";
        Dictionary<int, GameObject> m_Teleports = new Dictionary<int, GameObject>();
        // 休眠时关掉的子节点，唤醒时只恢复它们
        HashSet<GameObject> m_SleepingChildren = new HashSet<GameObject>();

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public bool IsSceneAllReady
        {
            // Readiness comes from SceneLoader's loading flag, not from this map's own state.
            get { return !SceneLoader.Instance.IsLoading; }
        }

        public void EnableMapCamera(bool value)
        {
            SetChildActive(MapCameraName, value);
        }

        public void SetSceneAwake(bool flag)
        {
            SetSceneActive(true, flag);
        }

        public void SetSceneSleep(bool flag)
        {
            SetSceneActive(false, flag);
        }

        void SetSceneActive(bool active, bool withCamera)
        {
            foreach (Transform child in transform)
            {
                // When withCamera is false, the MapCamera child is left untouched in both
                // directions.
                if (child.name == MapCameraName && !withCamera)
                {
                    continue;
                }
                // Sleeping records and disables only active children; waking re-enables and
                // forgets only recorded ones. Example: A is active and B inactive; sleep disables
                // A and records it, and wake re-enables A while B stays off. A second sleep
                // changes nothing, since A is already inactive.
                if (active ? m_SleepingChildren.Remove(child.gameObject) : child.gameObject.activeSelf && m_SleepingChildren.Add(child.gameObject))
                {
                    child.gameObject.SetActive(active);
                }
            }
        }

        void SetChildActive(string childName, bool active)
        {
            // Transform.Find looks among direct children (or follows a slash path); a missing
            // child is ignored.
            Transform child = transform.Find(childName);
            if (child != null)
            {
                child.gameObject.SetActive(active);
            }
        }

        public void ShowSelectiveObstacle(int type, int value)
        {
            // Example: type 2 and value 5 target the child named Obstacle_2_5.
            SetChildActive(string.Format("Obstacle_{0}_{1}", type, value), true);
        }

        public void HideSelectiveObstacle(int type, int value)
        {
            SetChildActive(string.Format("Obstacle_{0}_{1}", type, value), false);
        }

        public void InitTeleports(int sceneid)
        {
            // Reuses an AreaTriggerManager on this object, or adds one.
            AreaTriggerManager areaMgr = GetComponent<AreaTriggerManager>();
            if (areaMgr == null)
            {
                areaMgr = gameObject.AddComponent<AreaTriggerManager>();
            }
            // Each call creates a fresh root; calling again for the same scene replaces the
            // m_Teleports entries with the new objects.
            GameObject root = new GameObject("Teleports_" + sceneid);
            foreach (TeleportModel.Teleport t in UnityCommon.Singleton<TeleportModel>.Instance().GetTeleports())
            {
                if (t.sceneId != sceneid)
                {
                    continue;
                }
                GameObject go = new GameObject("Teleport_" + t.id);
                go.transform.SetParent(root.transform, false);
                // The table's x and y become X and Z at height 0, relative to the root, e.g. x 10
                // and y 4 give (10, 0, 4).
                go.transform.localPosition = new Vector3(t.x, 0, t.y);
                AreaTrigger trigger = go.AddComponent<AreaTrigger>();
                // The trigger carries the teleport id as its event id, sends its events to Lua,
                // and gets int.MaxValue as its use count.
                trigger._eventID = t.id;
                trigger._needSendEventToLua = true;
                trigger._totalUseCount = int.MaxValue;
                m_Teleports[t.id] = go;
            }
            areaMgr.AddTrigger(root);
        }

        public void ActiveEventTrigger(int id)
        {
            GameObject go;
            // Ids not registered by InitTeleports are ignored.
            if (m_Teleports.TryGetValue(id, out go))
            {
                go.SetActive(true);
            }
        }

        public void DisactiveEventTrigger(int id)
        {
            GameObject go;
            if (m_Teleports.TryGetValue(id, out go))
            {
                go.SetActive(false);
            }
        }
    }
}

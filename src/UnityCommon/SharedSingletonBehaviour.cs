/*
 * Gives each component type T one shared instance. Instance returns the last T whose base Awake
 * ran. If there is none, or it was destroyed, it adds T to a new GameObject that is named after T
 * and survives scene loads.
 */
using UnityEngine;

namespace UnityCommon
{
    /// <summary>
    /// 挂在场景对象上的单例组件：没有实例时新建一个同名 GameObject。
    /// </summary>
    public class SharedSingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<T>();
                }
                return s_Instance;
            }
        }

        protected virtual void Awake()
        {
            s_Instance = this as T;
        }
    }
}

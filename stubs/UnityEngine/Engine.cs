// Stand-in for the Unity player loop: Engine is the host's handle (not a Unity class). It keeps the scene's
// objects, sends the MonoBehaviour messages by reflection, runs coroutines and steps frames in Unity's order.
// Also the yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Queue<KeyCode> s_Keys = new Queue<KeyCode>();
        internal static KeyCode? s_KeyThisFrame;
        internal static bool s_InGUI;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        internal static void Register(GameObject go) { s_Objects.Add(go); go.m_ActiveCached = go.activeInHierarchy; }
        internal static List<GameObject> AllObjects() { return new List<GameObject>(s_Objects); }

        internal static bool IsUIType(Type t)
        {
            return t.Namespace == "UnityEngine.UI" || typeof(UI.Graphic).IsAssignableFrom(t);
        }

        internal static void MakeRect(GameObject go)
        {
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, localPosition = old.localPosition, localScale = old.localScale, localEulerAngles = old.localEulerAngles };
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
            go.m_Transform = rt;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static void Send(Component c, string message)
        {
            var m = FindMethod(c.GetType(), message, 0);
            if (m != null) Invoke(c, m, null);
        }

        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.m_EnableFired && !c.m_Destroyed && c.gameObject.activeInHierarchy)
            {
                c.m_EnableFired = true;
                Send(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.m_EnableFired)
            {
                c.m_EnableFired = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void SetEnabledState(Behaviour b)
        {
            if (b.enabled) Activate(b);
            else if (b.m_EnableFired) { b.m_EnableFired = false; Send(b, "OnDisable"); }
        }

        internal static void RefreshActive(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now != go.m_ActiveCached)
            {
                go.m_ActiveCached = now;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (now) Activate(c); else Deactivate(c);
                }
            }
            foreach (var child in go.transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, go.m_ActiveCached);
                go.m_Destroyed = true;
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (active) Deactivate(c);
            if (c.m_Awoken) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c.m_Destroyed = true;
        }

        // Instantiate: clones the hierarchy and its components field by field; references inside it are remapped
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            copy.m_ActiveSelf = source.m_ActiveSelf || source.m_Prefab;
            copy.transform.SetParent(parent, false);
            copy.m_ActiveCached = false;
            RefreshActive(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_ActiveCached = false;
            map[source] = go;
            if (source.transform is RectTransform srt)
            {
                MakeRect(go);
                var rt = (RectTransform)go.transform;
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.anchoredPosition = srt.anchoredPosition; rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            map[source.transform] = go.transform;
            foreach (var c in source.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.m_Children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies every instance field declared below MonoBehaviour, including private and
        /// NonSerialized ones, whereas Unity's Instantiate copies only serialized fields. Arrays of
        /// Unity objects are copied, but lists and other reference fields are shared with the
        /// original rather than deep-copied, as Unity does for serialized ones.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++)
                        {
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var me)) na.SetValue(me, i);
                        }
                        v = na;
                    }
                    f.SetValue(to, v);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines) if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_WaitFrame = frameCount;
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.m_Done;
            return frameCount > co.m_WaitFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static List<Behaviour> Live()
        {
            var list = new List<Behaviour>();
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (c is Behaviour b && b.enabled && b.m_Awoken && !b.m_Destroyed) list.Add(b);
            }
            return list;
        }

        static void SendAll(List<Behaviour> list, string message, bool startedOnly)
        {
            foreach (var b in list)
            {
                if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy || (startedOnly && !b.m_Started)) continue;
                Send(b, message);
            }
        }

        public static void PressKey(KeyCode key) { s_Keys.Enqueue(key); }

        // one frame, in Unity's order
        public static void Step()
        {
            s_KeyThisFrame = s_Keys.Count > 0 ? s_Keys.Dequeue() : (KeyCode?)null;
            // Exactly one FixedUpdate per Step. Unity runs zero or more per frame from accumulated
            // time; that comes to one per frame only because deltaTime here is fixed at Unity's
            // default fixed timestep of 0.02 s.
            SendAll(Live(), "FixedUpdate", true);
            foreach (var b in Live())
            {
                if (b.m_Started || b.m_Destroyed) continue;
                b.m_Started = true;
                Send(b, "Start");
            }
            SendAll(Live(), "Update", true);
            RunCoroutines(false);
            SendAll(Live(), "LateUpdate", true);
            GUI.s_Labels.Clear();
            s_InGUI = true;
            SendAll(Live(), "OnGUI", true);
            s_InGUI = false;
            RunCoroutines(true);
            foreach (var p in s_PendingDestroy.ToArray())
            {
                if (p.Value <= Time.time) { s_PendingDestroy.Remove(p); DestroyNow(p.Key); }
            }
            Time.time += Time.deltaTime;
            frameCount++;
        }

        internal static void Quit()
        {
            foreach (var b in Live()) Send(b, "OnApplicationQuit");
            quitRequested = true;
        }

        // tests: destroys every object and clears coroutines, queued input and time
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Keys.Clear();
            s_KeyThisFrame = null;
            Time.time = 0;
            frameCount = 0;
            quitRequested = false;
        }
    }
}

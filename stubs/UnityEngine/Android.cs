// Stand-in for Unity's Android bridge (a device stand-in): AndroidJavaClass / AndroidJavaObject call the C#
// objects that the host registered under a Java class name, by method name, through reflection. A class
// that was not registered throws, as on a device without it. AndroidJavaProxy keeps its interface name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> s_Registered = new Dictionary<string, object>();

        // the host's (or a test's) "Java side"
        public static void Register(string className, object handler) { s_Registered[className] = handler; }
        public static void ClearRegistered() { s_Registered.Clear(); }

        internal object m_Target;
        public string className { get; private set; }

        internal AndroidJavaObject(object target, string className) { m_Target = target; this.className = className; }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            object handler;
            if (!s_Registered.TryGetValue(className, out handler))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            m_Target = handler is Type t ? Activator.CreateInstance(t, args) : handler;
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (var m in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
            {
                // Picks the first public method with that name and argument count, ignoring
                // argument types, whereas Unity resolves a JNI signature from them.
                if (m.Name == methodName && m.GetParameters().Length == args.Length) return m.Invoke(m.IsStatic ? null : m_Target, args);
            }
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }

        static T Convert<T>(object value)
        {
            if (value == null || value is T) return (T)value;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value, value.GetType().Name);
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, args)); }
        /// <summary>
        /// CallStatic and GetStatic reach instance members as well as static ones, unlike Unity,
        /// which only reaches static Java members through them.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, args)); }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            var type = m_Target.GetType();
            var f = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
            if (f != null) return Convert<FieldType>(f.GetValue(f.IsStatic ? null : m_Target));
            var p = type.GetProperty(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
            if (p != null) return Convert<FieldType>(p.GetValue(p.GetMethod.IsStatic ? null : m_Target));
            throw new Exception("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }

        /// <summary>
        /// Releases nothing; Unity's Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}

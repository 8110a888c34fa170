// Stand-in for ToLua (namespace LuaInterface and the global LuaConst): the members that LuaManager and the
// game's helpers use, handing the Lua work to NLua (real Lua 5.4 through KeraLua).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class LuaConst
{
    public static string luaDir { get { return Application.dataPath + "/Lua"; } }
    public static string zbsDir = "";
    public static bool openLuaDebugger = false;
    public static bool loadFromBundle = false;
    public static bool enableLuaLooper = false;
}

namespace LuaInterface
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NoToLuaAttribute : Attribute
    {
        public NoToLuaAttribute() { }
    }

    public class LuaException : Exception
    {
        public LuaException(string message, Exception inner) : base(message, inner) { }
    }

    public abstract class LuaBaseRef : IDisposable
    {
        /// <summary>
        /// In ToLua, disposing a reference releases it from the Lua side; here the base does
        /// nothing, and only LuaFunction and LuaTable override it to dispose the NLua object they
        /// hold.
        /// </summary>
        public virtual void Dispose() { }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal readonly NLua.LuaFunction m_Func;
        internal LuaFunction(NLua.LuaFunction func) { m_Func = func; }

        public object[] Call(params object[] args)
        {
            try
            {
                object[] results = m_Func.Call(Array.ConvertAll(args ?? new object[0], LuaState.Unwrap));
                return results == null ? null : Array.ConvertAll(results, LuaState.Wrap);
            }
            catch (NLua.Exceptions.LuaException e) { throw new LuaException(e.Message, e); }
        }

        public void Call<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3) { Call(new object[] { arg1, arg2, arg3 }); }

        public override void Dispose() { m_Func.Dispose(); }
    }

    public class LuaTable : LuaBaseRef
    {
        internal readonly NLua.LuaTable m_Table;
        internal LuaTable(NLua.LuaTable table) { m_Table = table; }

        public object this[string key] { get { return LuaState.Wrap(m_Table[key]); } set { m_Table[key] = LuaState.Unwrap(value); } }

        public LuaFunction GetLuaFunction(string name) { return m_Table[name] is NLua.LuaFunction f ? new LuaFunction(f) : null; }

        public override void Dispose() { m_Table.Dispose(); }
    }

    public class LuaState : IDisposable
    {
        NLua.Lua m_Lua;

        public LuaState()
        {
            m_Lua = new NLua.Lua();
            m_Lua.State.Encoding = System.Text.Encoding.UTF8;
            m_Lua.LoadCLRPackage();
        }

        // ToLua's wraps read a Lua function argument as a LuaFunction or a delegate, a table as a LuaTable or an array:
        // NLua's member lookups for types and objects hand the methods that take one of those to Call below
        public void Start()
        {
            m_Lua.RegisterFunction("tolua_call", this, GetType().GetMethod("Call", BindingFlags.Instance | BindingFlags.NonPublic));
            m_Lua.RegisterFunction("tolua_converts", GetType().GetMethod("Converts", BindingFlags.Static | BindingFlags.NonPublic));
            m_Lua.DoString(@"local call, converts, reg = tolua_call, tolua_converts, debug.getregistry()
tolua_call, tolua_converts = nil, nil
local function wrap(index)
    return function(o, k)
        local v = index(o, k)
        if type(k) == 'string' and type(v) == 'userdata' and converts(o, k) then
            return function(...)
                local r, e = call(o, k, ...)
                if e then error(e, 2) end
                return r
            end
        end
        return v
    end
end
reg.luaNet_indexfunction = wrap(reg.luaNet_indexfunction)
reg.luaNet_class.__index = wrap(reg.luaNet_class.__index)", "LuaState.Start");
        }

        static IEnumerable<MethodInfo> Methods(object target, string name)
        {
            NLua.ProxyType type = target as NLua.ProxyType;
            BindingFlags flags = BindingFlags.Public | (type != null ? BindingFlags.Static : BindingFlags.Instance);
            return (type != null ? type.UnderlyingSystemType : target.GetType()).GetMethods(flags).Where(m => m.Name == name);
        }

        static bool Converts(object target, string name)
        {
            return Methods(target, name).Any(m => m.GetParameters().Any(p => p.ParameterType == typeof(LuaFunction)
                || p.ParameterType == typeof(LuaTable) || p.ParameterType.IsArray && !p.IsDefined(typeof(ParamArrayAttribute))));
        }

        // an error goes back to the Lua side, which raises it: a Lua error raised through .NET frames can abort the process
        object Call(object target, string name, out string error, params object[] args)
        {
            error = null;
            bool isStatic = target is NLua.ProxyType;
            if (!isStatic) args = args.Skip(1).ToArray();   // obj:Method(...) passes obj first
            foreach (MethodInfo method in Methods(target, name))
            {
                ParameterInfo[] ps = method.GetParameters();
                object[] values = new object[ps.Length];
                bool ok = args.Length <= ps.Length;
                for (int i = 0; ok && i < ps.Length; i++)
                {
                    ok = ToType(i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null, ps[i].ParameterType, out values[i]);
                }
                if (!ok) continue;
                try { return method.Invoke(isStatic ? null : target, values); }
                catch (TargetInvocationException e) { error = e.InnerException.Message; return null; }
            }
            error = "Invalid arguments to method: " + name;
            return null;
        }

        bool ToType(object value, Type type, out object result)
        {
            result = value;
            if (value == null || type.IsInstanceOfType(value)) return value != null || !type.IsValueType;
            if (value is NLua.LuaFunction f && type == typeof(LuaFunction)) result = new LuaFunction(f);
            else if (value is NLua.LuaFunction && typeof(Delegate).IsAssignableFrom(type))
            {
                m_Lua["tolua_arg"] = value;
                result = m_Lua.GetFunction(type, "tolua_arg");
                m_Lua["tolua_arg"] = null;
            }
            else if (value is NLua.LuaTable t && type == typeof(LuaTable)) result = new LuaTable(t);
            else if (value is NLua.LuaTable table && type.IsArray)
            {
                var items = new List<object>();
                for (long i = 1; table[i] != null; i++)
                {
                    if (!ToType(table[i], type.GetElementType(), out object item)) return false;
                    items.Add(item);
                }
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                Array.Copy(items.ToArray(), array, items.Count);
                result = array;
            }
            else if (value is IConvertible && (type.IsPrimitive || type.IsEnum)) result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            else return false;
            return true;
        }

        internal static object Wrap(object v)
        {
            if (v is NLua.LuaFunction f) return new LuaFunction(f);
            if (v is NLua.LuaTable t) return new LuaTable(t);
            return v;
        }

        internal static object Unwrap(object v)
        {
            if (v is LuaFunction f) return f.m_Func;
            if (v is LuaTable t) return t.m_Table;
            return v;
        }

        public object[] DoString(string chunk, string chunkName = "LuaState.DoString")
        {
            try { return m_Lua.DoString(chunk, chunkName); }
            catch (NLua.Exceptions.LuaException e) { throw new LuaException(e.Message, e); }
        }

        public object[] DoFile(string fileName)
        {
            string path = File.Exists(fileName) ? fileName : Path.Combine(LuaConst.luaDir, fileName);
            if (!File.Exists(path)) throw new LuaException("cannot open " + fileName, null);
            return DoString(File.ReadAllText(path), "@" + fileName);
        }

        // "a.b.c" walked table by table: a missing table gives null (NLua's own path lookup aborts on it)
        object Find(string fullPath)
        {
            string[] parts = fullPath.Split('.');
            object value = m_Lua[parts[0]];
            for (int i = 1; i < parts.Length; i++)
            {
                value = value is NLua.LuaTable t ? t[parts[i]] : null;
            }
            return value;
        }

        public LuaFunction GetFunction(string funcName)
        {
            return Find(funcName) is NLua.LuaFunction f ? new LuaFunction(f) : null;
        }

        public LuaTable GetTable(string tableName)
        {
            return Find(tableName) is NLua.LuaTable t ? new LuaTable(t) : null;
        }

        public object this[string fullPath] { get { return Wrap(Find(fullPath)); } set { m_Lua[fullPath] = Unwrap(value); } }

        public void Dispose()
        {
            if (m_Lua != null) m_Lua.Dispose();
            m_Lua = null;
        }
    }
}

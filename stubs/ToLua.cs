// Stand-in for ToLua (namespace LuaInterface and the global LuaConst): the members that LuaManager and the
// game's helpers use, handing the Lua work to NLua (real Lua 5.4 through KeraLua).
using System;
using System.IO;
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

        public void Start() { }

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

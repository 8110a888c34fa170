/*
 * Hosts one LuaState as a component. Create adds it to a root object, or replaces an existing one
 * when reload is set. Awake creates the state, and Start starts it, runs the entry script from a
 * bundle or from disk, and calls the global Main. Start then sends the finish event synchronously.
 * Each frame, Update calls the Lua Update function when the looper flag is on. Every call into Lua
 * goes through Run, so callers get null both for a missing function and for a failed call.
 */
using System;
using System.IO;
using AssetBundleBuilder;
using GameCore;
using LuaInterface;
using UnityEngine;

namespace Lua
{
    /// <summary>
    /// Lua 虚拟机：启动时执行入口脚本 Main.lua 及其 Main()，完成后发送 LUAMANAGER_LOAD_FINISH。
    /// </summary>
    public class LuaManager : MonoBehaviour
    {
        public static bool dumpStack = true;
        const string EntryScript = "Main.lua";

        static LuaManager s_Singleton;
        LuaState m_LuaState;

        public static LuaManager Singleton
        {
            get { return s_Singleton; }
        }

        /// <summary>
        /// With reload false an existing manager is kept and the call does nothing. With reload
        /// true, the old state is disposed at once, the old component is destroyed (Unity does this
        /// at frame end), and a new one is added. DisposeState nulls the state, so the old
        /// component's later OnDestroy disposes nothing twice, and its identity check leaves the
        /// new singleton in place.
        /// </summary>
        public static void Create(GameObject root, bool reload)
        {
            if (s_Singleton != null)
            {
                if (!reload)
                {
                    return;
                }
                s_Singleton.DisposeState();
                Destroy(s_Singleton);
            }
            // AddComponent runs Awake immediately, which also assigns s_Singleton; Start follows
            // before the component's first Update.
            s_Singleton = root.AddComponent<LuaManager>();
        }

        void Awake()
        {
            s_Singleton = this;
            m_LuaState = new LuaState();
        }

        void Start()
        {
            m_LuaState.Start();
            string entry = LoadEntryScript();
            // A missing entry script is only a warning. LUAMANAGER_LOAD_FINISH is still sent, so
            // listeners run even when no Lua code was loaded.
            if (entry == null)
            {
                Debug.LogWarning("LuaManager: no " + EntryScript + " found");
            }
            else
            {
                // The leading @ in the chunk name makes Lua report errors against the file name
                // Main.lua.
                Run(() => m_LuaState.DoString(entry, "@" + EntryScript));
                CallFunction("Main");
            }
            Debug.Log("LuaManager: Lua started");
            MsgDispatcher.SendMessage(GlobalEventType.LUAMANAGER_LOAD_FINISH);
        }

        string LoadEntryScript()
        {
            // Bundle mode loads the lua bundle synchronously and looks up Main.lua as a TextAsset;
            // disk mode reads it from LuaConst.luaDir. Both return null when nothing is found.
            if (LuaConst.loadFromBundle)
            {
                AssetBundle bundle = AssetBundleCacheManager.LoadAssetBundle("lua");
                TextAsset asset = bundle != null ? bundle.LoadAsset<TextAsset>(EntryScript) : null;
                return asset != null ? asset.text : null;
            }
            string path = Path.Combine(LuaConst.luaDir, EntryScript);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        void Update()
        {
            // A missing Lua Update function is skipped quietly, because CallFunction returns null.
            if (LuaConst.enableLuaLooper)
            {
                CallFunction("Update");
            }
        }

        void OnDestroy()
        {
            DisposeState();
            if (s_Singleton == this)
            {
                s_Singleton = null;
            }
        }

        void DisposeState()
        {
            if (m_LuaState != null)
            {
                m_LuaState.Dispose();
                m_LuaState = null;
            }
        }

        public void AddLuaReference(object reference)
        {
            // The object is stored in the Lua state under its runtime type's short name, so a
            // second object of the same type overwrites the first.
            m_LuaState[reference.GetType().Name] = reference;
        }

        /// <summary>
        /// 调用 Lua 函数（"Table.Func"），函数不存在时返回 null。
        /// </summary>
        public object[] CallFunction(string name, params object[] args)
        {
            // Returns null once the state has been disposed.
            if (m_LuaState == null)
            {
                return null;
            }
            LuaFunction func = m_LuaState.GetFunction(name);
            if (func == null)
            {
                return null;
            }
            return Run(() => func.Call(args));
        }

        /// <summary>
        /// 以 table 为第一个参数调用 table 的函数（table:func(...)）。
        /// </summary>
        public object[] CallTableFunction(string table, string func, params object[] args)
        {
            LuaTable t = m_LuaState != null ? m_LuaState.GetTable(table) : null;
            LuaFunction f = t != null ? t.GetLuaFunction(func) : null;
            if (f == null)
            {
                return null;
            }
            // Example: args (a, b) become (t, a, b), so the table arrives as self for a
            // colon-style Lua function.
            object[] all = new object[args.Length + 1];
            all[0] = t;
            args.CopyTo(all, 1);
            return Run(() => f.Call(all));
        }

        static object[] Run(Func<object[]> call)
        {
            try
            {
                return call();
            }
            catch (LuaException e)
            {
                // Only LuaException is caught; other exceptions propagate. dumpStack decides
                // whether the C# stack trace is appended to the logged message.
                Debug.LogError(dumpStack ? e.Message + "\n" + e.StackTrace : e.Message);
                return null;
            }
        }
    }
}

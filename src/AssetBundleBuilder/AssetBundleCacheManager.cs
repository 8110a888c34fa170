/*
 * Keeps every loaded asset bundle in a cache keyed by name, along with a dependency table filled
 * through SetDependencies. A load expands the name into all its recursive dependencies and loads
 * each of them, then the bundle itself. Each file is read from the writable folder when it exists
 * there and from the streaming folder otherwise. The coroutine variant first asks UpdateManager
 * which not-yet-loaded bundles need a download and fetches them, then does the same synchronous
 * load. Both path setters must run before any load, because every path is built from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UpdateSystem;

namespace AssetBundleBuilder
{
    /// <summary>
    /// 已加载的 assetbundle 与依赖关系：优先从可写目录读取，其次包内目录。
    /// </summary>
    public static class AssetBundleCacheManager
    {
        /// <summary>
        /// These prefixes are joined directly to the bundle name, so each must end with a folder
        /// separator.
        /// </summary>
        static string s_WritablePath = "";
        static string s_StreamingPath = "";
        static Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        static Dictionary<string, string[]> s_Dependencies = new Dictionary<string, string[]>();

        public static void SetAssetBundleWritablePath(string path)
        {
            s_WritablePath = path;
        }

        public static void SetAssetBundleStreamingPath(string path)
        {
            s_StreamingPath = path;
        }

        /// <summary>
        /// Unloads every cached bundle with Unload(false), so objects already taken from them stay
        /// alive, then empties the cache; the dependency table is kept.
        /// </summary>
        public static IEnumerator Initialize()
        {
            foreach (AssetBundle ab in s_Loaded.Values)
            {
                ab.Unload(false);
            }
            s_Loaded.Clear();
            yield return null;
        }

        public static void SetDependencies(string name, string[] dependencies)
        {
            s_Dependencies[name] = dependencies;
        }

        /// <summary>
        /// 所有（递归的）依赖，先依赖后自身之前的顺序，不含自身。
        /// </summary>
        public static List<string> GetAllDependencies(string name)
        {
            List<string> result = new List<string>();
            CollectDependencies(name, result, new HashSet<string>());
            result.Remove(name);
            return result;
        }

        /// <summary>
        /// A depth-first walk that adds a name only after its dependencies. Example: A needs B and
        /// C, and B needs C; C is added, then B, then A, giving C, B, A before GetAllDependencies
        /// drops A. The visiting set stops cycles: if A needs B and B needs A, the walk from B
        /// meets A again and returns, so the result is B.
        /// </summary>
        static void CollectDependencies(string name, List<string> result, HashSet<string> visiting)
        {
            string[] deps;
            if (!visiting.Add(name))
            {
                return;
            }
            if (s_Dependencies.TryGetValue(name, out deps))
            {
                foreach (string dep in deps)
                {
                    if (!result.Contains(dep) && dep != name)
                    {
                        CollectDependencies(dep, result, visiting);
                    }
                }
            }
            if (!result.Contains(name))
            {
                result.Add(name);
            }
        }

        static string GetAssetBundlePath(string name)
        {
            string writable = s_WritablePath + name;
            return File.Exists(writable) ? writable : s_StreamingPath + name;
        }

        /// <summary>
        /// 同步加载 assetbundle（依赖先加载）。
        /// </summary>
        public static AssetBundle LoadAssetBundle(string name)
        {
            // A dependency that fails to load is not checked here; the bundle itself is still
            // loaded.
            foreach (string dep in GetAllDependencies(name))
            {
                LoadSingle(dep);
            }
            return LoadSingle(name);
        }

        /// <summary>
        /// Returns the cached bundle if there is one. A missing file logs a warning and returns
        /// null. A null from LoadFromFile is not cached, so a later call tries again.
        /// </summary>
        static AssetBundle LoadSingle(string name)
        {
            AssetBundle ab;
            if (s_Loaded.TryGetValue(name, out ab))
            {
                return ab;
            }
            string path = GetAssetBundlePath(name);
            if (!File.Exists(path))
            {
                Debug.LogWarning("AssetBundleCacheManager: no assetbundle " + name);
                return null;
            }
            ab = AssetBundle.LoadFromFile(path);
            if (ab != null)
            {
                s_Loaded[name] = ab;
            }
            return ab;
        }

        /// <summary>
        /// 加载 assetbundle，需要更新的文件（自身或依赖）先下载。
        /// </summary>
        public static IEnumerator LoadAssetBundleAsync(string name, Action<AssetBundle> callback)
        {
            List<string> all = GetAllDependencies(name);
            all.Add(name);
            foreach (string ab in all)
            {
                eFileLocation location;
                AssetBundleInfo info;
                // Only bundles not yet in the cache are checked against the update lists. A failed
                // download is logged and the loop goes on, so the final load uses whatever file is
                // on disk.
                if (!s_Loaded.ContainsKey(ab) && UpdateManager.Instance.CheckDownload(ab, out location, out info))
                {
                    var req = AssetBundleWWWLoader.Download(info);
                    yield return req;
                    if (req.error != null)
                    {
                        Debug.LogError("AssetBundleCacheManager: download " + ab + " failed " + req.error);
                    }
                }
            }
            callback(LoadAssetBundle(name));
        }

        /// <summary>
        /// Bundles that AssetbundleProperty.IsAssetBundleStatic reports as static stay loaded;
        /// their dependencies are not unloaded here.
        /// </summary>
        public static void UnloadAssetBundle(string name)
        {
            AssetBundle ab;
            if (!AssetbundleProperty.IsAssetBundleStatic(name) && s_Loaded.TryGetValue(name, out ab))
            {
                ab.Unload(false);
                s_Loaded.Remove(name);
            }
        }
    }
}

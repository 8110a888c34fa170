/*
 * Keeps hidden, inactive instances grouped under pool names so they exist before they are needed.
 * Preload asks AssetLoader for an instance; when one arrives, it is parked under a shared root
 * object and recorded with its bundle and asset names. SetCache and ClearCache destroy recorded
 * instances and unload each one's bundle through AssetBundleCacheManager.
 */
using System.Collections.Generic;
using AssetBundleBuilder;
using UnityEngine;

namespace Loaders
{
    /// <summary>
    /// 按池名缓存的预加载实例（隐藏在 #AssetPool 下）。
    /// </summary>
    public static class AssetPoolLoader
    {
        class PoolEntry
        {
            public string assetBundleName;
            public string assetName;
            public GameObject instance;
        }

        static Dictionary<string, List<PoolEntry>> s_Pools = new Dictionary<string, List<PoolEntry>>();
        static GameObject s_Root;

        public static void Preload(string poolName, string assetBundle, string assetName)
        {
            AssetLoader.LoadAssetAsGameObject(null, assetBundle, assetName, true, 0, (args, go, assetRef) =>
            {
                if (go == null)
                {
                    return;
                }
                // The root is created on the first arrival and marked DontDestroyOnLoad, so pooled
                // instances survive scene changes.
                if (s_Root == null)
                {
                    s_Root = new GameObject("#AssetPool");
                    Object.DontDestroyOnLoad(s_Root);
                }
                // The instance is deactivated and reparented with worldPositionStays false.
                // Preloading the same asset twice gives two entries.
                go.SetActive(false);
                go.transform.SetParent(s_Root.transform, false);
                List<PoolEntry> pool;
                if (!s_Pools.TryGetValue(poolName, out pool))
                {
                    pool = new List<PoolEntry>();
                    s_Pools.Add(poolName, pool);
                }
                pool.Add(new PoolEntry { assetBundleName = assetBundle, assetName = assetName, instance = go });
            }, null, eABLoadPriority.eMid);
        }

        /// <summary>
        /// When flag is true, one more instance is preloaded. When false, every entry in the pool
        /// with that bundle and asset name is destroyed, and the bundle is unloaded once per entry.
        /// FindAll returns a copy, so removing from the pool inside the loop is allowed. An emptied
        /// pool keeps its dictionary key.
        /// </summary>
        public static void SetCache(string poolName, string assetBundleName, string assetName, bool flag)
        {
            if (flag)
            {
                Preload(poolName, assetBundleName, assetName);
                return;
            }
            List<PoolEntry> pool;
            if (s_Pools.TryGetValue(poolName, out pool))
            {
                foreach (PoolEntry entry in pool.FindAll(e => e.assetBundleName == assetBundleName && e.assetName == assetName))
                {
                    Object.Destroy(entry.instance);
                    AssetBundleCacheManager.UnloadAssetBundle(entry.assetBundleName);
                    pool.Remove(entry);
                }
            }
        }

        public static void ClearCache(string poolName)
        {
            List<PoolEntry> pool;
            if (s_Pools.TryGetValue(poolName, out pool))
            {
                foreach (PoolEntry entry in pool)
                {
                    Object.Destroy(entry.instance);
                    AssetBundleCacheManager.UnloadAssetBundle(entry.assetBundleName);
                }
                s_Pools.Remove(poolName);
            }
        }

        public static void ClearAllCache()
        {
            // The keys are copied first because ClearCache removes entries from s_Pools while the
            // loop runs.
            foreach (string poolName in new List<string>(s_Pools.Keys))
            {
                ClearCache(poolName);
            }
        }
    }
}

/*
 * Keeps a process-wide set of bundle names marked as static; marking a name twice has no further
 * effect because the set ignores duplicates.
 */
using System.Collections.Generic;

namespace AssetBundleBuilder
{
    /// <summary>
    /// 常驻的 assetbundle：清理缓存时不卸载。
    /// </summary>
    public static class AssetbundleProperty
    {
        static HashSet<string> s_StaticBundles = new HashSet<string>();

        public static void MarkAssetBundleStatic(string name)
        {
            s_StaticBundles.Add(name);
        }

        public static bool IsAssetBundleStatic(string name)
        {
            return s_StaticBundles.Contains(name);
        }
    }
}

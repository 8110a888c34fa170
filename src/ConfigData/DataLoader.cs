/*
 * Fills RawDataConfig's shared registry of tables from two sources, config and binary.
 * s_data_from_bundle chooses where they come from: TextAssets in assetbundles of those names, or
 * files in folders of those names under RawDataConfig.s_RootPath. Tables are keyed by name alone.
 * When LoadStartupBundles runs both sources, a binary table replaces a config table of the same
 * name.
 */
using System.IO;
using AssetBundleBuilder;
using UnityEngine;

namespace ConfigData
{
    /// <summary>
    /// 配置表加载："config" 与 "binary" 两个来源，data_from_bundle 时读 assetbundle，否则读 s_RootPath 下的目录。
    /// </summary>
    public class DataLoader : MonoBehaviour
    {
        public static bool s_data_from_bundle = true;

        public static void LoadStartupBundles()
        {
            LoadConfigBundle();
            LoadBinaryBundle();
        }

        public static void LoadConfigBundle()
        {
            Load("config");
        }

        public static void LoadBinaryBundle()
        {
            Load("binary");
        }

        static void Load(string source)
        {
            if (s_data_from_bundle)
            {
                AssetBundleCacheManager.UnloadAssetBundle(source);
                AssetBundle bundle = AssetBundleCacheManager.LoadAssetBundle(source);
                if (bundle == null)
                {
                    return;
                }
                foreach (TextAsset asset in bundle.LoadAllAssets<TextAsset>())
                {
                    // Bundle tables take their text now. The bundle name is kept for ReadAll, and
                    // the file path stays null.
                    Register(new RawDataConfig(asset.name, source, null) { text = asset.text });
                }
            }
            else
            {
                string folder = RawDataConfig.s_RootPath + source + "/";
                if (!Directory.Exists(folder))
                {
                    return;
                }
                foreach (string file in Directory.GetFiles(folder))
                {
                    // File tables are keyed by the file name without its extension, so
                    // binary/Item.json registers as Item.
                    RawDataConfig config = new RawDataConfig(Path.GetFileNameWithoutExtension(file), null, file);
                    config.ReadAll();
                    Register(config);
                }
            }
        }

        static void Register(RawDataConfig config)
        {
            // Assignment rather than Add, so a duplicate name overwrites the earlier table instead
            // of throwing.
            RawDataConfig.s_RawDataDictAll[config.name] = config;
        }
    }
}

/*
 * Holds one JSON config table by name, with its text taken from an assetbundle TextAsset or from a
 * file. Every registered table is kept in a static dictionary keyed by name. Read looks a table up
 * there and deserializes its text into the requested type on each call, so callers that need the
 * result again must cache it themselves.
 */
using System.Collections.Generic;
using System.IO;
using AssetBundleBuilder;
using Newtonsoft.Json;
using UnityEngine;

namespace ConfigData
{
    /// <summary>
    /// 一张配置表（JSON 文本），来自可写目录下的文件或 assetbundle 中的 TextAsset。
    /// </summary>
    public class RawDataConfig
    {
        public static string s_RootPath = "";
        public static Dictionary<string, RawDataConfig> s_RawDataDictAll = new Dictionary<string, RawDataConfig>();

        public string name;
        public string text;
        string m_Bundle;
        string m_FilePath;

        // bundle: 所在的 assetbundle；filePath: 表文件（不来自 bundle 时）
        public RawDataConfig(string name, string bundle, string filePath)
        {
            this.name = name;
            m_Bundle = bundle;
            m_FilePath = filePath;
        }

        public void ReadAll()
        {
            // A bundle table reloads by unloading and loading its bundle, then reading the asset
            // that has the table's name.
            if (m_Bundle != null)
            {
                AssetBundleCacheManager.UnloadAssetBundle(m_Bundle);
                AssetBundle bundle = AssetBundleCacheManager.LoadAssetBundle(m_Bundle);
                TextAsset asset = bundle != null ? bundle.LoadAsset<TextAsset>(name) : null;
                text = asset != null ? asset.text : null;
            }
            else
            {
                // A missing file leaves text null, which Read treats as no table.
                text = File.Exists(m_FilePath) ? File.ReadAllText(m_FilePath) : null;
            }
        }

        /// <summary>
        /// 按类型读取一张表，表不存在时返回 null。
        /// </summary>
        public static T Read<T>(string name) where T : class
        {
            RawDataConfig config;
            // Unknown names and empty text both give null instead of throwing.
            if (!s_RawDataDictAll.TryGetValue(name, out config) || string.IsNullOrEmpty(config.text))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<T>(config.text);
        }
    }
}

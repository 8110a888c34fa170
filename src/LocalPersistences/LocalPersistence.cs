/*
 * Singleton that holds string key/value pairs read from a JSON file under the writable path. Init
 * must run before LoadData, because LoadData reads the m_FilePath that Init sets.
 */
using System.Collections.Generic;
using System.IO;
using Common;
using Newtonsoft.Json;
using UnityCommon;

namespace LocalPersistences
{
    /// <summary>
    /// 本地持久化的键值数据（localPersistence.json）。
    /// </summary>
    public class LocalPersistence : Singleton<LocalPersistence>
    {
        string m_FilePath;
        Dictionary<string, string> m_Data = new Dictionary<string, string>();

        public void Init()
        {
            m_FilePath = GamePath.WritablePath + "localPersistence.json";
        }

        public void LoadData()
        {
            // A missing file, or a file whose JSON is null, gives an empty dictionary; malformed
            // JSON surfaces as the serializer's exception.
            m_Data = File.Exists(m_FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(m_FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }
    }
}

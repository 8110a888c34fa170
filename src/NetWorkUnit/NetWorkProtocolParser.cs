/*
 * Builds an id-to-name protocol table from a colon-separated file read through PropertiesReader,
 * and looks names up by id.
 */
using System.Collections.Generic;

namespace NetWorkUnit
{
    /// <summary>
    /// 协议表：每行 id:name。
    /// </summary>
    public class NetWorkProtocolParser
    {
        Dictionary<int, string> m_Protocols = new Dictionary<int, string>();

        public void Init()
        {
            // Init empties the table while Load only adds to it, so several files can be merged,
            // with later ids overriding earlier ones.
            m_Protocols.Clear();
        }

        public void Load(string filename)
        {
            PropertiesReader reader = PropertiesReader.LoadFormFile(filename, ':');
            if (reader == null)
            {
                UnityEngine.Debug.LogError("NetWorkProtocolParser: no protocol file " + filename);
                return;
            }
            foreach (var kv in reader.AllProperties)
            {
                int id;
                // Lines whose key is not an integer are skipped without any message.
                if (int.TryParse(kv.Key, out id))
                {
                    m_Protocols[id] = kv.Value;
                }
            }
        }

        public string GetName(int id)
        {
            string name;
            // Returns null for an unknown id.
            m_Protocols.TryGetValue(id, out name);
            return name;
        }
    }
}

// Stand-in for Unity's assets: AssetBundle (here a zip archive whose entries are its assets), TextAsset,
// Sprite and Texture2D (no pixels are kept: nothing is rendered).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
        public int width { get; private set; }
        public int height { get; private set; }
        public void SetPixels(Color[] colors) { }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, byte[]> m_Entries;
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            AssetBundle ab;
            if (s_Loaded.TryGetValue(full, out ab)) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            ab = new AssetBundle { name = Path.GetFileName(path), m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase) };
            using (var zip = ZipFile.OpenRead(full))
            {
                foreach (var e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using (var s = e.Open())
                    using (var ms = new MemoryStream())
                    {
                        s.CopyTo(ms);
                        ab.m_Entries[e.FullName] = ms.ToArray();
                    }
                }
            }
            ab.m_Path = full;
            s_Loaded[full] = ab;
            return ab;
        }

        string m_Path;

        byte[] Find(string assetName, out string entryName)
        {
            foreach (var kv in m_Entries)
            {
                if (string.Equals(kv.Key, assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(kv.Key), assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(kv.Key), assetName, StringComparison.OrdinalIgnoreCase))
                {
                    entryName = kv.Key;
                    return kv.Value;
                }
            }
            entryName = null;
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            string entry;
            byte[] data = Find(name, out entry);
            if (data == null) return null;
            return MakeAsset(entry, data, type);
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var list = new List<T>();
            // Turns every entry into T, whatever its kind, whereas Unity returns only the assets
            // of type T.
            foreach (var kv in m_Entries) list.Add((T)MakeAsset(kv.Key, kv.Value, typeof(T)));
            return list.ToArray();
        }

        static Object MakeAsset(string entry, byte[] data, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(entry);
            if (type == typeof(GameObject))
            {
                // a prefab: kept inactive so that it runs nothing; its instances are active
                var go = new GameObject(assetName) { m_Prefab = true };
                go.SetActive(false);
                return go;
            }
            if (type == typeof(Sprite)) return new Sprite { name = assetName };
            // Any type besides GameObject and Sprite yields a TextAsset holding the entry's bytes,
            // so LoadAsset<Texture2D> fails its cast where Unity would return the texture; the
            // Sprite carries no texture.
            return new TextAsset { name = assetName, m_Bytes = data };
        }

        /// <summary>
        /// The argument is ignored: loaded assets are never destroyed, unlike Unity when it is
        /// true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Path != null) s_Loaded.Remove(m_Path);
            m_Destroyed = true;
        }
    }
}

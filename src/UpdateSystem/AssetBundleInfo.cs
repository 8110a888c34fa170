/*
 * Describes downloadable asset bundles. Each bundle gets a record with path, version, checksum,
 * size and group. A list type holds these records plus a separate base bundle. A small
 * version/group pair is written to and read from a binary stream as two Int32 values.
 */
namespace UpdateSystem
{
    public class AssetBundleInfo : System.IComparable<AssetBundleInfo>
    {
        public string filePath; // cs url
        public int version; // 正整数，整个app的一个运营轨迹版本。
        public long crc;
        public long fileSize;
        public int group; // 分组，表示Assetbundle的优先级。
        public int svn;      // svn 依据提交的顺序，逐渐增加的全局版本号。

        /// <summary>
        /// Sorts by ascending group, then by descending version. Group 1 comes before group 2, and
        /// within one group version 7 comes before version 5.
        /// </summary>
        public int CompareTo(AssetBundleInfo info)
        {
            if (group - info.group != 0)
                return group - info.group;
            return info.version - version;
        }

        /// <summary>
        /// The path is joined by plain concatenation, so the writable bundle path and filePath have
        /// to meet with exactly one separator between them.
        /// </summary>
        public string GetWritePath()
        {
            return Common.GamePath.WritableAssetBundlePath + filePath;
        }

        public AssetBundleInfo CloneAssetBundleInfo()
        {
            // Copies every field into a new instance, so changing the clone's version or group
            // leaves the original untouched.
            return new AssetBundleInfo { filePath = filePath, version = version, crc = crc, fileSize = fileSize, group = group, svn = svn };
        }
    }

    public class AssetBundleInfoList
    {
        public int svn_version;
        public string prefix_res;  // 资源前缀 url http://****
        public AssetBundleInfo baseAb;
        public System.Collections.Generic.List<AssetBundleInfo> list;

        public AssetBundleInfoList()
        {
            list = new System.Collections.Generic.List<AssetBundleInfo>();
        }

        public void Clear()
        {
            baseAb = null;
            list.Clear();
        }
    }

    public struct FileAssetInfo
    {
        public int version;
        // ab1.group=4 ab2.group=5 ; ab2受ab1影响才需要下载 ；其他情况下：依赖库文件 group比实际文件组小，那么会导致ab1的依赖库没有更新
        public int group;
    
        /// <summary>
        /// Write and Read have to keep the same order: version first, then group, each as four
        /// bytes.
        /// </summary>
        public static void Write(FileAssetInfo input, System.IO.BinaryWriter bw)
        {
            bw.Write(input.version);
            bw.Write(input.group);
        }

        public static FileAssetInfo Read(System.IO.BinaryReader br)
        {
            int _version = br.ReadInt32();
            int _group = br.ReadInt32();
            return new FileAssetInfo { version = _version, group = _group };
        }
    }
}

/*
 * Starts an assetbundle download through the WWWLoader singleton, tagged with the Download message
 * type. Whether the CRC is checked follows the static IsCheckCRC flag.
 */
using UpdateSystem;

namespace AssetBundleBuilder
{
    /// <summary>
    /// 加载时发现需要更新的 assetbundle，先通过 WWWLoader 下载。
    /// </summary>
    public static class AssetBundleWWWLoader
    {
        public static bool IsCheckCRC = true;

        public static void Initialize()
        {
        }

        public static WWWLoader.WWWLoaderAssetbundleRequest Download(AssetBundleInfo info)
        {
            return WWWLoader.Instance.StartDownloadAssetbundle(info, (sbyte)eMsgType.Download, IsCheckCRC);
        }
    }
}

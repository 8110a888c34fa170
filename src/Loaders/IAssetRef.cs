/*
 * Defines a read-only view of a loaded asset and its bundle name, plus a settable class that
 * AssetLoader fills in.
 */
namespace Loaders
{
    /// <summary>
    /// 加载到的资源与它所在的 assetbundle。
    /// </summary>
    public interface IAssetRef
    {
        string AssetBundleName { get; }
        UnityEngine.Object Asset { get; }
    }

    public class AssetRef : IAssetRef
    {
        public string AssetBundleName { get; set; }
        public UnityEngine.Object Asset { get; set; }
    }
}

/*
 * An Image that sets its sprite to the named asset from the icon assetbundle, and clears the
 * sprite when the bundle cannot be loaded.
 */
using AssetBundleBuilder;
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    public class CSGUIImage : Image
    {
        const string IconBundle = "icon";

        public void SetIcon(string iconName)
        {
            AssetBundle bundle = AssetBundleCacheManager.LoadAssetBundle(IconBundle);
            sprite = bundle != null ? bundle.LoadAsset<Sprite>(iconName) : null;
        }
    }
}

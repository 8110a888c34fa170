/*
 * Loads an asset from an asset bundle asynchronously by running a coroutine on WWWLoader's
 * instance. It reports back through a callback that receives the caller's extra arguments, the
 * asset, and a reference that records its bundle. LoadAssetAsGameObject wraps that callback so the
 * caller gets an instantiated copy of the prefab instead of the prefab itself.
 */
using System;
using System.Collections;
using AssetBundleBuilder;
using UnityEngine;
using UpdateSystem;

namespace Loaders
{
    public static class AssetLoader
    {
        public static void LoadAsset<T>(object owner, string assetBundleName, string assetName, bool sync, int priority, Action<object[], T, IAssetRef> callback, object extra, eABLoadPriority loadPriority) where T : UnityEngine.Object
        {
            // extra reaches the callback only if it is an object[]; any other value arrives as
            // null because of the as cast.
            WWWLoader.Instance.StartCoroutine(DoLoad<T>(assetBundleName, assetName, callback, extra as object[]));
        }

        public static void LoadAssetAsGameObject(object owner, string assetBundleName, string assetName, bool sync, int priority, Action<object[], GameObject, IAssetRef> callback, object extra, eABLoadPriority loadPriority)
        {
            LoadAsset<GameObject>(owner, assetBundleName, assetName, sync, priority, (args, prefab, assetRef) =>
            {
                // On failure the callback gets null for both the instance and the reference; on
                // success the caller owns the instantiated copy.
                callback(args, prefab != null ? UnityEngine.Object.Instantiate(prefab) : null, assetRef);
            }, extra, loadPriority);
        }

        static IEnumerator DoLoad<T>(string assetBundleName, string assetName, Action<object[], T, IAssetRef> callback, object[] args) where T : UnityEngine.Object
        {
            AssetBundle bundle = null;
            // The coroutine waits for the bundle; the lambda captures it, and bundle stays null
            // unless the callback supplies one.
            yield return AssetBundleCacheManager.LoadAssetBundleAsync(assetBundleName, ab => bundle = ab);
            T asset = bundle != null ? bundle.LoadAsset<T>(assetName) : null;
            // A missing bundle and a missing asset both end here: an error is logged and the
            // callback still fires with nulls, so callers hear back on failure too.
            if (asset == null)
            {
                Debug.LogErrorFormat("AssetLoader: {0} not found in {1}", assetName, assetBundleName);
                callback(args, null, null);
                yield break;
            }
            callback(args, asset, new AssetRef { AssetBundleName = assetBundleName, Asset = asset });
        }
    }
}

/*
 * A component that only holds a reference to a CachedAssetGroupDynamic component.
 */
using UnityEngine;

namespace PoolSystem
{
    public class AssetCacheManager : MonoBehaviour
    {
        public CachedAssetGroupDynamic m_CachedAssetGroupDynamic;
    }
}

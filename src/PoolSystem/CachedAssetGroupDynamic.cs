/*
 * Declares CachedAssetGroupDynamic as an empty MonoBehaviour with no members.
 */
using UnityEngine;

namespace PoolSystem
{
    public class CachedAssetGroupDynamic : MonoBehaviour
    {
    }
}

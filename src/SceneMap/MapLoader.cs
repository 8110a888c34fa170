/*
 * Declares MapLoader with only a static EnableLog flag, off by default.
 */
using UnityEngine;

namespace SceneMap
{
    public class MapLoader : MonoBehaviour
    {
        public static bool EnableLog = false;
    }
}

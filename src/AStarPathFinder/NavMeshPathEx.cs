/*
 * Pairs a NavMeshPath with the index of the corner reached; ResetPath rewinds only that index to
 * 0.
 */
using UnityEngine.AI;

namespace AStarPathFinder
{
    /// <summary>
    /// 带行走进度的 navmesh 路径。
    /// </summary>
    public class NavMeshPathEx
    {
        public NavMeshPath Path = new NavMeshPath();
        public int CurrentCorner;

        public void ResetPath()
        {
            CurrentCorner = 0;
        }
    }
}

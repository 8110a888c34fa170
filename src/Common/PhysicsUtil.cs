/*
 * Puts positions onto the grid's ground height and tests straight lines across the current scene's
 * grid, both through GridMap.
 */
using AStarPathFinder;
using UnityEngine;

namespace Common
{
    public static class PhysicsUtil
    {
        public static Vector3 GetTerrainPosition(Vector3 pos)
        {
            // DetectGround overwrites this value, so the result's y is the grid height or 0, not
            // pos.y.
            float height = pos.y;
            GridMap.Instance.DetectGround(pos.x, pos.z, ref height);
            return new Vector3(pos.x, height, pos.z);
        }

        /// <summary>
        /// 沿线段每隔 step（占线段长度的比例）采样格子；全部可走时 result = end，
        /// 否则 result 为最后一个可走的采样点再往回退 margin（比例）。
        /// </summary>
        public static bool IsTwoPointConnected(Vector3 start, Vector3 end, out Vector3 result, float step, float margin)
        {
            GridMap grid = GridMap.Instance;
            float lastWalkable = 0;
            // The start point itself is never sampled. The half-step slack lets floating-point
            // sums that land just past 1 still sample the end, and the last sample is clamped to
            // 1. With step 0.25, the samples are 0.25, 0.5, 0.75 and 1.
            for (float t = step; t < 1f + step * 0.5f; t += step)
            {
                float s = Mathf.Min(t, 1f);
                if (!grid.CanMove(grid.CurrentScene, Vector3.Lerp(start, end, s)))
                {
                    // For example, with step 0.25 and margin 0.1, a block at 0.75 puts the result
                    // at 0.4 of the way. A block at the first sample gives start.
                    result = Vector3.Lerp(start, end, Mathf.Max(0, lastWalkable - margin));
                    return false;
                }
                lastWalkable = s;
            }
            result = end;
            return true;
        }
    }
}

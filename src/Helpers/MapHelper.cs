/*
 * Static map queries for gameplay and Lua, drawing on two sources: Unity's NavMesh and the
 * AStarPathFinder GridMap singleton, plus pass-throughs to MapManager, SceneLoader and
 * TeleportModel. NavMesh queries sample all areas, and the x/z overloads first lift the point onto
 * the terrain through PhysicsUtil. The path checks share one static NavMeshPath, so
 * GetPathWithLength reads the corners that HasPath has just written, and such calls must not
 * interleave.
 */
using System.IO;
using SceneMap;
using GameState;
using Common;

using UnityEngine;
using UnityEngine.AI;
using AStarPathFinder;
using UnityEngine.SceneManagement;

namespace Helpers
{
    public static class MapHelper
    {
        /// <summary>
        /// Reused by HasPath so no path is allocated per query; it holds the result of the most
        /// recent HasPath call.
        /// </summary>
        private static NavMeshPath sNavMeshPathForTest = new NavMeshPath();

        /// <summary>
        /// Tests whether a straight move of the given length along forward stays connected, and
        /// returns the reached point in result.
        /// </summary>
        public static bool GridPathOnDirection(Vector3 pos, Vector3 forward, float length, out Vector3 result)
        {
            Vector3 endPos = pos + forward * length;
            return PhysicsUtil.IsTwoPointConnected(pos, endPos, out result, 0.02f, 0.05f);
        }

        /// <summary>
        /// True when a NavMesh point lies within maxDistance of vec3.
        /// </summary>
        public static bool CanMove(Vector3 vec3, float maxDistance = 0.25f)
        {
            NavMeshHit hit;
            return NavMesh.SamplePosition(vec3, out hit, maxDistance, NavMesh.AllAreas);
        }

        public static bool CanMove(string sceneName, Vector3 vec3)
        {
            return AStarPathFinder.GridMap.Instance.CanMove(sceneName, vec3);
        }

        public static void ClearSceneGridData()
        {
            UnityCommon.Singleton<SceneGridConfig>.Instance().Clear();
        }

        /// <summary>
        /// y is replaced by the terrain height at (x, z) before sampling.
        /// </summary>
        public static bool CanMove(float x, float z, float maxDistance = 0.25f)
        {
            NavMeshHit hit;
            Vector3 vec3 = new Vector3(x, 0, z);
            vec3 = PhysicsUtil.GetTerrainPosition(vec3);
            return NavMesh.SamplePosition(vec3, out hit, maxDistance, NavMesh.AllAreas);
        }

        /// <summary>
        /// Coordinates are truncated toward zero to grid indices, so 2.7 becomes 2 and -0.5 becomes
        /// 0; only the success of the height lookup is returned.
        /// </summary>
        public static bool CanMoveByGridMap(float x, float z)
        {
            float height;
            return AStarPathFinder.GridMap.Instance.GetNodeHeight((int)x, (int)z, out height);
        }

        public static int GetAreaId(Vector3 vec3)
        {
            return AStarPathFinder.GridMap.Instance.GetAstarGridArea(vec3);
        }

        public static int GetAreaIDWithIndex(int x, int z)
        {
        	return AStarPathFinder.GridMap.Instance.GetAStarGridArea(x, z);
        }

        /// <summary>
        /// Grid indices come back as a Vector2, with the x index in x and the z index in y.
        /// </summary>
        public static Vector2 GetIndexPosByPos(Vector3 pos)
        {
            int x, z;
            AStarPathFinder.GridMap.Instance.transVector3ToIndex(pos, out x, out z);

            return new Vector2(x, z);
        }

        /// <summary>
        /// On success vec3 is moved to the nearest NavMesh point; on failure it is left unchanged.
        /// </summary>
        public static bool SampleCanMove(ref Vector3 vec3, float maxDistance = 1f)
        {
            NavMeshHit hit;
            bool result = NavMesh.SamplePosition(vec3, out hit, maxDistance, NavMesh.AllAreas);
            if (result)
            {
                vec3 = hit.position;
                return true;
            }
            return false;
        }

        /// <summary>
        /// With away set, src is pushed away from dst; otherwise it is pulled toward dst, in the
        /// horizontal plane only. Example: src (0,0,0), dst (3,5,4), pull, length 2: dir (3,0,4)
        /// normalizes to (0.6,0,0.8), so the end point tested is (1.2,0,1.6). If src and dst share
        /// x and z, the direction is zero and the end point equals src.
        /// </summary>
        public static bool PushOrPullPosition(Vector3 src, Vector3 dst, float length, bool away, out Vector3 result)
        {
            var dir = Vector3.zero;
            if (away)
            {
                dir = src - dst;
            }
            else
            {
                dir = dst - src;
            }
            dir.y = 0;

            return GridPathOnDirection(src, dir.normalized, length, out result);
        }

        /**静态方法**/
        /// <summary>
        /// 判断navmesh是否有连通路径
        /// </summary>
        public static bool HasPath(Vector3 startPosition, Vector3 endPosition)
        {
            bool result = NavMesh.CalculatePath(startPosition, endPosition, NavMesh.AllAreas, sNavMeshPathForTest);
            // Partial and invalid paths count as no path, so only a complete path passes.
            bool isPartial = (sNavMeshPathForTest.status == NavMeshPathStatus.PathPartial || sNavMeshPathForTest.status == NavMeshPathStatus.PathInvalid) ? false : true;
            return result && isPartial;
        }

        public static bool HasPath2D(float sx, float sz, float tx, float tz)
        {
            var startPosition = new Vector3(sx, 0, sz);
            var endPosition = new Vector3(tx, 0, tz);

            startPosition = PhysicsUtil.GetTerrainPosition(startPosition);
            endPosition = PhysicsUtil.GetTerrainPosition(endPosition);

            return HasPath(startPosition, endPosition);
        }

        /// <summary>
        /// Returns the horizontal length summed over the path corners, measured from the
        /// terrain-lifted start, or -1 when there is no complete path. Example: corners at (0,0),
        /// (3,4) and (3,10) in x and z give 0 + 5 + 6 = 11.
        /// </summary>
        public static float GetPathWithLength(Vector3 startPosition, Vector3 endPosition)
        {
            startPosition = PhysicsUtil.GetTerrainPosition(startPosition);
            endPosition = PhysicsUtil.GetTerrainPosition(endPosition);

            bool result = HasPath(startPosition, endPosition);
            if (result)
            {
                // Valid only because HasPath has just filled the shared path.
                Vector3[] corners = sNavMeshPathForTest.corners;
                float length = 0;
                float lastx = startPosition.x;
                float lastz = startPosition.z;
                for (int i =0 ; i < corners.Length;++i)
                {
                    Vector3 vec = corners[i];
                    float dx = vec.x - lastx;
                    float dz = vec.z - lastz;
                    length += Mathf.Sqrt(dx * dx + dz * dz);
                    lastx = vec.x;
                    lastz = vec.z;
                }
                return length;
            }
            return -1;
        }
        
        public static bool CheckSameArea(Vector3 startPosition, Vector3 endPosition)
        {
            GridMap gridMap = GridMap.Instance;
            return gridMap.CheckSameArea(startPosition, endPosition);
        }
        /// <summary>
        /// 查找路径
        /// </summary>
        public static bool FindPath(Vector3 src, Vector3 target, NavMeshPathEx path)
        {
            // Returns CalculatePath's own result, which is also true for a partial path, unlike
            // HasPath.
            bool result = NavMesh.CalculatePath(src, target, NavMesh.AllAreas, path.Path);
            path.ResetPath();
            return result;
        }

        public static void LoadScenceAndAddtion(string assetBundleName, string scenename, bool active)
        {
            // Loads additively, keeping the scenes that are already loaded.
            UnityCommon.SharedSingletonBehaviour<SceneMap.SceneLoader>.Instance.LoadScene(assetBundleName, scenename, active, LoadSceneMode.Additive, "e");
        }
        public static void UnLoadScene(string sceneName)
        {
            UnityCommon.SharedSingletonBehaviour<SceneMap.SceneLoader>.Instance.UnLoadScene(sceneName);
        }


        public static void UsingHeightMap(bool flag)
        {
            AStarPathFinder.GridMap.Instance.UsingHeightMap = flag;
        }

        /// <summary>
        /// Ties the grid height map to the scene's awake state: true wakes the scene, false puts it
        /// to sleep.
        /// </summary>
        public static void SetRealWorldActive(bool flag)
        {
            AStarPathFinder.GridMap.Instance.UsingHeightMap = flag;
            if(flag)
            {
                SceneMap.MapManager.Instance.SetSceneAwake(true);
            }
            else
            {
                SceneMap.MapManager.Instance.SetSceneSleep(true);
            }
        }

        /// <summary>
        /// 切转镜头视野
        /// </summary>
        public static void EnableMapCamera(bool value)
        {
            SceneMap.MapManager.Instance.EnableMapCamera(value);
        }

        /// <summary>
        /// 出口激活
        /// </summary>
        public static void ActiveEventTrigger(int id)
        {
            SceneMap.MapManager.Instance.ActiveEventTrigger(id);
        }
        /// <summary>
        /// 出口禁用
        /// </summary>
        public static void DisactiveEventTrigger(int id)
        {
            SceneMap.MapManager.Instance.DisactiveEventTrigger(id);
        }

        public static void InitTeleports(int sceneid)
        {
            SceneMap.MapManager.Instance.InitTeleports(sceneid);
        }
        public static int[] FindTeleport(int currentSceneID, int targetSceneID, int targetX, int targetY)
        {
            return UnityCommon.Singleton<TeleportModel>.Instance().FindTeleport(currentSceneID, targetSceneID, targetX, targetY);
        }

        /// <summary>
        /// Returns the absolute difference between the ground heights at the two points, minus
        /// height. Example: grounds at 2 and 5 with height 1 give 2, so a positive result means the
        /// difference exceeds height.
        /// </summary>
        public static float DifferHeight(float x0, float y0, float x1, float y1, float height)
        {
            float start = 0f, end = 0f;
            GridMap.Instance.DetectGround(x0, y0, ref start);
            GridMap.Instance.DetectGround(x1, y1, ref end);
            return Mathf.Abs(start - end) - height;
        }


        public static void ShowSelectiveObstacle(int type, int value)
        {
            SceneMap.MapManager.Instance.ShowSelectiveObstacle(type, value);
        }
        public static void HideSelectiveObstacle(int type, int value)
        {
            SceneMap.MapManager.Instance.HideSelectiveObstacle(type, value);
        }
    }
}

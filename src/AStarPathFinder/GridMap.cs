/*
 * Answers grid queries for a scene: whether a world position is walkable, which connected area a
 * cell lies in, and the height stored for it. Most methods work on the scene named by
 * CurrentScene, fetching its grid from the SceneGridConfig singleton on each call; CanMove takes
 * the scene name as an argument instead. World positions become cell indices through the shared
 * ToIndex. Area and height lookups go through SceneGrid.IsWalkable, so a missing grid, an
 * out-of-range cell or a blocked cell reads as false, area 0 or height 0.
 */
using UnityCommon;
using UnityEngine;

namespace AStarPathFinder
{
    /// <summary>
    /// 当前场景的格子查询（可走、区域、高度）。
    /// </summary>
    public class GridMap
    {
        public static GridMap Instance
        {
            get { return Singleton<GridMap>.Instance(); }
        }

        public string CurrentScene;
        public bool UsingHeightMap { get; set; }

        SceneGridConfig.SceneGrid CurrentGrid
        {
            get { return Singleton<SceneGridConfig>.Instance().GetGrid(CurrentScene); }
        }

        /// <summary>
        /// The cell index is floor((pos - origin) / cellSize) on x and z. For example, origin 10,
        /// cellSize 2 and pos.x 13.5 give floor(1.75) = 1. Positions before the origin give
        /// negative indices, which IsWalkable rejects.
        /// </summary>
        static void ToIndex(SceneGridConfig.SceneGrid grid, Vector3 pos, out int x, out int z)
        {
            x = Mathf.FloorToInt((pos.x - grid.originX) / grid.cellSize);
            z = Mathf.FloorToInt((pos.z - grid.originZ) / grid.cellSize);
        }

        public bool CanMove(string sceneName, Vector3 pos)
        {
            SceneGridConfig.SceneGrid grid = Singleton<SceneGridConfig>.Instance().GetGrid(sceneName);
            if (grid == null)
            {
                return false;
            }
            int x, z;
            ToIndex(grid, pos, out x, out z);
            return grid.IsWalkable(x, z);
        }

        /// <summary>
        /// Returns false with height 0 for a missing grid or for a blocked or out-of-range cell. A
        /// walkable cell with no heights array returns true with height 0.
        /// </summary>
        public bool GetNodeHeight(int x, int z, out float height)
        {
            SceneGridConfig.SceneGrid grid = CurrentGrid;
            height = 0;
            if (grid == null || !grid.IsWalkable(x, z))
            {
                return false;
            }
            if (grid.heights != null)
            {
                height = grid.heights[z * grid.width + x];
            }
            return true;
        }

        public void transVector3ToIndex(Vector3 pos, out int x, out int z)
        {
            SceneGridConfig.SceneGrid grid = CurrentGrid;
            // -1 marks that there is no grid. IsWalkable treats -1 as out of range, so later
            // lookups fail instead of indexing the arrays.
            x = z = -1;
            if (grid != null)
            {
                ToIndex(grid, pos, out x, out z);
            }
        }

        public int GetAstarGridArea(Vector3 pos)
        {
            int x, z;
            transVector3ToIndex(pos, out x, out z);
            return GetAStarGridArea(x, z);
        }

        public int GetAStarGridArea(int x, int z)
        {
            SceneGridConfig.SceneGrid grid = CurrentGrid;
            if (grid == null || !grid.IsWalkable(x, z))
            {
                return 0;
            }
            // areas is filled by BuildAreas when the grid is loaded, using the same row-major
            // index z * width + x as cells.
            return grid.areas[z * grid.width + x];
        }

        public bool CheckSameArea(Vector3 start, Vector3 end)
        {
            int area = GetAstarGridArea(start);
            // Area 0 means blocked or no grid, so two blocked points never count as the same area.
            return area != 0 && area == GetAstarGridArea(end);
        }

        public void DetectGround(float x, float z, ref float height)
        {
            // height is overwritten although it is passed by ref, so the caller's value is
            // dropped. It becomes 0 when the height map is off or the cell is not walkable.
            height = 0;
            if (!UsingHeightMap)
            {
                return;
            }
            int ix, iz;
            transVector3ToIndex(new Vector3(x, 0, z), out ix, out iz);
            GetNodeHeight(ix, iz, out height);
        }
    }
}

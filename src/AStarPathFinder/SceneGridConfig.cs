/*
 * Holds per-scene walkability grids read from the config table SceneGrid_{scene}. Each grid is
 * loaded on first request and cached by scene name. After a grid is deserialized, BuildAreas
 * labels its connected walkable regions, so GridMap can compare areas without searching for a
 * path.
 */
using System.Collections.Generic;
using ConfigData;

namespace AStarPathFinder
{
    /// <summary>
    /// 场景格子数据，来自配置表 SceneGrid_{scene}。
    /// </summary>
    public class SceneGridConfig
    {
        public class SceneGrid
        {
            public float originX;
            public float originZ;
            public float cellSize = 1f;
            public int width;
            public int height;
            public int[] cells;      // 0 阻挡 / 1 可走，按行
            public float[] heights;  // 可选
            public int[] areas;      // 连通区域编号，阻挡为 0

            public bool IsWalkable(int x, int z)
            {
                return x >= 0 && z >= 0 && x < width && z < height && cells[z * width + x] != 0;
            }

            /// <summary>
            /// Flood-fills 4-connected walkable cells using an explicit stack, numbering regions 1,
            /// 2, 3 in scan order; blocked cells keep 0. For example, a 3x1 row of cells 1,0,1
            /// gives areas 1,0,2. Cells are marked when they are pushed, so no cell is pushed
            /// twice.
            /// </summary>
            public void BuildAreas()
            {
                areas = new int[width * height];
                int area = 0;
                Stack<int> stack = new Stack<int>();
                for (int start = 0; start < areas.Length; start++)
                {
                    if (cells[start] == 0 || areas[start] != 0)
                    {
                        continue;
                    }
                    area++;
                    areas[start] = area;
                    stack.Push(start);
                    while (stack.Count > 0)
                    {
                        int i = stack.Pop();
                        // Recovers coordinates from the row-major index: with width 4, index 9 is
                        // x 1, z 2.
                        int x = i % width, z = i / width;
                        int[,] next = { { x + 1, z }, { x - 1, z }, { x, z + 1 }, { x, z - 1 } };
                        for (int n = 0; n < 4; n++)
                        {
                            int nx = next[n, 0], nz = next[n, 1];
                            // IsWalkable does the bounds check, so neighbours past an edge are
                            // skipped instead of wrapping onto the next row.
                            if (IsWalkable(nx, nz) && areas[nz * width + nx] == 0)
                            {
                                areas[nz * width + nx] = area;
                                stack.Push(nz * width + nx);
                            }
                        }
                    }
                }
            }
        }

        Dictionary<string, SceneGrid> m_Grids = new Dictionary<string, SceneGrid>();

        public SceneGrid GetGrid(string sceneName)
        {
            SceneGrid grid;
            // A null name returns before the dictionary lookup, which would throw on a null key.
            if (sceneName == null)
            {
                return null;
            }
            if (!m_Grids.TryGetValue(sceneName, out grid))
            {
                grid = RawDataConfig.Read<SceneGrid>("SceneGrid_" + sceneName);
                if (grid != null)
                {
                    grid.BuildAreas();
                }
                // A missing table caches null as well, so later calls skip the read until Clear
                // empties the cache.
                m_Grids[sceneName] = grid;
            }
            return grid;
        }

        public void Clear()
        {
            m_Grids.Clear();
        }
    }
}

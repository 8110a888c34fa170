/*
 * Reads the Teleport table, or an empty list if it is absent, and works out where to walk in the
 * current scene to reach another scene. FindTeleport returns two numbers or none. It gives the
 * target coordinates when the player is already in the target scene. Otherwise it gives the
 * position of the first teleport on a route with the fewest hops, or an empty array when no route
 * exists.
 */
using System.Collections.Generic;
using ConfigData;

namespace SceneMap
{
    /// <summary>
    /// 传送点表 Teleport：寻找跨场景路线上，当前场景要走向的传送点。
    /// </summary>
    public class TeleportModel
    {
        public class Teleport
        {
            public int id;
            public int sceneId;
            public int x;
            public int y;
            public int targetSceneId;
            public int targetX;
            public int targetY;
        }

        public List<Teleport> GetTeleports()
        {
            return RawDataConfig.Read<List<Teleport>>("Teleport") ?? new List<Teleport>();
        }

        public int[] FindTeleport(int currentSceneID, int targetSceneID, int targetX, int targetY)
        {
            if (currentSceneID == targetSceneID)
            {
                return new int[] { targetX, targetY };
            }
            List<Teleport> teleports = GetTeleports();
            // 按跳数广度优先，记下每个场景是从当前场景的哪个传送点出发到达的
            Dictionary<int, Teleport> firstHop = new Dictionary<int, Teleport>();
            Queue<int> queue = new Queue<int>();
            HashSet<int> visited = new HashSet<int> { currentSceneID };
            queue.Enqueue(currentSceneID);
            while (queue.Count > 0)
            {
                int scene = queue.Dequeue();
                foreach (Teleport t in teleports)
                {
                    // Teleports into scenes already visited are skipped, which also stops cycles;
                    // among routes of equal length, table order decides.
                    if (t.sceneId != scene || visited.Contains(t.targetSceneId))
                    {
                        continue;
                    }
                    // hop is the current scene's teleport that starts this route: a teleport out
                    // of the start scene is its own hop, and deeper ones inherit the hop stored
                    // for their scene.
                    Teleport hop = scene == currentSceneID ? t : firstHop[scene];
                    // The target is checked before its scene is marked visited, so the first
                    // teleport found into it ends the search. Example: with A→B and B→C, start A
                    // and target C, B is queued with hop A→B; then B→C matches and the x, y of A→B
                    // are returned.
                    if (t.targetSceneId == targetSceneID)
                    {
                        return new int[] { hop.x, hop.y };
                    }
                    visited.Add(t.targetSceneId);
                    firstHop[t.targetSceneId] = hop;
                    queue.Enqueue(t.targetSceneId);
                }
            }
            return new int[0];
        }
    }
}

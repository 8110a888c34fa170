// Stand-in for UnityEngine.AI: a flat navmesh covering the plane y = 0 (no obstacles).
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool ok = Mathf.Abs(sourcePosition.y) <= maxDistance;
            hit = new NavMeshHit { position = ok ? new Vector3(sourcePosition.x, 0, sourcePosition.z) : Vector3.zero };
            return ok;
        }

        // an end further from the mesh than the default agent's height can't be placed on it: no path
        const float AgentHeight = 2f;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            NavMeshHit start, end;
            bool placed = SamplePosition(sourcePosition, out start, AgentHeight, areaMask) & SamplePosition(targetPosition, out end, AgentHeight, areaMask);
            path.corners = placed ? new[] { start.position, end.position } : new Vector3[0];
            path.status = placed ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return placed;
        }
    }
}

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

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { new Vector3(sourcePosition.x, 0, sourcePosition.z), new Vector3(targetPosition.x, 0, targetPosition.z) };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }
}

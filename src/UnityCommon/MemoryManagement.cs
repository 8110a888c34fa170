/*
 * Exposes one shared MemoryManagement object, created on first access through Singleton.
 */
namespace UnityCommon
{
    public class MemoryManagement
    {
        public static MemoryManagement Instance
        {
            get { return Singleton<MemoryManagement>.Instance(); }
        }
    }
}

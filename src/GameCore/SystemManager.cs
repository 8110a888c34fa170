/*
 * Exposes SystemManager through the shared Singleton accessor; its Init has an empty body.
 */
namespace GameCore
{
    public class SystemManager
    {
        public static SystemManager Instance
        {
            get { return UnityCommon.Singleton<SystemManager>.Instance(); }
        }

        public void Init()
        {
        }
    }
}

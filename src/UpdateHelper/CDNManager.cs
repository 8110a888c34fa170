/*
 * Singleton component that advances its UnCompressManager once per frame; getInstance returns it,
 * creating a persistent GameObject if none exists.
 */
using CompressHelper;
using UnityCommon;

namespace UpdateHelper
{
    public class CDNManager : SharedSingletonBehaviour<CDNManager>
    {
        public UnCompressManager UncompressMgr = new UnCompressManager();

        public static CDNManager getInstance()
        {
            return Instance;
        }

        void Update()
        {
            UncompressMgr.Update();
        }
    }
}

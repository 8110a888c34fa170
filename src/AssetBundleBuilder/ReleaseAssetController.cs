/*
 * Holds a single static switch, supportToastLog, which is off by default.
 */
namespace AssetBundleBuilder
{
    public class ReleaseAssetController
    {
        public static bool supportToastLog = false;
    }
}

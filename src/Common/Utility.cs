namespace Common
{
    public static class Utility
    {
        // 平台的 assetbundle 目录名，来自 AppConfig 的 assetBundlePath
        public static string PlatformName = "";

        public static void SetupPlatformName(string assetBundlePath)
        {
            PlatformName = assetBundlePath ?? "";
        }
    }
}

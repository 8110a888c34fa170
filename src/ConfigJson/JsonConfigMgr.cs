/*
 * Holds only the file name constant for the app config.
 */
namespace ConfigJson
{
    public static class JsonConfigMgr
    {
        public const string AppConfig_FILENAME = "AppConfig.txt";
    }
}

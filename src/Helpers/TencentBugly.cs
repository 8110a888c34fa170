/*
 * Builds the IBugly implementation on first use and caches it. On Android it creates the Android
 * implementation and initializes it with a class name from app config; on other platforms it uses
 * BuglyForDefault.
 */
using UnityEngine;

namespace Helpers
{
    public static class TencentBugly
    {
        static IBugly s_Instance;
        static RuntimePlatform s_Platform;

        public static IBugly Instance
        {
            get
            {
                // The platform seen at creation is cached too, so the instance is rebuilt whenever
                // Application.platform reports a different value.
                if (s_Instance == null || s_Platform != Application.platform)
                {
                    s_Platform = Application.platform;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        BuglyForAndroid bugly = new BuglyForAndroid();
                        // The class name comes from the bugly.class app config key, with a
                        // built-in default when the key is unset.
                        bugly.Init(AppDataModel.AppConfig_GetString("bugly.class", "com.solrizo.game.BuglyHelper"));
                        s_Instance = bugly;
                    }
                    else
                    {
                        s_Instance = new BuglyForDefault();
                    }
                }
                return s_Instance;
            }
        }
    }
}

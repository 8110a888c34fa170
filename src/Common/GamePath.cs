/*
 * Holds the game's path strings as statics. Init must run first, because InitAssetBundlePaths
 * builds on WritablePath. InitAssetBundlePaths also needs Utility.PlatformName to be set
 * beforehand. DumpPaths logs all four values.
 */
using UnityEngine;

namespace Common
{
    public static class GamePath
    {
        public static string WritablePath;
        public static string StreamingAssetsURL;
        public static string WritableAssetBundlePath;
        public static string StreamingAssetsAssetBundlePath;

        public static void Init()
        {
            // WritablePath always ends in a slash, so callers append file names directly, for
            // example version.json.
            WritablePath = Application.persistentDataPath + "/";
            if (Application.platform == RuntimePlatform.Android)
            {
                // Android 的 streamingAssetsPath 已经是 jar:file:// 形式的 URL
                StreamingAssetsURL = Application.streamingAssetsPath + "/";
            }
            else
            {
                StreamingAssetsURL = "file://" + Application.streamingAssetsPath + "/";
            }
        }

        public static void InitAssetBundlePaths()
        {
            // For example, WritablePath /w/ with PlatformName Android gives /w/Android/.
            WritableAssetBundlePath = WritablePath + Utility.PlatformName + "/";
            StreamingAssetsAssetBundlePath = Application.streamingAssetsPath + "/" + Utility.PlatformName + "/";
        }

        public static void DumpPaths()
        {
            Debug.Log("WritablePath = " + WritablePath);
            Debug.Log("StreamingAssetsURL = " + StreamingAssetsURL);
            Debug.Log("WritableAssetBundlePath = " + WritableAssetBundlePath);
            Debug.Log("StreamingAssetsAssetBundlePath = " + StreamingAssetsAssetBundlePath);
        }
    }
}

/*
 * Gives static access to two stores. The first is the app's PropertiesReader config, set through
 * SetAppConfig; its reads fall back to defaults while no config is set. The second is a
 * string-to-int map kept as version.json in GamePath.WritablePath. That map is loaded lazily and
 * reloaded when the writable path changes, and each set writes the whole map back to disk.
 */
using System.Collections.Generic;
using System.IO;
using Common;
using Newtonsoft.Json;

/// <summary>
/// AppConfig 与可写目录下的 version.json（资源版本、分组版本、打开次数）。
/// </summary>
public static class AppDataModel
{
    static PropertiesReader s_AppConfig;
    static Dictionary<string, int> s_VersionJson;
    static string s_VersionJsonPath;

    public static void SetAppConfig(PropertiesReader config)
    {
        s_AppConfig = config;
    }

    public static PropertiesReader GetAppConfig()
    {
        return s_AppConfig;
    }

    public static bool AppConfig_GetBool(string key, bool defaultValue)
    {
        return s_AppConfig != null ? s_AppConfig.GetBool(key, defaultValue) : defaultValue;
    }

    public static int AppConfig_GetInt(string key)
    {
        // With no config set, every integer key reads as 0.
        return s_AppConfig != null ? s_AppConfig.GetInt(key) : 0;
    }

    public static string AppConfig_GetString(string key, string defaultValue)
    {
        string value = s_AppConfig != null ? s_AppConfig.GetString(key) : null;
        return value ?? defaultValue;
    }

    static Dictionary<string, int> VersionJson()
    {
        string path = GamePath.WritablePath + "version.json";
        // Reloading when the path differs from the cached one means a changed
        // GamePath.WritablePath is read and written, not the old file.
        if (s_VersionJson == null || s_VersionJsonPath != path)
        {
            s_VersionJsonPath = path;
            // A missing file, or a file whose JSON deserializes to null, starts an empty map.
            s_VersionJson = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(path)) ?? new Dictionary<string, int>()
                : new Dictionary<string, int>();
        }
        return s_VersionJson;
    }

    public static int GetVersionJsonByKey(string key)
    {
        int value;
        // An absent key leaves value at its default, so unknown keys read as 0.
        VersionJson().TryGetValue(key, out value);
        return value;
    }

    public static void SetVersionJsonByKey(string key, int value)
    {
        VersionJson()[key] = value;
        // s_VersionJsonPath was set by the VersionJson call just above; its folder is created
        // before the write.
        FileHelper.CheckFileSavePath(s_VersionJsonPath);
        File.WriteAllText(s_VersionJsonPath, JsonConvert.SerializeObject(s_VersionJson));
    }

    public static int GetAppResourceVersion()
    {
        return AppConfig_GetInt("resourceVersion");
    }

    public static int GetResourceVersion()
    {
        return GetVersionJsonByKey("resourceVersion");
    }

    public static int GetOpenAppCount()
    {
        return GetVersionJsonByKey("openAppCount");
    }

    public static void SetOpenAppCount(int count)
    {
        SetVersionJsonByKey("openAppCount", count);
    }

    public static bool GetDataFromeBundle()
    {
        return AppConfig_GetBool("data_from_bundle", true);
    }
}

/*
 * Parses key/value text into a string dictionary and offers typed lookups. Load splits the text on
 * newlines and trims each line, which also strips the carriage return of CRLF files. It skips
 * blank lines, lines starting with #, and lines without the separator.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// key:value 形式的配置文件（AppConfig.txt）。
/// </summary>
public class PropertiesReader
{
    public Dictionary<string, string> AllProperties = new Dictionary<string, string>();

    public static PropertiesReader Load(string text, char separator)
    {
        PropertiesReader reader = new PropertiesReader();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // Only the first separator splits the line, so with ':' the line a:b:c gives key a and
            // value b:c.
            int index = line.IndexOf(separator);
            if (index < 0)
            {
                continue;
            }
            // A later duplicate key overwrites the earlier one; an empty key is accepted.
            reader.AllProperties[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
        }
        return reader;
    }

    public static PropertiesReader LoadFormFile(string path, char separator)
    {
        if (!File.Exists(path))
        {
            // A missing file returns null, not an empty reader.
            return null;
        }
        return Load(File.ReadAllText(path), separator);
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        string value;
        if (!AllProperties.TryGetValue(key, out value))
        {
            return defaultValue;
        }
        // Only 1 or true in any letter case counts as true; any other value that is present, such
        // as yes, gives false even when the default is true.
        return value == "1" || value.ToLower() == "true";
    }

    public string GetString(string key)
    {
        string value;
        AllProperties.TryGetValue(key, out value);
        // Returns null for a missing key.
        return value;
    }

    public int GetInt(string key)
    {
        int result;
        // A missing or non-numeric value gives 0, because TryParse leaves result at 0.
        int.TryParse(GetString(key), out result);
        return result;
    }
}

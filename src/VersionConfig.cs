/*
 * Reads a pack's version JSON into a map from file name to MD5. Parse returns a config with a
 * non-null FileInfoDict, even when the JSON is the literal null or sets the map to null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class FileVersionInfo
{
    public string MD5;
}

/// <summary>
/// A pack's Version.txt: the JSON object {"FileInfoDict": {"file name": {"MD5": "..."}}}.
/// </summary>
public class VersionConfig
{
    public Dictionary<string, FileVersionInfo> FileInfoDict = new Dictionary<string, FileVersionInfo>();

    public static VersionConfig Parse(string json)
    {
        var config = JsonConvert.DeserializeObject<VersionConfig>(json) ?? new VersionConfig();
        if (config.FileInfoDict == null)
            config.FileInfoDict = new Dictionary<string, FileVersionInfo>();
        return config;
    }
}

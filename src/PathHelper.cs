/*
 * Resolves resource folders. On mobile platforms hotfix resources live in persistentDataPath under
 * a folder named after the product; elsewhere they share the streaming assets path.
 */
using UnityEngine;

public static class PathHelper
{
    //app内部资源文件夹
    public static string AppHotfixResPath
    {
        get
        {
            string appName = Application.productName;

            string result = AppResPath;
            if (Application.isMobilePlatform)
            {
                result = Application.persistentDataPath + "/" + appName + "/";
            }

            return result;
        }
    }
    
    //app内部资源文件夹
    public static string AppResPath
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }

    /// <summary>
    /// Returns the same streaming assets path as AppResPath.
    /// </summary>
    public static string AppResPath4Web {
        get {
            return Application.streamingAssetsPath;
        }
    }
}

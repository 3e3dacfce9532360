/*
 * Computes file MD5 digests as hex strings and looks up a bundle's MD5.
 */
using System.IO;
using System.Security.Cryptography;

public static class MD5Helper
{
    public static string FileMD5(string filePath)
    {
        byte[] buffer;
        using (System.IO.FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // The digest and the "x2" format are passed to ByteHelper.ToHex to build the string.
            buffer = md5.ComputeHash(file);
        }

        return ByteHelper.ToHex(buffer, "x2");
    }
    
    /// <summary>
    /// Prefers a file under the hotfix resource path and hashes it directly. If there is none, it
    /// uses the MD5 recorded for bundleName in the given version config, and otherwise it returns
    /// an empty string.
    /// </summary>
    public static string GetBundleMD5(VersionConfig streamingVersionConfig, string bundleName)
    {
        string filePath = System.IO.Path.Combine(PathHelper.AppHotfixResPath, bundleName);
        if (File.Exists(filePath))
        {
            return FileMD5(filePath);
        }
        
        if (streamingVersionConfig.FileInfoDict.ContainsKey(bundleName))
        {
            return streamingVersionConfig.FileInfoDict[bundleName].MD5;
        }

        return "";
    }
}

/*
 * Reads a text file by path and returns its contents as UTF-8 text. On Android, paths under the
 * streaming assets folder are not plain files, so they are read through a static Java method
 * called over JNI. On other platforms the file is read directly from disk.
 */
using UnityEngine;
using System.Text;

public class AssetUtil {
    public static string ReadFile(string path) {
        string realStreaming = Application.streamingAssetsPath + "/";
        if (Application.platform == RuntimePlatform.Android && path.StartsWith(realStreaming)) {
            try {
                // The Java side receives the path relative to the streaming assets root, e.g. root
                // + "/data/a.txt" becomes "data/a.txt".
                object[] args = new object[1] { path.Substring(realStreaming.Length) };
                AndroidJavaClass assetPlugin = new AndroidJavaClass("com.");
                System.IntPtr method_readAssetData = AndroidJNIHelper.GetMethodID<byte[]>(assetPlugin.GetRawClass(), "readAsset", args, true);

                jvalue[] jniArgs = AndroidJNIHelper.CreateJNIArgArray(args);
                try {
                    System.IntPtr strJNI = AndroidJNI.CallStaticObjectMethod(assetPlugin.GetRawClass(), method_readAssetData, jniArgs);
                    if (strJNI != System.IntPtr.Zero) {
                        byte[] strByte = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(strJNI);
                        return Encoding.UTF8.GetString(strByte);
                    }
                    
                }
                finally {
                    // Frees the JNI argument array whether or not the call throws.
                    AndroidJNIHelper.DeleteJNIArgArray(args, jniArgs);
                }
            }
            catch(System.Exception ex) {
                Debug.LogException(ex);
            }
            // On Android, null means either the Java method returned null or an exception was
            // logged.
            return null;
        }
        else {
            // Elsewhere streaming assets are plain files; errors on this path are not caught.
            return System.IO.File.ReadAllText(path);
        }
    }
}

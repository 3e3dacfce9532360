/*
 * Updates one pack against the server. It reads the shipped version list, fetches the remote one
 * through HttpLoader, and picks each remote entry whose md5 differs from what MD5Helper reports
 * for the local state. Only those entries are queued for download. HttpLoader runs its queue one
 * request at a time and calls each callback before starting the next, so Download's shared counter
 * sees the callbacks in turn, and the last one alone decides between success and fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Brings a pack up to date: compares the shipped Version.txt (files named relative to the pack)
/// with the one on the update server and downloads every file whose md5 differs into the hotfix
/// folder, then calls success(pack), or fail(pack) when anything went wrong.
/// </summary>
public class BundleDownloader : MonoBehaviour
{
    public void CheckUpdate(string pack, UnityActionEx success, UnityActionEx fail)
    {
        VersionConfig local;
        try
        {
            string localFile = Path.Combine(PathHelper.AppResPath, pack, "Version.txt");
            // A missing file gives a freshly constructed VersionConfig, while a file that fails to
            // parse ends the check with fail before anything is requested.
            local = File.Exists(localFile) ? VersionConfig.Parse(File.ReadAllText(localFile)) : new VersionConfig();
        }
        catch (Exception e)
        {
            Debug.LogError("BundleDownloader: bad local Version.txt of " + pack + ": " + e.Message);
            fail?.Invoke(pack);
            return;
        }
        // Keyed like the hotfix folder's files, so MD5Helper.GetBundleMD5 finds both.
        local.FileInfoDict = local.FileInfoDict.ToDictionary(kv => pack + "/" + kv.Key, kv => kv.Value);

        string remoteDir = RunEnv.UpdateUrl + "/" + RunEnv.PlatformName + "/StreamingAssets/" + pack;
        Singleton<HttpLoader>.Instance.AsyncRequest(remoteDir + "/Version.txt", null, null, (Message msg) =>
        {
            VersionConfig remote = null;
            try
            {
                // A non-Ok status and a parse error both leave remote null and end in fail; a
                // parse error is therefore logged twice, once as bad and once as missing.
                if ((HttpLoaderCode)msg["Status"] == HttpLoaderCode.Ok)
                    remote = VersionConfig.Parse((string)msg["Content"]);
            }
            catch (Exception e)
            {
                Debug.LogError("BundleDownloader: bad remote Version.txt of " + pack + ": " + e.Message);
            }
            if (remote == null)
            {
                Debug.LogError("BundleDownloader: no remote Version.txt of " + pack + ": " + msg["Status"]);
                fail?.Invoke(pack);
                return;
            }

            // Only remote entries are walked, so a file listed locally but not remotely is neither
            // fetched nor reported. Case is ignored, so uppercase and lowercase hex of the same
            // md5 match.
            var changed = remote.FileInfoDict.Where(kv => !string.Equals(
                MD5Helper.GetBundleMD5(local, pack + "/" + kv.Key), kv.Value.MD5, StringComparison.OrdinalIgnoreCase)).ToList();
            // With nothing changed, success runs straight away and nothing is downloaded.
            if (changed.Count == 0)
                success?.Invoke(pack);
            else
                Download(pack, remoteDir, changed, success, fail);
        });
    }

    private void Download(string pack, string remoteDir, List<KeyValuePair<string, FileVersionInfo>> changed,
        UnityActionEx success, UnityActionEx fail)
    {
        // left and failed are captured by every callback below, so they count down across all
        // requests of this call.
        int left = changed.Count;
        bool failed = false;
        foreach (var kv in changed)
        {
            string savePath = Path.Combine(PathHelper.AppHotfixResPath, pack, kv.Key);
            // Passing the md5 makes HttpLoader check the downloaded bytes before saving, so a
            // mismatch arrives here as a non-Ok status.
            Singleton<HttpLoader>.Instance.AsyncRequest(remoteDir + "/" + kv.Key, kv.Value.MD5, savePath, (Message m) =>
            {
                // A failure does not stop the other downloads. Example: three changed files where
                // the second fails: left goes 2, 1, 0, and fail(pack) runs once, at 0.
                if ((HttpLoaderCode)m["Status"] != HttpLoaderCode.Ok)
                {
                    Debug.LogError("BundleDownloader: " + m["Status"] + " for " + pack + "/" + kv.Key);
                    failed = true;
                }
                if (--left == 0)
                {
                    if (failed)
                        fail?.Invoke(pack);
                    else
                        success?.Invoke(pack);
                }
            });
        }
    }
}

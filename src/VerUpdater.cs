/*
 * Requests a sub-game's Version.txt from the update server and logs the Content field of the
 * reply.
 */
using System;
using UnityEngine;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
public class VerUpdater : MonoBehaviour
{
    string SubGame;
 
    void Awake()
    {

    }



    void Start()
    {
       
    }

    public void StartCheck(string subGame)
    {
        
        Debug.Log("StartCheck>>>>: " + RunEnv.UpdateUrl + "/" + subGame);
        SubGame = subGame;
        // For example, subGame Lobby on Android asks for
        // UpdateUrl/Android/StreamingAssets/Lobby/Version.txt.
        string remoteFile = RunEnv.UpdateUrl + "/" + RunEnv.PlatformName + "/StreamingAssets/" + subGame + "/Version.txt";
        Singleton<HttpLoader>.Instance.AsyncRequest(remoteFile, null, null, (Message msg) => {
            Debug.Log(string.Format("{0} = > {1}", remoteFile, msg["Content"]));
        });
    }
}

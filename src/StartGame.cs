/*
 * Copies the resource source and update URL set in the inspector into RunEnv's static fields at
 * Start, where VerUpdater later reads the URL.
 */
using UnityEngine;
public class StartGame : MonoBehaviour
{
    public ResSourceType AssetSource;
    public string UpdateUrl = "http://192.168.1.10:8080/";

  
 
    void Awake()
    {
      
    }


    void Start()
    {
        RunEnv.AssetSource = AssetSource;
        RunEnv.UpdateUrl = UpdateUrl;

        Debug.Log("RUN>>> ResSourceType: " + AssetSource);
        Debug.Log("RUN>>> ResSourceType: " + RunEnv.UpdateUrl);
      
    }


 
}

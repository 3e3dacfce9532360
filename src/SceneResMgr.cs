using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds sprite and texture lists serialized with the scene object.
/// </summary>
[System.Serializable]
public class SceneResMgr : MonoBehaviour
{
    public List<Sprite> sprList;
    public List<Texture2D> texList;

    // Use this for initialization
    void Start ()
    {
		
    }
	
    // Update is called once per frame
    void Update ()
    {
		
    }
}

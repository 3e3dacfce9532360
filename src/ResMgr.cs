using UnityEngine;

public enum ResSourceType
{
    LocalAssets,
}

/// <summary>
/// Loads the game's assets by pack and name from the built-in resources; ext names the asset kind
/// and is not part of the path.
/// </summary>
public class ResMgr : Singleton<ResMgr>
{
    public Object GetAsset(string pack, string name, string ext)
    {
        return Resources.Load(pack + "/" + name);
    }
}

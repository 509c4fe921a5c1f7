using UnityEngine;

/// <summary>
/// A cheat-build check of the textures held in memory. Textures are blank placeholders here, so
/// it only logs.
/// </summary>
public class ResourceCheckManager
{
    private static ResourceCheckManager _instance;
    public static ResourceCheckManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourceCheckManager();
            }
            return _instance;
        }
    }

    public void CheckTextureInMemory()
    {
        Debug.Log("ResourceCheckManager.CheckTextureInMemory: no textures are loaded");
    }
}

using System.Collections.Generic;
using System.IO;
using MTUnity.Utils;
using UnityEngine;

/// <summary>
/// Loads the game's art from its asset bundles. The art is not here: a prefab loads as a blank
/// placeholder object and a sprite as a blank sprite, each named after the asset's bare file name.
/// Every bundle counts as present, so nothing is ever missing or downloaded.
/// </summary>
public class AssetBundleManager : MTUnity.Singleton<AssetBundleManager>
{
    private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
    // Prefabs whose script the game reaches through the script's static instance once the prefab
    // is instantiated: their placeholder holds that script, as the prefab would.
    private MTJSONObject _prefabScripts;

    /// <summary>
    /// Where downloaded bundles are kept.
    /// </summary>
    public string localAssetsPath
    {
        get { return Path.Combine(Application.persistentDataPath, "assets"); }
    }

    /// <summary>
    /// A GameObject or Sprite for the asset path, the same object for the same path as a bundle
    /// gives; any other asset type is not held and loads as null.
    /// </summary>
    public T LoadAsset<T>(string path, object options = null) where T : Object
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        string key = typeof(T).Name + ":" + path;
        Object asset;
        if (_loaded.TryGetValue(key, out asset) && asset != null)
        {
            return (T)asset;
        }
        string bareName = Path.GetFileNameWithoutExtension(path);
        if (typeof(T) == typeof(GameObject))
        {
            GameObject placeholder = EngineHost.CreatePlaceholder(bareName);
            if (_prefabScripts == null)
            {
                _prefabScripts = GameData.Load("PrefabScripts") ?? MTJSONObject.CreateDict();
            }
            string script = _prefabScripts.GetString(bareName, null);
            if (script != null)
            {
                placeholder.AddComponent(System.Type.GetType(script));
            }
            asset = placeholder;
        }
        else if (typeof(T) == typeof(Sprite))
        {
            asset = new Sprite { name = bareName };
        }
        else
        {
            return null;
        }
        _loaded[key] = asset;
        return (T)asset;
    }

    public bool HasMissingAssets(bool isActivity, params string[] abNames)
    {
        return false;
    }

    /// <summary>
    /// Nothing is missing, so there is nothing to queue first.
    /// </summary>
    public void SetMissingAssetsHighestPriority(bool isActivity, params string[] abNames)
    {
    }

    /// <summary>
    /// Nothing is missing, so no download starts and no DownloadMissingAssetComplete follows (the
    /// callers wait for it only when HasMissingAssets was true).
    /// </summary>
    public void DownloadMissingAssets(bool isActivity, params string[] abNames)
    {
    }
}

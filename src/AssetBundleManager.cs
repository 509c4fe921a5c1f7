using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
    // What the art's prefabs hold that the game relies on: the script it reaches through the
    // script's static instance or indexes fields of, how many items its arrays hold (or their
    // names, comma-separated, or a list of their field values; other items are named <field><i>;
    // a string array holds the names themselves), the scripts its children hold (child path to
    // script), "set": values of its fields (a string, or null for a reference the art leaves empty)
    // by a dotted path from the script ("icon", "label._langKey"), and the timeline events and frame
    // counts of its Spine clips.
    private MTJSONObject _prefabs;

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
            Fill(placeholder);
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

    // The engine's Resources placeholders follow the same table.
    private void Awake()
    {
        Resources.placeholderFiller = Fill;
    }

    private void Fill(GameObject placeholder)
    {
        if (_prefabs == null)
        {
            _prefabs = GameData.Load("Prefabs") ?? MTJSONObject.CreateDict();
            HandClipEvents(_prefabs);
        }
        MTJSONObject prefab = _prefabs.Get(placeholder.name);
        if (prefab != null)
        {
            FillPrefab(placeholder, prefab);
        }
    }

    private static void FillPrefab(GameObject placeholder, MTJSONObject prefab)
    {
        Component script = placeholder.AddComponent(System.Type.GetType(prefab.GetString("script")));
        MTJSONObject children = prefab.Get("children");
        if (children != null)
        {
            foreach (string path in children.dict.Keys)
            {
                placeholder.transform.Find(path).gameObject.AddComponent(System.Type.GetType(children.GetString(path)));
            }
        }
        MTJSONObject set = prefab.Get("set");
        if (set != null)
        {
            foreach (string path in set.dict.Keys)
            {
                SetField(script, path.Split('.'), set.GetString(path));
            }
        }
        MTJSONObject arrays = prefab.Get("arrays");
        if (arrays == null)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> item in arrays.dict)
        {
            FieldInfo field = script.GetType().GetField(item.Key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            System.Type itemType = field.FieldType.GetElementType();
            MTJSONObject values = item.Value.isList ? item.Value : null;
            int count = values != null ? values.count : arrays.GetInt(item.Key, -1);
            string[] names = count < 0 ? arrays.GetString(item.Key).Split(',') : null;
            System.Array items = System.Array.CreateInstance(itemType, names != null ? names.Length : count);
            for (int i = 0; i < items.Length; i++)
            {
                if (itemType == typeof(string))
                {
                    items.SetValue(names[i], i);
                    continue;
                }
                GameObject child = placeholder.transform.Find(names != null ? names[i] : item.Key + i).gameObject;
                object value = itemType == typeof(GameObject) ? (object)child : child.GetComponent(itemType);
                items.SetValue(value, i);
                if (values != null)
                {
                    foreach (string key in values[i].dict.Keys)
                    {
                        FieldInfo itemField = itemType.GetField(key);
                        itemField.SetValue(value, System.Convert.ChangeType(values[i].GetString(key), itemField.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
            field.SetValue(script, items);
        }
    }

    private static void SetField(object owner, string[] names, string value)
    {
        for (int i = 0; i < names.Length; i++)
        {
            FieldInfo field = owner.GetType().GetField(names[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (i == names.Length - 1)
            {
                field.SetValue(owner, value);
            }
            else
            {
                owner = field.GetValue(owner);
            }
        }
    }

    /// <summary>
    /// Gives the Spine stand-in the timeline events of the prefabs' clips ("events": clip name to
    /// its event names, space-separated) and the frames a clip lasts where it is longer than the
    /// stand-in's 2 ("frames": clip name to count); it uses them by clip name.
    /// </summary>
    private static void HandClipEvents(MTJSONObject prefabs)
    {
        foreach (MTJSONObject prefab in prefabs.dict.Values)
        {
            MTJSONObject frames = prefab.Get("frames");
            if (frames != null)
            {
                foreach (string clip in frames.dict.Keys)
                {
                    Spine.SkeletonData.AnimationFrames[clip] = frames.GetInt(clip);
                }
            }
            MTJSONObject events = prefab.Get("events");
            if (events == null)
            {
                continue;
            }
            foreach (string clip in events.dict.Keys)
            {
                Spine.SkeletonData.AnimationEvents[clip] = events.GetString(clip).Split(' ');
            }
        }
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

using UnityEngine;

/// <summary>
/// Makes the game's objects and images from its assets. The art is not here, so images are blank
/// sprites named after the item they show.
/// </summary>
public static class AssetUtility
{
    /// <summary>
    /// A live instance of the prefab at path; the flags reset the instance's local position,
    /// rotation and scale.
    /// </summary>
    public static GameObject InstantiatePrefab(string path, bool resetPosition = false, bool resetRotation = false, bool resetScale = false)
    {
        GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path);
        if (prefab == null)
        {
            return null;
        }
        GameObject instance = Object.Instantiate(prefab);
        if (resetPosition)
        {
            instance.transform.localPosition = Vector3.zero;
        }
        if (resetRotation)
        {
            instance.transform.localRotation = Quaternion.identity;
        }
        if (resetScale)
        {
            instance.transform.localScale = Vector3.one;
        }
        return instance;
    }

    /// <summary>
    /// A live curve made from the named curve template prefab.
    /// </summary>
    public static CurveTemplate CreateCurveTemplate(string name)
    {
        GameObject curve = InstantiatePrefab(name);
        return curve == null ? null : curve.GetComponent<CurveTemplate>();
    }

    public static Sprite CreateSystemItem(SysteItemType type, object subType)
    {
        return new Sprite { name = type + "_" + subType };
    }

    public static Sprite CreateGamePropImage(PropsType type)
    {
        return new Sprite { name = SysteItemType.Prop + "_" + type };
    }

    public static Sprite CreateStartPropImage(StartPropType type)
    {
        return new Sprite { name = SysteItemType.StartProp + "_" + type };
    }
}

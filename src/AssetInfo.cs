/// <summary>
/// An asset bundle file the AssetBundleManager has finished downloading, named with its policy
/// prefix (for example "d-foodtruck.ab").
/// </summary>
public class AssetInfo
{
    public string name { get; private set; }

    public AssetInfo(string name)
    {
        this.name = name;
    }
}

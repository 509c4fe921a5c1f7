/// <summary>
/// One pooled object kind: the place and group it belongs to, the count configured for it and
/// the count the pool really keeps for the current scene.
/// </summary>
public class PoolObjConfig
{
    public string name;
    public PoolPlace place;
    public PoolGroup group;
    public int countConfig;
    public int countReal;
}

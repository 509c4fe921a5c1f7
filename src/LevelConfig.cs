using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// A level's data: its targets and the seeds (board layouts) it can start from.
/// </summary>
public class LevelConfig
{
    public List<SeedConfig> seeds;
    public List<TargetConfig> targets = new List<TargetConfig>();

    public void SetSeeds(List<MTJSONObject> seedsList)
    {
        seeds = new List<SeedConfig>();
        if (seedsList == null)
        {
            return;
        }
        foreach (MTJSONObject json in seedsList)
        {
            seeds.Add(new SeedConfig(json));
        }
    }
}

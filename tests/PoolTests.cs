/*
 * Checks how HopPoolsManager sizes its object pools when switching place. Each pool config's
 * countReal is read in table order, and extra configs are appended to the end of that table.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests : TestEnv
{
    private static HopPoolsManager StartPools()
    {
        StartGame();
        return Object.FindObjectOfType<HopPoolsManager>();
    }

    private static int[] Counts(HopPoolsManager pools)
    {
        // One count per config in table order, so the two appended configs show up as the last two
        // entries.
        return pools.poolConfigs.Select(c => c.countReal).ToArray();
    }

    [Fact]
    public void StartHoldsPoolsOnTheMap()
    {
        // Table order: Map, then Level Default, Ice, Book, Door.
        Assert.Equal(new[] { 4, 0, 0, 0, 0 }, Counts(StartPools()));
    }

    [Fact]
    public void LevelPlaceIsSizedFromLevelOneAndOnlyOnAChange()
    {
        HopPoolsManager pools = StartPools();
        pools.poolConfigs = pools.poolConfigs.Concat(new[]
        {
            new PoolObjConfig { place = PoolPlace.Level, group = PoolGroup.Stone, countConfig = 5 },
            new PoolObjConfig { place = PoolPlace.Level, group = PoolGroup.RedCarpet, countConfig = 6 },
        }).ToArray();
        pools.SwitchPlace(PoolPlace.Level);
        // Level pools take level 1's sizes: Default 20, Ice 3, Book 1, Door 2. Stone and RedCarpet
        // stay 0, since level 1 has neither as a target here.
        Assert.Equal(new[] { 4, 20, 3, 1, 2, 0, 0 }, Counts(pools));

        pools.poolConfigs[0].countReal = 9;
        pools.poolConfigs[2].countReal = 7;
        // A second switch to the same place changes nothing and keeps the hand-set 9 and 7.
        // Switching to Map resets only the Map pool to 4.
        pools.SwitchPlace(PoolPlace.Level);
        Assert.Equal(new[] { 9, 20, 7, 1, 2, 0, 0 }, Counts(pools));
        pools.SwitchPlace(PoolPlace.Map);
        Assert.Equal(new[] { 4, 20, 7, 1, 2, 0, 0 }, Counts(pools));

        TargetConfig carpet = new TargetConfig { type = ItemType.Addition, subType = (int)AdditionType.RedCarpet };
        GameConfig.Instance.GetLevel(1).targets.Add(carpet);
        try
        {
            // With a RedCarpet target added to level 1, switching back re-sizes the Level pools.
            // Ice returns to 3 and RedCarpet takes its countConfig of 6.
            pools.SwitchPlace(PoolPlace.Level);
            Assert.Equal(new[] { 4, 20, 3, 1, 2, 0, 6 }, Counts(pools));
        }
        finally
        {
            // Removed in finally, so the shared level config is restored even when an assertion
            // throws.
            GameConfig.Instance.GetLevel(1).targets.Remove(carpet);
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps pools of reusable objects per place (map, level). Subclasses size the pools of the
/// current place in DynamicConfigPool.
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
    public PoolObjConfig[] poolConfigs;

    protected PoolPlace _curPlace = PoolPlace.None;

    /// <summary>
    /// By default each pool of the current place keeps its configured count.
    /// </summary>
    protected virtual void DynamicConfigPool()
    {
        foreach (PoolObjConfig config in GetConfig(_curPlace))
        {
            config.countReal = config.countConfig;
        }
    }

    /// <summary>
    /// True when the pools must be sized again even though the place has not changed.
    /// </summary>
    protected virtual bool ForceRefreshReloadCurScene()
    {
        return false;
    }

    /// <summary>
    /// Enters a place: its pools are sized again when the place changes, or when the same place
    /// must be refreshed; otherwise the sizes stay as they are.
    /// </summary>
    public void SwitchPlace(PoolPlace place)
    {
        if (place != _curPlace || ForceRefreshReloadCurScene())
        {
            _curPlace = place;
            DynamicConfigPool();
        }
    }

    protected PoolObjConfig[] GetConfig(PoolPlace place)
    {
        List<PoolObjConfig> result = new List<PoolObjConfig>();
        if (poolConfigs != null)
        {
            foreach (PoolObjConfig config in poolConfigs)
            {
                if (config != null && config.place == place)
                {
                    result.Add(config);
                }
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// The current place's configs by group; every group is present, empty when it has none.
    /// </summary>
    protected Dictionary<PoolGroup, LinkedList<PoolObjConfig>> GroupedPool()
    {
        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> grouped = new Dictionary<PoolGroup, LinkedList<PoolObjConfig>>();
        foreach (PoolGroup group in Enum.GetValues(typeof(PoolGroup)))
        {
            grouped[group] = new LinkedList<PoolObjConfig>();
        }
        foreach (PoolObjConfig config in GetConfig(_curPlace))
        {
            grouped[config.group].AddLast(config);
        }
        return grouped;
    }
}

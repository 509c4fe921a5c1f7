/*
 * Sizes object pools for the current place. On the map every pool gets its configured count. In a
 * level, the first grid of the chosen seed is scanned: each cell adds to a per-group counter, grid
 * collections and level targets adjust further groups, and every config in a group then receives
 * that count as countReal, or its configured count when the group's total is -1. Groups absent
 * from the grid get 0, while Default and groups forced to -1 keep their configured size.
 */
using System;
using System.Collections.Generic;
using MTUnity;
using MTUnity.Utils;

public class HopPoolsManager : GameObjectPoolManager
{
    private GridConfig _gridConf;
    private LevelConfig _levelConf;

    /// <summary>
    /// Forces the current scene's pools to reload while the level robot is simulating with
    /// simNextLevel set; otherwise the base rule decides.
    /// </summary>
    protected override bool ForceRefreshReloadCurScene()
    {
        if (LevelRobot.IsSimulating() && LevelRobot.Instance.simNextLevel)
        {
            return true;
        }
        return base.ForceRefreshReloadCurScene();
    }

    protected override void DynamicConfigPool()
    {
        base.DynamicConfigPool();
        // Places other than Level and Map keep what the base configuration set.
        switch (_curPlace)
        {
            case PoolPlace.Level:
                {
                    DynamicConfigLevelPool();
                }
                break;
            case PoolPlace.Map:
                {
                    foreach (PoolObjConfig config in GetConfig(_curPlace))
                    {
                        config.countReal = config.countConfig;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Every config is zeroed first, so nothing keeps a count from an earlier level.
    /// </summary>
    private void DynamicConfigLevelPool()
    {
        PoolObjConfig[] conf = GetConfig(_curPlace);
        if (conf != null && conf.Length > 0)
        {
            for (int i = 0; i < conf.Length; i++)
            {
                conf[i].countReal = 0;
            }
        }

        Dictionary<PoolGroup, LinkedList<PoolObjConfig>> groupedPool = GroupedPool();
        // -1 means use the configured count; every group starts at 0 except Default.
        Dictionary<PoolGroup, int> groupTotal = new Dictionary<PoolGroup, int>();
        foreach (PoolGroup pg in Enum.GetValues(typeof(PoolGroup)))
        {
            groupTotal.Add(pg, 0);
        }
        groupTotal[PoolGroup.Default] = -1;

        // Must run before _gridConf is read, since it sets _gridConf and _levelConf.
        InitCurLevelData();

        List<List<CellConfig>> cells = _gridConf.cells;
        for (int i = 0; i < cells.Count; i++)
        {
            for (int j = 0; j < cells[i].Count; j++)
            {
                CellConfig cellConf = cells[i][j];
                if (cellConf == null)
                {
                    continue;
                }

                // Counts are per cell: a grid with 5 ice-layer cells and 2 stone cells gives Ice 5
                // and Stone 2.
                if (cellConf.addition != null && cellConf.addition.type == AdditionType.IceLayer)
                {
                    groupTotal[PoolGroup.Ice]++;
                }

                if (cellConf.element != null)
                {
                    switch (cellConf.element.type)
                    {
                        case ElementType.Waffle:
                            {
                                groupTotal[PoolGroup.Book]++;
                            }
                            break;
                        case ElementType.MiceBox:
                            {
                                groupTotal[PoolGroup.MiceBox]++;
                            }
                            break;
                        case ElementType.CupCake:
                            {
                                groupTotal[PoolGroup.Cake]++;
                            }
                            break;
                        case ElementType.AntiqueBox:
                            {
                                groupTotal[PoolGroup.AntiqueBox]++;
                            }
                            break;
                        case ElementType.Stone:
                            {
                                groupTotal[PoolGroup.Stone]++;
                            }
                            break;
                        case ElementType.ColorCopier:
                            {
                                groupTotal[PoolGroup.ColorCopier]++;
                            }
                            break;
                        case ElementType.CottonCandy:
                            {
                                groupTotal[PoolGroup.CottonCandy]++;
                            }
                            break;
                        case ElementType.Jelly:
                            {
                                // Jelly counts toward MagicMirror only when its color is
                                // MagicMirror.
                                if (cellConf.element.color == ElementColor.MagicMirror)
                                {
                                    groupTotal[PoolGroup.MagicMirror]++;
                                }
                            }
                            break;
                        case ElementType.FireWork:
                            {
                                groupTotal[PoolGroup.FireWork]++;
                            }
                            break;
                        case ElementType.Table:
                            {
                                groupTotal[PoolGroup.Table]++;
                            }
                            break;
                        case ElementType.Lamp:
                            {
                                groupTotal[PoolGroup.Lamp]++;
                            } 
                            break;
                        case ElementType.CuckooClock:
                            {
                                groupTotal[PoolGroup.CuckooClock]++;
                            } 
                            break;
                        case ElementType.Door:
                            {
                                // Door and Telephone are set to -1 rather than counted, so any
                                // presence keeps their full configured size.
                                groupTotal[PoolGroup.Door] = -1;
                            } 
                            break;
                        case ElementType.Statue:
                            {
                                groupTotal[PoolGroup.Statue]++;
                            } 
                            break;
                        case ElementType.Telephone:
                            {
                                groupTotal[PoolGroup.Telephone] = -1;
                            }
                            break;
                        case ElementType.TrainCarriage:
                            {
                                groupTotal[PoolGroup.Door] = -1;
                            }
                            break;
                    }
                }

                if(cellConf.obstacle != null && cellConf.obstacle.type == ObstacleType.Pretzel)
                {
                    if(cellConf.obstacle.type == ObstacleType.Pretzel)
                    {
                        groupTotal[PoolGroup.Pretzel]++;
                    }
                }

                //Add 2018.5.10 for tiles
                if (cellConf.addition != null && cellConf.addition.type == AdditionType.Tiles)
                {
                   groupTotal[PoolGroup.Tile]++;
                }
            }
        }
        //Add v1.7.8
        for (int j = 0; j < _gridConf.collections.Count; j++) 
        {
            if (_gridConf.collections[j].type == CollectionType.ToyUnicorn)
            {
                groupTotal[PoolGroup.Invelop]++;
            }
        }

        //Add 2018.7.3 RedCarpet、MarkedJelly
        if (_levelConf != null && _levelConf.targets != null && _levelConf.targets.Count > 0) 
        {
            foreach (TargetConfig t in _levelConf.targets)
            {
                switch (t.type)
                {
                    case ItemType.Addition:
                        {
                            if (t.subType == (int)AdditionType.RedCarpet)
                            {
                                groupTotal[PoolGroup.RedCarpet] = -1;
                            }
                        }
                        break;
                    case ItemType.Element:
                        {
                            if (t.subType == (int)ElementType.MarkedJelly)
                            {
                                groupTotal[PoolGroup.MarkedJelly] = -1;
                            }
                        }
                        break;
                    case ItemType.Obstacle:
                        break;
                }
            }
        }

        // For example, an Ice total of 3 sets countReal to 3 on every Ice config, while Default at
        // -1 copies countConfig. The indexer expects groupedPool to hold a list for every
        // PoolGroup value.
        foreach (KeyValuePair<PoolGroup, int> kv in groupTotal)
        {
            LinkedList<PoolObjConfig> gc = groupedPool[kv.Key];
            foreach (PoolObjConfig poc in gc)
            {
                if (kv.Value >= 0)
                {
                    poc.countReal = kv.Value;
                }
                else
                {
                    poc.countReal = poc.countConfig;
                }
            }
        }
    }

    /// <summary>
    /// An editor test config with its test seed takes priority; otherwise the current level's
    /// config is used with seed 0, and its seeds are loaded from the seeds_&lt;level&gt; config
    /// when not yet set.
    /// </summary>
    private void InitCurLevelData()
    {
        int seed = 0;
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            _levelConf = LevelEditor.LevelEditorController.testLevelConf;
            seed = LevelEditor.LevelEditorController.testLevelSeed;
        }
        else
        {
            int currLevel = GameManager.Instance.currLevel;
            _levelConf = GameConfig.Instance.GetLevel(currLevel);
            if (_levelConf.seeds == null)
            {
                string path = "seeds_" + currLevel;
                Dictionary<string, MTJSONObject> objDict = GameConfig.Instance.GetConfig(path).dict;
                if (objDict != null && objDict.ContainsKey("seeds"))
                {
                    List<MTJSONObject> seedsList = objDict["seeds"].list;
                    _levelConf.SetSeeds(seedsList);
                }
                else
                {
                    MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + path + "> is missing.");
                }
            }
            seed = 0;
        }
        // Only the first grid of the chosen seed is used for sizing.
        _gridConf = _levelConf.seeds[seed].grids[0];
    }
}

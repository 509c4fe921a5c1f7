/*
 * Builds a level's starting layout from its JSON, with one GridConfig per entry of the "grids"
 * list, kept in list order.
 */
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// One starting layout of a level: its grids.
/// </summary>
public class SeedConfig
{
    public List<GridConfig> grids = new List<GridConfig>();

    public SeedConfig()
    {
    }

    public SeedConfig(MTJSONObject json)
    {
        // Null JSON, or JSON without a "grids" key, leaves the layout with no grids.
        if (json == null || json.dict == null || !json.dict.ContainsKey("grids"))
        {
            return;
        }
        foreach (MTJSONObject grid in json.dict["grids"].list)
        {
            grids.Add(new GridConfig(grid));
        }
    }
}

/*
 * Builds a board from JSON. Each entry of "cells" is a row, and each cell that is a JSON dict
 * becomes a CellConfig, while anything else keeps its place in the row as null. Each "collections"
 * entry gives a CollectionConfig with only its type read.
 */
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// A board: rows of cells (an empty cell is null) and the collections placed on it.
/// </summary>
public class GridConfig
{
    public List<List<CellConfig>> cells = new List<List<CellConfig>>();
    public List<CollectionConfig> collections = new List<CollectionConfig>();

    public GridConfig()
    {
    }

    public GridConfig(MTJSONObject json)
    {
        // A JSON with no dict leaves both lists empty rather than throwing.
        if (json == null || json.dict == null)
        {
            return;
        }
        if (json.dict.ContainsKey("cells"))
        {
            foreach (MTJSONObject rowJson in json.dict["cells"].list)
            {
                List<CellConfig> row = new List<CellConfig>();
                foreach (MTJSONObject cell in rowJson.list)
                {
                    row.Add(cell != null && cell.isDict ? new CellConfig(cell) : null);
                }
                cells.Add(row);
            }
        }
        if (json.dict.ContainsKey("collections"))
        {
            foreach (MTJSONObject collection in json.dict["collections"].list)
            {
                CollectionConfig conf = new CollectionConfig();
                // A missing type reads as 0, and the number is cast to CollectionType as it is.
                conf.type = (CollectionType)collection.GetInt("type", 0);
                collections.Add(conf);
            }
        }
    }
}

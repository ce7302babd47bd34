/*
 * Serializable named tile layer with a sorting layer and per-biome drop tables; Init prepares
 * every biome's table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[System.Serializable]
public class GeneratedTiles
{
    public string name;
    public int layer;
    public List<BiomeTiles> biome;

    public void Init()
    {
        foreach (BiomeTiles b in biome)
            b.table.Init();
    }
}

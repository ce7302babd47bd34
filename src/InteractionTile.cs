/*
 * A tile group sharing a liquid flag and a speed multiplier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class InteractionTile : ScriptableObject
{
    public List<TileBase> tiles = new();
    public bool liquid;
    public float speedMulti = 1f;
}

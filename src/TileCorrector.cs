/*
 * Singleton that rebuilds the base tilemap into layered tilemaps at startup. Start hides the base
 * renderer and creates a bottom map plus one tilemap per GeneratedTiles entry under the grid.
 * Generate then visits every cell in the base map's bounds. A tile listed in a biome drop table is
 * replaced on that layer's map by the table's GetItem result. Other tiles are copied to the bottom
 * map, and water is skipped. Awake's Init on each layer must precede Generate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Tilemaps;

public class TileCorrector : MonoBehaviour
{
    [FormerlySerializedAs("tiles")]
    public List<GeneratedTiles> tileLayers;
    
    [Header("Debug")]
    public bool recordTime = false;
    public bool regenerateOnValidate = false;

    [HideInInspector]
    public Tilemap baseTilemap;
    Tilemap bottomMap;

    [HideInInspector]
    public Dictionary<string, Tilemap> tilemapLayers = new();

    private static Tilemap _defaultTilemap;
    static Grid grid;

    public static TileCorrector Instance { get; private set; }

    public Tile waterTile;

    void Awake()
    {
        if(Instance == null) Instance = this;
        else Destroy(gameObject);

        foreach(var l in tileLayers)
            l.Init();
    }

    void Start() 
    {
        baseTilemap = GetComponentInChildren<Tilemap>();
        grid = GetComponentInChildren<Grid>();

        _defaultTilemap = Resources.Load<Tilemap>("Tilemap");

        bottomMap = Instantiate(_defaultTilemap, Vector2.zero, Quaternion.identity);
        bottomMap.transform.parent = grid.transform;

        baseTilemap.GetComponent<TilemapRenderer>().enabled = false;

        foreach(var l in tileLayers)
        {
            var v = Instantiate(_defaultTilemap, Vector2.zero, Quaternion.identity);
            
            v.transform.parent = grid.transform;
            v.gameObject.name = l.name;
            v.GetComponent<TilemapRenderer>().sortingOrder = l.layer;

            // Layer names are dictionary keys, so two entries with the same name make Add throw.
            tilemapLayers.Add(l.name, v);
        }

        Generate();
    }

    void Generate()
    {
        float time = Time.realtimeSinceStartup;

        Vector3Int localSize = baseTilemap.size;
        Vector2Int localOrigin = new Vector2Int(baseTilemap.origin.x, baseTilemap.origin.y);

        for (int y = 0; y < localSize.y; y++)
            {
                for (int x = 0; x < localSize.x; x++)
                {
                    Tile b = (Tile)baseTilemap.GetTile(new(localOrigin.x + x, localOrigin.y + y, 0));
                    Vector3Int position = new(localOrigin.x + x, localOrigin.y + y, 0);

                    // Water cells stay empty on every generated map.
                    if (b == waterTile) continue;

                    DropTable<Tile> table = null;

                    // The first layer in list order with a biome whose table contains b wins;
                    // table is captured as a side effect of the search.
                    var layer = tileLayers.Find(l => l.biome.Find(biome =>
                    {
                        if(biome.table.items.Any(drop => drop.item == b))
                        {
                            table = biome.table;
                            return true;
                        }
                        else return false;
                    }) != null);

                    if (table == null)
                        bottomMap.SetTile(position, b);
                    else
                    {
                        var item = table.GetItem();
                        // A water result from the table also leaves the cell empty.
                        if (item == waterTile) continue;

                        tilemapLayers[layer.name].SetTile(position, item);
                    }
                }
            }

        time = Time.realtimeSinceStartup - time;
        // Rounded to hundredths, e.g. 0.1234 s becomes 0.12.
        time = Mathf.Round(time * 100f) / 100f;
        if(recordTime) print($"Generating took {time} seconds.");
        DebugExt.SaveTime(time);
    }

}

/*
 * Samples the tilemap cell under the player's feet and sets swimming and speedMulti from the
 * InteractionTile that lists that tile. When no entry matches, waterTile's values are used.
 * PlayerMovement calls CheckState while there is input, and Start runs it once after 0.1 s.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class PlayerStateManager : MonoBehaviour
{
    Player player;

    public Tilemap tilemap;

    [Header("Debug")]
    [DisplayWithoutEdit]
    public InteractionTile tile;

    List<InteractionTile> _itiles;
    public InteractionTile waterTile;

    [Header("Values")]
    public float speedMulti = 1f;
    public bool swimming = false, moving = false;

    void Start() 
    {
        player = GetComponent<Player>();
        _itiles = Resources.LoadAll<InteractionTile>("InteractionTiles").ToList();
        this.DOAfter(() => CheckState(), 0.1f);  
    }

    public void CheckState()
    {
        var p = transform.position;

        // Position is doubled to get cell coordinates, and y is shifted by 0.88 to sample near the
        // feet; e.g. (1.2, 0.5) gives 2.4 and 0.12, which round to cell (2, 0).
        Vector3Int pos = new (
            Mathf.RoundToInt(p.x * 2f),
            Mathf.RoundToInt(p.y * 2f - 0.88f),
            0
        );

        TileBase tTile = tilemap.GetTile(pos);

        tile = _itiles.Find(x => x.tiles.Contains(tTile));

        moving = PlayerMovement.Movement != Vector2.zero;

        if (tile != null)
        {
            swimming = tile.liquid;
            speedMulti = tile.speedMulti;
            return;
        }

        swimming = waterTile.liquid;
        speedMulti = waterTile.speedMulti;
    }

    private void OnDrawGizmosSelected() 
    {
        Gizmos.color = Color.red;
        var p = transform.position;
        Gizmos.DrawWireSphere(new Vector3(p.x, p.y - 0.4f, 0), 0.3f);
    }
}

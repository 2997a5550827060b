using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Indexes the scene's tiles by cell and colours them in a checkerboard.
/// </summary>
public class GridManager : MonoBehaviour
{
    private readonly Dictionary<Vector2, Tile> tiles = new Dictionary<Vector2, Tile>();

    private void Start()
    {
        foreach (Tile tile in FindObjectsOfType<Tile>())
        {
            Vector2 pos = tile.transform.position;
            tiles[pos] = tile;
            // The low bit of x + y is 1 on odd cells, negative ones included.
            tile.Init(((int)(pos.x + pos.y) & 1) == 1);
        }
    }

    public Tile GetTileAtPosition(Vector2 pos)
    {
        return tiles.TryGetValue(pos, out Tile tile) ? tile : null;
    }
}

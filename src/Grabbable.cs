using UnityEngine;

/// <summary>
/// Lets the mouse drag the object while time is frozen and drop it on a free Placable or Sticky
/// tile; any other drop sends it back to the cell it was picked up from.
/// </summary>
public class Grabbable : MonoBehaviour
{
    public bool _sticked = false;

    private GameManager gameManager;
    private GridManager gridManager;
    private Snap snap;
    private bool grabbed = false;
    private Vector2 pickedFrom;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        gridManager = FindObjectOfType<GridManager>();
        snap = GetComponent<Snap>();
    }

    private void Update()
    {
        Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 cell = new Vector2(Mathf.Round(mouse.x), Mathf.Round(mouse.y));

        if (!grabbed)
        {
            if (gameManager._gameState == GameManager.GameState.Frozen && !_sticked && Input.GetMouseButtonDown(0) && cell == (Vector2)transform.position)
            {
                grabbed = true;
                pickedFrom = cell;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            transform.position = mouse;
        }
        else
        {
            grabbed = false;
            Tile tile = gridManager.GetTileAtPosition(cell);
            // The dragged object may already count as the tile's occupant, since it follows the cursor.
            bool free = tile != null
                && (tile._tileType == Tile.TileType.Placable || tile._tileType == Tile.TileType.Sticky)
                && (tile._gameObjectOnTile == null || tile._gameObjectOnTile == gameObject);
            snap.SnapTo(free ? cell : pickedFrom);
        }
    }
}

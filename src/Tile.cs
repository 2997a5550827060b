/*
 * Drives one grid cell each frame. It highlights itself when the mouse rounds to its coordinates,
 * and records whether the hero or an enemy stands exactly on it in `_occupied`, which Player reads
 * through GridManager. On Sticky tiles it marks a Grabbable occupant as sticked, and on other tile
 * types it unmarks one. A Goal tile starts the next scene's transition once the hero stands on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tile : MonoBehaviour
{
    public enum TileType {Placable, Unplacable, BlockMovement, Sticky, Goal}

    [SerializeField] private Color _baseColor, _offsetColor;
    [SerializeField] private SpriteRenderer _renderer;
    [SerializeField] private GameObject _highlight;
    [SerializeField] private GameManager _gameManager;
    /// <summary>
    /// Recomputed every Update. The hero takes priority, and among enemies later loops overwrite
    /// earlier matches, so a CannonEnemy wins over the other types.
    /// </summary>
    public GameObject _gameObjectOnTile;
    public bool _occupied = false;
    public TileType _tileType;
    private bool transitionStarted = false;

    public void Init(bool isOffset){
        // Picks one of two serialized colours depending on the caller's flag.
        _renderer.color = isOffset? _offsetColor : _baseColor;
    }

    void OnMouseExit(){
        _highlight.SetActive(false);
    }

    void OnMouseOver(){
        _highlight.SetActive(true);
    }

    private void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        // The mouse position is rounded to whole world units, for example (2.4, -0.6) to (2, -1),
        // and then compared exactly with this tile's position.
        Vector2 mousePos = new Vector2(Mathf.Round(Camera.main.ScreenToWorldPoint(Input.mousePosition).x), Mathf.Round(Camera.main.ScreenToWorldPoint(Input.mousePosition).y));

        // Uses last frame's occupant, since _gameObjectOnTile is recomputed further down. The
        // transition starts once, however long the hero stays on the goal.
        if (_gameObjectOnTile != null && _tileType == TileType.Goal)
        {
            if (_gameObjectOnTile.GetComponent<Player>() != null && !transitionStarted) {
                transitionStarted = true;
                _gameManager.StartCoroutine(_gameManager.TransitionTo(SceneManager.GetActiveScene().buildIndex + 1));
            }
        }

        // This runs every frame, so it decides the highlight state alongside OnMouseOver and
        // OnMouseExit.
        if (mousePos.x == transform.position.x && mousePos.y == transform.position.y)
        {
            _highlight.SetActive(true);
        }
        else
        {
            _highlight.SetActive(false);
        }

        // Needs a near-exact match within 0.00001, so an object mid-tween belongs to no tile. When
        // the hero matches, the enemy searches are skipped.
        if (Vector2.Distance(transform.position, FindObjectOfType<Player>().transform.position) < 0.00001f)
        {
            _gameObjectOnTile = FindObjectOfType<Player>().gameObject;
        } 
        else 
        {
            // Cleared first, so the tile reads as empty when no enemy matches.
            _gameObjectOnTile = null;

            foreach (Enemy enemy in FindObjectsOfType<Enemy>())
            {
                if (Vector2.Distance(transform.position, enemy.transform.position) < 0.00001f)
                {
                    _gameObjectOnTile = enemy.gameObject;
                }
            }

            foreach (DefenselessEnemy enemy in FindObjectsOfType<DefenselessEnemy>())
            {
                if (Vector2.Distance(transform.position, enemy.transform.position) < 0.00001f)
                {
                    _gameObjectOnTile = enemy.gameObject;
                }
            }
            
            foreach (CannonEnemy enemy in FindObjectsOfType<CannonEnemy>())
            {
                if (Vector2.Distance(transform.position, enemy.transform.position) < 0.00001f)
                {
                    _gameObjectOnTile = enemy.gameObject;
                }
            }
        }

        if (_gameObjectOnTile != null)
        {
            _occupied = true;
        }
        else
        {
            _occupied = false;
        }

        // Only occupants with a Grabbable are updated. Goal has no case here, so a Grabbable's
        // sticked flag is left unchanged on a goal tile.
        if (_gameObjectOnTile != null)
        {
            if (_gameObjectOnTile.GetComponent<Grabbable>() != null)
            {
                switch (_tileType)
                {
                    case TileType.Placable:
                        _gameObjectOnTile.GetComponent<Grabbable>()._sticked = false;
                        break;
                    case TileType.Unplacable:
                        _gameObjectOnTile.GetComponent<Grabbable>()._sticked = false;
                        // Logs every frame for as long as a Grabbable sits on this tile type.
                        Debug.LogWarning("CUSTOM ERROR: Tile at " + transform.position + " is a wall!");
                        break;
                    case TileType.BlockMovement:
                        _gameObjectOnTile.GetComponent<Grabbable>()._sticked = false;
                        Debug.LogWarning("CUSTOM ERROR: Tile at " + transform.position + " is a pit!");
                        break;
                    case TileType.Sticky:
                        _gameObjectOnTile.GetComponent<Grabbable>()._sticked = true;
                        break;
                }
            }
        }
    }
}

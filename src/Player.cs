/*
 * Moves the hero one grid cell at a time from held WASD keys, and handles its death. Each frame
 * Update checks the neighbouring tile of the logical cell `_desiredPos` through GridManager, and
 * only starts a hop when that tile is walkable and unoccupied. MoveToPos tweens the transform over
 * a third of a second, and `canMove` stays false until the hop ends. Die plays the death
 * animation, locks all input permanently through StopMove, and after one second asks GameManager
 * to reload the current scene. Animation state names are built from "Idle" or "Jump" plus the
 * facing stored in `_lastDir`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    /// <summary>
    /// False while a hop is in flight, so only one MoveToPos runs at a time; StopMove keeps it
    /// false after death.
    /// </summary>
    private bool canMove = true;
    private Vector3 currentPos;
    /// <summary>
    /// Logical grid cell of the hero. Neighbour lookups are offset from this rather than from
    /// `transform.position`, which lags behind during a tween. It changes only at Start and at the
    /// end of each hop.
    /// </summary>
    public Vector3 _desiredPos;
    /// <summary>
    /// Suffix for animator state names, for example "IdleDown" or "JumpUpFirst"; the hero starts
    /// facing down.
    /// </summary>
    private string _lastDir = "Down";

    [SerializeField] private GameManager _gameManager;
    [SerializeField] private GridManager _gridManager;
    [SerializeField] private Animator _animator;
    [SerializeField] private AudioSource _jumpSFX;

    /// <summary>
    /// Set on death; skips the whole input block, including the animator speed sync.
    /// </summary>
    private bool stopAllMovement = false;

    private void Awake() {
    }

    private void Start()
    {
        // Seeds the logical cell from the spawn position so the first key press checks the spawn
        // tile's neighbours.
        _desiredPos = transform.position;
    }

    private void Update()
    {   
        if (!stopAllMovement)
        {
            _animator.speed = _gameManager._gameSpeed;
            // Keys are ignored entirely while GameManager reports the Frozen state.
            if (_gameManager._gameState != GameManager.GameState.Frozen)
            {
                // GetKey fires while the key is held, so a held key chains hops: the next one
                // starts on the first frame after canMove returns to true. The else-if chain
                // handles one key per frame, with W, A, S, D in that priority.
                if (Input.GetKey(KeyCode.W))
                {
                    if (canMove)
                    {
                        // Facing is updated before the tile check, so a blocked move still turns
                        // the hero's idle pose toward the wall.
                        _lastDir = "Up";
                        // Every TileType except BlockMovement is walkable here. The same four
                        // checks are repeated for the other three directions.
                        if (
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.up)._tileType == Tile.TileType.Placable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.up)._tileType == Tile.TileType.Unplacable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.up)._tileType == Tile.TileType.Goal ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.up)._tileType == Tile.TileType.Sticky
                            )
                        {
                            // `_occupied` is refreshed by each Tile's own Update when the hero or
                            // an enemy sits exactly on that tile.
                            if (!_gridManager.GetTileAtPosition(_desiredPos + Vector3.up)._occupied)
                            {
                                StartCoroutine(MoveToPos(_desiredPos + Vector3.up));
                            }
                            else _animator.Play("Idle" + _lastDir);
                        }
                        else _animator.Play("Idle" + _lastDir);
                    }
                }
                else if (Input.GetKey(KeyCode.A))
                {
                    if (canMove)
                    {
                        _lastDir = "Left";
                        if (
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.left)._tileType == Tile.TileType.Placable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.left)._tileType == Tile.TileType.Unplacable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.left)._tileType == Tile.TileType.Goal ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.left)._tileType == Tile.TileType.Sticky
                            )
                        {
                            if (!_gridManager.GetTileAtPosition(_desiredPos + Vector3.left)._occupied)
                            {
                                StartCoroutine(MoveToPos(_desiredPos + Vector3.left));
                            }
                            else _animator.Play("Idle" + _lastDir);
                        }
                        else _animator.Play("Idle" + _lastDir);
                    }
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    if (canMove)
                    {
                        _lastDir = "Down";
                        if (
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.down)._tileType == Tile.TileType.Placable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.down)._tileType == Tile.TileType.Unplacable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.down)._tileType == Tile.TileType.Goal ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.down)._tileType == Tile.TileType.Sticky
                            )
                        {
                            if (!_gridManager.GetTileAtPosition(_desiredPos + Vector3.down)._occupied)
                            {
                                StartCoroutine(MoveToPos(_desiredPos + Vector3.down));
                            }
                            else _animator.Play("Idle" + _lastDir);
                        }
                        else _animator.Play("Idle" + _lastDir);
                    }
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    if (canMove)
                    {
                        _lastDir = "Right";
                        if (
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.right)._tileType == Tile.TileType.Placable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.right)._tileType == Tile.TileType.Unplacable ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.right)._tileType == Tile.TileType.Goal ||
                                _gridManager.GetTileAtPosition(_desiredPos + Vector3.right)._tileType == Tile.TileType.Sticky
                            )
                        {
                            if (!_gridManager.GetTileAtPosition(_desiredPos + Vector3.right)._occupied)
                            {
                                StartCoroutine(MoveToPos(_desiredPos + Vector3.right));
                            }
                            else _animator.Play("Idle" + _lastDir);
                        }
                        else _animator.Play("Idle" + _lastDir);
                    }
                }
            }
        }

        // Vector2.Distance ignores z. Snapping removes tween residue so that Tile's near-exact
        // position comparison sees the hero on its cell. Because `_desiredPos` is assigned from a
        // Vector2 after each hop, this also sets z to 0.
        if (Vector2.Distance(transform.position, _desiredPos) < 0.01f)
        {
            transform.position = _desiredPos;
        }
    }

    /// <summary>
    /// Re-asserts both flags every frame for the rest of the object's life. A MoveToPos that
    /// finishes after death and sets `canMove` back to true is therefore overridden on the next
    /// frame.
    /// </summary>
    private IEnumerator StopMove()
    {
        while (true)
        {
            canMove = false;
            stopAllMovement = true;
            yield return null;
        }
    }

    public void Die() {
        StartCoroutine(DeathCoro());
    }

    private IEnumerator DeathCoro()
    {
        _animator.Play("Death");
        // The death sound comes from the AudioSource on the Pivot child, not from `_jumpSFX`.
        GetComponentInChildren<Pivot>().GetComponent<AudioSource>().Play();
        stopAllMovement = true;
        // The flags are also set directly, so they take effect in this same frame before
        // StopMove's first pass.
        StartCoroutine(StopMove());
        canMove = false;
        yield return new WaitForSeconds(1f);
        // The reload coroutine runs on GameManager, so it continues independently of this hero.
        _gameManager.StartCoroutine(_gameManager.TransitionTo(SceneManager.GetActiveScene().buildIndex));
    }

    /// <summary>
    /// The target is a Vector2, so the stored `_desiredPos` ends up with z = 0.
    /// </summary>
    private IEnumerator MoveToPos(Vector2 pos)
    {        
        canMove = false;
        _animator.Play("Jump" + _lastDir + "First");
        // The wait below matches the tween's 1/3 s, so `_desiredPos` and `canMove` update as the
        // tween finishes; Update's distance check absorbs any leftover offset.
        transform.DOMove(pos, 1f/3f, false).SetEase(Ease.InOutExpo);
        // A random pitch between 0.8 and 1.2 varies consecutive jump sounds.
        _jumpSFX.pitch = Random.Range(0.8f, 1.2f);
        _jumpSFX.Play();
        yield return new WaitForSeconds(1f/3f);
        _desiredPos = pos;
        canMove = true;
        // After death, this keeps the Death animation from being replaced by an idle pose.
        if (!stopAllMovement)
        {
            _animator.Play("Idle" + _lastDir);
        }
    }
}

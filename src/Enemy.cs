using UnityEngine;

/// <summary>
/// Kills the hero once it stands within one cell, up, down, left or right, while time runs.
/// </summary>
public class Enemy : MonoBehaviour
{
    private GameManager gameManager;
    private Player player;
    private bool killed = false;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        player = FindObjectOfType<Player>();
    }

    private void Update()
    {
        // Diagonal cells lie about 1.41 away, so only the four neighbours and its own cell count.
        if (!killed && gameManager._gameState != GameManager.GameState.Frozen
            && Vector2.Distance(transform.position, player.transform.position) < 1.01f)
        {
            killed = true;
            player.Die();
        }
    }
}

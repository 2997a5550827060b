using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the game state and speed: Space toggles frozen time, R restarts the scene, and scene
/// changes go through TransitionTo.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameState {Playing, Frozen}

    public GameState _gameState = GameState.Playing;
    public float _gameSpeed = 1f;

    private bool frozenSignsTyped = false;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            _gameState = _gameState == GameState.Frozen ? GameState.Playing : GameState.Frozen;
            _gameSpeed = _gameState == GameState.Frozen ? 0f : 1f;
            // The TimeFrozen hint does not trigger by proximity; it types on the first freeze only.
            if (_gameState == GameState.Frozen && !frozenSignsTyped)
            {
                frozenSignsTyped = true;
                foreach (Sign sign in FindObjectsOfType<Sign>())
                {
                    if (sign._signType == Sign.SignType.TimeFrozen)
                    {
                        sign.StartCoroutine(sign.TypeWrite());
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            StartCoroutine(TransitionTo(SceneManager.GetActiveScene().buildIndex));
        }
    }

    public IEnumerator TransitionTo(int buildIndex)
    {
        yield return null;
        SceneManager.LoadScene(buildIndex);
    }
}

/*
 * Types a sign's message letter by letter into a TextMeshPro label once the hero's collider first
 * comes within range, with a blinking underscore cursor and a typing sound. Start replaces `_text`
 * with a fixed message for each SignType. Update checks a radius of 3 for Tutorial signs and 1 for
 * Sticky signs, and never starts typing for TimeFrozen signs. When typing ends, Blink keeps the
 * cursor flashing and a fade toward transparent begins after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class Sign : MonoBehaviour
{
    [SerializeField] private LayerMask _playerMask;
    [SerializeField] private TMP_Text _signText;
    [SerializeField] private string _text;
    /// <summary>
    /// Typed characters are appended here, so any inspector value on this serialized string appears
    /// as a prefix.
    /// </summary>
    [SerializeField] private string _currentText;
    [SerializeField] private AudioSource _audioSource;

    public enum SignType {Tutorial, TimeFrozen, Sticky}

    public SignType _signType;

    private GameManager gameManager;

    /// <summary>
    /// Makes typing start at most once per sign, even if the hero leaves and returns.
    /// </summary>
    private bool textTriggered = false;

    private void Start() {
        gameManager = FindObjectOfType<GameManager>();
        // Overrides whatever `_text` was set in the inspector.
        switch (_signType)
        {
            case SignType.Tutorial:
                _text = "WASD to move.\nR to restart.\nSpace to freeze time.";
                break;
            case SignType.Sticky:
                _text = "Enemies placed on\nred tiles cannot be removed\nfrom the tile.";
                break;
            case SignType.TimeFrozen:
                _text = "When time is frozen\nuse your mouse\nto drag enemies on purple tiles.\nClear the path to progress.";
                break;
        }
    }

    private void Update() {
        if (_signType != SignType.TimeFrozen)
        {
            Collider2D player = Physics2D.OverlapCircle(transform.position, 1f, _playerMask);

            if (_signType == SignType.Tutorial)
            {
                // The radius-1 result above is discarded for Tutorial signs, which detect the hero
                // from 3 units away.
                player = Physics2D.OverlapCircle(transform.position, 3f, _playerMask);
            }

            if (player != null)
            {
                if (!textTriggered)
                {
                    textTriggered = true;
                    StartCoroutine(TypeWrite());
                }         
            }
        }     
    }

    public IEnumerator TypeWrite()
    {
        if (_signType == SignType.Tutorial)
        {
            yield return new WaitForSeconds(1.5f);
        }

        // Spaces are appended with no delay, sound or label update. Every other character,
        // newlines included, waits 0.1 s and plays the typing sound.
        for (int i = 0; i < _text.Length; i++)
        {
            if (_text[i] == ' ')
            {
                _currentText += _text[i];
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
                _currentText += _text[i];

                // Only when a later character follows, and that character is a newline, do
                // Tutorial and TimeFrozen signs pause: eight 0.25 s steps, 2 s in total,
                // alternating space and cursor and ending on the cursor (b = 7). The last
                // character shows a trailing space instead of the cursor.
                if (i + 1 != _text.Length)
                {
                    if (_signType == SignType.Tutorial || _signType == SignType.TimeFrozen)
                    {
                        if (_text[i+1] == '\n')
                        {
                            for (int b = 0; b < 8; b++)
                            {
                                if (b % 2 != 0)
                                {
                                    _signText.text = _currentText + "_";
                                }
                                else
                                {
                                    _signText.text = _currentText + " ";
                                }
                                yield return new WaitForSeconds(0.25f);
                            }                        
                        }
                    }
                    _signText.text = _currentText + "_";
                }
                else
                {
                    _signText.text = _currentText + " ";
                }
                // Typing sounds are pitched lower (0.4–0.75) while the game is Frozen, and
                // 0.75–1.25 otherwise.
                if (gameManager._gameState == GameManager.GameState.Frozen)
                {
                    _audioSource.pitch = Random.Range(0.4f, 0.75f);
                }
                else
                {
                    _audioSource.pitch = Random.Range(0.75f, 1.25f);
                }
                _audioSource.Play();
            }
        }

        _signText.text = _currentText;
        // Blink has no exit and alternates space and underscore every 0.25 s, starting with a
        // space.
        StartCoroutine(Blink());
        yield return new WaitForSeconds(5f);
        // Runs 101 iterations 0.1 s apart, about 10.1 s, starting a 0.5 s DOColor tween toward
        // alpha 0 on each pass.
        for (int i = 100; i >= 0; i--)
        {   
            _signText.DOColor(new Color(255, 255, 255, 0), 0.5f);

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator Blink()
    {
        for (int i = 0; true; i++)
        {
            if (i % 2 != 0)
            {
                _signText.text = _currentText + "_";
            }
            else
            {
                _signText.text = _currentText + " ";
            }
            yield return new WaitForSeconds(0.25f);
        }
    }
}

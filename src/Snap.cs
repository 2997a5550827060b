/*
 * On Start, tweens the object over 0.2 s to the nearest integer position, for example (3.6, -1.2)
 * to (4, -1), and records that cell in `lastValidPos`. SnapTo eases to any target with OutCubic.
 */
using UnityEngine;
using DG.Tweening;

public class Snap : MonoBehaviour
{
    public bool snap = true;
    private Vector2 lastValidPos;

    private GridManager _gridManager;

    private void Start()
    {
        _gridManager = FindObjectOfType<GridManager>();
        lastValidPos = new Vector2(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y));
        this.SnapTo(new Vector2(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y)));
    }

    private void LateUpdate() {
    }

    public void SnapTo(Vector2 pos) {
        transform.DOMove(pos, 0.2f, false).SetEase(Ease.OutCubic);
    }
}

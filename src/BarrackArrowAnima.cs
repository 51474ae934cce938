/*
 * Sets this object to a fixed local spot and bobs it 30 units upward every 0.8 s; disabling stops
 * the tween and restores that spot.
 */
using UnityEngine;
using DG.Tweening;

public class BarrackArrowAnima : MonoBehaviour
{
    private void OnEnable()
    {
        transform.localPosition = new Vector3(47, 30, 0);

        transform.DOLocalMove(transform.localPosition + Vector3.up * 30, 0.8f)
            .SetLoops(-1, LoopType.Restart);
    }

    private void OnDisable()
    {
        transform.DOKill();
        transform.localPosition = new Vector3(47, 30, 0);
    }
}

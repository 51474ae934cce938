using DG.Tweening;
using UnityEngine;

public class FingerAnima2 : MonoBehaviour
{
    Vector3 startPos;
    private void Awake()
    {
        startPos = transform.Find("finger").localPosition;
    }
    private void OnEnable()
    {
        // Loops forever from its start position to the origin, restarting at the start each
        // time; an enable after a disable mid-tween starts again from the same place.
        transform.Find("finger").localPosition = startPos;
        transform.Find("finger").DOLocalMove(Vector3.zero, 1).SetLoops(-1);
    }
    private void OnDisable()
    {
        // The looping tween is killed on disable so it does not pile up with a new one on the next
        // enable.
        transform.Find("finger").DOKill();
    }
}

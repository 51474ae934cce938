using DG.Tweening;
using UnityEngine;

public class FingerAnima2 : MonoBehaviour
{
    private void OnEnable()
    {
        // Loops forever from its current position to the origin, restarting at the start each
        // time.
        transform.Find("finger").DOLocalMove(Vector3.zero, 1).SetLoops(-1);
    }
    private void OnDisable()
    {
        // The looping tween is killed on disable so it does not pile up with a new one on the next
        // enable.
        transform.Find("finger").DOKill();
    }
}

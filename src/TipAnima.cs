/*
 * While enabled, the object wobbles about z in an endlessly looping punch rotation; disabling
 * kills the tween and straightens it.
 */
using DG.Tweening;
using UnityEngine;

public class TipAnima : MonoBehaviour
{
    private void OnEnable()
    {

        this.transform.localEulerAngles = Vector3.zero;
        this.transform.DOPunchRotation(new Vector3(0, 0, 10), 2, 4, 0.4f).SetLoops(-1);
    }
    private void OnDisable()
    {
        this.transform.DOKill();
        this.transform.localEulerAngles = Vector3.zero;
    }
}

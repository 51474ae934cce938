/*
 * Shows this object only while the PlayerControl player is within hideDistance. It scales up to
 * its starting scale with an overshoot, or down to zero, over 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AutoHideUi : MonoBehaviour {
    Transform player;
    Vector3 initScale;
    public float hideDistance;
	// Use this for initialization
	void Start () {
        player = PlayerControl.Instance.transform;
        initScale = transform.localScale;
        StartCoroutine(CheckDistance());
    }

    IEnumerator CheckDistance()
    {
        while (true)
        {
            float distance = Vector3.Distance(transform.position, player.position);
            // The exact-zero and above-zero scale checks mean a tween starts only on a state
            // change; each tween is waited out so the next check sees its final scale.
            if (distance < hideDistance&&transform.localScale.x==0)
            {
                transform.DOScale(initScale, 0.5f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.5f);
            }
            else if (distance >= hideDistance&& transform.localScale.x>0)
            {
                transform.DOScale(0, 0.5f);
                yield return new WaitForSeconds(0.5f);
            }

            yield return null;
        }
    }
}

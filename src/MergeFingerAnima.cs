/*
 * Repeatedly slides the child named "1" from its local origin toward (90, -10) with a one-second
 * DOTween move, restarting every 1.3 seconds while this object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MergeFingerAnima : MonoBehaviour
{
    void OnEnable()
    {
        StartCoroutine("Anima");
    }

    void OnDisable()
    {
        StopCoroutine("Anima");
    }

    IEnumerator Anima()
    {
        var finger1 = transform.Find("1");
        finger1.localPosition = new Vector3(0f, 0f, 0f);
        while (true)
        {
            finger1.localPosition = new Vector3(0f, 0f, 0f);
            finger1.DOLocalMove(new Vector3(90f, -10f, 0f), 1f);
            // The extra 0.3 seconds hold the finger at its end point before it snaps back.
            yield return new WaitForSeconds(1.3f);
        }
    }
}

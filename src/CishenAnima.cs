/*
 * Loops an animation that starts after a 0.6 s delay. The dachui child rotates to 45 degrees over
 * one second, then rotates back over 0.5 s, eased by curve. The fish child shakes its scale 0.3 s
 * into that return.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CishenAnima : MonoBehaviour
{
    Transform fish;
    Transform dachui;
    public AnimationCurve curve;
    // Start is called before the first frame update
    void Start()
    {
        fish = transform.Find("fish");
        dachui = transform.Find("dachui");

        StartCoroutine(Anima());
    }
    IEnumerator Anima()
    {
        yield return new WaitForSeconds(0.6f);
        // One cycle lasts 2 s (1 + 0.3 + 0.7), so the return ends at 1.5 s and the shake ends at
        // 1.8 s.
        while(true)
        {
            dachui.DOLocalRotate(new Vector3(0, 0, 45), 1, RotateMode.Fast);
            yield return new WaitForSeconds(1);
            dachui.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.Fast).SetEase(curve);
            yield return new WaitForSeconds(0.3f);
            fish.DOShakeScale(0.5f, 0.1f, 10, 15, true);
            yield return new WaitForSeconds(0.7f);
        }
    }
}

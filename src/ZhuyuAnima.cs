/*
 * Rocks the "yan" child back and forth, starting 0.6 s after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ZhuyuAnima : MonoBehaviour
{
    Transform yan;
    Transform top;
    Transform shuihu;

    Vector3 yanInitRot;

    void Start()
    {
        yan = transform.Find("yan");
        top = transform.Find("top");
        shuihu = transform.Find("shuihu");

        StartCoroutine(Anima());
    }

    IEnumerator Anima()
    {
        yield return new WaitForSeconds(0.6f);

        // The pose is read after the wait, so the swing is centred on it; it then yo-yos 10
        // degrees about z every second.
        yanInitRot = yan.localEulerAngles;
        yan.DOLocalRotate(yanInitRot + new Vector3(0, 0, -10), 1, RotateMode.Fast)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

}

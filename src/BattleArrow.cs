/*
 * While enabled, turns this object every frame so its local x axis points at a scene position that
 * is looked up once each time it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleArrow : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine("LookBattle");
    }

    private void OnDisable()
    {
        StopCoroutine("LookBattle");
    }

    private IEnumerator LookBattle()
    {
        var targetPos = GameObject.Find("Building").transform.Find("解锁入侵").Find("pos").position;
        while (true)
        {
            transform.right = targetPos - transform.position;
            yield return null;
        }
    }
}

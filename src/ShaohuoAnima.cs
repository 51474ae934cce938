/*
 * Loops a short cooking animation on two child objects, "fish" and "yasuo", found by name after a
 * 0.6 s delay. Each 2 s cycle stretches yasuo to double height over 1.5 s. It then throws the fish
 * 9 units up with a random spin, shrinks yasuo back, and drops the fish to its start over 0.8 s.
 * That fall and the 1.3 s spin overlap the next cycle. The start rotation is restored when the
 * fall ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ShaohuoAnima : MonoBehaviour
{
    Transform fish;
    Transform yasuo;
    Vector3 fishInitPos;
    Vector3 fishInitRot;
    
    void Start()
    {

        StartCoroutine(Anima());
        
    }

    IEnumerator Anima()
    {
        yield return new WaitForSeconds(0.6f);
        fish = transform.Find("fish");
        yasuo = transform.Find("yasuo");

        // World position and angles are captured once, so every cycle returns the fish to the same
        // spot.
        fishInitPos = fish.position;
        fishInitRot = fish.eulerAngles;
        while (true)
        {          
            //烤                   
            yasuo.DOScale(new Vector3(1, 2, 1), 1.5f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(1.5f);
            //吐
            fish.DOMove(fishInitPos+Vector3.up*9,0.5f);
            fish.DORotate(new Vector3(Random.Range(0,360), Random.Range(0, 360), Random.Range(0, 360)), 1.3f);
            yasuo.DOScale(new Vector3(1,1,1), 0.8f);
            yield return new WaitForSeconds(0.5f);
            fish.DOMove(fishInitPos,0.8f).OnComplete(()=> {
                fish.eulerAngles = fishInitRot;
            }).SetEase(Ease.InSine);
        }
    }
}

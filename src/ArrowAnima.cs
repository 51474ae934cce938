/*
 * Plays a chasing highlight across the child sprites: while the object is enabled, every 0.1 s the
 * next sprite brightens to full alpha in 0.1 s while the one lit before it fades back to half
 * alpha over 0.3 s, wrapping back to the first child. Sprites are cached once, on first enable,
 * and disabling stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ArrowAnima : MonoBehaviour {
    bool isInit = false;
    SpriteRenderer[] sprites;
    void Init () {
        sprites = GetComponentsInChildren<SpriteRenderer>();
    }

    private void OnEnable()
    {
        if (!isInit)
        {
            isInit = true;
            Init();
        }
        // Started by name so that the string StopCoroutine in OnDisable can stop it; each enable
        // restarts at the first sprite with all sprites faded.
        StartCoroutine("Anima");
    }

    private void OnDisable()
    {
        StopCoroutine("Anima");
    }

    IEnumerator Anima()
    {
        // Both colors reuse the first sprite's RGB, so every child takes on that tint.
        Color fadeColor = new Color(sprites[0].color.r, sprites[0].color.g, sprites[0].color.b, 0.5f);
        Color lightColor = new Color(sprites[0].color.r, sprites[0].color.g, sprites[0].color.b, 1.0f);

        foreach(SpriteRenderer a in sprites)
        {
            a.color = fadeColor;
        }
        int index = 0;
        int childCount = transform.childCount;
        SpriteRenderer tempSprite = null;
        while (true)
        {
            if(tempSprite!=null)
                tempSprite.DOColor(fadeColor, 0.3f).SetEase(Ease.Linear);
            sprites[index].DOColor(lightColor, 0.1f).SetEase(Ease.Linear);
            tempSprite = sprites[index];
            index++;
            if(index>=childCount)
            {
                index = 0;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}

/*
 * Runs a looping pulse on three child cubes and a rising drift on the children of an "arrow"
 * child, using DOTween. Enabling looks the children up by name, then starts the cube-cycle
 * coroutine and the arrow tweens. Disabling stops the coroutine and kills the arrow, cube and
 * cube-material tweens.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RuqinUpAnima : MonoBehaviour
{    
    // ── Private ───────────────────────────────────────────────────────────────
    private Transform cube1;
    private Transform cube2;
    private Transform cube3;
    private Transform arrow;

    // ── Unity ─────────────────────────────────────────────────────────────────
    private void OnEnable()
    {
        // Find returns null for a missing child name.
        this.cube1 = transform.Find("1");
        this.cube2 = transform.Find("2");
        this.cube3 = transform.Find("3");
        this.arrow = transform.Find("arrow");
        StartCoroutine("Anima");
        ArrowAnima();
    }

    private void OnDisable()
    {
        // Cube tweens are killed too, so a quick re-enable does not overlap the old cycle.
        StopCoroutine("Anima");
        for (int i = 0; i < arrow.childCount; i++)
            arrow.GetChild(i).DOKill();
        foreach (Transform cube in new[] { cube1, cube2, cube3 })
        {
            cube.DOKill();
            // The object is already inactive here, so inactive renderers are looked up too.
            foreach (MeshRenderer r in cube.GetComponentsInChildren<MeshRenderer>(true))
                r.material.DOKill();
        }
    }

    // ── Animation ─────────────────────────────────────────────────────────────
    IEnumerator Anima()
    {
        while (true)
        {
            CubeAnima(cube1, 0f);
            CubeAnima(cube2, 0.2f);
            CubeAnima(cube3, 0.4f);
            // The third cube's fade ends at 0.4 + 0.5 + 0.5 = 1.4s, so the 1.42s wait restarts the
            // cycle just after every tween finishes.
            yield return new WaitForSeconds(1.42f);
        }
    }

    private void CubeAnima(Transform cube, float delay)
    {
        // Scale and colour are reset before each pulse, so every cycle starts from the same state.
        cube.localScale = Vector3.one * 0.2f;
        cube.GetComponentInChildren<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0.5f);
        cube.DOScale(1.2f, 1f).SetEase(Ease.Linear).SetDelay(delay);
        // The fade starts halfway through the 1s scale tween.
        cube.GetComponentInChildren<MeshRenderer>().material.DOFade(0f, 0.5f).SetEase(Ease.Linear).SetDelay(delay + 0.5f);
    }

    private void ArrowAnima()
    {
        for (int i = 0; i < arrow.childCount; i++)
        {
            float delay = Random.Range(0f, 1f);
            Transform arr = arrow.GetChild(i);
            
            // Killing first keeps repeated enables from stacking move tweens on one arrow.
            arr.DOKill();
            arr.localPosition = new Vector3(Random.Range(-0.5f, 0.5f), -0.5f, Random.Range(-0.5f, 0.5f));
            // SetLoops(-1) repeats forever, each loop starting again from the random start point.
            arr.DOLocalMove(arr.localPosition + Vector3.up * Random.Range(1f, 1.5f), 1.5f).SetEase(Ease.Linear).SetDelay(delay).SetLoops(-1);
        }
    }
}

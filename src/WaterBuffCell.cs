/*
 * Shows a countdown ring over this buff cell for 1.5 s and then opens the buff named by type
 * through BuffManager; if StopTime runs first, the buff is not opened and the ring is removed.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class WaterBuffCell : MonoBehaviour
{
    Transform fill;

    [HideInInspector]
    public string type;

    public void StartTime()
    {
        StartCoroutine("TimeIe");
    }

    public void StopTime()
    {

        StopCoroutine("TimeIe");
        if (fill!=null)
        {
            Destroy(fill.gameObject);
        }
    }

    IEnumerator TimeIe()
    {
        fill = Instantiate(WaterBuffManager.Instance.buffFill);
        fill.position = new Vector3(transform.position.x,fill.position.y, transform.position.z);
        Material fillMat = fill.Find("fill").GetComponent<SpriteRenderer>().material;
        float arcValue = 360;
        float time = 1.5f;
        // _Arc2 is tweened from 360 to 0, so the ring empties at a steady rate over the same wait.
        DOTween.To(() => arcValue, (x) => arcValue = x, 0, time).OnUpdate(()=> {
            fillMat.SetFloat("_Arc2", arcValue);
        }).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time);
        if (fill != null)
        {
            Destroy(fill.gameObject);
        }
        BuffManager.Instance.OpenTopBuff(type);
    }
}

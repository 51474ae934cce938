/*
 * Spawns a floating text tip from the "tip" resource under a named canvas. The tip grows to 1.5
 * scale and rises 100 units over the given seconds, then is destroyed. The two methods differ only
 * in the canvas used.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TipPop : MonoBehaviour
{
    public static void GenerateTip(string str, float time)
    {
        GameObject tip = Resources.Load("tip") as GameObject;
        GameObject tipObj = Instantiate(tip, GameObject.Find("Canvas").transform);
        tipObj.GetComponentInChildren<Text>().text = str;
        tipObj.transform.DOScale(1.5f, time);
        // Destruction is tied to the move tween, which lasts as long as the scale tween.
        tipObj.transform.DOLocalMove(tipObj.transform.localPosition + Vector3.up * 100, time).OnComplete(() => {
            Destroy(tipObj.gameObject);
        });
    }
    public static void GenerateTipRuqin(string str, float time)
    {
        GameObject tip = Resources.Load("tip") as GameObject;
        GameObject tipObj = Instantiate(tip, GameObject.Find("RuqinCanvas").transform);
        tipObj.GetComponentInChildren<Text>().text = str;
        tipObj.transform.DOScale(1.5f, time);
        tipObj.transform.DOLocalMove(tipObj.transform.localPosition + Vector3.up * 100, time).OnComplete(() => {
            Destroy(tipObj.gameObject);
        });
    }
}

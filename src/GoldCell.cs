/*
 * A pickup that, when a "Player"-tagged collider enters, stops its scatter tween, destroys itself
 * and credits moneyCount to MoneyManager.
 */
using UnityEngine;
using DG.Tweening;

public class GoldCell : MonoBehaviour {

    [HideInInspector]
    public float moneyCount;


   
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag=="Player")
        {
            transform.DOKill();
            Destroy(gameObject);
            MoneyManager.Instance.GetMoney(moneyCount);
        }
    }
}

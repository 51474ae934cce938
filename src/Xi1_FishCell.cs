/*
 * When a fish touches an object tagged "seaweed", spawns the first leaves effect one unit above
 * and ahead of the fish, shrinks the seaweed to zero over 0.3 seconds, then destroys it.
 */
using UnityEngine;
using DG.Tweening;

public class Xi1_FishCell : MonoBehaviour
{
    GameObject leavesPs;
    void Start()
    {
        leavesPs = Xi1_Main.Instance.leavesPs[0];
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "seaweed")
        {
            Instantiate(leavesPs, transform.position + Vector3.up * 1 + transform.forward * 1, leavesPs.transform.rotation);
            other.transform.DOScale(0, 0.3f).OnComplete(() =>
            {
                Destroy(other.gameObject);
            });
        }
    }
}

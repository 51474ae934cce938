/*
 * Makes the object turn toward a passing collider on layer 14 and then spring back. On entry it
 * points 2.5 units below that object and tweens there from its old angle over 0.8 s, then returns
 * to the angle recorded in Start over another 0.8 s. While this runs, inPersonEnter ignores new
 * entries.
 */
using UnityEngine;
using DG.Tweening;

public class Xi1_SeedCell : MonoBehaviour {
    Vector3 initAngle;
    void Start () {
        initAngle = transform.eulerAngles;
    }

    bool inPersonEnter = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 14)
            return;

        if (inPersonEnter)
            return;

        inPersonEnter = true;
        Transform player = other.transform;
        transform.DOKill();
        Vector3 startAngle = transform.eulerAngles;
        transform.forward = player.position+Vector3.up*-2.5f - transform.position;
        // From() animates from startAngle to the rotation just set by the forward assignment.
        transform.DORotate(startAngle, 0.8f).From().OnComplete(()=> {
            transform.DORotate(initAngle, 0.8f).OnComplete(() => {
                inPersonEnter = false;
            });
        });
    }
}

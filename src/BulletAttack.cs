using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletAttack : MonoBehaviour
{
    /// <summary>
    /// Moves a transform toward a target at a fixed speed and runs action when it arrives.
    /// </summary>
    public void MoveToTarget(Transform move, Transform target, System.Action action)
    {
        StartCoroutine(PsMoveToTarget(move, target, action));
    }

    IEnumerator PsMoveToTarget(Transform move, Transform target, System.Action action)
    {
        var speed = 14f;
        while (true)
        {
            // If the target is destroyed, the projectile is destroyed and action is never called.
            if (target == null)
            {
                Destroy(move.gameObject);
                yield break;
            }
            Vector3 dir = (target.position - move.position).normalized;
            // The step stops at the target, so a frame's step (14 × deltaTime) never carries the
            // projectile past it and out of the 0.1 arrival radius.
            move.position += dir * Mathf.Min(speed * Time.deltaTime, Vector3.Distance(target.position, move.position));

            if (Vector3.Distance(target.position, move.position) < 0.1f)
            {
                break;
            }
            yield return null;
        }
        action();
    }
}

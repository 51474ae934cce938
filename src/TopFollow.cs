/*
 * Snaps this object to the target's world position every frame.
 */
using UnityEngine;

public class TopFollow : MonoBehaviour
{
    public Transform target;
    void Update()
    {
        transform.position = target.position;
    }
}

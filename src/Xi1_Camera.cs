/*
 * Follows the target on y and z with smoothing, keeping the starting offset, while x stays fixed.
 */
using UnityEngine;

public class Xi1_Camera : MonoBehaviour
{
    public Transform target;

    Vector3 offset;
    float speed;
    void Start()
    {
        offset = target.position - transform.position;
        // Computed once from the first frame's deltaTime, so each frame closes a fixed fraction of
        // the remaining gap.
        speed = Time.deltaTime * 5;
    }

    void Update()
    {
        Vector3 end = target.position - offset;
        transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, end.y, speed), Mathf.Lerp(transform.position.z, end.z, speed));
       
    }
}

/*
 * Each frame, moves this object a fixed fraction of the way toward the target, keeping the offset
 * it started with.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    public Transform target;
    private Vector3 offset;
    private float speed;
    void Start()
    {
        offset = target.position - this.transform.position;
        // Set once from the first frame's delta: 0.02 s gives 0.1, closing 10% of the gap per
        // frame.
        speed = Time.deltaTime * 5;
    }
    void Update()
    {
        var pos = target.position - offset;
        this.transform.position = new Vector3(Mathf.Lerp(this.transform.position.x, pos.x, speed), Mathf.Lerp(this.transform.position.y, pos.y, speed), Mathf.Lerp(this.transform.position.z, pos.z, speed));
    }
}

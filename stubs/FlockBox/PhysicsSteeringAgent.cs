// Stand-in for FlockBox's PhysicsSteeringAgent: while enabled and its Rigidbody is not kinematic, each
// physics step sets the body's velocity toward its box's target (slowing within slowingRadius, at most
// maxSpeed), pushed away from agents closer than separationRadius, and turns the fish the way it swims.
using UnityEngine;

namespace CloudFine.FlockBox
{
    public class PhysicsSteeringAgent : MonoBehaviour
    {
        public float maxSpeed = 30, slowingRadius = 6, separationRadius = 1.5f;
        internal FlockBox box;
        Rigidbody body;

        void Awake() => body = GetComponent<Rigidbody>();

        void FixedUpdate()
        {
            if (body.isKinematic) return;
            Vector3 toTarget = box.target.position - transform.position;
            Vector3 velocity = toTarget.normalized * maxSpeed * Mathf.Min(1, toTarget.magnitude / slowingRadius);
            foreach (PhysicsSteeringAgent other in box.agents)
            {
                Vector3 away = transform.position - other.transform.position;
                if (other != this && away.magnitude < separationRadius)
                    velocity += away.normalized * maxSpeed * (1 - away.magnitude / separationRadius);
            }
            if (velocity.magnitude > maxSpeed) velocity = velocity.normalized * maxSpeed;
            body.velocity = velocity;
            if (velocity.magnitude > 1) transform.forward = velocity;
        }

        void OnDestroy() => box.agents.Remove(this);
    }
}

// Stand-in for Unity's physics: colliders are boxes or spheres in world space (from the transform's
// position and scale, rotation ignored), rays and overlaps test them with layer masks, rigidbodies move
// by their velocity each physics step, and trigger enter/exit messages go to both objects when a
// collider overlaps a trigger and one of them has a Rigidbody. There is no gravity or collision response.
// A playing particle system's particles hit the first solid collider straight ahead of it, one each
// physics step (OnParticleCollision, with the system's object).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal abstract Bounds bounds { get; }
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }
        internal bool Active => enabled && !destroyed && gameObject.Live;

        // Distance along the ray to where it enters this collider, or -1.
        internal abstract float Cast(Ray ray);
        // Radius of a sphere round the centre that holds the collider.
        internal abstract float Reach { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(abs, size));
            }
        }

        internal override float Reach => bounds.extents.magnitude;

        /// <summary>
        /// A ray that starts inside the box gives distance 0 and counts as a hit; Unity's raycasts
        /// do not detect a collider that holds the ray's origin.
        /// </summary>
        internal override float Cast(Ray ray)
        {
            Bounds b = bounds;
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return -1;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        internal override Bounds bounds =>
            new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), Vector3.one * WorldRadius * 2);

        internal override float Reach => WorldRadius;

        internal override float Cast(Ray ray)
        {
            Vector3 oc = ray.origin - bounds.center;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
            // An origin inside the sphere likewise gives 0 here, where Unity reports no hit.
            if (c <= 0) return 0;
            float disc = b * b - c;
            if (disc < 0 || b > 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1;
        public float drag;

        /// <summary>
        /// The transform moves at once here; Unity's MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        // A force acts over one physics step.
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force / mass * Engine.FrameTime;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        /// <summary>
        /// This is the collider's own transform; Unity gives the transform of the attached
        /// Rigidbody when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>
        /// Every layer is in the default mask here; Unity's default, Physics.DefaultRaycastLayers,
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        const int AllLayers = ~0;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int mask)
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.Live || (mask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.Active) list.Add(col);
            }
            return list;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = AllLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                float d = c.Cast(ray);
                if (d >= 0 && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            // Hits are sorted nearest first here; Unity's RaycastAll returns them in no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = AllLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hit = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask = AllLayers) => Raycast(ray, out _, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 closest = c is SphereCollider ? b.center : Clamp(position, b);
                float reach = c is SphereCollider s ? s.WorldRadius : 0;
                if (Vector3.Distance(position, closest) <= radius + reach) found.Add(c);
            }
            return found.ToArray();
        }

        // The box is turned by orientation; each collider counts by the sphere that holds it.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            Quaternion inv = Quaternion.Inverse(orientation);
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 local = inv * (c.bounds.center - center);
                float r = c.Reach;
                if (Math.Abs(local.x) <= halfExtents.x + r && Math.Abs(local.y) <= halfExtents.y + r && Math.Abs(local.z) <= halfExtents.z + r)
                    found.Add(c);
            }
            return found.ToArray();
        }

        static Vector3 Clamp(Vector3 p, Bounds b) => new Vector3(
            Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return OverlapSphereWith(sa, b);
            if (b is SphereCollider sb) return OverlapSphereWith(sb, a);
            return Touch(a.bounds, b.bounds);
        }

        static bool Touch(Bounds x, Bounds y)
        {
            for (int i = 0; i < 3; i++)
                if (x.max[i] < y.min[i] || y.max[i] < x.min[i]) return false;
            return true;
        }

        static bool OverlapSphereWith(SphereCollider s, Collider other)
        {
            Vector3 c = s.bounds.center;
            Vector3 closest = other is SphereCollider ? other.bounds.center : Clamp(c, other.bounds);
            float reach = other is SphereCollider o ? o.WorldRadius : 0;
            return Vector3.Distance(c, closest) <= s.WorldRadius + reach;
        }

        // One physics step: bodies move by their velocity, then trigger enter/exit are sent.
        internal static void Step()
        {
            List<Collider> all = Colliders(AllLayers);
            var bodies = new HashSet<Rigidbody>();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.Live && go.GetComponent<Rigidbody>() is Rigidbody rb && !rb.isKinematic)
                    bodies.Add(rb);
            foreach (Rigidbody rb in bodies)
            {
                rb.transform.position += rb.velocity * Time.deltaTime;
                rb.velocity *= Math.Max(0, 1 - rb.drag * Time.deltaTime);
            }

            var now = new HashSet<(Collider, Collider)>();
            var withBody = all.FindAll(c => c.attachedRigidbody != null);
            var box = new Dictionary<Collider, Bounds>();
            foreach (Collider c in all) box[c] = c.bounds;
            foreach (Collider a in withBody)
                foreach (Collider b in all)
                {
                    if (a == b || a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Touch(box[a], box[b])) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (now.Contains(pair) || (b.attachedRigidbody == a.attachedRigidbody)) continue;
                    if (Overlap(a, b)) now.Add(pair);
                }
            // Only enter and exit are sent; Unity also sends OnTriggerStay every physics step
            // while a pair stays overlapped.
            foreach (var pair in now)
                if (!touching.Contains(pair)) Notify(pair, "OnTriggerEnter");
            foreach (var pair in touching)
                if (!now.Contains(pair)) Notify(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);

            // Any playing system counts here, and only the collider's object gets the message;
            // Unity sends it only when the system's Collision module has Send Collision Messages
            // on, and also to the particle system's own object.
            foreach (GameObject go in Engine.SceneObjects())
                if (go.Live && go.GetComponent<ParticleSystem>() is ParticleSystem ps && ps.isPlaying)
                    foreach (RaycastHit hit in RaycastAll(new Ray(go.transform.position, go.transform.forward), float.MaxValue))
                        if (!hit.collider.isTrigger) { Send(hit.collider.gameObject, go, "OnParticleCollision"); break; }
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            Send(pair.a, pair.b, message);
            Send(pair.b, pair.a, message);
        }

        static void Send(Collider to, Collider other, string message)
        {
            if (!to.destroyed && !other.destroyed) Send(to.gameObject, other, message);
        }

        static void Send(GameObject to, object arg, string message)
        {
            foreach (Component c in to.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, arg);
        }

        internal static void Reset() => touching.Clear();
    }
}

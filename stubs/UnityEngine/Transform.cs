// Stand-in for Unity's Transform: a hierarchy with local position, rotation and scale, and the world
// values computed through the parents as Unity computes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentRef;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentRef != null ? parentRef.children.IndexOf(this) : Engine.roots.IndexOf(this);
        /// <summary>
        /// Enumerates a copy of the children, so reparenting them inside a foreach misses none; in
        /// Unity the enumeration follows the live list and skips children moved out of it.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentRef != null) parentRef.children.Remove(this);
            else Engine.roots.Remove(this);
            bool wasLive = gameObject.Live;
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
                SetInScene(this, p.gameObject.inScene);
            }
            else if (gameObject.inScene) Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasLive != gameObject.Live) Engine.ActivationChanged(gameObject, !wasLive);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        static void SetInScene(Transform t, bool inScene)
        {
            t.gameObject.inScene = inScene;
            foreach (Transform c in t.children) SetInScene(c, inScene);
        }

        // A name or a path of names ("a/b"); inactive children are found too.
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                    if (c.name == part && !c.gameObject.destroyed) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 position
        {
            get => parentRef != null ? parentRef.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentRef != null ? parentRef.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentRef != null ? parentRef.rotation * localRotation : localRotation;
            set => localRotation = parentRef != null ? Quaternion.Inverse(parentRef.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation; Unity derives lossyScale from
        /// the world matrix, so under a rotated parent with unequal scales the two differ.
        /// </summary>
        public Vector3 lossyScale => parentRef != null ? Vector3.Scale(parentRef.lossyScale, localScale) : localScale;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentRef != null ? parentRef.TransformPoint(inParent) : inParent;
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = parentRef != null ? parentRef.InverseTransformPoint(world) : world;
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }
    }
}

// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, ScriptableObject):
// scene membership, activation, components, Instantiate (a deep copy of the hierarchy with references
// into it remapped) and Destroy (at the end of the frame), with destroyed objects comparing equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed, destroyQueued;
        static int nextId;
        readonly int id = ++nextId;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        /// <summary>
        /// Only the name is returned here; Unity's ToString adds the type in brackets, as in
        /// "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        internal static T FindLiveComponent<T>() where T : Component
        {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.Live && go.GetComponent<T>() is T c) return c;
            return null;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, true, t => { t.position = position; t.rotation = rotation; });
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, true, t => { t.position = position; t.rotation = rotation; });

        static Object Clone(Object original, Transform parent, bool worldSpace, Action<Transform> place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // A ScriptableObject is copied with MemberwiseClone here, so the copy keeps the
            // original's instance ID and name and shares its arrays, lists and other referenced
            // objects; Unity gives the copy a new instance ID, adds "(Clone)" to the name and
            // copies the serialized fields.
            if (original is ScriptableObject so) return so.CloneAsset();
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            Engine.Adopt(copy, parent, place);
            return map[original];
        }

        // Unity copies a component's serialized state: public and [SerializeField] fields of the game's
        // scripts, the whole state of the engine's own components. References into the copied
        // hierarchy are pointed at the copy; arrays and lists are copied. What Unity does not
        // serialize (dictionaries, delegates, events added at run time) keeps the new instance's own.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.DeclaringType == typeof(MonoBehaviour)) continue;
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;
                    if (!engineType && !serialized) continue;
                    if (Copyable(f.FieldType, engineType)) f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        // A scene or prefab is deserialized: the game's serialized fields left null get Unity's empty
        // value (an empty string, array or list, a new serializable object).
        internal static void FillSerialized(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized
                        || typeof(Object).IsAssignableFrom(ft) || !Copyable(ft, false) || ft.IsValueType) continue;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static bool Copyable(Type t, bool engineType)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray) return true;
            if (engineType || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case Array a:
                    Array arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list:
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Remap(item, map));
                    return copy;
            }
            return value.GetType().IsValueType ? value : memberwiseClone.Invoke(value, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity's CreateInstance also calls Awake and OnEnable on
        /// the new object and has no new() constraint.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
        internal Object CloneAsset() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool inScene;
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws a UnityException when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            components.Add(new Transform { gameObjectRef = this });
            if (inScene) Engine.roots.Add(transform);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool Live => inScene && activeInHierarchy && !destroyed;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool wasLive = Live;
            activeSelfFlag = value;
            if (wasLive != Live) Engine.ActivationChanged(this, !wasLive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObjectRef = this;
            components.Add(c);
            Engine.Created(c);
            if (Live && !Engine.Loading) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        // Looks through the active objects of the loaded scene; a path with '/' starts at a root.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (Transform root in Engine.roots.ToArray())
                {
                    if (root.name != parts[0] || !root.gameObject.Live) continue;
                    Transform t = parts.Length > 1 ? root.Find(parts[1]) : root;
                    if (t != null && t.gameObject.Live) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.Live) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined matches nothing here, giving an empty array (and null from
        /// FindGameObjectWithTag), unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.tag == tag && go.Live) list.Add(go);
            return list.ToArray();
        }

        // Copies this object and its children with their components; map records original -> copy.
        internal static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false)
            { activeSelfFlag = source.activeSelfFlag, layer = source.layer, tag = source.tag };
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component sc = source.components[i];
                if (sc.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(sc.GetType());
                cc.gameObjectRef = copy;
                copy.components.Add(cc);
                map[sc] = cc;
            }
            foreach (Transform child in st.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject cchild = CopyTree(child.gameObject, map);
                cchild.transform.SetParent(ct, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;
        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef.transform;
        public string tag { get => gameObjectRef.tag; set => gameObjectRef.tag = value; }
        public override string name { get => gameObjectRef.name; set => gameObjectRef.name = value; }

        public T GetComponent<T>()
        {
            foreach (Component c in gameObjectRef.components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform child in t.children) Collect(child, includeInactive, list);
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && gameObject.Live && mb.awoken && !destroyed)
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject.Live;
    }
}

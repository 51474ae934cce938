// Stand-in for the Unity player loop, driven by the host (the player program and the tests): scene
// loading, the messages (Awake, OnEnable, Start, also as a coroutine, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit), coroutines, Invoke, delayed Destroy and
// fixed-step time. Its state is static, as Unity's is. Exceptions thrown by the game's code are logged
// and the frame goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Component> createdWhileLoading = new List<Component>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int suspended;
        static int pendingLoad = -1;

        internal static bool Loading { get; private set; }
        public static int LoadedScene { get; private set; } = -1;
        public static string LoadedSceneName => LoadedScene >= 0 ? scenes[LoadedScene].name : null;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions the game's code threw inside messages, coroutines and callbacks.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Runs each frame after Update and the coroutines (the tween engine and the SDK stand-ins hook here).</summary>
        public static event Action Updating;
        /// <summary>Runs when the engine is reset, so that the stand-ins clear their static state.</summary>
        public static event Action Resetting;

        /// <summary>Registers a scene in build order; build creates its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        /// <summary>A prefab: an object kept outside the scene, as an asset is, to be instantiated.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        public static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Destroys every object and clears time, input and the stand-ins' static state.</summary>
        public static void Reset()
        {
            UnloadAll();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            Exceptions.Clear();
            QuitRequested = false;
            pendingLoad = -1;
            LoadedScene = -1;
            Resetting?.Invoke();
        }

        public static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene " + index + " is not registered.");
            UnloadAll();
            LoadedScene = index;
            Loading = true;
            try { scenes[index].build(); }
            finally { Loading = false; }
            var created = createdWhileLoading.ToArray();
            createdWhileLoading.Clear();
            foreach (Component c in created) Object.FillSerialized(c);
            foreach (Component c in created)
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && mb.gameObject.Live) Wake(mb);
        }

        internal static void RequestLoad(int index) => pendingLoad = index;

        static void UnloadAll()
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Physics.Reset();
        }

        /// <summary>Host: the object at a path from a root ("Canvas/Top/levelBg"), active or not.</summary>
        public static Transform FindPath(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (Transform root in roots)
            {
                if (root.name != parts[0] || root.gameObject.destroyed) continue;
                Transform t = parts.Length > 1 ? root.Find(parts[1]) : root;
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Host: an object is UI when it or a parent holds a UnityEngine.UI component, unless it has a
        /// collider (a card that rays hit, laid out in the world).</summary>
        public static bool IsUI(Transform t)
        {
            if (t.GetComponent<Collider>() != null) return false;
            for (; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components)
                    if (c.GetType().Namespace == "UnityEngine.UI") return true;
            return false;
        }

        /// <summary>Host: the screen point of an object: a UI object's position, else where the main camera sees it.</summary>
        public static Vector3 ScreenPoint(Transform t)
        {
            if (IsUI(t)) return new Vector3(t.position.x, t.position.y, 0);
            Camera cam = Camera.main;
            return cam != null ? cam.WorldToScreenPoint(t.position) : Vector3.zero;
        }

        /// <summary>Host: presses a Button as a finger does (down over it, a frame, up and onClick, a frame).
        /// Returns false when the button is missing, inactive or not interactable.</summary>
        public static bool Click(Transform t)
        {
            var button = t != null ? t.GetComponent<UI.Button>() : null;
            if (button == null || !button.isActiveAndEnabled || !button.interactable) return false;
            Input.PointerDown(ScreenPoint(t), t.gameObject);
            Step();
            Input.PointerUp();
            button.onClick.Invoke();
            Step();
            return true;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.BeginFrame();
            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                if (!mb.isActiveAndEnabled || mb.destroyed) continue;
                pendingStart.Remove(mb);
                if (Send(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            if (Time.deltaTime > 0)
            {
                ForEachLive("FixedUpdate");
                Physics.Step();
            }
            ForEachLive("Update");
            RunInvokes();
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready()) co.Advance();
            coroutines.RemoveAll(c => c.done);
            Guard(() => Updating?.Invoke());
            ForEachLive("LateUpdate");
            foreach (var item in destroyQueue.ToArray())
                if (item.at <= Time.time) { destroyQueue.Remove(item); DestroyNow(item.obj); }
            Input.EndFrame();
            if (pendingLoad >= 0) { int i = pendingLoad; pendingLoad = -1; LoadScene(i); }
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>OnApplicationQuit to every behaviour, then PlayerPrefs is written.</summary>
        public static void Quit()
        {
            ForEachLive("OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        /// <summary>Host: the app goes to the background (true) or comes back (false): OnApplicationPause to every behaviour.</summary>
        public static void Pause(bool paused) => ForEachLive("OnApplicationPause", paused);

        static void ForEachLive(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled && !pendingStart.Contains(mb)) Send(mb, message, arg);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name) { m = mi; break; }
            return messageCache[(type, name)] = m;
        }

        /// <summary>Calls a message (with its argument if it takes one) when the behaviour declares it.</summary>
        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            behaviours.Add(mb);
            pendingStart.Add(mb);
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.Live) Send(mb, "OnEnable");
        }

        internal static void Created(Component c)
        {
            if (Loading) createdWhileLoading.Add(c);
        }

        // Called when an object starts or stops being live (in the scene and active in the hierarchy).
        internal static void ActivationChanged(GameObject go, bool nowLive)
        {
            if (suspended > 0 || Loading) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowLive)
                {
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabled) Send(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    if (mb.enabled) Send(mb, "OnDisable");
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.Live == nowLive) ActivationChanged(child.gameObject, nowLive);
        }

        // An instantiated copy joins the scene: it becomes a root when it has no parent, and wakes.
        internal static void Adopt(GameObject copy, Transform parent, Action<Transform> place)
        {
            suspended++;
            try
            {
                copy.transform.SetParent(parent, false);
                if (parent == null)
                {
                    copy.inScene = true;
                    MarkInScene(copy.transform);
                    roots.Add(copy.transform);
                }
                place?.Invoke(copy.transform);
            }
            finally { suspended--; }
            if (Loading) foreach (Component c in copy.GetComponentsInChildren<Component>(true)) Created(c);
            else if (copy.Live) ActivationChanged(copy, true);
        }

        static void MarkInScene(Transform t)
        {
            t.gameObject.inScene = true;
            foreach (Transform c in t.children) MarkInScene(c);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.Live) ActivationChanged(go, false);
                DestroyTree(go);
                Transform t = go.transform;
                if (t.parent != null) t.parent.children.Remove(t); else roots.Remove(t);
            }
            else if (obj is Transform) DestroyNow(((Component)obj).gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && c.gameObject.Live) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb, null);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb, null);
                    behaviours.Remove(mb);
                    pendingStart.Remove(mb);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.gameObject.destroyed) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && (match == null || match(co))) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Send(inv.owner, inv.method);
            }
        }
    }
}

// Stand-in for Unity's engine (UnityEngine): the host API for the player and the tests, the frame loop, scenes, pointer and trigger passes, Time and Input. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<int, Action> scenes = new();
        internal static readonly List<GameObject> roots = new();
        static readonly List<Object> doomed = new();
        static readonly List<AsyncOperation> loads = new();
        static readonly List<Exception> exceptions = new();
        static HashSet<long> overlaps = new();
        internal static int building;
        internal static bool inFrame;
        static int? pendingScene;
        static GameObject hovered, mousePressed;
        static Selectable uiPressed;

        public static bool NetworkReachable { get; set; } = true;
        public static event Action Updating;
        public static event Action<float> Tweening;
        public static IEnumerable<GameObject> Roots => roots.ToArray();
        // Exceptions thrown by the game's code called from the engine (messages, coroutines, clicks,
        // the frame hooks): like Unity, each is logged to stderr and the frame goes on. The first 1000
        // are kept; cleared by Reset.
        public static IReadOnlyList<Exception> Exceptions => exceptions;

        public static void Reset(string dataPath)
        {
            foreach (var g in roots.ToArray()) DestroyTree(g, true);
            roots.Clear();
            doomed.Clear();
            loads.Clear();
            overlaps.Clear();
            Scheduler.Clear();
            exceptions.Clear();
            building = 0;
            inFrame = false;
            pendingScene = null;
            hovered = mousePressed = null;
            uiPressed = null;
            Time.Reset();
            Input.Reset();
            NetworkReachable = true;
            dataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(dataPath);
            Application.dataPath = dataPath;
            PlayerPrefs.Load(Path.Combine(dataPath, "PlayerPrefs.json"));
            AndroidJavaObject.instances.Clear();
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        public static void LoadScene(int index)
        {
            if (!scenes.ContainsKey(index)) throw new ArgumentException($"No scene registered under {index}.");
            DoLoad(index);
        }

        internal static bool HasScene(int index) => scenes.ContainsKey(index);
        internal static void RequestScene(int index) => pendingScene = index;
        internal static void RequestScene(AsyncOperation op) => loads.Add(op);

        static void DoLoad(int index)
        {
            foreach (var g in roots.ToArray()) if (!g.dontDestroy) DestroyTree(g, true);
            building++;
            try { scenes[index](); }
            finally { building--; }
            AwakeAll();
            FlushDestroys();
        }

        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            inFrame = true;
            AwakeAll();
            foreach (var m in Behaviours())
                if (m.awoken && !m.started && m.enabled && Live(m)) { m.started = true; Messages.Call(m, "Start"); }
            Pointer();
            foreach (var m in Behaviours())
                if (m.started && m.enabled && Live(m)) Messages.Call(m, "Update");
            Raise(Updating);
            Triggers();
            Scheduler.Run(false);
            if (Tweening != null)
                foreach (Action<float> a in Tweening.GetInvocationList())
                    try { a(dt); } catch (Exception e) { Fail(e); }
            inFrame = false;
            Scheduler.Run(true);
            FlushDestroys();
            if (pendingScene is int s) { pendingScene = null; DoLoad(s); }
            foreach (var op in loads.ToArray())
            {
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    loads.Remove(op);
                    DoLoad(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            Input.EndFrame();
        }

        public static void MouseDown(Vector2 screenPos) { Input.down = true; Input.mouse = screenPos; }
        public static void MouseUp(Vector2 screenPos) { Input.up = true; Input.mouse = screenPos; }
        public static void KeyDown(KeyCode key) => Input.keys.Add(key);

        public static void SetTouch(Vector2 screenPos, TouchPhase phase)
        {
            // The phase stays as set until the next SetTouch or ClearTouch, so a Began touch still
            // reads Began on later frames. Unity moves a held touch on to Moved or Stationary by
            // itself and can report several touches at once, while Input.touches here holds at
            // most one.
            Input.touch = new Touch { position = screenPos, phase = phase };
            Input.mouse = screenPos;
            if (phase == TouchPhase.Began) Input.touchBegan = true;
            if (phase is TouchPhase.Ended or TouchPhase.Canceled) Input.touchEnded = true;
        }

        public static void ClearTouch() => Input.touch = null;

        public static void Quit() { foreach (var m in Behaviours()) Messages.Call(m, "OnApplicationQuit"); }
        public static void Focus(bool focus) { foreach (var m in Behaviours()) Messages.Call(m, "OnApplicationFocus", focus); }

        public static IDisposable Run(IEnumerator routine, Action onDone) => new RunHandle { c = Scheduler.Start(null, routine, null, onDone) };

        sealed class RunHandle : IDisposable
        {
            internal Coroutine c;
            public void Dispose() { if (c != null) c.done = true; }
        }

        internal static void Fail(Exception e)
        {
            if (e is TargetInvocationException { InnerException: { } inner }) e = inner;
            if (exceptions.Count < 1000) exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Raise(Action ev)
        {
            if (ev == null) return;
            foreach (Action a in ev.GetInvocationList())
                try { a(); } catch (Exception e) { Fail(e); }
        }

        // Active objects in hierarchy order: roots in order, each followed by its children in order.
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots) Collect(r, list);
            return list;
        }

        static void Collect(GameObject g, List<GameObject> list)
        {
            if (!g.active || g.destroyed) return;
            list.Add(g);
            foreach (var c in g.transform.children) Collect(c.go, list);
        }

        static List<MonoBehaviour> Behaviours() => ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour m) => m && m.go.activeInHierarchy;

        internal static void Awake(MonoBehaviour m)
        {
            m.awoken = true;
            Messages.Call(m, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour m && !m.awoken && !m.destroyed && g.activeInHierarchy) Awake(m);
            foreach (var child in g.transform.children.ToArray()) AwakeTree(child.go);
        }

        static void AwakeAll() { foreach (var r in roots.ToArray()) AwakeTree(r); }

        internal static void ActivityChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (!wasActive && now && building == 0) AwakeTree(g);
            if (wasActive && !now) Scheduler.Stop(c => c.owner is not null && !c.owner.go.activeInHierarchy);
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            doomed.Add(o);
        }

        static void FlushDestroys()
        {
            while (doomed.Count > 0)
            {
                var batch = doomed.ToArray();
                doomed.Clear();
                foreach (var o in batch)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject g) DestroyTree(g, true);
                    else if (o is Component c) { c.destroyed = true; c.go?.components.Remove(c); }
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject g, bool detach)
        {
            if (g.destroyed) return;
            if (detach)
            {
                if (g.transform.parentT is { } p) p.children.Remove(g.transform);
                else roots.Remove(g);
            }
            foreach (var child in g.transform.children.ToArray()) DestroyTree(child.go, false);
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            g.RaiseDestroyed();
        }

        // The rect of an object: sizeDelta times the scale down the hierarchy, centred on position.
        static bool InRect(Transform t, Vector2 p)
        {
            // Unity's rect also depends on the anchors and the pivot; here neither counts. A zero
            // sizeDelta, as on an element stretched across its parent's anchors, gives a zero
            // width or height and so no hit at all.
            var size = Vector3.Scale(((RectTransform)t).sizeDelta, t.lossyScale);
            float w = Math.Abs(size.x), h = Math.Abs(size.y);
            var c = t.position;
            return w > 0 && h > 0 && Math.Abs(p.x - c.x) <= w / 2 && Math.Abs(p.y - c.y) <= h / 2;
        }

        // EventSystem.RaycastAll: active objects with an enabled Image or Text under the point, topmost first.
        internal static List<GameObject> Raycast(Vector2 p)
        {
            var hits = ActiveObjects().Where(g => g.GetComponent<Graphic>() is { enabled: true, raycastTarget: true } && InRect(g.transform, p)).ToList();
            hits.Reverse();
            return hits;
        }

        static Selectable ClickTarget(Vector2 p)
        {
            var hits = Raycast(p);
            if (hits.Count == 0) return null;
            for (var t = hits[0].transform; t is not null; t = t.parentT)
                foreach (var c in t.go.components)
                    if (c is Button or Toggle) return (Selectable)c;
            return null;
        }

        static bool Holds(Collider2D c, Vector2 p) =>
            (c.radius > 0 && Vector2.Distance(c.transform.position, p) < c.radius) || InRect(c.transform, p);

        // Unity's mouse events and the EventSystem's clicks. OnMouse*: the topmost active Collider2D
        // under the pointer (its circle, or its rect). Click: press and release over the same Button or
        // Toggle (the topmost raycast hit or its nearest parent with one), which must be interactable.
        // A touch that begins or ends counts as a press or a release.
        static void Pointer()
        {
            Vector2 p = Input.mousePosition;
            bool down = Input.down || Input.touchBegan, up = Input.up || Input.touchEnded;
            // Unity turns the screen point into a ray through the camera. Here the screen position
            // is compared directly with the colliders' world positions, so hits line up only where
            // world units equal screen pixels. Of several hits, the last in hierarchy order wins.
            var hit = ActiveObjects().LastOrDefault(g => g.components.Any(c => c is Collider2D { enabled: true } col && Holds(col, p)));
            if (!ReferenceEquals(hit, hovered))
            {
                var old = hovered;
                hovered = hit;
                if (old is not null) Messages.SendAll(old, "OnMouseExit");
                if (hit is not null) Messages.SendAll(hit, "OnMouseEnter");
            }
            if (down && hit is not null) { mousePressed = hit; Messages.SendAll(hit, "OnMouseDown"); }
            if (up && mousePressed is not null) { var g = mousePressed; mousePressed = null; Messages.SendAll(g, "OnMouseUp"); }
            if (down) uiPressed = ClickTarget(p);
            if (up)
            {
                var target = ClickTarget(p);
                if (target is not null && ReferenceEquals(target, uiPressed)) target.Click();
                uiPressed = null;
            }
        }

        // Two active Collider2Ds overlap when their distance is below the sum of their radii; a pair
        // that starts to overlap sends OnTriggerEnter2D(other) to both objects' behaviours.
        static void Triggers()
        {
            var cols = ActiveObjects().SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<long>();
            var enters = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, b) = (cols[i], cols[j]);
                    // Unity also needs a Rigidbody2D on one of the two and a trigger on one of
                    // them, and it sends OnTriggerStay2D and OnTriggerExit2D. Here any two enabled
                    // colliders on different objects count, and only the enter is sent. Two
                    // colliders with radius 0 never count, since a distance is never below 0, even
                    // though Holds gives them a rect for the pointer.
                    if (ReferenceEquals(a.go, b.go) || Vector2.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    long key = ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id);
                    now.Add(key);
                    if (!overlaps.Contains(key)) enters.Add((a, b));
                }
            overlaps = now;
            foreach (var (a, b) in enters)
            {
                Messages.SendAll(a.go, "OnTriggerEnter2D", b);
                Messages.SendAll(b.go, "OnTriggerEnter2D", a);
            }
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) { deltaTime = dt; now += dt; frameCount++; }
        internal static void Reset() { now = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Space = 32 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Set by the Host for the next frame (button and key presses) or until changed (touch, position).
    public static class Input
    {
        internal static bool down, up, touchBegan, touchEnded;
        internal static Vector3 mouse;
        internal static Touch? touch;
        internal static readonly HashSet<KeyCode> keys = new();

        /// <summary>
        /// Only button 0 is reported: GetMouseButtonDown(1) or (2) is always false here, where
        /// Unity reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touch.HasValue ? 1 : 0;
        public static Touch[] touches => touch.HasValue ? new[] { touch.Value } : Array.Empty<Touch>();
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void EndFrame()
        {
            down = up = touchBegan = touchEnded = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mouse = default;
            touch = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the current frame: everything but DontDestroyOnLoad objects is destroyed, the
        // registered scene is built, then its objects get Awake.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (Host.HasScene(sceneBuildIndex)) Host.RequestScene(sceneBuildIndex);
            else Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded: it is not registered.");
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!Host.HasScene(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded: it is not registered.");
                return null;
            }
            var op = new AsyncOperation(sceneBuildIndex);
            Host.RequestScene(op);
            return op;
        }
    }
}

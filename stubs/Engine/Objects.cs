// Stand-in for Unity's engine (UnityEngine): Object, GameObject, Component, Behaviour, Transform/RectTransform, Destroy and Instantiate. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }
        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object o) => o is not null && o.Alive;
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || !b.Alive;
            if (b is null) return !a.Alive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && !Alive);
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Host.Destroy(obj);
        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is null) return;
            if (g.transform.parentT is not null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else g.dontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool active = true, dontDestroy;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, whereas Unity gives a plain Transform to
            // objects that are not UI.
            transform = new RectTransform { go = this };
            components.Add(transform);
            Host.roots.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public event Action Destroyed;
        internal void RaiseDestroyed() => Host.Raise(Destroyed);

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Host.ActivityChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => activeInHierarchy ? Search<T>(this) : default;

        static T Search<T>(GameObject g)
        {
            var found = g.GetComponent<T>();
            if (found != null) return found;
            foreach (var child in g.transform.children)
            {
                if (!child.go.active) continue;
                found = Search<T>(child.go);
                if (found != null) return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m && Host.building == 0 && activeInHierarchy) Host.Awake(m);
            return c;
        }

        public void SendMessage(string methodName, object value = null) => Messages.Send(this, methodName, value);

        // Active objects only, by name or by "a/b" path ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (var g in Host.ActiveObjects())
            {
                var t = g.transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t is not null && t.go.name == parts[i]; i--) t = t.parentT;
                if (i < 0 && (!rooted || t is null)) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go is not null) go.name = value; } }
        internal override bool Alive => !destroyed && (go is null || !go.destroyed);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
        internal virtual void AfterClone() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && go is not null && go.activeInHierarchy;
    }

    // No rotation: position = parent's position + localPosition.
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // The parent's scale is not applied either, unlike Unity, where a child at
            // localPosition (1,0,0) under a parent scaled 2 sits 2 units from it.
            get => parentT is null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT is null ? value : value - parentT.position;
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                for (var p = parentT; p is not null; p = p.parentT) s = Vector3.Scale(s, p.localScale);
                return s;
            }
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string n) => FindPath(this, n.Split('/'), 0);

        static Transform FindPath(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (var c in t.children)
            {
                if (c.go.name != parts[i]) continue;
                var found = FindPath(c, parts, i + 1);
                if (found is not null) return found;
            }
            return null;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && !parent.Alive) parent = null;
            for (var p = parent; p is not null; p = p.parentT)
                if (ReferenceEquals(p, this)) { Debug.LogError($"Cannot parent '{name}' under its own child."); return; }
            var world = position;
            bool was = go.activeInHierarchy;
            Link(parent);
            if (worldPositionStays) position = world;
            Host.ActivityChanged(go, was);
        }

        internal void Link(Transform parent)
        {
            if (parentT is not null) parentT.children.Remove(this); else Host.roots.Remove(go);
            parentT = parent;
            if (parent is not null) parent.children.Add(this); else Host.roots.Add(go);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Plain local x and y here, whereas Unity measures anchoredPosition from the rectangle's
        /// anchors and pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    // Instantiate: copies the hierarchy, every component and its fields; references into the copied
    // hierarchy are remapped to the copy. Fields copied: value types, strings, Objects, arrays,
    // List<T> and UnityEvents (other reference types keep the copy's own initial value, as in Unity).
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new NotSupportedException("Instantiate copies GameObjects and Components only.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneTree(src, map, pairs);
            clone.name = src.name + "(Clone)";
            // The copy's root is made active even when the original is inactive, unlike Unity,
            // whose clone keeps the original's activeSelf.
            clone.active = true;
            if (parent is not null) clone.transform.Link(parent);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            foreach (var (_, to) in pairs) to.AfterClone();
            if (Host.building == 0 && clone.activeInHierarchy) Host.AwakeTree(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { layer = src.layer, active = src.active };
            map[src] = g;
            map[src.transform] = g.transform;
            var (a, b) = ((RectTransform)src.transform, (RectTransform)g.transform);
            b.localPosition = a.localPosition;
            b.localScale = a.localScale;
            b.localEulerAngles = a.localEulerAngles;
            b.sizeDelta = a.sizeDelta;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children) CloneTree(child.go, map, pairs).transform.Link(g.transform);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            // Private fields are copied as well as public ones, whereas Unity copies a private
            // field only when it is marked SerializeField.
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && Copyable(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static bool Copyable(Type t) => t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)
            || typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static object Remap(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.CloneWith(x => map.TryGetValue(x, out var r) ? r : x);
                case Array a when a.Rank == 1:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Remap(x, map));
                    return list;
                default: return v;
            }
        }
    }
}

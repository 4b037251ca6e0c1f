// Stand-in for UnityEngine.GameObject (engine, not rebuilt): components, active state with OnEnable/OnDisable, tag, layer, scene, Find, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal SceneData _scene;   // meaningful on roots
        internal bool _asset;        // prefab/asset root: no lifecycle, not in any scene
        string _tag = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { this.name = name; _transform = new Transform(); _transform._go = this; _components.Add(_transform); EngineHost.Track(_transform); EngineHost.Register(this); }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

        public GameObject gameObject => this;
        public Transform transform => _transform;
        /// <summary>
        /// Any string is stored and null becomes "Untagged"; Unity throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => _tag == t;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy { get { for (var t = _transform; t != null; t = t._parent) if (!t._go._activeSelf) return false; return !_destroyed; } }
        internal GameObject rootGO { get { var t = _transform; while (t._parent != null) t = t._parent; return t._go; } }
        internal bool isAsset => rootGO._asset;
        public Scene scene => new Scene(rootGO._scene);
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => EngineHost.AddComponent(this, type);

        public T GetComponent<T>() { foreach (var c in _components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in _components) if (type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in _components) if (c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in _components) if (c is T t) results.Add(t); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in _components) if (type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var c in Walk(includeInactive)) if (c is T t) return t; return default; }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) { foreach (var c in Walk(includeInactive)) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); foreach (var c in Walk(includeInactive)) if (c is T t) results.Add(t); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); foreach (var c in Walk(includeInactive)) if (type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) { for (var tr = _transform; tr != null; tr = tr._parent) if (includeInactive || tr._go.activeInHierarchy) foreach (var c in tr._go._components) if (c is T t) return t; return default; }
        public Component GetComponentInParent(Type type) { for (var tr = _transform; tr != null; tr = tr._parent) if (tr._go.activeInHierarchy) foreach (var c in tr._go._components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { var l = new List<T>(); for (var tr = _transform; tr != null; tr = tr._parent) if (includeInactive || tr._go.activeInHierarchy) foreach (var c in tr._go._components) if (c is T t) l.Add(t); return l.ToArray(); }

        internal List<Component> Walk(bool includeInactive)
        {
            var r = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(includeInactive, r);
            return r;
        }
        void Collect(bool includeInactive, List<Component> r)
        {
            r.AddRange(_components);
            foreach (var ch in _transform._children) if (includeInactive || ch._go._activeSelf) ch._go.Collect(includeInactive, r);
        }
        internal IEnumerable<GameObject> Hierarchy() { yield return this; foreach (var ch in _transform._children.ToArray()) foreach (var g in ch._go.Hierarchy()) yield return g; }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in _components.ToArray()) if (c is MonoBehaviour mb && !mb._destroyed) any |= EngineHost.Send(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        /// <summary>
        /// options is ignored: each active object gets the message without requiring a receiver, so
        /// nothing is logged when none answers, unlike Unity under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { foreach (var g in Hierarchy()) if (g.activeInHierarchy) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver); }
        /// <summary>
        /// options is ignored here as well, so a message nobody receives passes silently even under
        /// RequireReceiver, where Unity logs an error.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { for (var tr = _transform; tr != null; tr = tr._parent) tr._go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver); }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var g in EngineHost.LiveObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                var tr = g._transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { tr = tr._parent; ok = tr != null && tr._go.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || tr._parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { foreach (var g in EngineHost.LiveObjects()) if (g._tag == tag && g.activeInHierarchy) return g; return null; }
        public static GameObject[] FindGameObjectsWithTag(string tag) { var l = new List<GameObject>(); foreach (var g in EngineHost.LiveObjects()) if (g._tag == tag && g.activeInHierarchy) l.Add(g); return l.ToArray(); }
        /// <summary>
        /// Only a named, empty object is made; Unity's primitive also gets a MeshFilter, a
        /// MeshRenderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }
}

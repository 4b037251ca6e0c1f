// Host side of the engine stand-in (not a Unity API): object registry, lifecycle messages, the player loop, scenes built by the host, Reset, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> _pendingDestroy = new List<(Object, float)>();
        class InvokeEntry { public MonoBehaviour mb; public string name; public float due, rate; }
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, Type, bool), MethodInfo> _methods = new Dictionary<(Type, string, Type, bool), MethodInfo>();
        static Action<float> _simulate;
        static bool _simulateLooked;

        /// <summary>Folder of the JSON data assets read by Resources.</summary>
        public static string resourcesPath = "Resources";
        public static bool quitRequested;
        /// <summary>While true, every new GameObject is a prefab asset root: no lifecycle, in no scene.</summary>
        public static bool buildingPrefabs;
        public static event Action FrameEnd;
        public static event Action Resetting;
        internal static event Action<Component> ComponentAdded;
        internal static event Action<Component> ComponentDestroyed;

        // ---- host API ----
        /// <summary>Registers a scene (build index = registration order). <paramref name="name"/> is a name or an "Assets/.../X.unity" path;
        /// scene.path is that path or "Assets/Scenes/&lt;name&gt;.unity". <paramref name="build"/> creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go && !go._asset) { go.rootGO._asset = true; Refresh(go); }
            Resources.Register(path, asset);
        }
        /// <summary>A new prefab asset root (no lifecycle until instantiated).</summary>
        public static GameObject Prefab(string name) { var go = new GameObject(name); go._asset = true; return go; }
        public static void Step(int frames = 1) { for (int i = 0; i < frames && !quitRequested; i++) Frame(); }
        /// <summary>Runs frames until Application.Quit; paced to wall-clock time (one frame per Time.fixedDeltaTime) unless realTime is false.</summary>
        public static void RunUntilQuit()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew(); double next = 0;
            while (!quitRequested)
            {
                Frame();
                if (!realTime) continue;
                next += Time.unscaledDeltaTime;
                int wait = (int)((next - sw.Elapsed.TotalSeconds) * 1000);
                if (wait > 0) System.Threading.Thread.Sleep(wait); else if (wait < -1000) next = sw.Elapsed.TotalSeconds;
            }
        }
        public static bool realTime = true;
        public static void Reset()
        {
            foreach (var g in _objects.ToArray()) { foreach (var c in g._components) c._destroyed = true; g._destroyed = true; }
            _objects.Clear(); _byType.Clear(); _behaviours.Clear(); _pendingDestroy.Clear(); _invokes.Clear();
            Coroutine.Clear(); SceneManager.Clear(); Resources.Clear(); Time.Reset(); Input.Reset(); PlayerPrefs.Reset();
            quitRequested = false; buildingPrefabs = false;
            Resetting?.Invoke();
        }

        // ---- the player loop ----
        static void Frame()
        {
            Time.BeginFrame(); Input.BeginFrame();
            SceneManager.ProcessPending();
            _behaviours.RemoveAll(b => b._destroyed);
            foreach (var mb in _behaviours.ToArray())
                if (!mb._started && mb._enableCalled && !mb._destroyed && !DyingNow(mb) && !DyingNow(mb.gameObject)) { mb._started = true; Call(mb, "Start"); }
            var live = _behaviours.Where(b => b._started).ToArray();
            foreach (var mb in live) if (mb._enableCalled && !mb._destroyed) Call(mb, "Update");
            // FixedUpdate runs exactly once per frame, after Update, and the physics step below
            // always advances by fixedDeltaTime; Unity runs fixed updates and physics before
            // Update, zero or more times a frame to keep pace with time.
            foreach (var mb in live) if (mb._enableCalled && !mb._destroyed) Call(mb, "FixedUpdate");
            if (!_simulateLooked)
            {
                _simulateLooked = true;
                var m = typeof(EngineHost).Assembly.GetType("UnityEngine.Physics")?.GetMethod("Simulate", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(float) }, null);
                if (m != null) _simulate = (Action<float>)Delegate.CreateDelegate(typeof(Action<float>), m);
            }
            if (_simulate != null) Guard(() => _simulate(Time.fixedDeltaTime));
            RunInvokes();
            Coroutine.RunAll(false);
            foreach (var mb in live) if (mb._enableCalled && !mb._destroyed) Call(mb, "LateUpdate");
            Coroutine.RunAll(true);
            if (FrameEnd != null) Guard(() => FrameEnd());
            ProcessDestroys();
        }
        internal static void BroadcastAll(string message) { foreach (var mb in _behaviours.ToArray()) if (!mb._destroyed) Call(mb, message); }
        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            if (buildingPrefabs) go._asset = true; else go._scene = SceneManager.SceneForNew();
            _objects.Add(go);
        }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < _objects.Count; i++)
            {
                var g = _objects[i];
                if (!g._destroyed) { var r = g.rootGO; if (!r._asset && r._scene != null && r._scene.isLoaded) yield return g; }
            }
        }
        // Components by the types FindObjectsOfType was asked for, kept up to date as components are added.
        static readonly Dictionary<Type, List<Component>> _byType = new Dictionary<Type, List<Component>>();
        internal static void Track(Component c) { foreach (var kv in _byType) if (kv.Key.IsInstanceOfType(c)) kv.Value.Add(c); }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) { foreach (var g in LiveObjects()) if (includeInactive || g.activeInHierarchy) yield return g; yield break; }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { foreach (var o in Resources.Loaded()) if (type.IsInstanceOfType(o)) yield return o; yield break; }
            if (!_byType.TryGetValue(type, out var list))
            {
                _byType[type] = list = new List<Component>();
                foreach (var g in _objects) foreach (var c in g._components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            list.RemoveAll(c => c._destroyed);
            foreach (var c in list.ToArray())
            {
                var g = c._go; var r = g.rootGO;
                if (!g._destroyed && !r._asset && r._scene != null && r._scene.isLoaded && (includeInactive || g.activeInHierarchy)) yield return c;
            }
        }
        internal static Object New(Type type) => (Object)Activator.CreateInstance(type, true);
        static Dictionary<string, Type> _types;
        internal static Type FindType(string name)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
                {
                    Type[] ts; try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in ts) if (typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false)) { _types.TryAdd(t.FullName, t); _types.TryAdd(t.Name, t); }
                }
            }
            if (_types.TryGetValue(name, out var r)) return r;
            _types = null; // assemblies may have loaded since
            return null;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, object arg, bool withArg = true)
        {
            var key = (type, name, arg?.GetType(), withArg);
            if (_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (ps.Length == 0 || (withArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))) { if (m == null || ps.Length == 1) m = mi; }
                }
            _methods[key] = m;
            return m;
        }
        /// <summary>Calls a parameterless message (Awake, Start, Update, ...) if the object declares it; IEnumerator results run as coroutines.</summary>
        internal static bool Call(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name, null, false);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }
        static void Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, args);
                // Any message whose method returns an IEnumerator becomes a coroutine here, Update
                // included, which Unity reports as an error instead of running it.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- components and lifecycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError($"AddComponent: cannot add {type}"); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var old = go._transform; if (type.IsInstanceOfType(old)) return old;
                var t = (Transform)New(type); t._go = go;
                t._parent = old._parent; t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
                if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
                foreach (var ch in old._children) { ch._parent = t; t._children.Add(ch); }
                go._components[0] = t; go._transform = t; old._destroyed = true; Track(t);
                SerialRules.ApplyDefaults(t);
                return t;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && !rt.IsAbstract && go.GetComponent(rt) == null) AddComponent(go, rt);
            var c = (Component)New(type);
            c._go = go; go._components.Add(c); Track(c);
            SerialRules.ApplyDefaults(c);
            ComponentAdded?.Invoke(c);
            if (c is MonoBehaviour mb) UpdateState(mb);
            return c;
        }
        internal static void NotifyAdded(Component c) { if (!(c is Transform)) ComponentAdded?.Invoke(c); }
        static bool LifecycleAllowed(GameObject go) { var r = go.rootGO; return !r._asset && !SceneManager.IsDeferred(r._scene); }
        internal static void Refresh(GameObject go)
        {
            if (go._destroyed) return;
            foreach (var g in go.Hierarchy().ToArray())
                foreach (var c in g._components.ToArray()) if (c is MonoBehaviour mb) UpdateState(mb);
        }
        internal static void RefreshComponent(Behaviour b) { if (b is MonoBehaviour mb) UpdateState(mb); }
        static void UpdateState(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._go == null) return;
            var go = mb._go;
            bool allowed = LifecycleAllowed(go), active = allowed && go.activeInHierarchy;
            if (active && !mb._awoken)
            {
                mb._awoken = true; _behaviours.Add(mb);
                Call(mb, "Awake");
                if (mb._destroyed) return;
                active = LifecycleAllowed(go) && go.activeInHierarchy;
            }
            bool en = active && mb._enabled && mb._awoken;
            if (en && !mb._enableCalled) { mb._enableCalled = true; Call(mb, "OnEnable"); }
            else if (!en && mb._enableCalled) { mb._enableCalled = false; Call(mb, "OnDisable"); }
            if (!active && mb._awoken && allowed) Coroutine.StopWhere(c => c._owner == mb);
        }

        // ---- destruction ----
        // Unity gives no Start to an object destroyed (without delay) before it started.
        static bool DyingNow(Object o) => o._destroyQueued && _pendingDestroy.Any(p => ReferenceEquals(p.obj, o) && p.due <= Time.time + 1e-5f);
        internal static void QueueDestroy(Object obj, float t) { obj._destroyQueued = true; _pendingDestroy.Add((obj, Time.time + Math.Max(0f, t))); }
        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && _pendingDestroy.Count > 0; guard++)
            {
                var due = _pendingDestroy.Where(p => p.due <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) break;
                _pendingDestroy.RemoveAll(p => p.due <= Time.time + 1e-5f);
                foreach (var p in due) if (!p.obj._destroyed) DestroyNow(p.obj);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var all = go.Hierarchy().ToList();
                    foreach (var g in all) foreach (var c in g._components.ToArray()) if (c is MonoBehaviour mb && mb._enableCalled) { mb._enableCalled = false; Call(mb, "OnDisable"); }
                    foreach (var g in all) foreach (var c in g._components.ToArray()) if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
                    var tr = go._transform; if (tr._parent != null) { tr._parent._children.Remove(tr); tr._parent = null; }
                    foreach (var g in all) { int gi = _objects.FindIndex(x => ReferenceEquals(x, g)); if (gi >= 0) _objects.RemoveAt(gi); foreach (var c in g._components.ToArray()) MarkDestroyed(c); g._destroyed = true; }
                    break;
                case Transform t:
                    if (!t._go._destroyed) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m)
                    {
                        if (m._enableCalled) { m._enableCalled = false; Call(m, "OnDisable"); }
                        if (m._awoken) Call(m, "OnDestroy");
                    }
                    comp._go?._components.Remove(comp);
                    MarkDestroyed(comp);
                    break;
                default:
                    if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                    o._destroyed = true;
                    break;
            }
        }
        static void MarkDestroyed(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb) { CancelInvokes(mb, null); Coroutine.StopWhere(x => x._owner == mb); }
            ComponentDestroyed?.Invoke(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (FindMethod(mb.GetType(), name, null, false) == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return; }
            _invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string name) => _invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => _invokes.Any(i => i.mb == (object)mb && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var inv in _invokes.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ToList())
            {
                if (!_invokes.Contains(inv)) continue;
                if (inv.mb._destroyed) { _invokes.Remove(inv); continue; }
                if (inv.rate > 0f) inv.due += inv.rate; else _invokes.Remove(inv);
                if (inv.mb.isActiveAndEnabled || inv.mb._awoken) Call(inv.mb, inv.name);
            }
        }

        // ---- placeholders ----
        /// <summary>Gives every null serialized field of an engine type in the hierarchy a blank placeholder.</summary>
        public static void FillPlaceholders(GameObject root)
        {
            GameObject holder = null;
            foreach (var c in root.Walk(true).ToArray())
            {
                for (var t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!SerialRules.IsSerialized(f) || !IsEngineType(f.FieldType) || !(f.GetValue(c) is null || (f.GetValue(c) is Object ex && !ex))) continue;
                        var ft = f.FieldType; Object ph = null;
                        if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                        {
                            if (ft.IsAbstract && ft != typeof(Component)) continue;
                            if (holder == null) { holder = new GameObject("__placeholders"); holder.SetActive(false); holder._transform.SetParent(root._transform, false); }
                            var g = new GameObject(f.Name); g._transform.SetParent(holder._transform, false);
                            ph = ft == typeof(GameObject) ? g : ft == typeof(Transform) || ft == typeof(Component) ? g._transform : (Object)g.GetComponent(ft) ?? g.AddComponent(ft);
                        }
                        else if (!ft.IsAbstract && ft != typeof(Object)) { ph = New(ft); ph.name = f.Name; SerialRules.ApplyDefaults(ph); }
                        if (ph != null) f.SetValue(c, ph);
                    }
            }
        }
        internal static bool IsEngineType(Type t) => typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && t.Namespace != "Mirror";
    }
}

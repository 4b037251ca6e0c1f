// Stand-in for UnityEngine.Object and ScriptableObject (engine, not rebuilt): Unity null rules, Destroy at frame end, Instantiate (deep clone), Find*.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int _nextId;
        internal readonly int _instanceId = --_nextId;
        internal bool _destroyed, _destroyQueued;
        string _name;
        public HideFlags hideFlags { get; set; }
        public string name
        {
            get { if (this is Component c && !ReferenceEquals(c._go, null)) return c._go.name; return _name ?? ""; }
            set { if (this is Component c && !ReferenceEquals(c._go, null)) c._go.name = value; else _name = value; }
        }
        public int GetInstanceID() => _instanceId;
        public override int GetHashCode() => _instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && _destroyed);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (IsNull(obj)) return; EngineHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }
        /// <summary>
        /// This stub ignores allowDestroyingAssets and does the same as DestroyImmediate(obj);
        /// Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        public static void DontDestroyOnLoad(Object target) => SceneManagement.SceneManager.MoveToDontDestroy(target);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) { foreach (var o in EngineHost.FindAll(type, includeInactive)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { var l = new List<T>(); foreach (var o in EngineHost.FindAll(typeof(T), includeInactive)) l.Add((T)o); return l.ToArray(); }
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => new List<Object>(EngineHost.FindAll(type, includeInactive)).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) { var t = EngineHost.FindType(className); return t == null ? null : CreateInstance(t); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)EngineHost.New(type);
            SerialRules.ApplyDefaults(so);
            EngineHost.Call(so, "Awake"); EngineHost.Call(so, "OnEnable");
            return so;
        }
        /// <summary>
        /// The body is empty in this stub; in Unity's editor this marks the object as changed so
        /// that it is saved.
        /// </summary>
        public void SetDirty() { }
    }
}

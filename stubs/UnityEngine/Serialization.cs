// Engine stand-in internals (not a Unity API): Unity's serialization rules (which fields, default values) and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    internal static class SerialRules
    {
        static readonly HashSet<Type> _engineBases = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(ValueType) };
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> _serialized = new Dictionary<Type, FieldInfo[]>(), _all = new Dictionary<Type, FieldInfo[]>();

        public static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true));
        /// <summary>Instance fields declared below the engine's base classes, most derived first (a hidden base field is left out).</summary>
        public static FieldInfo[] AllFields(Type type)
        {
            if (_all.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && !_engineBases.Contains(t); t = t.BaseType) l.AddRange(t.GetFields(Decl));
            return _all[type] = l.ToArray();
        }
        public static FieldInfo[] SerializedFields(Type type)
        {
            if (_serialized.TryGetValue(type, out var r)) return r;
            var names = new HashSet<string>();
            return _serialized[type] = AllFields(type).Where(f => IsSerialized(f) && names.Add(f.Name)).ToArray();
        }
        public static bool IsSerializableClass(Type t) =>
            (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && !t.IsAbstract && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        public static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Unity's defaults for serialized fields left null: empty arrays and lists, "" strings, new [Serializable] class instances.</summary>
        public static void ApplyDefaults(object o, int depth = 0)
        {
            if (o == null || depth > 7) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                var ft = f.FieldType; var v = f.GetValue(o);
                if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft) && depth < 7) { v = CreateInstance(ft); ApplyDefaults(v, depth + 1); f.SetValue(o, v); }
                }
                else if (IsSerializableClass(ft) && !(v is Object))
                {
                    ApplyDefaults(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(o, v);
                }
                else if (v is IList list && !(v is Array) && ft.IsGenericType && list.Count > 0 && IsSerializableClass(ft.GetGenericArguments()[0]) && !ft.GetGenericArguments()[0].IsValueType)
                    foreach (var e in list) ApplyDefaults(e, depth + 1);
            }
        }
    }

    /// <summary>Instantiate: clones a hierarchy (or an asset), re-pointing references inside the clone to the clone.</summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = EngineHost.New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, false);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { EngineHost.Call(copy, "Awake"); EngineHost.Call(copy, "OnEnable"); }
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component, Component)>();
            bool wasPrefabs = EngineHost.buildingPrefabs; EngineHost.buildingPrefabs = true;
            GameObject root;
            try { root = CloneGo(src, null, map, pairs); } finally { EngineHost.buildingPrefabs = wasPrefabs; }
            foreach (var (a, b) in pairs) { CopyFields(a, b, map, false); if (a is Behaviour ba) ((Behaviour)b)._enabled = ba._enabled; }
            root.name = src.name + "(Clone)";
            var rt = root._transform;
            if (parent != null && !parent._destroyed) { rt._parent = parent; parent._children.Add(rt); }
            root._asset = wasPrefabs; root._scene = SceneManagement.SceneManager.SceneForNew();
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (parent == null || worldStays) { rt.position = src._transform.position; rt.rotation = src._transform.rotation; }
            foreach (var (_, b) in pairs) EngineHost.NotifyAdded(b);
            EngineHost.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneGo(GameObject g, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var c = new GameObject(g.name) { layer = g.layer, tag = g.tag, isStatic = g.isStatic };
            c._activeSelf = g._activeSelf;
            if (g._transform.GetType() != typeof(Transform)) EngineHost.AddComponent(c, g._transform.GetType());
            var t = c._transform; var st = g._transform;
            t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            map[g] = c; map[st] = t; pairs.Add((st, t));
            foreach (var comp in g._components)
            {
                if (comp is Transform) continue;
                var nc = (Component)EngineHost.New(comp.GetType());
                nc._go = c; c._components.Add(nc); EngineHost.Track(nc); map[comp] = nc; pairs.Add((comp, nc));
            }
            foreach (var ch in st._children) CloneGo(ch._go, t, map, pairs);
            return c;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            foreach (var f in SerialRules.AllFields(src.GetType()))
            {
                // Copies every instance field that is neither readonly nor NonSerialized, private
                // fields without SerializeField included, and clones dictionaries, sets and queues
                // as well. Unity's Instantiate goes through its serializer, so in Unity such
                // private fields and unserializable collections in the clone keep their initial
                // values instead of the source's.
                if (!all && (f.IsInitOnly || f.IsNotSerialized)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || v is MemberInfo || depth > 24) return v;
            if (!t.IsValueType && map.TryGetValue(v, out var done)) return done;
            if (v is Delegate d)
            {
                var list = d.GetInvocationList();
                if (list.Length > 1) return Delegate.Combine(list.Select(x => (Delegate)CloneValue(x, map, depth + 1)).ToArray());
                if (d.Target is Object to && map.TryGetValue(to, out var nt) && !d.Method.IsStatic) return Delegate.CreateDelegate(d.GetType(), nt, d.Method);
                return d;
            }
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            bool system = (t.Namespace ?? "").StartsWith("System");
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
                return nd;
            }
            if (v is IList il && t.GetConstructor(Type.EmptyTypes) != null && system)
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var e in il) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (system && t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(Queue<>)))
            {
                var et = t.GetGenericArguments()[0]; var tmp = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var e in (IEnumerable)v) tmp.Add(CloneValue(e, map, depth + 1));
                return map[v] = Activator.CreateInstance(t, tmp);
            }
            if (system) return v;
            if (t.IsValueType && SerialRules.AllFields(t).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = copy;
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}

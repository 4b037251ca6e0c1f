// Stand-in for UnityEngine.JsonUtility and Resources (engine, not rebuilt): Newtonsoft.Json with Unity's field rules; Resources reads one JSON file per asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace UnityEngine
{
    /// <summary>Unity's serialization as a Newtonsoft contract: public or [SerializeField] fields, no properties.</summary>
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        public static readonly UnityContractResolver Instance = new UnityContractResolver();
        protected override List<MemberInfo> GetSerializableMembers(Type t) => SerialRules.SerializedFields(t).Where(f => Serializable(f.FieldType)).Cast<MemberInfo>().ToList();
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || SerialRules.IsSerializableClass(t) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
        }
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
        {
            var p = base.CreateProperty(member, ms); p.Readable = true; p.Writable = true;
            p.ValueProvider = new NullAsDefault(p.ValueProvider, ((FieldInfo)member).FieldType);
            return p;
        }
        /// <summary>Unity writes a null string as "", a null array or list as [], a null [Serializable] class as a default instance.</summary>
        sealed class NullAsDefault : IValueProvider
        {
            readonly IValueProvider _inner; readonly Type _t;
            public NullAsDefault(IValueProvider inner, Type t) { _inner = inner; _t = t; }
            public void SetValue(object target, object value) => _inner.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = _inner.GetValue(target);
                if (v != null || typeof(Object).IsAssignableFrom(_t)) return v;
                if (_t == typeof(string)) return "";
                if (_t.IsArray) return Array.CreateInstance(_t.GetElementType(), 0);
                if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(_t);
                if (SerialRules.IsSerializableClass(_t)) { var o = SerialRules.CreateInstance(_t); SerialRules.ApplyDefaults(o); return o; }
                return null;
            }
        }
        protected override JsonObjectContract CreateObjectContract(Type t)
        {
            var c = base.CreateObjectContract(t);
            if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(t);
            else if (!t.IsValueType) c.DefaultCreator = () => SerialRules.CreateInstance(t);
            c.DefaultCreatorNonPublic = false;
            return c;
        }
    }

    /// <summary>References to engine objects: a Resources path (asset files) or {"instanceID"} (JsonUtility).</summary>
    internal sealed class ObjectRefConverter : JsonConverter
    {
        readonly bool _paths;
        public ObjectRefConverter(bool paths) { _paths = paths; }
        public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
        {
            var tok = JToken.Load(reader);
            if (tok.Type == JTokenType.String) return Resources.Load((string)tok, t);
            if (tok is JObject jo && jo["instanceID"] != null) return Resources.ById((int)jo["instanceID"]);
            return null;
        }
        public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
        {
            var o = value as Object;
            if (_paths) { w.WriteValue(Resources.PathOf(o)); return; }
            w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(o ? o.GetInstanceID() : 0); w.WriteEndObject();
        }
    }

    public static class JsonUtility
    {
        internal static JsonSerializerSettings Settings(bool paths) => new JsonSerializerSettings
        {
            ContractResolver = UnityContractResolver.Instance, ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new ObjectRefConverter(paths) }, ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore, MaxDepth = 64, FloatParseHandling = FloatParseHandling.Double,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(Settings(false)).Serialize(w, obj);
            return sw.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var o = JsonConvert.DeserializeObject(json, type, Settings(false));
            if (o != null && !type.IsValueType) SerialRules.ApplyDefaults(o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonSerializer.Create(Settings(false)).Populate(new JsonTextReader(new StringReader(json)), objectToOverwrite);
            SerialRules.ApplyDefaults(objectToOverwrite);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase), _registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');
        internal static void Register(string path, Object asset) { _registered[Norm(path)] = asset; }
        internal static void Clear() { _cache.Clear(); _registered.Clear(); }
        internal static IEnumerable<Object> Loaded() => _cache.Values.Where(o => o).ToArray();
        internal static Object ById(int id) => _cache.Values.Concat(_registered.Values).FirstOrDefault(o => o && o.GetInstanceID() == id);
        internal static string PathOf(Object o)
        {
            if (!o) return null;
            foreach (var kv in _registered) if (ReferenceEquals(kv.Value, o)) return kv.Key;
            foreach (var kv in _cache) if (ReferenceEquals(kv.Value, o)) return kv.Key;
            return o.name;
        }
        static Object As(Object o, Type type)
        {
            if (!o) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (_registered.TryGetValue(path, out var r)) return As(r, type);
            if (_cache.TryGetValue(path, out var c)) return As(c, type);
            // Assets come only from registered objects or from a JSON file named path plus .json
            // under EngineHost.resourcesPath, not from Unity's Resources folders; for example,
            // path Items/Sword reads Items/Sword.json.
            var file = Path.Combine(EngineHost.resourcesPath, path + ".json");
            return File.Exists(file) ? As(LoadFile(file, path), type) : null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var paths = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            var dir = Path.Combine(EngineHost.resourcesPath, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
                    paths.Add(Norm(Path.GetRelativePath(EngineHost.resourcesPath, f).Replace('\\', '/')[..^5]));
            foreach (var k in _registered.Keys) if (path == "" || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) || k.Equals(path, StringComparison.OrdinalIgnoreCase)) paths.Add(k);
            return paths.Select(p => Load(p, type)).Where(o => o).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        /// <summary>
        /// This stub loads the asset and completes the request before returning it; Unity's
        /// LoadAsync returns a request that finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { _asset = Load(path, type) }; r.Complete(); return r; }
        /// <summary>
        /// This stub frees nothing and reports done at once; Unity unloads unreferenced assets in
        /// the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// The body is empty in this stub, so the asset stays loaded and cached; Unity frees the
        /// asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// This stub makes a new, empty object named by the path on each call; Unity returns one of
        /// its built-in assets.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { var o = (T)EngineHost.New(typeof(T)); o.name = path; return o; }

        static Object LoadFile(string file, string path)
        {
            JObject jo;
            try { jo = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError($"Resources: cannot read {file}: {e.Message}"); _cache[path] = null; return null; }
            var typeName = (string)jo["$type"];
            var type = typeName == null ? null : EngineHost.FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) { Debug.LogError($"Resources: {file}: unknown asset type '{typeName}'"); _cache[path] = null; return null; }
            var obj = EngineHost.New(type);
            obj.name = Path.GetFileNameWithoutExtension(file);
            _cache[path] = obj;
            SerialRules.ApplyDefaults(obj);
            jo.Remove("$type");
            try { JsonSerializer.Create(JsonUtility.Settings(true)).Populate(jo.CreateReader(), obj); }
            catch (Exception e) { Debug.LogError($"Resources: {file}: {e.Message}"); }
            SerialRules.ApplyDefaults(obj);
            foreach (var f in SerialRules.SerializedFields(type))
                if (f.GetValue(obj) == null && EngineHost.IsEngineType(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Object)
                    && f.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(f.FieldType) && !typeof(ScriptableObject).IsAssignableFrom(f.FieldType))
                { var ph = EngineHost.New(f.FieldType); ph.name = f.Name; f.SetValue(obj, ph); }
            if (obj is ScriptableObject) { EngineHost.Call(obj, "Awake"); EngineHost.Call(obj, "OnEnable"); }
            return obj;
        }
    }
}

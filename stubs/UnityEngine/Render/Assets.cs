// Stand-in for UnityEngine's render assets Material, Shader, Mesh, Texture, Sprite (engine, not rebuilt): they only keep the values set on them.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            lock (_ids) { if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1; return id; }
        }
    }

    public class Material : Object
    {
        Dictionary<int, object> _props = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name; shader = source.shader;
            _props = new Dictionary<int, object>(source._props);
        }
        T Get<T>(int id, T def) => _props.TryGetValue(id, out object v) && v is T t ? t : def;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture(Shader.PropertyToID("_MainTex")); set => SetTexture(Shader.PropertyToID("_MainTex"), value); }
        /// <summary>
        /// Unity answers from the material's shader, but this stub answers true only for a property
        /// set on this material or copied from its source, so a new Material reports none.
        /// </summary>
        public bool HasProperty(string name) => _props.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int id) => _props.ContainsKey(id);
        public void SetFloat(int id, float v) => _props[id] = v;
        public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
        public float GetFloat(int id) => Get(id, 0f);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color v) => _props[id] = v;
        public void SetColor(string name, Color v) => SetColor(Shader.PropertyToID(name), v);
        public Color GetColor(int id) => Get(id, Color.white);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetTexture(int id, Texture v) => _props[id] = v;
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public Vector2 GetTextureOffset(string name) => _props.TryGetValue(Shader.PropertyToID(name + "_ST_offset"), out object v) ? (Vector2)v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 offset) => _props[Shader.PropertyToID(name + "_ST_offset")] = offset;
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Sprite : Object { }
}

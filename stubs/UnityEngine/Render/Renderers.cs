// Stand-in for UnityEngine's Renderer family (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, TrailRenderer) and MeshFilter (engine, not rebuilt): they keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _mats = new Material[0];
        int _instancedFor;   // instance id of the renderer whose materials are its own copies (a clone re-copies)
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material sharedMaterial
        {
            get => _mats.Length > 0 ? _mats[0] : null;
            set { var m = (Material[])_mats.Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; _mats = m; }
        }
        public Material[] sharedMaterials { get => (Material[])_mats.Clone(); set => _mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        // Unity's renderer.material(s): the first read gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (_instancedFor != GetInstanceID())
                {
                    _mats = Array.ConvertAll(_mats.Length == 0 ? new Material[1] : _mats, m => new Material(m) { name = (m ? m.name : "Default-Material") + " (Instance)" });
                    _instancedFor = GetInstanceID();
                }
                return (Material[])_mats.Clone();
            }
            set { sharedMaterials = value; _instancedFor = GetInstanceID(); }
        }
        public Material material { get => materials[0]; set => sharedMaterial = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> _blend = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public void SetBlendShapeWeight(int index, float value) => _blend[index] = value;
        public float GetBlendShapeWeight(int index) => _blend.TryGetValue(index, out float v) ? v : 0f;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
}

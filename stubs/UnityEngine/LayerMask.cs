// Stand-in for UnityEngine's LayerMask (engine, not rebuilt): layers by name over a fixed table the host can extend (SetLayerName).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        // The project's layer table: Unity's built-in layers, then the layers the game's scripts name.
        static readonly string[] _names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Ground", "Interactable",
            "PlayerObject", "AI_Navigation", "Creep_PushCollider", "Cull Object Render", "OffMeshLink", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
        /// <summary>Host side (not a Unity API): names layer 0..31.</summary>
        public static void SetLayerName(int layer, string layerName) => _names[layer] = layerName ?? "";
    }
}

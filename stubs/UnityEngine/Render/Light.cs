// Stand-in for UnityEngine's Light (engine, not rebuilt): keeps the values set on it; nothing is lit.
namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public Texture cookie { get; set; }
    }
}

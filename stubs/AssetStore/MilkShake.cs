// Stand-in for the MilkShake camera-shake package's Shaker and ShakePreset (asset store, not rebuilt): Shake records the shake; nothing moves.
// The package's IShakeParameters lives in the game's assembly (src/Assets/Scripts/Shake), which stubs cannot see, so Shake takes the ShakePreset asset itself.
using UnityEngine;
namespace MilkShake
{
    public class ShakePreset : ScriptableObject
    {
        public float Strength = 1f, Roughness = 1f, FadeIn, FadeOut = 0.5f;
        public Vector3 PositionInfluence = Vector3.one, RotationInfluence = Vector3.one;
    }

    public class Shaker : MonoBehaviour
    {
        public int shakeCount { get; private set; }   // Shake calls and the last preset, for tests
        public ShakePreset lastShake { get; private set; }
        public void Shake(ShakePreset shakeData, int? seed = null) { shakeCount++; lastShake = shakeData; }
    }
}

// Stand-in for the Dynamic Bone package's DynamicBone component (asset store, not rebuilt): only its enabled state matters here; no jiggle is simulated.
using UnityEngine;

public class DynamicBone : MonoBehaviour { }

// Stand-in for the bit-crush camera effect's Scr_QualityCrush component (asset store, not rebuilt): only its enabled state matters; nothing is rendered.
using UnityEngine;

public class Scr_QualityCrush : MonoBehaviour { }

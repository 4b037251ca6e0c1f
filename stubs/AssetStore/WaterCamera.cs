// Stand-in for the underwater camera effect's WaterCamera component (asset store, not rebuilt): keeps the Wobble material the settings write to.
using UnityEngine;

public class WaterCamera : MonoBehaviour
{
    public Material Wobble;
}

// Stand-in for the Melee Weapon Trail package's component (asset store, not rebuilt): keeps the trail colours set on it; no trail is drawn.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit = true;
    public Color[] _colors = new Color[0];
}

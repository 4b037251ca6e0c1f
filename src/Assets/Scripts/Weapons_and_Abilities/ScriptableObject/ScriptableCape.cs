/*
 * Armor asset holding cape display settings: a cape index, a dynamic-bone toggle, and physics
 * dampening and elasticity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "cape_", menuName = "ScriptableObjects/Item/Equipment/Armor/Cape", order = 3)]
public class ScriptableCape : ScriptableArmor
{
    [Header("Cape Params")]
    public int _capeIndex = 0;
    public bool _useDynamicBone = true;

    public float _physicsDampen;
    public float _physicsElasticity;
}

/*
 * Armor asset adding no fields beyond ScriptableArmor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ring_", menuName = "ScriptableObjects/Item/Equipment/Armor/Ring", order = 4)]
public class ScriptableRing : ScriptableArmor
{
}

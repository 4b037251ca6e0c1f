/*
 * Equipment asset adding an element type plus the mesh and texture for the shield's visuals.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "shield_", menuName = "ScriptableObjects/Item/Equipment/Shield", order = 5)]
public class ScriptableShield : ScriptableEquipment
{
    [Header("Shield Parameters")]
    public ScriptableCombatElement _elementType;

    [Header("Shield Visuals")]
    public Mesh _shieldMesh;
    public Texture _shieldTexture;
}

/*
 * Serializable pairing of a stat attribute asset with a required point count.
 */
using UnityEngine;

[System.Serializable]
public struct AttributeRequirement
{
    public ScriptableStatAttribute _scriptAttribute;

    public int _requiredAttributePoints;
}

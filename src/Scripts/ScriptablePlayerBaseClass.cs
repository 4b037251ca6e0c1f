/*
 * Pure data for a playable class, with no behaviour: a named base class with its own attribute
 * requirements and skills, plus an array of tiers. Each tier repeats that same
 * requirement-and-skill shape under its own name.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerClassTier
{
    public string _classTierName = string.Empty;
    public AttributeRequirement[] _attributeRequirements;
    public ScriptableSkill[] _classTierSkills;
}

[CreateAssetMenu(fileName = "class_", menuName = "ScriptableObjects/Game Logic/Playable Class", order = 0)]
public class ScriptablePlayerBaseClass : ScriptableObject
{
    [Header("Class Parameters")]
    public string _className = string.Empty;

    [TextArea(4, 5)]
    public string _classDescription = string.Empty;

    public AttributeRequirement[] _attributeRequirements;
    public ScriptableSkill[] _classSkills;

    [Space]
    public PlayerClassTier[] _playerClassTiers;
}

/*
 * Serializable pairing of one GameObject with the array of condition slots attached to it.
 */
using UnityEngine;

[System.Serializable]
public class SkillObjectSlot
{
    public ConditionSlot[] _skillObjectConditions;
    public GameObject _skillObject = null;
}

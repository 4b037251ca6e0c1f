/*
 * Bundles one hit's data: source identity, amount, direction, element, weight, type, force and
 * conditions.
 */
using Mirror;
using UnityEngine;

public struct DamageStruct
{
    public NetworkIdentity _netObj;

    public int _damageValue;

    public Vector3 _dir;

    public ScriptableCombatElement _damageElement;

    public DamageWeight _damageWeight;

    public DamageType _damageType;

    public float _appliedForce;

    public int _levelDifference;

    public bool _isCriticalHit;

    public bool _ignoreIFrames;

    /// <summary>
    /// Copies of this struct share one array instance, so element edits show in every copy.
    /// </summary>
    public ConditionSlot[] _conditionSlots;
}

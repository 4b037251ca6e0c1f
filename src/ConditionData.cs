/*
 * A serializable runtime record of one applied condition: its asset, timers and spawned effect.
 */
using System;
using UnityEngine;

[Serializable]
public class ConditionData
{
    public ScriptableCondition _scriptableCondition;
    public float _currentDuration;
    public float _currentRepeatRate;
    public GameObject _conditionEffect;
}

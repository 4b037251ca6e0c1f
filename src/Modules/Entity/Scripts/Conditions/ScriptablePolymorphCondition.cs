/*
 * Polymorph condition asset that stores a model to turn the target into and a colour profile for
 * that model. Both effect hooks return early when they are not running on the server or when the
 * target has no health left, and otherwise make no change to the target.
 */
using UnityEngine;
using Mirror;

[CreateAssetMenu(fileName = "polymorphCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Polymorph Condition", order = 2)]
public class ScriptablePolymorphCondition : ScriptableCondition
{
    [Header("Polymorph Condition")]
    public GameObject _polymorphModel = null; //Choose the model to polymorph the target into.

    public ColorAdjustShader_Profile _polymorphModelColor = new ColorAdjustShader_Profile 
    {
        _hue = 0.0f,
        _saturation = 1.0f,
        _brightness = 0.0f,
        _contrast = 1.0f
    };

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        if(!_targetEntity.isServer || !(_targetEntity._currentHealth > 0))
        {
            return;
        }
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if(!_targetEntity.isServer || !(_targetEntity._currentHealth > 0))
        {
            return;
        }
    }
}

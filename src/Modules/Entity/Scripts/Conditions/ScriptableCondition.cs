using UnityEngine;
using Mirror;

public abstract class ScriptableCondition : ScriptableObject
{
    [Header("Scriptable Condition")]
    public string _conditionName = "new condition / buff";
    [TextArea(5, 10)]
    public string _conditionDescription = "new description";
    [Tooltip("Repeat rate below or equal to 0 will not repeat this condition.")]
    public float _repeatRate = 0f;
    public float _duration = 1f;
    public bool _isPermanent = false;
    public bool _isStackable = false;
    public bool _isRefreshable = true;
    public bool _cancelOnHit = false;

    [Header("Effect")]
    public GameObject _conditionEffectPrefab = null;

    [Header("UI")]
    public Sprite _conditionIcon = null;
    public bool _displayConditionOnUI = true;

    //Start the condition's effect on the target.
    public abstract void Init_ConditionEffect(StatusEntity _targetEntity);

    //End the condition's effect on the target.
    public abstract void End_ConditionEffect(StatusEntity _targetEntity);

    //Add or change condition effects.
    public void Apply_ConditionToEntity(StatusEntity _targetEntity)
    {
        if(!(_targetEntity._currentHealth > 0))
        {
            return;
        }

        for(int i = 0; i < _targetEntity._syncConditions.Count; i++)
        {
            //Item Active Condition if it already exists.
            if (_targetEntity._syncConditions[i] == _conditionName)
            {
                //Can we stack the condition or add a copy?
                if (_targetEntity.isServer)
                {
                    if (_isStackable)
                    {
                        _targetEntity._syncConditions.Add(_conditionName);
                    }
                }

                //Do we refresh the condition timer?
                if (_isRefreshable)
                {
                    for (int condID = 0; condID < _targetEntity._appliedConditions.Count; condID++)
                    {
                        if (_targetEntity._appliedConditions[condID]._scriptableCondition == this)
                        {
                            //Adjust timer.
                            _targetEntity._appliedConditions[condID]._currentDuration = _duration;
                        }
                    }
                }

                return;
            }
        }

        //Add condition if it doesn't already exist.
        if (_targetEntity.isServer)
        {
            _targetEntity._syncConditions.Add(_conditionName);
        }
    }
}

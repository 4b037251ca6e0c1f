/*
 * Condition asset that, when its effect starts on a player entity, sends that player to a
 * configured scene and spawn tag through the player's server scene transport call. Other targets
 * are ignored, and ending the condition does nothing beyond its guard check.
 */
using UnityEngine;
using Mirror;

[CreateAssetMenuAttribute(fileName = "sceneTransferCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Scene Transfer Condition", order = 0)]
public class ScriptableSceneTransferCondition : ScriptableCondition
{
    [Header("Scene Transfer Condition")]
    [Scene]
    public string _sceneToTransfer = string.Empty;
    public string _spawnTag = "";

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        //Only works on players.
        if(!_targetEntity._isPlayer)
        {
            return;
        }

        // _isPlayer serves both as the player check above and as the reference to the player. The
        // transport permission is set first, then the transfer is requested.
        _targetEntity._isPlayer._allowedToSceneTransport = true;
        _targetEntity._isPlayer.Server_SceneTransport(_sceneToTransfer, _spawnTag);
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        //Make sure our entity is on the server and is alive.
        if(!_targetEntity.isServer || !(_targetEntity._currentHealth > 0))
        {
            return;
        }
    }
}

/*
 * Shows the death prompt for the local player after a short delay and sends the player to the hub
 * on release. While the main player is Dead, a countdown from _deathPromptOpenBuffer runs each
 * frame, and at zero the release button becomes interactable and the prompt opens. Any other
 * state, including no player, resets the countdown, the recall flag and the button.
 */
using UnityEngine;
using TMPro;

public class DeathPromptManager : MonoBehaviour
{
    [Header("Death Prompt UI")]
    [SerializeField] MenuElement _deathPromptElement = null;
    [SerializeField] float _deathPromptOpenBuffer = 1.25f;
    [SerializeField] UnityEngine.UI.Button _releaseSoulButton = null;
    private float _currentPromptBuffer = 0f;

    private bool _requestedRecall = false;

    private void Update()
    {
        if (!Player._mainPlayer)
        {
            _currentPromptBuffer = _deathPromptOpenBuffer;
            _requestedRecall = false;
            _releaseSoulButton.interactable = false;
            return;
        }
        if (Player._mainPlayer._currentPlayerCondition ==
        PlayerCondition.Dead)
        {
            Handle_DeathPromptWindow();
            return;
        }

        _requestedRecall = false;
        _deathPromptElement.isEnabled = false;
        _releaseSoulButton.interactable = false;
        _currentPromptBuffer = _deathPromptOpenBuffer;
    }

    void Handle_DeathPromptWindow()
    {
        if (_currentPromptBuffer > 0f)
        {
            _currentPromptBuffer -= Time.deltaTime;
        }

        // After a release the button can be used again once the countdown ends, but the prompt
        // stays closed until the player is no longer Dead.
        _deathPromptElement.isEnabled = _currentPromptBuffer <= 0
            && !_requestedRecall;
        _releaseSoulButton.interactable = _currentPromptBuffer <= 0;
    }

    public void Init_ReleaseSoul()
    {
        // Asks for transport to the hub map's respawn point and restarts the countdown, which
        // makes the button non-interactable again until it runs out.
        MapInstancingManager _manager = AtlyssNetworkManager._current._mapInstanceManager;
        Player._mainPlayer.Cmd_SceneTransport(_manager._hubMap, _manager._hubRespawnPointTag);

        _currentPromptBuffer = _deathPromptOpenBuffer;
        _requestedRecall = true;
    }
}

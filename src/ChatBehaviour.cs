/*
 * Runs player chat over Mirror, along with a local game-log feed and a text bubble above each
 * player. Each player object has one of these; the copy with authority becomes _current and
 * subscribes New_ChatMessage to a static event. Sending flows from Send on Return, to
 * Cmd_SendMessage on the server, to RpcHandleMessage on every client's copy of the sender. That
 * copy shows the bubble and raises the event, which appends the line to the local chatbox. Update
 * polls input focus and the Return key each frame, and one fade timer is shared by the chatbox and
 * the game log.
 */
using UnityEngine;
using Mirror;

using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System;

[System.Serializable]
public class EmoteCommand
{
    public string emoteCommand;

    public int emoteAnimNum = 0;
}

public class ChatBehaviour : NetworkBehaviour
{
    Player player = null;

    public static ChatBehaviour _current { get; private set; }
    /// <summary>
    /// Static, so RpcHandleMessage on any player's object raises it, and the local authority copy's
    /// New_ChatMessage receives lines from every player.
    /// </summary>
    static event Action<string> _onChatMessage;
    #region  Chat References

    [SerializeField] private GameObject _chatCanvasObject = null;
    [SerializeField] private GameObject _chatBubble = null;

    [SerializeField] private TextMesh _chatTm = null;
    public bool _focusedInChat = false;

    [SerializeField] private CanvasGroup _chatboxTextGroup = null;
    [SerializeField] private CanvasGroup _gameLogicGroup = null;

    [Header("UI Elements")]
    [SerializeField] private Text _chatText = null;
    [SerializeField] private Text inputPlaceHolderText = null;
    [SerializeField] private InputField _chatInput = null;
    [SerializeField] int _maxChatboxLines = 6;

    [Header("Chat Canvas Groups")]
    [SerializeField] private CanvasGroup[] _chatTextGroups;
    public List<string> _chatMessages = new List<string>();
    /// <summary>
    /// Stored before the angle-bracket check, so UpArrow recalls the raw text even when it was
    /// rejected.
    /// </summary>
    string _lastMessage = string.Empty;
    bool _hideChat = false;
    /// <summary>
    /// While true, Handle_LocalInput ignores Return and UpArrow; Send sets it and Reset_InputBuffer
    /// clears it 0.25 s later.
    /// </summary>
    bool _inputBuffer = false;

    [Header("Game Logic Feed")]
    [SerializeField] private Text _gameMessageText = null;
    [SerializeField] int _maxGameLogicLines = 6;
    public List<string> _gameLogicMessages = new List<string>();
    #endregion

    #region Chat Sounds
    [Header("Audio")]
    public AudioSource aSrc = null;

    /// <summary>
    /// Either a chat line or a game-log line resets this to 3.5 s, so each postpones the fading of
    /// both panels.
    /// </summary>
    float _textFadeTimer;

    [SerializeField]
    AudioClip _loginSfx;

    [SerializeField]
    AudioClip _focusInputSfx;

    [SerializeField]
    AudioClip _msgSfx;

    [SerializeField]
    AudioClip _typeSfx;

    public AudioSource _pVoiceASrc = null;

    #endregion
    #region Chat Parameters
    private void Awake()
    {
        player = GetComponent<Player>();

        _chatCanvasObject.SetActive(false);
        _chatBubble.SetActive(false);
        // Sets every chat text group's alpha to 0, so the chat starts hidden.
        Display_Chat(false);

        _chatText.text = string.Empty;
        _chatTm.text = string.Empty;

        _gameMessageText.text = string.Empty;
    }

    public override void OnStartAuthority()
    {
        _current = this;

        _onChatMessage += New_ChatMessage;

        New_ChatMessage($"<b>Welcome to ATLYSS. (version: {Application.version})</b>");
        NetworkClient.RegisterHandler<ServerMessage>(OnServerMessage);
    }

    void OnServerMessage(ServerMessage _message)
    {
        string _msg = $"<color=yellow><b>[SERVER]</b>: {_message.servMsg}</color>";
        New_ChatMessage(_msg ?? "");


    }

    private void Update() => Handle_ChatboxParams();

    [ClientCallback]
    public void Display_Chat(bool _isTrue)
    {
        float _txtfAlpha = 1.0f;
        if (_isTrue == false)
        {
            _txtfAlpha = 0.0f;
        }

        for (int i = 0; i < _chatTextGroups.Length; i++)
        {
            _chatTextGroups[i].alpha = _txtfAlpha;
        }
    }

    [ClientCallback]
    void Handle_ChatboxParams()
    {
        if (!isLocalPlayer)
            return;

        // The chat canvas is hidden while the player is buffering or the host console is open.
        _chatCanvasObject.SetActive(!player._bufferingStatus && !HostConsole._current._isOpen);

        // Compares the current focus with last frame's _focusedInChat, so the bubble Command is
        // sent only when focus changes, not every frame.
        if (_chatInput.isFocused && !_focusedInChat)
        {
            Cmd_DisplayChatBubble(true);
            Display_Chat(true);
        }

        if (!_chatInput.isFocused && _focusedInChat)
        {
            Cmd_DisplayChatBubble(false);
            Display_Chat(false);
        }

        if (!_focusedInChat)
        {
            inputPlaceHolderText.text = "Press enter to chat...";
        }

        // Updated after both edge checks; moving this earlier would make the checks never fire.
        _focusedInChat = _chatInput.isFocused;


        Handle_ChatFade();
        Handle_LocalInput();
    }

    [Command]
    void Cmd_DisplayChatBubble(bool _isTrue) => Rpc_DisplayChatBubble(_isTrue);

    [ClientRpc]
    void Rpc_DisplayChatBubble(bool _isTrue)
    {
        _chatBubble.SetActive(_isTrue);
    }

    [ClientCallback]
    public void Play_TypeSfx()
    {
        if (_typeSfx)
        {
            aSrc.PlayOneShot(_typeSfx, 0.45f);
        }
    }

    [ClientCallback]
    void Reset_InputBuffer()
    {
        _inputBuffer = false;
    }
    private void Handle_LocalInput()
    {
        if (_inputBuffer)
            return;

        if (_focusedInChat)
        {
            // UpArrow while typing refills the field with the last sent message.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                _chatInput.text = _lastMessage;
            }
        }

        if (_focusedInChat)
        {
            _chatboxTextGroup.alpha = 1.0f;
        }

        // Return toggles focus: it opens the field if closed, otherwise closes it and clears the
        // UI selection, then starts the 0.25 s buffer.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            _hideChat = false;

            if (!_focusedInChat)
            {
                if (_focusInputSfx)
                {
                    aSrc.PlayOneShot(_focusInputSfx, 0.55f);
                }

                _chatInput.ActivateInputField();
            }
            else
            {
                _chatInput.DeactivateInputField();
                EventSystem.current.SetSelectedGameObject(null);
            }

            Handle_Buffer();
        }
    }

    private void Handle_ChatFade()
    {
        if (_textFadeTimer > 0)
        {
            _textFadeTimer -= Time.deltaTime;
        }

        if (_textFadeTimer <= 0 && !_focusedInChat)
        {
            _textFadeTimer = 0;

            // The chatbox only fades while the first chat text group is not fully visible. A lerp
            // factor of 13.5 × 0.0167 at 60 fps keeps about 77% of the alpha each frame; the game
            // log's 6.5 keeps about 89%.
            if (!(_chatTextGroups[0].alpha == 1.0f))
                _chatboxTextGroup.alpha = Mathf.Lerp(_chatboxTextGroup.alpha, 0.0f, 13.5f * Time.deltaTime);


            _gameLogicGroup.alpha = Mathf.Lerp(_gameLogicGroup.alpha, 0.0f, 6.5f * Time.deltaTime);
        }
    }

    private void Handle_Buffer()
    {
        // Cancelling first makes the 0.25 s count from the latest press instead of an earlier one.
        if (IsInvoking("Reset_InputBuffer"))
        {
            CancelInvoke("Reset_InputBuffer");
        }

        Invoke("Reset_InputBuffer", 0.25f);
    }

    private void Play_VoiceSfx()
    {
        PlayerVisual _pVisual = GetComponent<PlayerVisual>();
        PlayerSound _pSound = GetComponent<PlayerSound>();

        if (!_pVisual)
            return;

        if (!_pVisual._playerRaceModel)
            return;

        ScriptablePlayerRace _sRace = _pVisual._playerRaceModel._scriptablePlayerRace;

        _pVoiceASrc.pitch = _pSound._voicePitch;
        // Jitters pitch around the player's voice pitch; for 1.0 the result lies between 0.940316
        // and 1.059473.
        _pVoiceASrc.pitch = UnityEngine.Random.Range(_pVoiceASrc.pitch - 0.059684f, _pVoiceASrc.pitch + 0.059473f);
        // The int overload of Random.Range excludes its maximum, so the index stays within the
        // clip array.
        _pVoiceASrc.PlayOneShot(_sRace._chatVoiceClips[UnityEngine.Random.Range(0, _sRace._chatVoiceClips.Length)]);
        _pVisual._playerRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45f);
    }

    #endregion

    #region Chat Messages
    void New_ChatMessage(string _message)
    {
        if (_chatText == null)
            return;

        // Keeps at most _maxChatboxLines lines; with 6, a seventh message drops the oldest. The
        // text is rebuilt with a newline before each line, so it starts with a blank line.
        if (_chatMessages.Count == _maxChatboxLines)
        {
            _chatMessages.RemoveAt(0);
        }

        _chatMessages.Add(_message);

        _chatText.text = string.Empty;

        foreach (string quote in _chatMessages)
        {
            _chatText.text += "\n" + quote;
        }

        _chatboxTextGroup.alpha = 1.0f;
        _textFadeTimer = 3.5f;

        if (_msgSfx)
        {
            aSrc.PlayOneShot(_msgSfx, 0.95f);
        }
    }

    [TargetRpc]
    public void Target_GameLogicMessage(string _message)
    {
        Init_GameLogicMessage(_message);
    }

    public void Init_GameLogicMessage(string _message)
    {
        // Game-log lines are shown only on the local player's copy; Target_GameLogicMessage lets
        // the server send to the owning client.
        if (!isLocalPlayer)
            return;

        if (_gameMessageText == null)
        {
            return;
        }

        if (_gameLogicMessages.Count >= _maxGameLogicLines)
        {
            _gameLogicMessages.RemoveAt(0);
        }

        _gameLogicMessages.Add(_message);

        _gameMessageText.text = string.Empty;

        foreach (string quote in _gameLogicMessages)
        {
            _gameMessageText.text += "\n" + quote;
        }

        _gameLogicGroup.alpha = 1.0f;
        _textFadeTimer = 3.5f;
    }

    [TargetRpc]
    public void Target_RecieveMessage(string _message)
    {
        New_ChatMessage("<color=yellow>" + _message + "</color>");
    }

    [ClientCallback]
    public void Send(string message)
    {
        // Acts only in the frame Return goes down; whitespace-only input returns before anything
        // is cleared.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            EventSystem.current.SetSelectedGameObject(null);
            _lastMessage = message;

            // Any '<' or '>' empties the message so rich-text tags are never sent; the server
            // repeats this check on what arrives by Command.
            if (message.Contains('<') || message.Contains('>')) { message = string.Empty; }

            if (message != string.Empty)
            {
                Cmd_SendMessage(message);
            }

            // The bubble is hidden even when the message was rejected.
            Cmd_DisplayChatBubble(false);

            _chatInput.text = string.Empty;
            _focusedInChat = false;
            _inputBuffer = true;

            if (IsInvoking("Reset_InputBuffer"))
            {
                CancelInvoke("Reset_InputBuffer");
            }

            Invoke("Reset_InputBuffer", 0.25f);
        }
    }

    [Command]
    public void Cmd_SendMessage(string _message)
    {
        if (_message.Contains('<') || _message.Contains('>')) { _message = string.Empty; }
        if (_message == string.Empty) { return; }

        string _msg = $"<color=yellow>{_message}</color>";

        // Clients get the text wrapped in yellow, and RpcHandleMessage adds the nickname; the host
        // log below gets the unwrapped text.
        RpcHandleMessage(_msg);

        string _log = $"{player._nickname}: {_message}";
        HostConsole._current.New_LogMessage(_log ?? "");
    }

    [ClientRpc]
    void RpcHandleMessage(string message)
    {
        // The bubble text is cleared 3.5 s after the latest message, and a newer message restarts
        // that delay.
        _chatTm.text = message;

        // Only the authority copy subscribes, so this line is added to the local player's chatbox
        // whichever player sent it.
        _onChatMessage?.Invoke((player._nickname + ": " + message));

        Play_VoiceSfx();

        if (IsInvoking("Hide_TmChatMessage"))
        {
            CancelInvoke("Hide_TmChatMessage");
        }

        Invoke("Hide_TmChatMessage", 3.5f);
    }

    void Hide_TmChatMessage() => _chatTm.text = string.Empty;

    #endregion

    [ClientCallback]
    void OnDestroy()
    {
        // Only the authority copy subscribed, so only it unsubscribes; otherwise the static event
        // would keep a delegate to the destroyed component.
        if (!hasAuthority)
        {
            return;
        }

        _onChatMessage -= New_ChatMessage;
    }
}

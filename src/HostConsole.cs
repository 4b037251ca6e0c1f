/*
 * Keeps timestamped log lines in _logMessages and writes each one to the console text and to
 * Unity's log. It also tracks players by connection id and keeps a list of network instances.
 * Update shows or hides the console panel according to _isOpen and records whether its input field
 * has focus. Init_ServerMessage sends one ServerMessage to each connection that has a player
 * object, then logs it.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
//The HostConsole keeps the server's log, peer list and instance list, and broadcasts server messages.
//Every log line also goes to standard output, where a dedicated server's operator reads it.
/// </summary>
public class HostConsole : MonoBehaviour
{
    public static HostConsole _current;

    public bool _isOpen = false;
    public bool _focusedInInput = false;

    [Header("Console Elements")]
    [SerializeField] private GameObject _consoleElement = null;
    [SerializeField] private Text _consoleLogText = null;
    [SerializeField] private Text _networkStatusText = null;
    [SerializeField] private InputField _consoleInputField = null;

    public List<string> _logMessages = new List<string>();
    public Dictionary<int, Player> _peerListEntries = new Dictionary<int, Player>();
    public List<NetworkIdentity> _instanceListEntries = new List<NetworkIdentity>();

    private void Awake() => _current = this;

    private void Update()
    {
        if (_consoleElement) _consoleElement.SetActive(_isOpen);
        _focusedInInput = _isOpen && _consoleInputField && _consoleInputField.isFocused;
    }

    public void New_LogMessage(string _message)
    {
        // The timestamp is local time on a 24-hour clock, to the second.
        string _logLine = string.Format("[{0:HH:mm:ss}] {1}", System.DateTime.Now, _message);
        _logMessages.Add(_logLine);
        // Each message rebuilds the text from every stored line; only Clear_Log empties the list.
        if (_consoleLogText) _consoleLogText.text = string.Join("\n", _logMessages);
        Debug.Log(_logLine);
    }

    public void New_InitalizeServerMessage()
    {
        AtlyssNetworkManager _nManager = AtlyssNetworkManager._current;
        New_LogMessage(string.Format("{0} initialized (version: {1}). Type a message and press Enter to send it to every player.", _nManager ? _nManager._serverName : "Server", Application.version));
    }

    public void Init_NetworkStatusMessage(string _message)
    {
        if (_networkStatusText) _networkStatusText.text = _message;
        Debug.Log(_message);
    }

    [ServerCallback]
    public void Init_ServerMessage(string _message)
    {
        // A null or empty message is neither sent nor logged.
        if (!NetworkServer.active || string.IsNullOrEmpty(_message)) { return; }

        ServerMessage _servMsg = new ServerMessage { servMsg = _message };
        foreach (NetworkConnectionToClient _conn in NetworkServer.connections.Values)
        {
            // A connection's identity stays null until it has a player object, so clients still
            // joining get nothing.
            if (_conn.identity) _conn.Send(_servMsg);
        }
        New_LogMessage("[SERVER]: " + _message);
    }

    public void Clear_Log()
    {
        _logMessages.Clear();
        _peerListEntries.Clear();
        _instanceListEntries.Clear();
        if (_consoleLogText) _consoleLogText.text = string.Empty;
    }

    public void Create_PeerListEntry(int _connectionID, Player _player)
    {
        // The indexer lets a reused connection id overwrite the old player instead of throwing as
        // Add would.
        _peerListEntries[_connectionID] = _player;
    }

    public void Destroy_PeerListEntry(int _connectionID)
    {
        // The message is logged only when an entry was removed, so an unknown id writes nothing.
        if (_peerListEntries.Remove(_connectionID))
            New_LogMessage(string.Format("[ID {0}] disconnected from the server.", _connectionID));
    }

    public void Create_InstanceListEntry(NetworkIdentity _instanceID)
    {
        // Entries whose objects were destroyed compare equal to null under Unity's == and are
        // dropped before the new one is added.
        _instanceListEntries.RemoveAll(_entry => _entry == null);
        _instanceListEntries.Add(_instanceID);
    }
}

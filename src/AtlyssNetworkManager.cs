/*
 * Extends Mirror's network manager with host and client lifecycle hooks, an F6 disconnect key, and
 * a text console for headless servers. Update runs every frame and does two jobs: it checks the
 * disconnect key, and it reads at most one console character per frame into a line buffer. On
 * Enter, the trimmed line goes to HostConsole. Server start and stop create the world manager,
 * register profile messages, unload subscenes and reset the menu. Client start registers the
 * spawnable prefabs; client stop clears them and reloads scene 1.
 */
using UnityEngine;
using Mirror;

using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

[System.Serializable]
public class NetworkObjectLibrary
{
    public GameObject _itemObject;
    public GameObject _creepObject;
}

public class AtlyssNetworkManager : NetworkManager
{
    #region Public Fields
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened manager.
    /// </summary>
    public static AtlyssNetworkManager _current;

    [HideInInspector] public MapInstancingManager _mapInstanceManager = null;
    [HideInInspector] public ProfileDataSender _profileDataSender = null;

    [Header("Server Information")]
    public string _serverName = "ATLYSS Server";
    public string _serverPassword = string.Empty;
    public string _serverMotd1 = string.Empty;
    public string _serverMotd2 = string.Empty;
    public string _serverMotd3 = string.Empty;

    [Space]
    public bool _inSoloMode = false;
    public bool _inServerMode = false;

    [Header("Network Object Registry")]
    public NetworkObjectLibrary _networkObjectLibrary;

    private GameObject _newGameWorldManager;

    [Header("Headless Console")]
    private string _consoleInputBuffer = "";
    private bool _allowConsoleInput = false;
    private System.Threading.Tasks.Task<int> _pipedInputRead; // redirected input: the pending read of its next character
    #endregion

    #region Main-Thread
    public override void Awake()
    {
        base.Awake();
        _current = this;

        _mapInstanceManager = GetComponent<MapInstancingManager>();
        _profileDataSender = GetComponent<ProfileDataSender>();
        // Console setup runs 1.35 s after Awake and does nothing unless the server is already
        // active by then.
        Invoke("Clear_ConsoleInit", 1.35f);
    }

    public void Update()
    {
        Handle_NetworkManagerControl();
        Console_GetInput();
    }


    // Handles in-game controls for network events.
    // Primarily used for host setup.
    private void Handle_NetworkManagerControl()
    {
        // F6 stops the host when this process is both server and connected client, and stops only
        // the client otherwise; a server with no client ignores it.
        if (Input.GetKeyDown(KeyCode.F6))
        {
            if (NetworkServer.active && NetworkClient.isConnected)
            {
                StopHost();
            }
            else if (NetworkClient.isConnected)
            {
                StopClient();
            }
        }

        // Server-only mode fades the volume instead of cutting it: each frame moves it 12.5 ×
        // deltaTime of the way to zero, about 21% per frame at 60 fps.
        if(NetworkServer.active && !NetworkClient.active && _inServerMode)
        {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0.0f, 12.5f * Time.deltaTime);
        }
    }

    #endregion

    #region Headless Server

    // Headless Server Console Control.

    private void Clear_ConsoleInit()
    {
        if (!NetworkServer.active)
            return;

        System.Console.Clear();
        HostConsole._current.New_InitalizeServerMessage();

        // Only from here on does Console_GetInput read anything.
        _allowConsoleInput = true;
    }

    private void ProcessInput()
    {
        HostConsole._current.Init_ServerMessage(_consoleInputBuffer);
    }

    private void Console_GetInput()
    {
        // With redirected input a single background read is started and kept in _pipedInputRead,
        // so Update polls its completion instead of blocking the frame.
        if (_allowConsoleInput && System.Console.IsInputRedirected) _pipedInputRead ??= System.Threading.Tasks.Task.Run(() => System.Console.In.Read()); // piped terminal: one character read off the loop, never waited on
        // Returns unless a character is ready: for piped input the read must have completed with a
        // non-negative value (negative means end of stream); otherwise KeyAvailable must be true.
        if (!_allowConsoleInput || (System.Console.IsInputRedirected ? !_pipedInputRead.IsCompleted || _pipedInputRead.Result < 0 : !System.Console.KeyAvailable))
            return;

        if (!_allowConsoleInput)
            return;

        // Hide main menu game music.
        AudioListener.volume = 0.0f;

        char _c = System.Console.IsInputRedirected ? (char)_pipedInputRead.Result : '\0'; // piped terminal: one character, no key info
        // Cleared so the next frame starts a fresh read.
        _pipedInputRead = null;
        // Piped characters become a synthetic key: '\n' or '\r' becomes Enter, '\b' becomes
        // Backspace, and anything else gets key 0 and falls to the default case.
        System.ConsoleKeyInfo key = System.Console.IsInputRedirected ? new System.ConsoleKeyInfo(_c, _c == '\n' || _c == '\r' ? System.ConsoleKey.Enter : _c == '\b' ? System.ConsoleKey.Backspace : 0, false, false, false) : System.Console.ReadKey(true); // not echoed: the cases below write what the buffer takes

        switch (key.Key)
        {
            case System.ConsoleKey.Backspace:

                if (_consoleInputBuffer.Length > 0)
                {
                    // Backs the cursor up, blanks the character and backs up again, so the screen
                    // matches the shortened buffer.
                    System.Console.Write("\b \b");

                    _consoleInputBuffer = _consoleInputBuffer.Substring(0, _consoleInputBuffer.Length - 1);
                }

                break;

            case System.ConsoleKey.Enter:

                // An empty line is ignored and prints no newline.
                if (_consoleInputBuffer.Length > 0)
                {
                    System.Console.WriteLine();

                    // Trim whitespace
                    _consoleInputBuffer = _consoleInputBuffer.Trim();

                    ProcessInput();

                    _consoleInputBuffer = "";
                }
                break;

            default:
                // Only printable ASCII from space to '~' is echoed and buffered; tabs, control and
                // non-ASCII characters are dropped.
                if (Regex.IsMatch(key.KeyChar.ToString(), @"[ -~]"))
                {
                    System.Console.Write(key.KeyChar);

                    _consoleInputBuffer += key.KeyChar.ToString();
                }
                break;
        }
    }
    #endregion

    #region Server

    public override void OnStartServer()
    {
        base.OnStartServer();
        // Unity's null check also recreates the manager if the old one was destroyed; otherwise
        // restarting the server reuses it.
        if (!_newGameWorldManager) _newGameWorldManager = new GameObject("_GameWorldManager", typeof(GameWorldManager));
        
        _profileDataSender.Init_RegisterProfileMessage();

        HostConsole._current.New_InitalizeServerMessage();
        if(!_inSoloMode)
            HostConsole._current.Init_NetworkStatusMessage(_serverName + " successfully hosted!");
    }

    public override void OnStopServer()
    {
        base.OnStopServer();

        if(!_inSoloMode)
         HostConsole._current.Init_NetworkStatusMessage("Stopped hosting " + _serverName + ".");

        _mapInstanceManager.Init_UnloadAllSubScenes();
        MainMenuManager._current.Reset_MainMenuConditions();
        AudioListener.volume = 1.0f;

        HostConsole._current.Clear_Log();


      

        // Removes the server message handlers, so handlers such as the profile message are
        // registered again by OnStartServer on the next start.
        NetworkServer.ClearHandlers();
    }

    #endregion

    #region Client

    public override void OnStartClient()
    {
        base.OnStartClient();
        // Paired with ClearSpawners in OnStopClient, so each client start registers the prefabs
        // afresh.
        RegisterNetworkPrefabs();
    }

    public override void OnStopClient()
    {
        base.OnStopClient();

        if (!_inSoloMode)
            HostConsole._current.Init_NetworkStatusMessage("Disconnected.");

        MainMenuManager._current.Reset_MainMenuConditions();
        NetworkClient.ClearSpawners();
        NetworkClient.DestroyAllClientObjects();

        // Loads build index 1 whenever the client stops, including when a host is stopped.
        SceneManager.LoadScene(1);
    }

    #endregion

    #region Clientside Callbacks

    public override void OnClientConnect()
    {
        base.OnClientConnect();
    }


    #endregion

    #region Serverside Callbacks

    public override void OnServerConnect(NetworkConnectionToClient _conn)
    {
        base.OnServerConnect(_conn);


    }
    public override void OnServerDisconnect(NetworkConnectionToClient _conn)
    {
        base.OnServerDisconnect(_conn);

       

        // Peer list entries are keyed by the connection's id.
        HostConsole._current.Destroy_PeerListEntry(_conn.connectionId);
    }

    #endregion

    #region NetworkObjectLibrary Subroutine

    /// <summary>
    /// Both library fields are passed to RegisterPrefab, so both must be assigned in the inspector
    /// before a client starts.
    /// </summary>
    void RegisterNetworkPrefabs()
    {
        NetworkObjectLibrary _lObjLib = _networkObjectLibrary;

        NetworkClient.RegisterPrefab(_lObjLib._itemObject);
        NetworkClient.RegisterPrefab(_lObjLib._creepObject);
    }
    #endregion
}

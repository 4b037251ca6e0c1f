using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Switches menu screens and starts a host, server or client. _current is set in Awake, so the last
/// instance to wake wins.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    private CharacterSelectManager _characterSelectManager;

    [Header("Main Menu Management")]
    public MainMenuCondition _mainMenuCondition = MainMenuCondition.MainMenu;
    public NetworkInitCondition _networkInitCondition = NetworkInitCondition.Singleplayer; // Determines the join type of the server and client from Character Select & Character Creation screens.
    [SerializeField]
    private Camera _mainMenuCamera = null; // Camera that should be used only for the main menu screen.
    [SerializeField]
    private Text _versionDisplayText = null; // Current game version.

    [Header("UI Canvas Objects")]
    [SerializeField]
    private GameObject _mainMenuParentObject = null; // Parent Object Menu for all things displayed in the main menu.
    [SerializeField]
    private GameObject _mainMenuCanvasObject = null; // What to display for the main menu. Used for LAN and Pausing the game.
    [SerializeField]
    private GameObject _mainMenuSelectionBarObject = null; // What to display-- these are options like Play Game and Exit Game.
    public GameObject _inGameUIObject; // UI shown while in game.
    public GameObject _inGameMenuUIObject;
    public GameObject _characterMenuParentObject; // Container parent object for both character creation and character select UI.
    public GameObject _characterSelectUIObject; // UI for Character Select
    public GameObject _characterCreationUIObject; // UI for Character Creation

    [Header("Server Host Window")]
    [SerializeField]
    private InputField _serverNameInput = null, _serverPasswordInput = null, _serverPortInput = null, _serverMaxConnectionsInput = null, _serverMotd1Input = null, _serverMotd2Input = null, _serverMotd3Input = null;

    [Header("Server Join Prompt")]
    public MenuElement _joinServerElement = null;
    public string _inputPassword = string.Empty;
    [SerializeField]
    private InputField _ipAddressField = null, _passwordField = null;

    public static MainMenuManager _current { get; private set; }

    [Header("Effects")]
    [SerializeField]
    private Color _mainMenuFogColor = Color.white, _mainmenuAmbientColor = Color.white;
    [SerializeField]
    private float _mainMenuFogDensity = 0.025f;

    [Space]

    [SerializeField]
    private Color _characterSelectFogColor = Color.white, _characterSelectAmbientColor = Color.white;
    [SerializeField]
    private float _characterselectFogDensity = 0.025f;

    void Awake()
    {
        // Requires a CharacterSelectManager on the same object. It is used for character select
        // and after connecting.
        this._characterSelectManager = this.GetComponent<CharacterSelectManager>();

        _current = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Every scene load begins in main-menu state, so the camera and all UI objects start
        // consistent.
        this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
    }

    public void Reset_MainMenuConditions()
    {
        this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
    }

    // Quit the game.
    public void Quit_Game()
    {
        Application.Quit();
    }

    // Initalize state for parent objects.
    public void Set_MenuCondition(int _index)
    {
        // Visibility is decided by the enum, but the blocks below check raw ints. Those ints must
        // match the enum order: 0 main menu, 1 select, 2 creation, 5 confirmed.
        this._mainMenuCondition = (MainMenuCondition)_index;

        this._mainMenuCamera.enabled = (this._mainMenuCondition == MainMenuCondition.MainMenu);
        this._mainMenuParentObject.SetActive(this._mainMenuCondition == MainMenuCondition.MainMenu);

        this._inGameUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.In_Game);
        this._inGameMenuUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.In_Game);

        // The parent is active for both select and creation so that either child can show.
        this._characterMenuParentObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterSelect || this._mainMenuCondition == MainMenuCondition.CharacterCreation);
        this._characterSelectUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterSelect);
        this._characterCreationUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterCreation);

        if (_index == 0) // Main Menu
        {
            Cursor.lockState = CursorLockMode.None; // Then keep the mouse unlocked so the player can control themselves!
            Cursor.visible = true;

            this._mainMenuCanvasObject.SetActive(true);
            this._mainMenuSelectionBarObject.SetActive(true);

            this._versionDisplayText.text = Application.version;

            this._ipAddressField.text = string.Empty; // Refresh the IP address field.
            this._passwordField.text = string.Empty;
            this._inputPassword = string.Empty;

            // Host settings are reloaded every time the main menu is shown.
            ProfileDataManager._current.Load_HostSettingsData(); // Load the current host settings (if we have any)
        }

        else
        {
            this._mainMenuCanvasObject.SetActive(false);
            this._mainMenuSelectionBarObject.SetActive(false);
        }

        if (_index == 1) // Character Select
        {
            ProfileDataManager._current.Set_FileIndex(ProfileDataManager._current._SelectedFileIndex); // Make sure the profile manager's index is ready to be sent when we're ready.

            this._characterSelectManager.Reset_CameraRotation(); // Reset camera yaw and pitch.
        }

        if (_index == 2) // Character Creation
        {
            CharacterCreationManager _ccm = this.GetComponent<CharacterCreationManager>();

            _ccm.SelectCustomizationTab(0); // Reset customization menu to index 0.
            // The int Range excludes its upper bound, so the index is always below the model
            // count.
            _ccm.SelectRace(UnityEngine.Random.Range(0, _ccm._raceDisplayModels.Length)); // Pick a random race to reset the body/color sliders.

            _ccm.ClearCharacterNameInputField();

            _ccm.Randomize_BodySliders(); // Get new randomized numbers for character presence.
            _ccm.Randomize_ColorSliders(); // Get new randomized numbers for the character's colors.
        }

        if(_index == 5) // Character Select Confirmed
        {
            // This also disables this object, so Update stops until the parent is reactivated.
            this.transform.parent.gameObject.SetActive(false); // Will disable everything under this in one call.
        }
    }

    // Update is called once per frame
    void Update()
    {
        // RenderSettings are reapplied every frame in these states, overriding other changes.
        // Other states leave them untouched. Update only runs while enabled, so fog is set on.
        switch(this._mainMenuCondition)
        {
            case MainMenuCondition.MainMenu:
                {
                    RenderSettings.fog = this.enabled;
                    RenderSettings.fogDensity = this._mainMenuFogDensity;
                    RenderSettings.fogColor = this._mainMenuFogColor;
                    RenderSettings.ambientMode = AmbientMode.Trilight;
                    RenderSettings.ambientSkyColor = this._mainmenuAmbientColor;
                    break;
                }
            case MainMenuCondition.CharacterSelect:
                {
                    RenderSettings.fog = this.enabled;
                    RenderSettings.fogDensity = this._characterselectFogDensity;
                    RenderSettings.fogColor = this._characterSelectFogColor;
                    RenderSettings.ambientMode = AmbientMode.Trilight;
                    RenderSettings.ambientSkyColor = this._characterSelectAmbientColor;
                    break;
                }

            // Character creation reuses the character-select fog and ambient values.
            case MainMenuCondition.CharacterCreation:
                {
                    RenderSettings.fog = this.enabled;
                    RenderSettings.fogDensity = this._characterselectFogDensity;
                    RenderSettings.fogColor = this._characterSelectFogColor;
                    RenderSettings.ambientMode = AmbientMode.Trilight;
                    RenderSettings.ambientSkyColor = this._characterSelectAmbientColor;
                    break;
                }
        }
    }

    public void Save_HostSettingsToProfile()
    {
        ServerHostSettings_Profile _newSetting = new ServerHostSettings_Profile
        {
            _serverName = this._serverNameInput.text,
            _serverPassword = this._serverPasswordInput.text,
            // A field left empty or not holding a number keeps the value in use.
            _maxAllowedConnections = int.TryParse(this._serverMaxConnectionsInput.text, out int _maxConnections) ? _maxConnections : AtlyssNetworkManager._current.maxConnections,
            _serverPort = int.TryParse(this._serverPortInput.text, out int _port) ? _port : (Transport.active is PortTransport _portTransport ? _portTransport.Port : 0),
            _motd_1 = this._serverMotd1Input.text,
            _motd_2 = this._serverMotd2Input.text,
            _motd_3 = this._serverMotd3Input.text
        };

        ProfileDataManager._current.Save_HostSettingsData(_newSetting);
    }

    public void Load_HostSettings()
    {
        ServerHostSettings_Profile _loadedSetting = ProfileDataManager._current._hostSettingsProfile;

        this._serverNameInput.text = _loadedSetting._serverName;
        this._serverPasswordInput.text = _loadedSetting._serverPassword;
        // Numbers are written back as plain text, so they can be edited and parsed again.
        this._serverPortInput.text = string.Format("{0}", _loadedSetting._serverPort);
        this._serverMaxConnectionsInput.text = string.Format("{0}", _loadedSetting._maxAllowedConnections);
        this._serverMotd1Input.text = _loadedSetting._motd_1;
        this._serverMotd2Input.text = _loadedSetting._motd_2;
        this._serverMotd3Input.text = _loadedSetting._motd_3;
    }

    public void Open_SettingsMenu()
    {
        SettingsManager _sm = SettingsManager._current;
        _sm.Open_SettingsMenu();

        _mainMenuCanvasObject.SetActive(false);
        _mainMenuSelectionBarObject.SetActive(false);
    }    

    // Sets the server connection type to join.
    public void Set_HostMode(int _value)
    {
        this._networkInitCondition = (NetworkInitCondition)_value;
    }

    // Initializes singleplayer enviroment.
    public void Init_SingleplayerHost()
    {
        // Settings are saved before the active-server check, so they are stored even if no host is
        // started.
        this.Save_HostSettingsToProfile();
        this.Load_HostSettings();

        if (NetworkServer.active)
        {
            return;
        }

        // The host accepts only its own local client.
        NetworkServer.dontListen = true; // For Singleplayer, don't allow others to join us, not yet atleast. :)

        // Mode flags are set before StartHost so they are already in place once the host starts.
        AtlyssNetworkManager._current._inSoloMode = true;
        AtlyssNetworkManager._current._inServerMode = false;

        AtlyssNetworkManager._current.StartHost();
    }

    // Initializes a Multiplayer host / Listen Server.
    public void Init_MultiplayerHost()
    {
        this.Save_HostSettingsToProfile();
        this.Load_HostSettings();

        if (NetworkServer.active)
        {
            return;
        }

        AtlyssNetworkManager._current._inSoloMode = false;
        AtlyssNetworkManager._current._inServerMode = false;

        AtlyssNetworkManager._current.StartHost();
    }

    // Initializes a Multiplayer server.
    public void Init_MultiplayerServer()
    {
        this.Save_HostSettingsToProfile();
        this.Load_HostSettings();

        if (NetworkServer.active)
        {
            return;
        }

        AtlyssNetworkManager._current._inSoloMode = false;
        AtlyssNetworkManager._current._inServerMode = true;

        AtlyssNetworkManager._current.StartServer();

        // Only a dedicated server changes menu here. The host paths leave the menu as it is.
        this.Set_MenuCondition((int)MainMenuCondition.ServerMenu);
    }

    // Initializes client to connect to specified IP address.
    public void Connect_ToServer()
    {
        // Any client that is connected, connecting or active blocks a new attempt, so a second
        // StartClient is never issued.
        if(NetworkClient.isConnected)
        {
            return;
        }

        if(NetworkClient.isConnecting)
        {
            return;
        }

        if (NetworkClient.active)
        {
            return;
        }

        this.StartCoroutine(this.Attempt_Connection());
    }

    // Notifies the player of a connection process. The attempt can be cancelled with F2 while still connecting.
    private IEnumerator Attempt_Connection()
    {
        string _setAddress = this._ipAddressField.text;

        // The address is read once before the delay. After the delay, only a blank field is
        // rechecked. For example, "   " shows in the message but connects to localhost.
        if(string.IsNullOrEmpty(_setAddress)) // If the player hasn't specified an address, just set it the the loopback IP.
        {
            _setAddress = "localhost";
        }

        HostConsole._current.Init_NetworkStatusMessage("Attempting to connect to " + _setAddress + " (F2 Cancels)");

        yield return new WaitForSeconds(0.35f); // Give it a second before actually trying to connect.

        if(string.IsNullOrWhiteSpace(this._ipAddressField.text)) // Just in case! Playing it safe uwu.
        {
            _setAddress = "localhost";
        }

        AtlyssNetworkManager._current.networkAddress = _setAddress;

        AtlyssNetworkManager._current.StartClient(); // Begin the attempting of connection.

        // Polled once per frame. F2 only cancels while the client is still connecting.
        while (NetworkClient.isConnecting)
        {
            if (Input.GetKeyDown(KeyCode.F2))
            {
                AtlyssNetworkManager._current.StopClient();
                NetworkClient.Disconnect();

                yield break; // Cancel connection immediately.
            }

            yield return null;
        }

        if (NetworkClient.isConnected) // Feedback the player to let them know connection is complete and has been verified! No more waiting~
        {
            HostConsole._current.Init_NetworkStatusMessage("Connection successful! Verifying...");

            // The password is captured only after connecting, just before the character file is
            // sent.
            this._inputPassword = this._passwordField.text;

            this._characterSelectManager.Send_CharacterFile(); // Send the selected character file to the server.
        }

        else // Connection failed? Display to the player. (Automatically disconnected from client-side cleanup.)
        {
            HostConsole._current.Init_NetworkStatusMessage("Connection to server failed. (" + _setAddress + ")");

            // Going back to the main menu also clears the address and password fields.
            this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
        }
    }
}

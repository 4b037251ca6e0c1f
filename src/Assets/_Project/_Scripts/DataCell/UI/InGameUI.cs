/*
 * Drives the local player's HUD as a single shared instance. Each frame Update shows or hides the
 * base canvas group. While no main player is cached, it resets the counters and keeps trying to
 * bind to Player._mainPlayer and its inventory, stats and status components. Once bound, a 1.45
 * second delay clears _bufferPlayerInfo. After that, Handle_InGameUI refreshes the bars, level,
 * zone card, key slots and escape-menu state every frame, and starts a repeating CurrencyTally
 * that steps the shown currency one unit at a time toward the inventory amount. Other scripts call
 * the public prompt methods to show zone titles, portal captions, context prompts and condition
 * icons.
 */
using Mirror;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour {

    /// <summary>
    /// These three component references are filled only in RefreshParams_LocatePlayer, once a main
    /// player exists, and stay null before that.
    /// </summary>
    private PlayerInventory _pInventory; 
    private PlayerStats _pStats; 
    private StatusEntity _playerStatus;
    /// <summary>
    /// Indexed by the byte value of a ZoneType, so it needs an entry for every zone type value that
    /// a map instance can carry.
    /// </summary>
    [SerializeField] private TMP_ColorGradient[] _zoneTypeGradients;

    [SerializeField] private Text fpsCounter = null;
    [HeaderAttribute("In-Game UI Parameters")]
    [SerializeField] private CanvasGroup _baseCanvasGroup = null;
    [SerializeField] private Image _barFill_health = null;
    [SerializeField] private Image _barFill_mana = null;
    [SerializeField] private Image _barFill_experience = null;
    /// <summary>
    /// Smoothed bar values kept across frames; each frame moves them 20% of the remaining distance
    /// toward the real ratio.
    /// </summary>
    private float _healthFillAmount = 0, _manaFillAmount = 0, _expFillAmount = 0;
    /// <summary>
    /// Written by Handle_InGameUI and RefreshParams_LocatePlayer; Update turns it into the base
    /// canvas alpha.
    /// </summary>
    private bool _displayUI = false;
    private Player _mainPlayer = null;
    /// <summary>
    /// While true, Handle_InGameUI returns at once, so nothing past the player lookup is refreshed
    /// until Init_DisableInfoBuffer runs.
    /// </summary>
    private bool _bufferPlayerInfo = true;
    /// <summary>
    /// The currency number currently on screen, which CurrencyTally moves toward the real inventory
    /// amount.
    /// </summary>
    [HideInInspector] public int _currencyTally = 0;
    public static InGameUI _current {
        get; private set;
    }

    /// <summary>
    /// Hides every group at once, because Update will not run while the component is disabled.
    /// </summary>
    private void OnDisable() {
        _displayUI = false;
        _baseCanvasGroup.alpha = 0;
        _zoneTitleCanvasGroup.alpha = 0;
        _portalCaptionGroup.alpha = 0;
    }
    /// <summary>
    /// The first instance becomes _current; any later one destroys its own GameObject and returns
    /// before touching the portal caption.
    /// </summary>
    private void Awake() {
        if(_current == null) {
            _current = this;
        } else {
            Destroy(gameObject);
            return;
        }
        _portalCaptionGroup.alpha = 0;
    }
    private void Update() {
        if(_displayUI == true) {
            _baseCanvasGroup.alpha = 1;
        } else {
            _baseCanvasGroup.alpha = 0;
            _zoneTitleCanvasGroup.alpha = 0;
            _portalCaptionGroup.alpha = 0;
        }

        // Unity's object truth test also treats a destroyed player as missing, so the HUD rebinds
        // to a new main player after the old one is destroyed.
        if (!_mainPlayer) {
            RefreshParams_LocatePlayer();
        } else {
            Handle_InGameUI();
            Update_FpsCounter();
        }
    }
    private void Update_FpsCounter() {
        // Uses unscaled time so a changed time scale does not skew the reading; a 0.02 s frame
        // gives 1 / 0.02 = 50.
        float current = 1 / Time.unscaledDeltaTime;
        current = Mathf.RoundToInt(current);
        if(NetworkClient.active != true) {
            fpsCounter.text = string.Format("FPS: {0}", current);
        } else {
            // NetworkTime.rtt is in seconds, so an rtt of 0.045 is shown as 45ms.
            fpsCounter.text = string.Format("FPS: {0} | RTT: {1}ms", current, System.Math.Round(NetworkTime.rtt * 1000));
        }
    }
    /// <summary>
    /// Called every frame while no player is bound, so the HUD stays blank and the tally is stopped
    /// until binding succeeds and the tally restarts from a fresh value.
    /// </summary>
    private void RefreshParams_LocatePlayer() {
        _text_currentHealthCounter.text = "- / -";
        _text_currentManaCounter.text = "- / -";
        _text_experienceCounter.text = "- / -";
        _barFill_health.fillAmount = 0;
        _barFill_mana.fillAmount = 0;
        _barFill_experience.fillAmount = 0;
        _text_currencyCounter.text = "0";
        _currencyTally = 0;
        _displayUI = false;
        _bufferPlayerInfo = true;
        if (IsInvoking("CurrencyTally")) {
            CancelInvoke("CurrencyTally");
        }
        if (Player._mainPlayer) {
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _pStats = _mainPlayer.GetComponent<PlayerStats>();
            _playerStatus = _mainPlayer.GetComponent<StatusEntity>();
            // This is scheduled only in the frame the player is found, because _mainPlayer is then
            // set and this method is no longer called from Update.
            Invoke(nameof(Init_DisableInfoBuffer), 1.45f);
        }
    }
    private void Init_DisableInfoBuffer() => _bufferPlayerInfo = false;
    /// <summary>
    /// Relocks the camera and clears the player's UI flag, so the next Handle_InGameUI pass treats
    /// the player as out of menus.
    /// </summary>
    public void Close_EscapeMenu() {
        CameraFunction._current.unlockedCamera = false;
        _mainPlayer._inUI = false;
    }

    /// <summary>
    /// Saves the profile first. When this process runs both server and connected client, it stops
    /// the host; when it is only a connected client, it stops the client.
    /// </summary>
    public void Disonnect_Game() {
        ProfileDataManager._current.Save_ProfileData();
        if (NetworkServer.active && NetworkClient.isConnected) {
            AtlyssNetworkManager._current.StopHost();
        } else if (NetworkClient.isConnected) {
            AtlyssNetworkManager._current.StopClient();
        }
    }

    public void Init_SettingsMenu() {
        SettingsManager._current.Open_SettingsMenu();
    }

    [HeaderAttribute("Escape Menu Tab")]
    [SerializeField] private MenuElement _escapeMenuElement = null;

    [HeaderAttribute("Subscene Name Card")]
    [SerializeField] private TextMeshProUGUI _text_sceneCardName = null;
    [HideInInspector] public MapInstance _setInstance = null;

    [HeaderAttribute("Minimap")]
    public MenuElement _minimapElement = null;

    [HeaderAttribute("Zone Name Prompt")]
    [SerializeField] private CanvasGroup _zoneTitleCanvasGroup = null;
    [SerializeField] private Text _text_zoneNameTitle = null;
    [SerializeField] private Text _text_zoneNameSubtitle = null;
    private float _zoneNameBuffer = 0;

    [HeaderAttribute("Portal Caption Prompt")]
    [SerializeField] private CanvasGroup _portalCaptionGroup = null;
    [SerializeField] private Text _portalCaptionText = null;

    [HeaderAttribute("Context Prompt")]
    [SerializeField] private MenuElement _contextPromptElement = null;
    [SerializeField] private Text _contextPromptText = null, _interactKeyText = null;

    /// <summary>
    /// Runs only after the player is bound and the info buffer has expired. The settings and
    /// inactive-player checks below return early, so in those frames the level text, zone card and
    /// key slots are not updated.
    /// </summary>
    private void Handle_InGameUI() {
        if (!GameManager._current) { return; }
        if(_bufferPlayerInfo == true) { return; }

        // The minimap slides in only in Explorable zones.
        _minimapElement.isEnabled = (_mainPlayer._playerZoneType == ZoneType.Explorable) ? true : false;
        _pvpFlagIcon.enabled = (_mainPlayer._currentVersusCondition == VersusCondition.Pvp) ? true : false;
        // The HUD stays hidden for as long as the loading screen is up.
        _displayUI = (LoadSceneManager._current._isLoadingScreen) ? false : true;

        Handle_StatusFillBars();
        // Trigger player currency update on zone load / if value changes          
        if (Player._mainPlayer._bufferingStatus) {
            _currencyTally = _pInventory._currentCurrency;
            _text_currencyCounter.text = string.Format("{0}", _pInventory._currentCurrency);
            _zoneTitleCanvasGroup.alpha = 0;
        }
        // Started with no delay and only once; RefreshParams_LocatePlayer cancels it when the
        // player is lost.
        if (!IsInvoking("CurrencyTally")) {
            InvokeRepeating("CurrencyTally", 0, _currencyTallySpeed);
        }

        // With settings open, the cursor is freed, the HUD and escape menu are hidden and the
        // player is marked as in UI, and nothing after this runs this frame.
        if (SettingsManager._current._isOpen == true) {
            CameraFunction._current.unlockedCamera = true;
            _escapeMenuElement.isEnabled = false;
            _mainPlayer._inUI = true;
            _displayUI = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            return;
        }

        // Any non-Active player condition frees the cursor and hides the escape menu, again
        // skipping the rest.
        if (_mainPlayer._currentPlayerCondition != PlayerCondition.Active) {
            _escapeMenuElement.isEnabled = false;
            CameraFunction._current.unlockedCamera = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            return;
        }

        // Escape closes an open tab menu here, and the expression below then decides whether the
        // escape menu shows.
        if (Input.GetKeyDown(KeyCode.Escape) && TabMenu._current._isOpen == true) {
            TabMenu._current.Close_TabMenu();
            CameraFunction._current.unlockedCamera = true;
        }

        // The escape menu shows only when the player is in UI and no tab menu, settings, zone
        // selection, buffering or inactive condition applies; for example, _inUI true with the tab
        // menu open gives false.
        _escapeMenuElement.isEnabled = (!_mainPlayer._inUI ||
    TabMenu._current._isOpen == true ||
    SettingsManager._current._isOpen == true ||
    _mainPlayer._bufferingStatus == true ||
    ZoneSelectionManager._current._isOpen == true ||
    _mainPlayer._currentPlayerCondition != PlayerCondition.Active) ? false : true;

        _text_mainPlayerLevel.text = string.Format("{0}", _pStats._currentLevel);

        if (_setInstance != null && Player._mainPlayer._bufferingStatus == false) {
            _text_sceneCardName.text = _setInstance._mapName ?? "";
            _text_sceneCardName.colorGradientPreset = _zoneTypeGradients[(byte)_setInstance._zoneType];
            // ZoneTitlePrompt sets the buffer to 4.5 s. While it counts down the title fades
            // toward 1, then back toward 0. Each step covers 8.5 × deltaTime of the gap, about
            // 0.14 at 60 fps.
            if (_zoneNameBuffer > 0f) {
                _zoneNameBuffer -= Time.deltaTime;
                _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 1, 8.5f * Time.deltaTime);
            }
            if (_zoneNameBuffer <= 0) {
                _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 0, 8.5f * Time.deltaTime);
            }
        }

        // The key slot panel shows only in Dungeon zones; each key icon is active only while the
        // player holds that key.
        _dungeonKeySlotElement.isEnabled = (Player._mainPlayer._playerZoneType == ZoneType.Dungeon) ? true : false;
        _rubyKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasRubyKey);
        _sapphireKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasSapphireKey);
        _emeraldKeySlot.gameObject.SetActive(Player._mainPlayer.GetComponent<PlayerDungeoneering>()._hasEmeraldKey);
    }
    /// <summary>
    /// Health and mana text and fill bars, then experience. Each fill is eased toward its ratio,
    /// and a 0/0 ratio (NaN) is reset to 0.
    /// </summary>
    private void Handle_StatusFillBars() {
        GameManager _gm = GameManager._current;
        StatStruct _pStatStruct = _pStats._statStruct;

        // Health
        int display = _playerStatus._currentHealth;
        // The health text is clamped to between 0 and max health; the bar ratio below uses the raw
        // current health.
        if (_playerStatus._currentHealth < 0) {
            display = 0;
        }
        if (display > _pStats._statStruct._maxHealth) {
            display = _pStats._statStruct._maxHealth;
        }
        _text_currentHealthCounter.text = string.Format("{0}", display);
        _text_maxHealthCounter.text = string.Format("{0}", _pStatStruct._maxHealth);
        // With max 100 and health 50, a bar starting at 0 goes to 0.1, then 0.18, then 0.244,
        // closing in on 0.5.
        _healthFillAmount += (((float)_playerStatus._currentHealth / (float)_pStatStruct._maxHealth) - _healthFillAmount) * 0.2f;
        if (float.IsNaN(_healthFillAmount)) {
            _healthFillAmount = 0;
        }
        _barFill_health.fillAmount = _healthFillAmount;

        // Mana
        display = _playerStatus._currentMana;
        if (_playerStatus._currentMana < 0) {
            display = 0;
        }
        _text_currentManaCounter.text = string.Format("{0}", display);
        _text_maxManaCounter.text = string.Format("{0}", _pStatStruct._maxMana);
        _manaFillAmount += (((float)_playerStatus._currentMana / (float)_pStatStruct._maxMana) - _manaFillAmount) * 0.2f;
        if (float.IsNaN(_manaFillAmount)) {
            _manaFillAmount = 0;
        }
        _barFill_mana.fillAmount = _manaFillAmount;

        // Experience
        if (_pStats._currentLevel < _gm._statLogics._maxMainLevel) {
            float percentage = (float)_pStats._currentExp / (float)_pStatStruct._experience * 100;
            _text_experienceCounter.text = string.Format("{0} ({1}%)", _pStats._currentExp, percentage.ToString("F2"));
            _expFillAmount += (((float)_pStats._currentExp / (float)_pStatStruct._experience) - _expFillAmount) * 0.2f;
            if (float.IsNaN(_expFillAmount)) {
                _expFillAmount = 0;
            }
            _barFill_experience.fillAmount = _expFillAmount;
        } else {
            _text_experienceCounter.text = "MAX";
            _barFill_experience.fillAmount = 1;
        }
    }


    [HeaderAttribute("Player Info Cell")]
    [SerializeField] private Text  _text_mainPlayerLevel = null;
    [SerializeField] private Image _pvpFlagIcon = null;


    [HeaderAttribute("Player Stats Cell")]
    [SerializeField] private Text _text_currentHealthCounter = null;
    [SerializeField] private Text _text_maxHealthCounter = null;
    [SerializeField] private Text _text_currentManaCounter = null;
    [SerializeField] private Text _text_maxManaCounter = null;
    [SerializeField] private Text _text_experienceCounter = null;

    [HeaderAttribute("Buffs / Conditions Cell")]
    [SerializeField] private GameObject _conditionIconPrefab = null;
    [SerializeField] private Transform _conditionIconContent = null;
    public List<ConditionListDataEntry> _conditionDataEntries = new List<ConditionListDataEntry>();

    /// <summary>
    /// Spawns one icon under the condition content transform and records its entry. The prefab must
    /// carry a ConditionListDataEntry component.
    /// </summary>
    public void Add_ConditionListEntry(ConditionData _conditionData) {
        GameObject _setGameobject = Instantiate(_conditionIconPrefab);
        _setGameobject.transform.SetParent(_conditionIconContent);
        _setGameobject.transform.position = Vector3.zero;

        ConditionListDataEntry _setListEntry = _setGameobject.GetComponent<ConditionListDataEntry>();
        _setListEntry._conditionData = _conditionData;

        _conditionDataEntries.Add(_setListEntry);
    }

    [HeaderAttribute("Bag Stats Cell")]
    [SerializeField] private Text _text_currencyCounter = null;
    [SerializeField] private float _currencyTallySpeed = 0.085f;
    /// <summary>
    /// Moves the shown value one unit per call toward the inventory amount. At 0.085 s per call
    /// that is about 11.8 units a second, so a gap of 100 takes about 8.5 s.
    /// </summary>
    private void CurrencyTally() {
        if (!Player._mainPlayer) { return; }
        PlayerInventory _pInv = _mainPlayer.GetComponent<PlayerInventory>();

        if (_currencyTally < _pInv._currentCurrency) {
            _currencyTally++;
        }
        if(_currencyTally > _pInv._currentCurrency) {
            _currencyTally--;
        }
        
        _text_currencyCounter.text = string.Format("{0}", _currencyTally);
    }

    [HeaderAttribute("Dungeon Key Slots")]
    public MenuElement _dungeonKeySlotElement = null;
    public Image _rubyKeySlot = null;
    public Image _sapphireKeySlot = null;
    public Image _emeraldKeySlot = null;

    /// <summary>
    /// The interact key label is re-read from the current input profile on each call, so it follows
    /// rebinding.
    /// </summary>
    public void ContextPrompt(bool _isOpen, string _promptString) {
        _contextPromptText.text = _promptString;
        _contextPromptElement.isEnabled = _isOpen;
        _interactKeyText.text = InputControlManager.current.inputProfile.interactInput;
    }
    /// <summary>
    /// Restarts the 4.5 s title display. The subtitle reads, for example, "Dungeon Zone"; zone
    /// types without a case here keep the previous subtitle color.
    /// </summary>
    public void ZoneTitlePrompt(string _instanceName, ZoneType _zoneType) {
        _zoneNameBuffer = 4.5f;
        _text_zoneNameTitle.text = _instanceName;
        _text_zoneNameSubtitle.text = string.Format("{0} Zone", _zoneType);
        switch (_zoneType) {
            // Safe - GREEN
            case ZoneType.Safe:
                _text_zoneNameSubtitle.color = Color.green;
                break;
            // Explorable - YELLOW
            case ZoneType.Explorable:
                _text_zoneNameSubtitle.color = Color.yellow;
                break;
            // Dungeon - PURPLE
            case ZoneType.Dungeon:
                _text_zoneNameSubtitle.color = Color.magenta;
                break;
            // Arena - RED
            case ZoneType.Arena:
                _text_zoneNameSubtitle.color = Color.red;
                break;
        }
    }
    public void DisablePortalCaption() => _portalCaptionGroup.alpha = 0;
    /// <summary>
    /// A null, empty or blank caption is ignored, leaving the caption as it was.
    /// </summary>
    public void PortalCaptionPrompt(string _caption) {
        if (string.IsNullOrWhiteSpace(_caption)) {
            return;
        }
        _portalCaptionText.text = _caption;
        _portalCaptionGroup.alpha = 1;
    }
}

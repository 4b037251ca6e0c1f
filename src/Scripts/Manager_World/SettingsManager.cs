/*
 * Stores the player's options in a serializable profile and runs the options menu as a singleton
 * that outlives scene loads. The menu's widgets hold the live values: every frame Update reads
 * them and pushes them into quality settings, the audio mixer, camera components and shader
 * effects, so changes take effect before anything is saved. Save_SettingsData copies the widgets
 * into the profile and writes it as indented JSON, and Load_SettingsData reads that file back into
 * the profile and then into the widgets. Start fills the resolution dropdown and then loads, and
 * closing the menu reloads the file, so any edits that were not saved revert to the stored values.
 */
using System.Collections.Generic;
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using MilkShake;

/// <summary>
//The SettingsManager script controls the Options Menu when opened.
/// </summary>

[System.Serializable]
public class SettingsProfile
{
    // Audio
    public bool _muteApplication;
    public bool _muteMusic;

    // Video
    [Header("Video Settings")]
    public int _textureFilterSetting = 0; // Bilinear
    /// <summary>
    /// This holds the dropdown index 0 to 3, not a sample count. Update turns it into 0, 2, 4 or 8
    /// samples, so an index of 2 means 4x MSAA.
    /// </summary>
    public int _antiAliasingSetting = 0; // 0, 2, 4, 8
    /// <summary>
    /// The dropdown index is copied straight into QualitySettings.masterTextureLimit. 0 keeps
    /// full-size textures, and each step up drops one mip level.
    /// </summary>
    public int _textureQualitySetting = 0; // Full
    public bool _anisotropicTextureSetting = true;
    public bool _isVsync = true;

    // Camera
    public float _cameraFieldOfView = 90.0f;
    public float _cameraSensitivity = 5.0f;
    public float _cameraSmoothing = 15.0f;
    public float _cameraHoriz = 0.0f;
    public float _cameraVert = 0.0f;
    /// <summary>
    /// The index 0 to 3 selects a far clip plane of 150, 350, 650 or 1000 units in Update, so the
    /// default of 2 gives 650.
    /// </summary>
    public int _cameraRenderDistanceValue = 2;
    public bool _cameraBitCrushEnabled = false;
    public bool _cameraUnderwaterShaderEnabled = true;
    public bool _cameraShakeEnabled = true;
    /// <summary>
    /// This flag and the two below are only copied between the file and their toggles here. Nothing
    /// in this class applies them.
    /// </summary>
    public bool _disableJiggleBones = false;
    public bool _disableGore = false;
    public bool _limitProportions = false;

    // Audio
    [Header("Audio Settings")]
    public float _masterVolume = 1.0f;
    public float _gameVolume = 1.0f;
    public float _guiVolume = 0.85f;
    public float _ambienceVolume = 0.65f;
    public float _musicVolume = 0.75f;
    public float _voiceVolume = 1.0f;
    public bool _fadeMusicOutOfWindow = true;

    // Input
    [Header("Input Settings")]
    public bool _inputStrafeWhileHoldingWeapon = true;
    public bool _inputStrafeWhileCastingOffensiveSkill = true;

    // Network
    [Header("Network Settings")]
    public bool _networkDisplayHostTag = true;
    public bool _networkDisplayLocalPlayerNameTag = true;
    public bool _flagPvPOnEnterMap = false;
}

/// <summary>
/// Lives on the same GameObject as a VisualManager, which Set_TextureFilterToggle fetches with
/// GetComponent.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this from the first instance only.
    /// </summary>
    public static SettingsManager _current {get; private set;}
    /// <summary>
    /// Captured in Open_SettingsMenu and read back in Close_SettingsMenu.
    /// </summary>
    MainMenuManager _mainMenuManager;

    [Header("Save Profile")]
    public SettingsProfile _settingsProfile;
    [SerializeField] Canvas _settingsMenuCanvas = null;
    [SerializeField] MenuElement _settingsMenuElement = null;
    /// <summary>
    /// Awake overwrites this, so any value set in the inspector is replaced at runtime.
    /// </summary>
    [SerializeField] string _dataPath = string.Empty;
    /// <summary>
    /// Values are cast from the int passed to Set_SettingMenuSelectionIndex, so the order must
    /// match the tab buttons' indices 0 to 3.
    /// </summary>
    enum SettingsMenuSelection : byte
    {
        Video,
        Audio,
        Input,
        Network
    }
    [SerializeField] SettingsMenuSelection _currentSettingsMenuSelection = SettingsMenuSelection.Video;
    /// <summary>
    /// Update copies this into the canvas's enabled state every frame, so the canvas is shown or
    /// hidden through this flag.
    /// </summary>
    public bool _isOpen = false;

    [SerializeField] MenuElement _videoTabElement = null;
    [Header("Video Settings Elements")]
    [SerializeField] RectTransform _videoTabContent = null;
    [SerializeField] Toggle _fullScreenToggle = null;
    [SerializeField] Dropdown _fullScreenResolutionDropdown = null;
    [SerializeField] Dropdown _antiAliasingDropdown = null;
    [SerializeField] Dropdown _textureFilterDropdown = null;
    [SerializeField] Dropdown _textureQualityDropdown = null;
    [SerializeField] Toggle _anisoTropicTexturingToggle = null;
    [SerializeField] Toggle _vSyncToggle = null;
    [SerializeField] Slider _cameraFieldOfViewSlider = null;
    [SerializeField] Text _cameraFieldOfViewText = null;
    [SerializeField] Slider _cameraSensitivitySlider = null;
    [SerializeField] Slider _cameraSmoothingSlider = null;
    [SerializeField] Slider _cameraHorizPosSlider = null;
    [SerializeField] Slider _cameraVertPosSlider = null;
    [SerializeField] Dropdown _cameraRenderDistanceDropdown = null;
    [SerializeField] Text _cameraSmoothingText = null;
    [SerializeField] Text _cameraSensitivityText = null;
    [SerializeField] Text _cameraHorizText = null;
    [SerializeField] Text _cameraVertText = null;
    [SerializeField] Toggle _cameraBitCrushShaderToggle = null;
    [SerializeField] Toggle _cameraUnderwaterShaderToggle = null;
    [SerializeField] Toggle _cameraShakeToggle = null;
    public Toggle _jiggleBonesToggle = null;
    public Toggle _goreEffectToggle = null;
    public Toggle _limitProportionsToggle = null;

    /// <summary>
    /// Holds every mode Screen.resolutions reports. The filtered list keeps only those at the
    /// current refresh rate, and its order matches the dropdown options one for one.
    /// </summary>
    private Resolution[] _resolutions;
    private List<Resolution> _filteredResolutions;
    private int _currentResolutionIndex = 0;

	/// <summary>
	/// Both arrays are refilled by a scene search on every Update, so cameras spawned later still
	/// pick up the toggles.
	/// </summary>
	private Scr_QualityCrush[] _camCrushes;
	private Shaker[] _camShakes;
    private float _currentRefreshRate;

    [SerializeField] MenuElement _audioTabElement = null;
    [Header("Audio Settings Elements")]
    [SerializeField] RectTransform _audioTabContent = null;
    [SerializeField] AudioMixer _masterMixer = null;
    [SerializeField] Slider _masterVolumeSlider = null;
    [SerializeField] Slider _gameVolumeSlider = null;
    [SerializeField] Slider _guiVolumeSlider = null;
    [SerializeField] Slider _ambienceVolumeSlider = null;
    [SerializeField] Slider _musicVolumeSlider = null;
    [SerializeField] Slider _voiceVolumeSlider = null;
    [SerializeField] Toggle _muteAllSoundToggle = null;
    [SerializeField] Toggle _muteMusicToggle = null;

    [SerializeField] MenuElement _inputTabElement = null;
    [Header("Input Settings Elements")]
    [SerializeField] RectTransform _inputTabContent = null;
    public Toggle _inputStrafeWhileHoldingWeapon = null;
    public Toggle _inputStrafeWhileCastingOffensiveSkill = null;

    [SerializeField] MenuElement _networkTabElement = null;
    [Header("Network Settings Elements")]
    [SerializeField] RectTransform _networkTabContent = null;
    public Toggle _networkDisplayHostTag = null;
    public Toggle _networkDisplayLocalNameTag = null;
    public Toggle _networkFlagPvPOnMapEnter = null;

    /// <summary>
    /// The first instance registers itself and survives scene loads. A later duplicate destroys its
    /// whole GameObject and returns before touching _dataPath.
    /// </summary>
    private void Awake()
    {
        if (_current == null)
        {
            DontDestroyOnLoad(this);
            _current = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

		// Application.dataPath is the game's data folder in a build and the Assets folder in the
		// editor.
		_dataPath = Application.dataPath + "/profileCollections/";
	}

    /// <summary>
    /// Hides the menu and selects the video tab before filling the resolution list and loading the
    /// saved profile into the widgets.
    /// </summary>
    private void Start()
    {
        _settingsMenuElement.isEnabled = false;
        Set_SettingMenuSelectionIndex(0);

        Init_ResolutionCache();
        Load_SettingsData();
	}

    /// <summary>
    /// Keeps only modes at the current refresh rate, so a 1920x1080 screen at 60 Hz lists each size
    /// once instead of once per rate.
    /// </summary>
    void Init_ResolutionCache()
    {
        _resolutions = Screen.resolutions;
        _filteredResolutions = new List<Resolution>();
        _fullScreenResolutionDropdown.ClearOptions();

        _currentRefreshRate = Screen.currentResolution.refreshRate;

        for(int i = 0; i < _resolutions.Length; i++)
        {                       
            if(_resolutions[i].refreshRate == _currentRefreshRate)
            {                
                _filteredResolutions.Add(_resolutions[i]);
            }
        }

        List<string> options = new List<string>();
        for(int i = 0; i < _filteredResolutions.Count; i++)
        {
            string resolutionOption = _filteredResolutions[i].width + "x" + _filteredResolutions[i].height + " " + _filteredResolutions[i].refreshRate + " Hz";
            options.Add(resolutionOption);

            // If several entries match the window size the last one wins. If none match, the index
            // stays at its initial 0.
            if(_filteredResolutions[i].width == Screen.width && _filteredResolutions[i].height == Screen.height)
            {
                _currentResolutionIndex = i;
            }
        }

        _fullScreenResolutionDropdown.AddOptions(options);
        _fullScreenResolutionDropdown.value = _currentResolutionIndex;
        _fullScreenResolutionDropdown.RefreshShownValue();
    }

    /// <summary>
    /// The index is the dropdown position, which lines up with _filteredResolutions because both
    /// were built in the same loop. The fullscreen toggle's current state is applied together with
    /// the size.
    /// </summary>
    public void SetResolution(int _index)
    {
        Resolution _resolution = _filteredResolutions[_index];
        Screen.SetResolution(_resolution.width, _resolution.height, _fullScreenToggle.isOn);
    }

    public void Set_FullScreenToggle()
    {
        Screen.fullScreen = _fullScreenToggle.isOn;
    }

    /// <summary>
    /// Only the value 0 selects bilinear. A dropdown value of 1, or any other, falls to the default
    /// branch and gives point filtering.
    /// </summary>
    public void Set_TextureFilterToggle()
    {
        VisualManager _visual = GetComponent<VisualManager>();

        switch(_textureFilterDropdown.value)
        {
            default: _visual.Apply_FilteringMode(FilterMode.Point); break;
            case 0: _visual.Apply_FilteringMode(FilterMode.Bilinear); break;
        }
    }

    /// <summary>
    /// The int is cast without a range check, so callers pass 0 to 3. Exactly one tab element ends
    /// up enabled, and every tab's scroll content is reset to the top.
    /// </summary>
    public void Set_SettingMenuSelectionIndex(int _index)
    {
        _currentSettingsMenuSelection = (SettingsMenuSelection)_index;

        _videoTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Video;
        _audioTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Audio;
        _inputTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Input;
        _networkTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Network;        
        _videoTabContent.anchoredPosition = Vector2.zero;
        _audioTabContent.anchoredPosition = Vector2.zero;
        _inputTabContent.anchoredPosition = Vector2.zero;
        _networkTabContent.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Recentres the panel and always opens on the video tab.
    /// </summary>
    public void Open_SettingsMenu()
    {
        _mainMenuManager = MainMenuManager._current;
        _settingsMenuElement.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        _settingsMenuElement.isEnabled = true;
        Set_SettingMenuSelectionIndex(0);
        _isOpen = true;
    }

    /// <summary>
    /// Reloading from disk throws away widget edits that were not saved, even though Update already
    /// applied them live. If no settings file exists, nothing reverts.
    /// </summary>
    public void Close_SettingsMenu()
    {
        _settingsMenuElement.isEnabled = false;
        Set_SettingMenuSelectionIndex(0);
        _isOpen = false;
        Load_SettingsData();

        // When the main menu is in its MainMenu condition, that same condition is set on it again.
        if(_mainMenuManager._mainMenuCondition == MainMenuCondition.MainMenu)
        {
            _mainMenuManager.Set_MenuCondition((int)MainMenuCondition.MainMenu);
        }
	}

    /// <summary>
    /// Writes a SettingsProfile with only its field initializer values, then loads it so the
    /// widgets show those defaults. Fullscreen and resolution are not part of the profile.
    /// </summary>
    public void Set_DefaultSettings()
    {
        if (!Directory.Exists(_dataPath)) Directory.CreateDirectory(_dataPath);
        File.WriteAllText(_dataPath + "/settings.json", JsonUtility.ToJson(new SettingsProfile(), true));
        Load_SettingsData();
    }

    /// <summary>
    /// Runs every frame whether or not the menu is open, so the widgets' values always drive the
    /// game directly.
    /// </summary>
    private void Update()
    {
        _settingsMenuCanvas.enabled = _isOpen;        
        Apply_VolumeMixerValues();

        _cameraFieldOfViewText.text = string.Format("{0}", _cameraFieldOfViewSlider.value);
		_cameraSensitivityText.text = string.Format("{0}", _cameraSensitivitySlider.value);
		_cameraSmoothingText.text = string.Format("{0}", _cameraSmoothingSlider.value);
		_cameraHorizText.text = string.Format("{0}", _cameraHorizPosSlider.value);
		_cameraVertText.text = string.Format("{0}", _cameraVertPosSlider.value);

		// Dropdown index to MSAA sample count, for example index 3 gives 8 samples. Any value
		// outside 0 to 3 leaves the current setting unchanged.
		switch (_antiAliasingDropdown.value)
        {
            default: break;
            case 0: QualitySettings.antiAliasing = 0; break;
            case 1: QualitySettings.antiAliasing = 2; break;
            case 2: QualitySettings.antiAliasing = 4; break;
            case 3: QualitySettings.antiAliasing = 8; break;
        }

        QualitySettings.masterTextureLimit = _textureQualityDropdown.value;

        if(_anisoTropicTexturingToggle.isOn)
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
        else
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;

        // Camera values are only pushed when a CameraFunction instance exists. The dolly offset
        // takes x and y from the sliders and always uses -0.4 for z.
        if(CameraFunction._current)
        {
			CameraFunction._current._mainCamera.fieldOfView = _cameraFieldOfViewSlider.value;
			CameraFunction._current.inputSensitivity = _cameraSensitivitySlider.value;
			CameraFunction._current.step = _cameraSmoothingSlider.value;
			CameraCollision _cameraCollision = CameraFunction._current._mainCamera.GetComponent<CameraCollision>();
			_cameraCollision.dollyDir = new Vector3(_cameraHorizPosSlider.value, _cameraVertPosSlider.value, -0.4f);

			// The main and UI cameras get the same far clip plane. An index outside 0 to 3 leaves
			// both unchanged.
			switch (_cameraRenderDistanceDropdown.value)
			{
				default: break;
				case 0:
					CameraFunction._current._mainCamera.farClipPlane = 150.0f;
					CameraFunction._current._UICamera.farClipPlane = 150.0f;
					break;
				case 1:
					CameraFunction._current._mainCamera.farClipPlane = 350.0f;
					CameraFunction._current._UICamera.farClipPlane = 350.0f;
					break;
				case 2:
					CameraFunction._current._mainCamera.farClipPlane = 650.0f;
					CameraFunction._current._UICamera.farClipPlane = 650.0f;
					break;
				case 3:
					CameraFunction._current._mainCamera.farClipPlane = 1000.0f;
					CameraFunction._current._UICamera.farClipPlane = 1000.0f;
					break;
			}
		}

        // Passing true includes inactive objects, so disabled crush and shake components are
        // switched as well.
        _camCrushes = FindObjectsOfType<Scr_QualityCrush>(true);
		_camShakes = FindObjectsOfType<Shaker>(true);

		for (int i = 0; i < _camCrushes.Length; i++)
		{
            _camCrushes[i].enabled = _cameraBitCrushShaderToggle.isOn;
		}

		for (int i = 0; i < _camShakes.Length; i++)
		{
			_camShakes[i].enabled = _cameraShakeToggle.isOn;
		}

		// With vsync off the frame rate is capped at 60. With vsync on, Unity ignores
		// targetFrameRate, so the cap left from an earlier frame has no effect.
		if (_vSyncToggle.isOn)
        {
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }

        // The underwater wobble material's intensity is set to 8 when the toggle is on and 0 when
        // it is off, and only while a main player exists.
        if(Player._mainPlayer)
        {
            GameObject _mainCamera = CameraFunction._current._mainCamera.gameObject;

            if (!_cameraUnderwaterShaderToggle.isOn)
            {
                _mainCamera.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 0.0f);
            }
            else
            {
                _mainCamera.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 8.0f);
            }
        }

        // Escape only closes an open menu. Closing also reloads the saved file.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(_isOpen)
            {
                Close_SettingsMenu();
            }
        }
    }

    /// <summary>
    /// Runs each frame from Update. Each slider is converted with 20·log10 before it reaches the
    /// mixer, so 0.65 ambience becomes about -3.7 dB.
    /// </summary>
    void Apply_VolumeMixerValues()
    {
        // A server running with no local client is silenced regardless of the mute toggle.
        if(NetworkServer.active && !NetworkClient.active)
        {
            AudioListener.volume = 0.0f;
        }
        else if (_muteAllSoundToggle.isOn)
        {
            AudioListener.volume = 0.0f;
        }
        else
        {
            AudioListener.volume = 1.0f;
        }

        if(_muteMusicToggle.isOn)
        {
            // Muting music pins its mixer group at -80 dB instead of using the slider.
            _masterMixer.SetFloat("musicVolume", -80.0f);
        }
        else
        {
            _masterMixer.SetFloat("musicVolume", Mathf.Log10(_musicVolumeSlider.value) * 20);
        }
        _masterMixer.SetFloat("masterVolume", Mathf.Log10(_masterVolumeSlider.value) * 20);
        _masterMixer.SetFloat("gameVolume", Mathf.Log10(_gameVolumeSlider.value) * 20);
        _masterMixer.SetFloat("ambienceVolume", Mathf.Log10(_ambienceVolumeSlider.value) * 20);
        _masterMixer.SetFloat("guiVolume", Mathf.Log10(_guiVolumeSlider.value) * 20);
        _masterMixer.SetFloat("voiceVolume", Mathf.Log10(_voiceVolumeSlider.value) * 20);
    }

    /// <summary>
    /// Can also be run from the inspector context menu. It copies every widget into the profile and
    /// overwrites the file, and fullscreen and resolution are not saved.
    /// </summary>
    [ContextMenu("Save Settings Profile")]
    public void Save_SettingsData()
    {
        if (!Directory.Exists(_dataPath)) Directory.CreateDirectory(_dataPath);


        _settingsProfile._textureFilterSetting = _textureFilterDropdown.value;
        _settingsProfile._textureQualitySetting = _textureQualityDropdown.value;
        _settingsProfile._anisotropicTextureSetting = _anisoTropicTexturingToggle.isOn;
        _settingsProfile._antiAliasingSetting = _antiAliasingDropdown.value;
        _settingsProfile._isVsync = _vSyncToggle.isOn;

        _settingsProfile._cameraFieldOfView = _cameraFieldOfViewSlider.value;
        _settingsProfile._cameraSensitivity = _cameraSensitivitySlider.value;
        _settingsProfile._cameraSmoothing = _cameraSmoothingSlider.value;
        _settingsProfile._cameraHoriz = _cameraHorizPosSlider.value;
        _settingsProfile._cameraVert = _cameraVertPosSlider.value;
        _settingsProfile._cameraRenderDistanceValue = _cameraRenderDistanceDropdown.value;
        _settingsProfile._cameraBitCrushEnabled = _cameraBitCrushShaderToggle.isOn;
        _settingsProfile._cameraUnderwaterShaderEnabled = _cameraUnderwaterShaderToggle.isOn;
        _settingsProfile._cameraShakeEnabled = _cameraShakeToggle.isOn;
        _settingsProfile._disableJiggleBones = _jiggleBonesToggle.isOn;
        _settingsProfile._disableGore = _goreEffectToggle.isOn;
        _settingsProfile._limitProportions = _limitProportionsToggle.isOn;

        _settingsProfile._masterVolume = _masterVolumeSlider.value;
        _settingsProfile._gameVolume = _gameVolumeSlider.value;
        _settingsProfile._guiVolume = _guiVolumeSlider.value;
        _settingsProfile._ambienceVolume = _ambienceVolumeSlider.value;
        _settingsProfile._musicVolume = _musicVolumeSlider.value;
        _settingsProfile._voiceVolume = _voiceVolumeSlider.value;
        _settingsProfile._muteApplication = _muteAllSoundToggle.isOn;
        _settingsProfile._muteMusic = _muteMusicToggle.isOn;

        _settingsProfile._inputStrafeWhileHoldingWeapon = _inputStrafeWhileHoldingWeapon.isOn;
        _settingsProfile._inputStrafeWhileCastingOffensiveSkill = _inputStrafeWhileCastingOffensiveSkill.isOn;

        _settingsProfile._networkDisplayHostTag = _networkDisplayHostTag.isOn;
        _settingsProfile._networkDisplayLocalPlayerNameTag = _networkDisplayLocalNameTag.isOn;
        _settingsProfile._flagPvPOnEnterMap = _networkFlagPvPOnMapEnter.isOn;

        string _json = JsonUtility.ToJson(_settingsProfile, true);
        File.WriteAllText(_dataPath + "/settings.json", _json);
    }

    /// <summary>
    /// Returns early when no file exists, leaving the widgets as they are. Otherwise the profile
    /// object is replaced and every widget is set from it.
    /// </summary>
    [ContextMenu("Load Settings Profile")]
    public void Load_SettingsData()
    {
        if (!File.Exists(_dataPath + "/settings.json")) return;

        string _json = File.ReadAllText(_dataPath + "/settings.json");

        _settingsProfile = JsonUtility.FromJson<SettingsProfile>(_json);

        // The fullscreen toggle mirrors the current screen state, not the file.
        _fullScreenToggle.isOn = Screen.fullScreen;
        _textureFilterDropdown.value = _settingsProfile._textureFilterSetting;
        _textureQualityDropdown.value = _settingsProfile._textureQualitySetting;
        _anisoTropicTexturingToggle.isOn = _settingsProfile._anisotropicTextureSetting;
        _antiAliasingDropdown.value = _settingsProfile._antiAliasingSetting;
        _vSyncToggle.isOn = _settingsProfile._isVsync;

        _cameraFieldOfViewSlider.value = _settingsProfile._cameraFieldOfView;
        _cameraSensitivitySlider.value = _settingsProfile._cameraSensitivity;
        _cameraSmoothingSlider.value = _settingsProfile._cameraSmoothing;
        _cameraHorizPosSlider.value = _settingsProfile._cameraHoriz;
        _cameraVertPosSlider.value = _settingsProfile._cameraVert;
        _cameraRenderDistanceDropdown.value = _settingsProfile._cameraRenderDistanceValue;
        _cameraBitCrushShaderToggle.isOn = _settingsProfile._cameraBitCrushEnabled;
        _cameraUnderwaterShaderToggle.isOn = _settingsProfile._cameraUnderwaterShaderEnabled;
        _cameraShakeToggle.isOn = _settingsProfile._cameraShakeEnabled;
        _jiggleBonesToggle.isOn = _settingsProfile._disableJiggleBones;
        _goreEffectToggle.isOn = _settingsProfile._disableGore;
        _limitProportionsToggle.isOn = _settingsProfile._limitProportions;
       
        _masterVolumeSlider.value = _settingsProfile._masterVolume;
        _gameVolumeSlider.value = _settingsProfile._gameVolume;
        _guiVolumeSlider.value = _settingsProfile._guiVolume;
        _ambienceVolumeSlider.value = _settingsProfile._ambienceVolume;
        _musicVolumeSlider.value = _settingsProfile._musicVolume;
        _voiceVolumeSlider.value = _settingsProfile._voiceVolume;
        _muteAllSoundToggle.isOn = _settingsProfile._muteApplication;
        _muteMusicToggle.isOn = _settingsProfile._muteMusic;

        _inputStrafeWhileHoldingWeapon.isOn = _settingsProfile._inputStrafeWhileHoldingWeapon;
        _inputStrafeWhileCastingOffensiveSkill.isOn = _settingsProfile._inputStrafeWhileCastingOffensiveSkill;

        _networkDisplayHostTag.isOn = _settingsProfile._networkDisplayHostTag;
        _networkDisplayLocalNameTag.isOn = _settingsProfile._networkDisplayLocalPlayerNameTag;
        _networkFlagPvPOnMapEnter.isOn = _settingsProfile._flagPvPOnEnterMap;
        // The texture filter is applied only through this delayed call or the UI, and here it runs
        // 0.2 seconds after the widgets are set.
        Invoke(nameof(Set_TextureFilterToggle), 0.2f);
    }
    
    /// <summary>
    /// Does nothing only when the client is neither active nor connected. Otherwise it re-applies
    /// the networked character display on every active PlayerVisual that FindObjectsOfType returns.
    /// </summary>
    public void Recache_PlayerDisplayRaceModels()
    {
        if (NetworkClient.active == false && NetworkClient.isConnected == false) return;
        
        PlayerVisual[] _playersToRecache = FindObjectsOfType<PlayerVisual>();

        for(int i = 0; i < _playersToRecache.Length; i++)
        {
            _playersToRecache[i].Apply_NetworkedCharacterDisplay();
        }
    }
}

/*
 * Drives the character creation screen: UI sliders, toggles and buttons call public methods that
 * randomize, reset or step appearance and wardrobe values, and Update copies all of that UI state
 * onto the selected race's preview model every frame through Handle_CharacterCreationDisplay. A
 * single selected race index ties together parallel arrays of race data, preview models and icons.
 * SelectRace resets the preview, rolls stats and picks a body preset. Stat rolling is a short
 * timed animation: Roll_BaseStats sets a flag that makes Update reroll the values each frame until
 * Stop_StatRoll clears it. CreateCharacter reads the sliders, preview model and rolled stats into
 * the profile's character file, builds a starting inventory, saves, and returns to character
 * select.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mirror;
using Random = UnityEngine.Random;

public class CharacterCreationManager : MonoBehaviour
{
    /// <summary>
    /// Supplies the main camera transform and its default position, which Update lerps between.
    /// </summary>
    public CharacterSelectManager _charSelectManager = null;

    [Header("Character Creation Manager")]
    public ScriptablePlayerRace[] _scriptablePlayerRaces = new ScriptablePlayerRace[5];
    public PlayerRaceModel[] _raceDisplayModels = new PlayerRaceModel[5];
    /// <summary>
    /// Preview model of the selected race. SelectRace sets it, and Handle_CharacterCreationDisplay
    /// reassigns it every frame. It is null until one of these runs, which SelectCustomizationTab
    /// checks for.
    /// </summary>
    PlayerRaceModel _currentRaceModel = null;
    /// <summary>
    /// Equipment display component on the current preview model, fetched alongside it. Wardrobe,
    /// dye and armor mesh blend shape changes all go through it.
    /// </summary>
    RaceModelEquipDisplay _eD = null;
    [SerializeField] Button _createCharacterButton = null;
    [SerializeField] Text _raceDescriptionHeader = null;
    [SerializeField] Text _raceDescriptorField = null;
    /// <summary>
    /// Index shared by the three race arrays. It is not range checked here, so it must stay below
    /// the length of all of them.
    /// </summary>
    [SerializeField] int _currentRaceSelected = 0;
    public ParticleSystem _characterRefreshEffect = null;
    public AudioSource _characterRefreshSound = null;
    [SerializeField] InputField _characterNameInputField = null;
    [SerializeField] Image[] _raceIcons = new Image[5];

    [Header("Customization Tabs")]
    [SerializeField] MenuElement[] _customizationTabs = new MenuElement[4];
    /// <summary>
    /// Tab meanings used in this class: 1 moves the camera to the head position, 1 and 2 turn off
    /// alternate idle animations, and 3 shows the weapon.
    /// </summary>
    [SerializeField] int _currentCustomizationTab = 0;

    [Header("Color Customization")]
    [SerializeField] Slider _hueSlider = null;
    [SerializeField] Slider _hairHueSlider = null;
    [SerializeField] Slider _miscHueSlider = null;
    [SerializeField] Slider _brightnessSlider = null;
    [SerializeField] Slider _hairBrightnessSlider = null;
    [SerializeField] Slider _miscBrightnessSlider = null;
    [SerializeField] Slider _contrastSlider = null;
    [SerializeField] Slider _hairContrastSlider = null;
    [SerializeField] Slider _miscContrastSlider = null;
    [SerializeField] Slider _saturationSlider = null;
    [Space]
    [SerializeField] Toggle _hairIsBodyColorToggle = null;
    [SerializeField] Slider _hairSaturationSlider = null;
    [SerializeField] Slider _miscSaturationSlider = null;

    [Header("Body Customization")]
    [SerializeField] Slider _bodySlider_height = null;
    [SerializeField] Slider _bodySlider_width = null;
    [SerializeField] Slider _bodySlider_armWidth = null;
    [SerializeField] Slider _bodySlider_chestSize = null;
    [SerializeField] Slider _bodySlider_bellySize = null;
    [SerializeField] Slider _bodySlider_bottomWidth = null;
    [SerializeField] Image _chestIcon = null;
    [SerializeField] Sprite _boobIcoSprite = null;
    [SerializeField] Sprite _torsoIcoSprite = null;

    [Header("Head Customization")]
    [SerializeField] Slider _headSlider_headWidth = null;
    [SerializeField] Slider _headSlider_muzzle = null;
    /// <summary>
    /// Local position the main camera lerps toward while the head tab is open.
    /// </summary>
    [SerializeField] Vector3 _cameraHeadPosition = Vector3.zero;

    [Header("Audio")]
    [SerializeField] Slider _voicePitchSlider = null;
    [SerializeField] AudioSource _aSrcCharacterVoice = null;

    [Header("Trait Customization")]
    [SerializeField] Text _strengthCounter = null;
    [SerializeField] Text _mindCounter = null;
    [SerializeField] Text _dexterityCounter = null;
    [SerializeField] Text _vitalityCounter = null;
    [SerializeField] Button _statRollButton = null;
    /// <summary>
    /// Read every frame in Handle_CharacterCreationDisplay: when on, the chest piece and leggings
    /// are removed from the preview; when off, they are reapplied. Changing the dye turns it off.
    /// </summary>
    [SerializeField] Toggle _clothesOffToggle = null;

    /// <summary>
    /// Loaded from the game's stat logic only in Apply_ArmorDyeValue. Until then it is empty, and
    /// the dye setter wraps against a length of zero.
    /// </summary>
    ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];
    /// <summary>
    /// Wardrobe indices into the dye list and into the current race's starting weapons, chest
    /// pieces and leggings. SelectRace sets them back to 0, and CreateCharacter reads them to equip
    /// the starting gear.
    /// </summary>
    int _setArmorDyeIndex = 0;
    int _setWeaponIndex = 0;
    int _setChestpieceIndex = 0;
    int _setLeggingsIndex = 0;

    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// True for the 0.35 second roll window. While it is set, Update rerolls every value each
    /// frame, and both the roll and create buttons are disabled.
    /// </summary>
    bool _isRollingStats = false;
    /// <summary>
    /// Rolled base values in counter order: strength, mind, dexterity, vitality. CreateCharacter
    /// copies them by position into the saved attributes.
    /// </summary>
    int[] _attributeBaseValues = new int[4];

    bool _clothesOff = false;

    /// <summary>
    /// Wraps the dye index one step around the loaded dye list: with 6 dyes, -1 becomes 5 and 6
    /// becomes 0. Values further out are not folded back by their remainder, so 8 becomes 0 and -3
    /// becomes 5.
    /// </summary>
    public int _SetArmorDyeIndex
    {
        get { return _setArmorDyeIndex; }
        set
        {
            if (value < 0)
                value = _armorDyes.Length - 1;
            if (value >= _armorDyes.Length)
                value = 0;

            _setArmorDyeIndex = value;
        }
    }

    /// <summary>
    /// Same wrap as the dye index, but against the current race's starting weapons, so
    /// _currentRaceModel must be set. With 3 weapons, index 2 plus 1 gives 3, which wraps to 0.
    /// </summary>
    public int _SetWeaponIndex
    {
        get { return _setWeaponIndex; }
        set
        {
            if (value < 0)
                value = _currentRaceModel._scriptablePlayerRace._startingWeapons.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingWeapons.Length)
                value = 0;

            _setWeaponIndex = value;
        }
    }

    /// <summary>
    /// Same one-step wrap, against the current race's starting chest pieces.
    /// </summary>
    public int _SetChestpieceIndex
    {
        get { return _setChestpieceIndex; }
        set
        {
            if (value < 0)
                value = _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length)
                value = 0;

            _setChestpieceIndex = value;
        }
    }

    /// <summary>
    /// Same one-step wrap, against the current race's starting leggings.
    /// </summary>
    public int _SetLeggingsIndex
    {
        get { return _setLeggingsIndex; }
        set
        {
            if (value < 0)
                value = _currentRaceModel._scriptablePlayerRace._startingLeggings.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingLeggings.Length)
                value = 0;

            _setLeggingsIndex = value;
        }
    }

    /// <summary>
    /// Runs every frame. The race text, icon tint and tab state are refreshed before the menu
    /// check, so they update in any menu state. Everything after the check, including the preview
    /// model display, runs only during character creation.
    /// </summary>
    void Update()
    {
        _raceDescriptionHeader.text = _scriptablePlayerRaces[_currentRaceSelected]._raceName;
        _raceDescriptorField.text = _scriptablePlayerRaces[_currentRaceSelected]._raceDescription;

        // Update raceIcons coloring
        foreach (Image raceIcon in _raceIcons)
            raceIcon.color = Color.grey;
        _raceIcons[_currentRaceSelected].color = Color.white;

        // Update customizationTab enabled status
        foreach (MenuElement menuElement in _customizationTabs)
            menuElement.isEnabled = false;
        _customizationTabs[_currentCustomizationTab].isEnabled = true;

        // Returning here skips the camera, stat, proportion and preview updates outside character
        // creation.
        if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
            return;

        // Frame-rate scaled lerp. At 60 frames per second the factor is 8.5 / 60, about 0.14, so
        // the camera closes about 14 percent of the remaining distance each frame and eases in
        // rather than snapping.
        if (_currentCustomizationTab == 1) // Head Tab
            _charSelectManager._mainCamTransform.localPosition = Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition,
                                                            _cameraHeadPosition,
                                                            8.5f * Time.deltaTime);
        else
            _charSelectManager._mainCamTransform.localPosition = Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition,
                                                            _charSelectManager._defaultCameraPosition,
                                                            8.5f * Time.deltaTime);

        // Integer Random.Range excludes the upper bound, so each value is 1 to 5. Whatever values
        // are present when Stop_StatRoll runs become the roll.
        if (_isRollingStats) // Handle stat randomizer graphic
            for (int i = 0; i < _attributeBaseValues.Length; i++)
                _attributeBaseValues[i] = Random.Range(1, 6);

        // With the proportion limit setting on, belly is capped at 35 and chest and bottom at 40.
        // Bottom jiggle needs a value above 45, so this also keeps the bottom dynamic bones off.
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            if (_bodySlider_bellySize.value > 35.0f)
                _bodySlider_bellySize.value = 35.0f;
            if (_bodySlider_chestSize.value > 40.0f)
                _bodySlider_chestSize.value = 40.0f;
            if (_bodySlider_bottomWidth.value > 40.0f)
                _bodySlider_bottomWidth.value = 40.0f;
        }

        // Update counter graphics
        _strengthCounter.rectTransform.localScale = Vector2.Lerp(_strengthCounter.rectTransform.localScale,
                                                                    Vector2.one,
                                                                    4.5f * Time.deltaTime);
        _mindCounter.rectTransform.localScale = Vector2.Lerp(_mindCounter.rectTransform.localScale,
                                                                    Vector2.one,
                                                                    6.5f * Time.deltaTime);
        _dexterityCounter.rectTransform.localScale = Vector2.Lerp(_dexterityCounter.rectTransform.localScale,
                                                                    Vector2.one,
                                                                    11.5f * Time.deltaTime);
        _vitalityCounter.rectTransform.localScale = Vector2.Lerp(_vitalityCounter.rectTransform.localScale,
                                                                    Vector2.one,
                                                                    18.5f * Time.deltaTime);

        // Update counter text
        _strengthCounter.text = string.Format("{0}", _attributeBaseValues[0]);
        _mindCounter.text = string.Format("{0}", _attributeBaseValues[1]);
        _dexterityCounter.text = string.Format("{0}", _attributeBaseValues[2]);
        _vitalityCounter.text = string.Format("{0}", _attributeBaseValues[3]);

        // Update button toggles
        _statRollButton.interactable = !_isRollingStats;

        // Creating a character needs a name with at least one non-whitespace character and no roll
        // in progress.
        _createCharacterButton.interactable = !string.IsNullOrWhiteSpace(_characterNameInputField.text) && !_isRollingStats;

        // Pushes all slider and toggle state onto the preview model.
        Handle_CharacterCreationDisplay();
    }

    public void ClearCharacterNameInputField() => _characterNameInputField.text = string.Empty;

    /// <summary>
    /// Picks one of the selected race's default names at random. The integer Random.Range upper
    /// bound is exclusive, so every entry can be chosen and the index stays in range.
    /// </summary>
    public void RandomizeCharacterName()
    {
        ScriptablePlayerRace _scriptableRace = _scriptablePlayerRaces[_currentRaceSelected];

        _characterNameInputField.text = _scriptableRace._raceDefaultNames[Random.Range(0, _scriptableRace._raceDefaultNames.Length)];
    }

    #region Manipulation -> Option Setting
    /// <summary>
    /// Switches the preview to race _i and resets it: only that race's model stays active,
    /// equipment and dye indices are cleared, sliders go to defaults, then the head, stats and body
    /// preset are randomized. The order matters because DefaultAll resets the texture index and
    /// body sliders, which the later randomizers and preset then overwrite.
    /// </summary>
    public void SelectRace(int _i)
    {
        _currentRaceSelected = _i;

        foreach (var race in _raceDisplayModels)
            race.gameObject.SetActive(false);
        _raceDisplayModels[_currentRaceSelected].gameObject.SetActive(true);

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        // Must be fetched before the equipment removals below, which go through it.
        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();

        // Default.
        _eD.Remove_HelmDisplay();
        _eD.Remove_ChestPieceDisplay();
        _eD.Remove_LeggingsDisplay();
        _eD.Remove_WeaponDisplay();
        _eD._helmDyeIndex = 0;
        _eD._chestDyeIndex = 0;
        _eD._legsDyeIndex = 0;
        // The cape dye is only ever zeroed here; Apply_ArmorDyeValue sets the other three.
        _eD._capeDyeIndex = 0;

        
        _currentRaceModel.Reset_Expression();
        DefaultAll();
        Randomize_HeadSettings();

        // Default Stats
        Roll_BaseStats();

        // Randomize body type.
        int _randomChestBias = Random.Range(0, 2);
        if (_randomChestBias == 0)
            SelectBodyPreset_Female();
        else
            SelectBodyPreset_Male();

        // Default Wardrobe
        _setArmorDyeIndex = 0;
        _setChestpieceIndex = 0;
        _setLeggingsIndex = 0;
        _setWeaponIndex = 0;

        // Showoff wardrobe
        SelectCustomizationTab(0);

        // Particle Explosion Effect.
        _characterRefreshEffect.Play();
        // Stopping before playing restarts the sound from the beginning when races are switched
        // quickly.
        _characterRefreshSound.Stop();
        _characterRefreshSound.Play();
    }

    /// <summary>
    /// Randomizes colors, head and body. It then steps the dye, and on the weapons tab also the
    /// weapon, by a random amount, and starts a stat roll.
    /// </summary>
    public void RandomizeAll()
    {
        Randomize_ColorSliders();
        Randomize_HeadSettings();
        Randomize_BodySliders();
        
        // The random number is added to the current dye index as a step rather than used as the
        // index, and the setter wraps it once. With 6 dyes and a current index of 4, a roll of 3
        // gives 7, which wraps to 0.
        Apply_ArmorDyeValue(Random.Range(0, GameManager._current._statLogics._armorDyes.Length));
        // This is also a relative step. Off the weapons tab the weapon index is left alone,
        // because SelectCustomizationTab removes the weapon display there.
        if (_currentCustomizationTab == 3) // Handle Weapon Selection if Weapons Tab is open.
            Apply_WeaponValue(Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._startingWeapons.Length));


        Roll_BaseStats();
    }

    /// <summary>
    /// Starts the roll animation: sets the flag Update rerolls under, enlarges the counters, and
    /// schedules Stop_StatRoll. It returns early while a roll is active, so repeated clicks do not
    /// stack timers.
    /// </summary>
    public void Roll_BaseStats()
    {
        if (_isRollingStats) return;
        _isRollingStats = true;

        _strengthCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _mindCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _dexterityCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _vitalityCounter.rectTransform.localScale = Vector2.one * 3.5f;

        // Invoke looks the method up by its name string. Renaming Stop_StatRoll without updating
        // this string stops the roll from ending, and the flag stays set.
        Invoke("Stop_StatRoll", 0.35f);
    }

    /// <summary>
    /// Ends the roll; the last values written by Update stand.
    /// </summary>
    void Stop_StatRoll()
    {
        _isRollingStats = false;

        // A roll of all 5s, the highest possible value on every attribute, is replaced by all 1s.
        if (_attributeBaseValues[0] == 5 &&
            _attributeBaseValues[1] == 5 &&
            _attributeBaseValues[2] == 5 &&
            _attributeBaseValues[3] == 5)
            for (int i = 0; i < _attributeBaseValues.Length; i++)
                _attributeBaseValues[i] = 1;
    }

    /// <summary>
    /// Resets body sliders first, then colors, which also sets the skin texture index back to 0.
    /// </summary>
    public void DefaultAll()
    {
        DefaultBodySliders();
        DefaultColorSliders();
    }
    #endregion
    #region Manipulation -> Tab Selection
    /// <summary>
    /// Stores the tab even when no preview model exists yet, so the tab highlight in Update still
    /// follows it.
    /// </summary>
    public void SelectCustomizationTab(int _i)
    {
        _currentCustomizationTab = _i;

        if (_currentRaceModel == null) // Sanity check in case the character creation window is not opened.
            return;

        // Apply_WeaponValue(0) keeps the current weapon index but runs it through the range check
        // again. It then shows that weapon, or clears it if the entry is null.
        if (_i == 3) // Weapons Tab, handle weapon display.
            Apply_WeaponValue(0);
        else
        {
            // Layer 2 of the animator is the layer switched to Hold_None whenever the weapon is
            // removed.
            _currentRaceModel._raceAnimator.CrossFade("Hold_None", 0.1f, 2);
            _eD.Remove_WeaponDisplay();
        }

        // Nothing in this class turns alternate idle animations back on when leaving these tabs.
        if (_i == 1 || _i == 2) // Disable alternate idle animations while browsing head tabs
            _currentRaceModel._canAltIdleAnim = false;
    }
    #endregion
    #region Manipulation -> Body Selection
    /// <summary>
    /// Male preset: height and arm width go to their maximum, bottom to its minimum, boob display
    /// turns off, and the chest slider goes to its maximum. Belly and width are left as they were.
    /// </summary>
    public void SelectBodyPreset_Male()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;

        // Max height and arm width
        _bodySlider_height.value = _bodySlider_height.maxValue;
        _bodySlider_armWidth.value = _bodySlider_armWidth.maxValue;

        // No Ass
        _bodySlider_bottomWidth.value = _bodySlider_bottomWidth.minValue;

        // No Boobs
        _pap._displayBoobs = false;
        // With boob display off, Handle_CharacterCreationDisplay writes this value to body blend
        // shape 2 rather than to the boob meshes.
        _bodySlider_chestSize.value = _bodySlider_chestSize.maxValue;

    }

    /// <summary>
    /// Female preset with fixed values: arms 0, bottom 35.5, chest 12, height 1, and boob display
    /// on. Width and belly are untouched. Bottom 35.5 is below the 45 threshold, so bottom jiggle
    /// stays off.
    /// </summary>
    public void SelectBodyPreset_Female()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;

        // Skinny Armms
        _bodySlider_armWidth.value = 0.0f;

        // Big Ass
        _bodySlider_bottomWidth.value = 35.5f;


        // Smacking Boobs
        _bodySlider_chestSize.value = 12f;

        // Medium heigh
        _bodySlider_height.value = 1.0f;
        // This is written to the profile; Handle_CharacterCreationDisplay copies it to the model
        // on the next frame.
        _pap._displayBoobs = true;
    }
    #endregion
    #region Manipulation -> Slider Settings
    /// <summary>
    /// Randomizes all three color groups and picks any of the race's skin textures.
    /// </summary>
    public void Randomize_ColorSliders()
    {
        Randomize_BodyColor();
        Randomize_HairColor();
        Randomize_MiscColor();

        _currentRaceModel._SetTextureIndex = Random.Range(0, _currentRaceModel._scriptablePlayerRace._skinTextureGroups.Length);
    }

    void Randomize_BodyColor()
    {
        // Float Random.Range includes both ends, so a slider can land exactly on its minimum or
        // maximum.
        _hueSlider.value = Random.Range(_hueSlider.minValue, _hueSlider.maxValue);
        _brightnessSlider.value = Random.Range(_brightnessSlider.minValue, _brightnessSlider.maxValue);
        _contrastSlider.value = Random.Range(_contrastSlider.minValue, _contrastSlider.maxValue);
        _saturationSlider.value = Random.Range(_saturationSlider.minValue, _saturationSlider.maxValue);
    }
    void Randomize_HairColor()
    {
        // Even odds that hair follows body color. The hair sliders are randomized either way, so
        // they already hold values if the toggle is later turned off.
        int _hairBias = Random.Range(0, 2);
        if (_hairBias == 1)
            _hairIsBodyColorToggle.isOn = true;
        else
            _hairIsBodyColorToggle.isOn = false;


        _hairHueSlider.value = Random.Range(_hairHueSlider.minValue, _hairHueSlider.maxValue);
        _hairBrightnessSlider.value = Random.Range(_hairBrightnessSlider.minValue, _hairBrightnessSlider.maxValue);
        _hairContrastSlider.value = Random.Range(_hairContrastSlider.minValue, _hairContrastSlider.maxValue);
        _hairSaturationSlider.value = Random.Range(_hairSaturationSlider.minValue, _hairSaturationSlider.maxValue);
    }
    void Randomize_MiscColor()
    {
        _miscHueSlider.value = Random.Range(_miscHueSlider.minValue, _miscHueSlider.maxValue);
        _miscBrightnessSlider.value = Random.Range(_miscBrightnessSlider.minValue, _miscBrightnessSlider.maxValue);
        _miscContrastSlider.value = Random.Range(_miscContrastSlider.minValue, _miscContrastSlider.maxValue);
        _miscSaturationSlider.value = Random.Range(_miscSaturationSlider.minValue, _miscSaturationSlider.maxValue);
    }

    /// <summary>
    /// Neutral color values for all three groups (hue, contrast and saturation 1, brightness 0),
    /// plus the first skin texture.
    /// </summary>
    public void DefaultColorSliders()
    {
        _hueSlider.value = 1.0f;
        _brightnessSlider.value = 0.0f;
        _contrastSlider.value = 1.0f;
        _saturationSlider.value = 1.0f;
        _hairHueSlider.value = 1.0f;
        _hairBrightnessSlider.value = 0.0f;
        _hairContrastSlider.value = 1.0f;
        _hairSaturationSlider.value = 1.0f;
        _miscHueSlider.value = 1.0f;
        _miscBrightnessSlider.value = 0.0f;
        _miscContrastSlider.value = 1.0f;
        _miscSaturationSlider.value = 1.0f;
        _currentRaceModel._SetTextureIndex = 0;
    }

    /// <summary>
    /// Picks uniform values across each slider's current range. The chest range is whatever
    /// Handle_CharacterCreationDisplay last set for the current boob mode.
    /// </summary>
    public void Randomize_BodySliders()
    {
        _bodySlider_height.value = Random.Range(_bodySlider_height.minValue, _bodySlider_height.maxValue);
        _bodySlider_width.value = Random.Range(_bodySlider_width.minValue, _bodySlider_width.maxValue);
        _bodySlider_armWidth.value = Random.Range(_bodySlider_armWidth.minValue, _bodySlider_armWidth.maxValue);
        _bodySlider_chestSize.value = Random.Range(_bodySlider_chestSize.minValue, _bodySlider_chestSize.maxValue);
        _bodySlider_bellySize.value = Random.Range(_bodySlider_bellySize.minValue, _bodySlider_bellySize.maxValue);
        _bodySlider_bottomWidth.value = Random.Range(_bodySlider_bottomWidth.minValue, _bodySlider_bottomWidth.maxValue);

        // Half the time the boob display is flipped from its current state, rather than set to a
        // fixed value.
        int _randomChestBias = Random.Range(0, 2);
        if (_randomChestBias == 0)
            ToggleBoobs();
    }

    /// <summary>
    /// Neutral body: unit height and width, all other shape weights 0. Boob display is not changed.
    /// </summary>
    public void DefaultBodySliders()
    {
        _bodySlider_height.value = 1.0f;
        _bodySlider_width.value = 1.0f;
        _bodySlider_armWidth.value = 0.0f;
        _bodySlider_chestSize.value = 0.0f;
        _bodySlider_bellySize.value = 0.0f;
        _bodySlider_bottomWidth.value = 0.0f;
    }

    /// <summary>
    /// Flips the boob display flag, reading the model's boob mesh enabled state as the current
    /// value. It then zeroes the boob and torso blend shapes on both base and armor meshes, so the
    /// mode being left keeps no weight. The next Handle_CharacterCreationDisplay writes the chest
    /// value to whichever mode is active.
    /// </summary>
    public void ToggleBoobs()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;

        if (_currentRaceModel._baseBoobMesh.enabled)
            _pap._displayBoobs = false;
        else
            _pap._displayBoobs = true;

        _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0.0f);
        _eD._armorBoobMesh.SetBlendShapeWeight(0, 0.0f);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0.0f);
        _eD._armorBodyMesh.SetBlendShapeWeight(2, 0.0f);
    }
    #endregion
    #region Manipulation -> Slider Animations
    public void BoobSurpriseEffect()
    {
        // Animator layer 5 holds the creation screen reaction animations; this one crossfades with
        // zero blend time.
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_boobSurprise", 0.0f, 5); 
    }
    /// <summary>
    /// Hold sets and release clears the animator bool, so the model keeps a pose while the slider
    /// is being dragged.
    /// </summary>
    public void OnBoobSliderHold() => _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", true);
    public void OnBoobSliderRelease() => _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", false);

    public void BottomSurpriseEffect()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_bottomSurprise", 0.1f, 5);
    }
    public void OnBottomSliderHold() => _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", true);
    public void OnBottomSliderRelease() => _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", false);

    /// <summary>
    /// Both the arm check crossfade and the hold bool are set, so the pose starts immediately and
    /// stays until release.
    /// </summary>
    public void OnArmSliderHold()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_armCheck", 0.2f, 5);
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", true);
    }
    public void OnArmSliderRelease() => _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", false);

    /// <summary>
    /// Plays a random voice clip at the slider's pitch when the slider is released; races without
    /// voice clips skip this. Stop cuts off any previous clip, the pitch is set before playing, and
    /// the mouth is opened alongside the clip.
    /// </summary>
    public void OnVoiceSliderRelease()
    {
        if (_currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length == 0)
            return;

        _aSrcCharacterVoice.Stop();
        _aSrcCharacterVoice.pitch = _voicePitchSlider.value;
        _aSrcCharacterVoice.PlayOneShot(_currentRaceModel._scriptablePlayerRace._chatVoiceClips[Random.Range(0, _currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length)], 0.65f);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45f);
    }
    #endregion
    #region Manipulation -> Model Appearance ( Random )
    /// <summary>
    /// Randomizes the face, hair and misc picks, head width, muzzle and voice pitch, plus the ear
    /// index over the model's ear displays.
    /// </summary>
    public void Randomize_HeadSettings()
    {
        Randomize_Face();
        Randomize_HairStyle();
        Randomize_Misc();

        // Random Values.
        _headSlider_headWidth.value = Random.Range(_headSlider_headWidth.minValue, _headSlider_headWidth.maxValue);
        _headSlider_muzzle.value = Random.Range(_headSlider_muzzle.minValue, _headSlider_muzzle.maxValue);
        _voicePitchSlider.value = Random.Range(_voicePitchSlider.minValue, _voicePitchSlider.maxValue);

        // Apply Model Values.
        _currentRaceModel._SetEarIndex = Random.Range(0, _currentRaceModel._earDisplays.Length);
    }

    #region Model Value Apply
    /// <summary>
    /// Each method adds its argument to the matching index property on the preview model; any range
    /// handling belongs to that property.
    /// </summary>
    public void Apply_TextureValue(int _value) => _currentRaceModel._SetTextureIndex += _value;
    public void Apply_EarValue(int _value) => _currentRaceModel._SetEarIndex += _value;
    public void Apply_EyeValue(int _value) => _currentRaceModel._SetEyeIndex += _value;
    public void Apply_MouthValue(int _value) => _currentRaceModel._SetMouthIndex += _value;
    public void Apply_HairValue(int _value) => _currentRaceModel._SetHairIndex += _value;
    public void Apply_MiscValue(int _value) => _currentRaceModel._SetMiscIndex += _value;
    public void Apply_TailValue(int _value) => _currentRaceModel._SetTailIndex += _value;
    #endregion

    public void Randomize_HairStyle()
    {
        // Races without hair style meshes keep their current hair index.
        if (_scriptablePlayerRaces[_currentRaceSelected]._hairStyleMeshes.Length == 0)
            return;

        int _randomIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._hairStyleMeshes.Length);
        _currentRaceModel._SetHairIndex = _randomIndex;
    }

    /// <summary>
    /// When both misc lists are non-empty, the second pick overwrites the first, so the index ends
    /// up chosen over the skinned list's length.
    /// </summary>
    public void Randomize_Misc()
    {
        if (_currentRaceModel._miscDisplays.Length != 0)
        {
            int _randomIndex = Random.Range(0, _currentRaceModel._miscDisplays.Length);
            _currentRaceModel._SetMiscIndex = _randomIndex;
        }
        if (_currentRaceModel._miscSkinnedDisplays.Length != 0)
        {
            int _randomIndex = Random.Range(0, _currentRaceModel._miscSkinnedDisplays.Length);
            _currentRaceModel._SetMiscIndex = _randomIndex;
        }
    }

    /// <summary>
    /// Eye and mouth indices are picked from the race data, then the expression is reset.
    /// </summary>
    public void Randomize_Face()
    {
        _currentRaceModel._SetEyeIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._eyeTextures.Length);
        _currentRaceModel._SetMouthIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._mouthTextures.Length);
        _currentRaceModel.Reset_Expression();
    }
    #endregion
    #region Manipulation -> Wardrobe Values
    /// <summary>
    /// Steps the weapon index through the wrapping setter, then shows the weapon at that index. A
    /// null entry clears the weapon and returns the hold layer to Hold_None, so it acts as a
    /// no-weapon option.
    /// </summary>
    public void Apply_WeaponValue(int _value)
    {
        _SetWeaponIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex] != null)
            _eD.Apply_WeaponDisplay(_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex]);
        else
        {
            _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("Hold_None", 0.1f, 2);
            _eD.Remove_WeaponDisplay();
        }
    }
    /// <summary>
    /// A null entry removes the chest piece, which gives a bare option in the list.
    /// </summary>
    public void Apply_ChestpieceValue(int _value)
    {
        _SetChestpieceIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        else
            _eD.Remove_ChestPieceDisplay();
    }
    /// <summary>
    /// A null entry removes the leggings, in the same way as chest pieces.
    /// </summary>
    public void Apply_LeggingsValue(int _value)
    {
        _SetLeggingsIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
        else
            _eD.Remove_LeggingsDisplay();
    }

    /// <summary>
    /// Reloads the dye list first, so the setter wraps against the current length. It then applies
    /// one dye index to chest, legs and helm, and turns clothes-off back off so the dyed armor is
    /// visible.
    /// </summary>
    public void Apply_ArmorDyeValue(int _value)
    {
        _armorDyes = GameManager._current._statLogics._armorDyes;

        _SetArmorDyeIndex += _value;

        _eD._chestDyeIndex = _setArmorDyeIndex;
        _eD._legsDyeIndex = _setArmorDyeIndex;
        _eD._helmDyeIndex = _setArmorDyeIndex;
        _clothesOffToggle.isOn = false;

        // Reapplies both armor pieces so the new dye index shows.
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
    }
    #endregion
    #region Manipulation -> Display
    /// <summary>
    /// Runs each frame during creation. It reselects the model and its equipment display and lets
    /// the model apply its own display. It then writes scale, blend shapes, jiggle bones, color
    /// profiles and clothes state from the UI.
    /// </summary>
    void Handle_CharacterCreationDisplay()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();

        _currentRaceModel._isCharacterCreationDisplay = true;
        _currentRaceModel.Apply_CharacterDisplay();

        // The width and height sliders scale the armature directly on x and y; z stays at 1.
        _currentRaceModel._armatureTransform.localScale = new Vector3(_bodySlider_width.value, _bodySlider_height.value, 1.0f);
        _currentRaceModel._displayBoobs = _pap._displayBoobs;
        _currentRaceModel._headBoneTransform.localScale = new Vector3(_headSlider_headWidth.value, 1.0f, 1.0f);

        // Bottom Wobbling.
        _currentRaceModel._assDynamicBones[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45.0f;
        _currentRaceModel._assDynamicBones[1].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45.0f;

        // Belly Wobbling.
        _currentRaceModel._bellyDynamicBone[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45.0f;

        // Only the robe and legging meshes at their current indices receive the shape weights.
        if (_eD._robeSkirtObjects.Length != 0)
        {
            _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex].SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);
            _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex].SetBlendShapeWeight(1, _bodySlider_bellySize.value);
        }
        if (_eD._leggingPieceObjects.Length != 0)
            _eD._leggingPieceObjects[_eD._currentLegPieceObjectIndex].SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);

        // The muzzle value goes to face shape 1 and to shape 3 on both body meshes.
        _currentRaceModel._faceMesh.SetBlendShapeWeight(1, _headSlider_muzzle.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        // The armor body mesh uses the same shape slots as the base body, so the worn armor
        // follows the body shape.
        _eD._armorBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        // Boob mode puts the chest value on the boob meshes and zeroes body shape 2; torso mode
        // does the reverse. The slider range and icon switch too: -20 to 105 with boobs, -10 to
        // 105 without.
        if(_currentRaceModel._displayBoobs)
        {
            _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0.0f);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, 0.0f);

            _bodySlider_chestSize.minValue = -20.0f;
            _bodySlider_chestSize.maxValue = 105.0f;

            _chestIcon.sprite = _boobIcoSprite;
        }
        else
        {
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);
            _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0.0f);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, 0.0f);

            _bodySlider_chestSize.minValue = -10.0f;
            _bodySlider_chestSize.maxValue = 105.0f;

            _chestIcon.sprite = _torsoIcoSprite;
        }

        _currentRaceModel._baseArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._armorArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);

        // Handling Ass Jiggle
        _currentRaceModel._assDynamicBones[0].enabled = _bodySlider_bottomWidth.value > 45.0f;
        _currentRaceModel._assDynamicBones[1].enabled = _bodySlider_bottomWidth.value > 45.0f;


        // Handling Belly Jiggle
        _currentRaceModel._bellyDynamicBone[0].enabled = _bodySlider_bellySize.value > 45.0f;

        // The model's color profiles mirror the sliders every frame.
        _currentRaceModel._setSkinColorProfile._hue = _hueSlider.value;
        _currentRaceModel._setSkinColorProfile._brightness = _brightnessSlider.value;
        _currentRaceModel._setSkinColorProfile._contrast = _contrastSlider.value;
        _currentRaceModel._setSkinColorProfile._saturation = _saturationSlider.value;
        _currentRaceModel._setHairColorProfile._hue = _hairHueSlider.value;
        _currentRaceModel._setHairColorProfile._brightness = _hairBrightnessSlider.value;
        _currentRaceModel._setHairColorProfile._contrast = _hairContrastSlider.value;
        _currentRaceModel._setHairColorProfile._saturation = _hairSaturationSlider.value;
        _currentRaceModel._hairHueIsBodyHue = _hairIsBodyColorToggle.isOn;
        _currentRaceModel._setMiscColorProfile._hue = _miscHueSlider.value;
        _currentRaceModel._setMiscColorProfile._brightness = _miscBrightnessSlider.value;
        _currentRaceModel._setMiscColorProfile._contrast = _miscContrastSlider.value;
        _currentRaceModel._setMiscColorProfile._saturation = _miscSaturationSlider.value;

        // When hair follows body color, the hair sliders lock and their handles turn grey.
        _hairHueSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairBrightnessSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairContrastSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairSaturationSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;

        if (!_currentRaceModel._hairHueIsBodyHue)
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairBrightnessSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairContrastSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairSaturationSlider.handleRect.GetComponent<Image>().color = Color.white;
        }
        else
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairBrightnessSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairContrastSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairSaturationSlider.handleRect.GetComponent<Image>().color = Color.grey;
        }

        // Checked every frame. With clothes on, the current chest piece and leggings are reapplied
        // each frame through the step methods with a step of 0.
        _clothesOff = _clothesOffToggle.isOn;
        if (_clothesOff == true)
        {
            _eD.Remove_ChestPieceDisplay();
            _eD.Remove_LeggingsDisplay();
        }
        else
        {
            Apply_ChestpieceValue(0);
            Apply_LeggingsValue(0);
        }
    }

    #endregion

    /// <summary>
    /// Writes the preview into the profile's character file, builds the starting inventory and
    /// attributes, saves, clears the name field, and returns to character select. A preview model
    /// must be set, because the race data is read from it first.
    /// </summary>
    public void CreateCharacter()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        ScriptablePlayerRace _scriptRace = _currentRaceModel._scriptablePlayerRace;
            
        #region Profile Set && Inventory Profile
        // Appearance
        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();
        // The race is stored by name, and the character starts with no currency at level 1.
        _pap._setRaceTag = _scriptablePlayerRaces[_currentRaceSelected]._raceName;
        _pdm._characterFile._nickName = _characterNameInputField.text;
        _pdm._characterFile._currency = 0;
        _pdm._characterFile._statsProfile._currentLevel = 1;
        _pap._setEar = _currentRaceModel._SetEarIndex;
        _pap._setHairStyle = _currentRaceModel._SetHairIndex;
        _pap._setMisc = _currentRaceModel._SetMiscIndex;
        _pap._setEye = _currentRaceModel._SetEyeIndex;
        _pap._setMouth = _currentRaceModel._SetMouthIndex;
        _pap._setTail = _currentRaceModel._SetTailIndex;
        _pap._displayBoobs = _currentRaceModel._displayBoobs;

        // Only one of torso and boob weight is kept, matching the mode the preview showed; the
        // other is saved as 0.
        if (_pap._displayBoobs)
        {
            _pap._torsoWeight = 0;
            _pap._boobWeight = _bodySlider_chestSize.value;
        }
        else
        {
            _pap._torsoWeight = _bodySlider_chestSize.value;
            _pap._boobWeight = 0;
        }
        _pap._headWidth = _headSlider_headWidth.value;
        _pap._muzzleWeight = _headSlider_muzzle.value;
        _pap._heightWeight = _bodySlider_height.value;
        _pap._widthWeight = _bodySlider_width.value;
        _pap._armWeight = _bodySlider_armWidth.value;
        _pap._bellyWeight = _bodySlider_bellySize.value;
        _pap._bottomWeight = _bodySlider_bottomWidth.value;
        _pap._voicePitch = _voicePitchSlider.value;
        _pap._setTexture = _currentRaceModel._SetTextureIndex;
        _pap._setSkinColorProfile._hue = _hueSlider.value;
        _pap._setSkinColorProfile._brightness = _brightnessSlider.value;
        _pap._setSkinColorProfile._contrast = _contrastSlider.value;
        _pap._setSkinColorProfile._saturation = _saturationSlider.value;
        _pap._hairColorProfile._hue = _hairHueSlider.value;
        _pap._hairColorProfile._brightness = _hairBrightnessSlider.value;
        _pap._hairColorProfile._contrast = _hairContrastSlider.value;
        _pap._hairColorProfile._saturation = _hairSaturationSlider.value;
        _pap._hairIsBodyColor = _hairIsBodyColorToggle.isOn;
        _pap._miscColorProfile._hue = _miscHueSlider.value;
        _pap._miscColorProfile._brightness = _miscBrightnessSlider.value;
        _pap._miscColorProfile._contrast = _miscContrastSlider.value;
        _pap._miscColorProfile._saturation = _miscSaturationSlider.value;

        // Dye indices come from the equipment display, where Apply_ArmorDyeValue and SelectRace
        // set them.
        _pap._helmDyeIndex = _eD._helmDyeIndex;
        _pap._chestDyeIndex = _eD._chestDyeIndex;
        _pap._legsDyeIndex = _eD._legsDyeIndex;
        _pap._capeDyeIndex = _eD._capeDyeIndex;
        #endregion
        #region Character Inventory
        // Build a fresh starting inventory.
        List<ItemData> inventory = new List<ItemData>();

    // Create ItemData for equipped Gear.
    ItemData newChestPiece = new ItemData();
        ItemData newLeggingPiece = new ItemData();
        ItemData newWeapon = new ItemData();

        // Each starting item gets its own entry with quantity 1, unequipped.
        if (_scriptRace._startingItems.Length != 0)
        {
            for (int i = 0; i < _scriptRace._startingItems.Length; i++)
            {
                ItemData newItem = new ItemData
                {
                    _itemName = _scriptRace._startingItems[i]._itemName,
                    _isEquipped = false,
                    _quantity = 1
                };

                inventory.Add(newItem);
            }
        }
        // Chosen gear is added equipped, with its stats copied and modifier index -1. Null
        // selections add nothing.
        if (_scriptRace._startingChestpieces[_setChestpieceIndex] != null)
        {
            newChestPiece._itemName = _scriptRace._startingChestpieces[_setChestpieceIndex]._itemName;
            newChestPiece._statStruct = _scriptRace._startingChestpieces[_setChestpieceIndex]._statArray;
            newChestPiece._modifierIndex = -1;
            newChestPiece._isEquipped = true;

            inventory.Add(newChestPiece);
        }
        if (_scriptRace._startingLeggings[_setLeggingsIndex] != null)
        {
            newLeggingPiece._itemName = _scriptRace._startingLeggings[_setLeggingsIndex]._itemName;
            newLeggingPiece._statStruct = _scriptRace._startingLeggings[_setLeggingsIndex]._statArray;
            newLeggingPiece._modifierIndex = -1;
            newLeggingPiece._isEquipped = true;

            inventory.Add(newLeggingPiece);
        }
        if (_scriptRace._startingWeapons[_setWeaponIndex] != null)
        {
            newWeapon._itemName = _scriptRace._startingWeapons[_setWeaponIndex]._itemName;
            newWeapon._statStruct = _scriptRace._startingWeapons[_setWeaponIndex]._statArray;
            newWeapon._modifierIndex = -1;
            newWeapon._isEquipped = true;

            inventory.Add(newWeapon);
        }

        // Replaces any inventory the file already held.
        _pdm._characterFile._inventoryProfile = inventory.ToArray();
        #endregion
        #region Character Stats

        // Create the character's attributes from the rolled base values.
        List<AttributeStruct> newCharacterAttributes = new List<AttributeStruct>();

        // Attribute i takes rolled value i, so the game's attribute list is matched by position to
        // the four rolled values.
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeStruct newAttribute = new AttributeStruct
            {
                _attributeName = GameManager._current._statLogics._statAttributes[i]._attributeName,
                _attributeID = i,
                _attributeValue = _attributeBaseValues[i]
            };

            newCharacterAttributes.Add(newAttribute);
        }

        _pdm._characterFile._statsProfile._attributes = newCharacterAttributes.ToArray();
        #endregion
        #region Save Profile Data and Clear Character Nickname Input
        // Saved before the menu changes, so character select sees the new character.
        _pdm.Save_ProfileData();
        ClearCharacterNameInputField();
        #endregion
        #region Return to Intermediary Menu
        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.CharacterSelect); // Return to Intermediary Selection.
        #endregion
    }
}

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using Mirror;

/// <summary>
/// Single instance per scene that loads character slots from disk, saves the selected slot and
/// reads host settings. A second copy destroys itself in Awake.
/// </summary>
public class ProfileDataManager : MonoBehaviour
{
    // This class will handle storing and utilizing client save profiles. //
    // also allows for settings to apply for hosting a server, like a server name or password.
    public static ProfileDataManager _current;
    // This is where our character select manager is for the main menu. //
    [SerializeField] private CharacterSelectManager _charSelectManager = null;

    // We will use these properties and variables to create folder paths
    // for our save file directories.
    [Header("Data Pathing / Selection")]
    [SerializeField] private string _dataPath = string.Empty;
    [SerializeField] private bool _usePersistantDataPath = false;
    int _selectedFileIndex = 0;
    public int _SelectedFileIndex
    {
        get { return _selectedFileIndex; }
        set
        {
            if (value < 0) value = 0;
            // The clamp keeps the index inside the cached slots. With 15 slots, 20 becomes 14 and
            // -3 becomes 0. With an empty array the second check wins and the index ends at -1.
            if (value > _characterFiles.Length - 1) value = _characterFiles.Length - 1;
            _selectedFileIndex = value;
        }
    }
    [Header("Hosting Settings File")]
    public ServerHostSettings_Profile _hostSettingsProfile;

    // These will cache character files from the saved profile files.
    [Header("Saved Character Files")]
    [SerializeField] private CharacterFile[] _characterFiles = new CharacterFile[15];
    [Header("Set Character File")]
    public CharacterFile _characterFile;

    /// <summary>
    /// A duplicate manager returns before _dataPath is set, so only the kept instance ever builds
    /// the save path.
    /// </summary>
    void Awake()
    {
        // Set our current.
        if (_current == null) _current = this;
        else { Destroy(gameObject); return; }

        // Save files can be stored in one of two paths.
        if (_usePersistantDataPath)
        {
            _dataPath = Application.persistentDataPath;
        }
        else
        {
            // File names are later appended with a leading "/", so both branches produce a path of
            // the form folder + "/characterProfile_N".
            _dataPath = Application.dataPath + "/profileCollections/";
        }
    }

    /// <summary>
    /// Start runs after every Awake, so _dataPath is already set when the slots are read.
    /// </summary>
    void Start() => Cache_CharacterFiles(); // This is called here to cache.



    /// <summary>
    /// Loads every slot first, then hands the whole array to the select screen. It runs again after
    /// a delete to refresh that screen.
    /// </summary>
    private void Cache_CharacterFiles()
    {
        // Call the LoadFile function for each index within our CharacterFiles Array //
        for (int i = 0; i < _characterFiles.Length; i++) Load_ProfileData(i);

        // After caching our files, initialize them into our GUI //
        _charSelectManager.Initalize_CharacterFiles(_characterFiles);
    }

    // This is called from the _charSelectManager.
    public void Set_FileIndex(int _i)
    {
        _SelectedFileIndex = _i;                                                                            // Set our _selected file index.
        // Reads with the clamped index, not _i, so an out-of-range request picks the nearest slot.
        _characterFile = _characterFiles[_selectedFileIndex];                                               // Set our saved character profile info.
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Apply_CharacterSelectDisplay();     // Apply our display for our current player.
    }

    [ContextMenu("Save Character Profile")]
    public void Save_ProfileData() // Save a character file. //
    {
        // Create a new directory if null. //
        if (!Directory.Exists(_dataPath)) { Directory.CreateDirectory(_dataPath); }

        // Create a new serialized file.
        IFormatter _formatter;
        Stream _stream;

        // Check our player instance in the world.
        if (Player._mainPlayer)
        {
            // Get our player stats.
            PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
            PlayerInventory _playerInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
            PlayerCombat _playerCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
            PlayerCasting _playerCasting = Player._mainPlayer.GetComponent<PlayerCasting>();
            PlayerVisual _playerVisual = Player._mainPlayer.GetComponent<PlayerVisual>();

            // Apply our basic information.
            _characterFile._nickName = Player._mainPlayer._nickname;

            // Apply stats to our character profile.
            _playerStats.Apply_ToStatProfile();
            _playerCasting.Apply_ToSkillProfile();

            // Set our appearance profile.
            _characterFile._appearanceProfile._hideHelm = _playerVisual._playerAppearanceStruct._hideHelm;
            _characterFile._appearanceProfile._hideCape = _playerVisual._playerAppearanceStruct._hideCape;
            _characterFile._appearanceProfile._helmDyeIndex = _playerVisual._playerAppearanceStruct._helmDyeIndex;
            _characterFile._appearanceProfile._chestDyeIndex = _playerVisual._playerAppearanceStruct._chestDyeIndex;
            _characterFile._appearanceProfile._legsDyeIndex = _playerVisual._playerAppearanceStruct._legsDyeIndex;
            _characterFile._appearanceProfile._capeDyeIndex = _playerVisual._playerAppearanceStruct._capeDyeIndex;

            // Inventory Profile.
            _characterFile._currency = _playerInventory._currentCurrency;
            // ToArray gives a new array, so later inventory changes don't alter what gets written.
            _characterFile._inventoryProfile = _playerInventory._heldItems.ToArray();

            // Skills Profile.
            _characterFile._skillsProfile = _playerCasting._playerCastProfile;

            // Set our weapon profile.
            _characterFile._isAltWeaponEquipped = _playerCombat._isUsingAltWeapon;

            // Set out quick slot profiles.
            for (int i = 0; i < _characterFile._quickItemSlotProfile.Length; i++)
            {
                // The loop length comes from the file's quick slot array, so the action bar must
                // have at least that many slots.
                _characterFile._quickItemSlotProfile[i] = QuickItemActionBarGUI._current._quickItemSlots[i]._setItemName;
            }
        }
        else if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
        {
            // return out if we're not in character creation, as there is no player to save changes from.
            return;
        }

        // Set our empty slot as false, as we are storing a file in this profile.
        _characterFile._isEmptySlot = false;
        // Serialize file.
        _formatter = new BinaryFormatter();
        // FileMode.Create overwrites any earlier save in this slot. The name, e.g.
        // characterProfile_3, has no extension and must match the one used by load and delete.
        _stream = new FileStream(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex), FileMode.Create, FileAccess.Write);
        _formatter.Serialize(_stream, _characterFile);
        _stream.Close();
    }

    /// <summary>
    /// A missing or unreadable file only sets _isEmptySlot. The rest of the cached entry stays as
    /// it was.
    /// </summary>
    [ContextMenu("Load Character Profile")]
    public void Load_ProfileData(int _index) // Load a character file. //
    {
        // Ensure we are checking to load a valid file path. //
        if (!File.Exists(_dataPath + string.Format("/characterProfile_{0}", _index)))
        {
            _characterFiles[_index]._isEmptySlot = true;
        }
        else
        {
            // Create a new deserialized file; it may hold only the profile's own types.
            IFormatter _formatter = new BinaryFormatter { Binder = new CharacterFileBinder() };

            // Set our loaded file format as our character info. A file that can't be read counts as an empty slot.
            try
            {
                // The using block closes the file even when Deserialize throws.
                using (Stream _stream = new FileStream(_dataPath + string.Format("/characterProfile_{0}", _index), FileMode.Open, FileAccess.Read))
                    _characterFiles[_index] = ((CharacterFile)_formatter.Deserialize(_stream));
            }
            catch (System.Exception _e)
            {
                // The error is logged and swallowed so one bad slot doesn't stop the other slots
                // from loading.
                Debug.LogException(_e);
                _characterFiles[_index]._isEmptySlot = true;
            }
        }
    }

    // Binds the types a character file names: only CharacterFile and the types its fields hold, all the way down; any other type is refused, never built.
    sealed class CharacterFileBinder : SerializationBinder
    {
        /// <summary>
        /// Keys are full type names as they appear in the stream. Each type is stored twice, e.g.
        /// "CharacterFile" and "CharacterFile[]".
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, System.Type> _profileTypes = new System.Collections.Generic.Dictionary<string, System.Type>();

        /// <summary>
        /// The static constructor fills the table once, before the first bind.
        /// </summary>
        static CharacterFileBinder() => Add_ProfileType(typeof(CharacterFile));

        static void Add_ProfileType(System.Type _type)
        {
            // Arrays reduce to their element type, so an ItemData[] field registers both ItemData
            // and ItemData[].
            if (_type.IsArray) { _type = _type.GetElementType(); }
            // The ContainsKey check stops the recursion on types that refer back to themselves or
            // were already visited.
            if (_type.IsPrimitive || _type == typeof(string) || _profileTypes.ContainsKey(_type.FullName)) { return; }

            _profileTypes[_type.FullName] = _type;
            _profileTypes[_type.FullName + "[]"] = _type.MakeArrayType();
            // Both public and non-public instance fields are walked, since either can appear in
            // the stream.
            foreach (System.Reflection.FieldInfo _field in _type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                Add_ProfileType(_field.FieldType);
            }
        }

        /// <summary>
        /// Only the type name is matched. The assembly name from the stream is not used.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            if (_profileTypes.TryGetValue(typeName, out System.Type _type)) { return _type; }
            // Throwing aborts Deserialize. Load_ProfileData catches it and marks that slot empty.
            throw new SerializationException($"A character file can't hold {typeName}.");
        }
    }

    /// <summary>
    /// If the selected slot has no file, nothing changes, not even the cached entry.
    /// </summary>
    [ContextMenu("Delete Character Profile")]
    public void Delete_ProfileData()
    {
        if (!File.Exists(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex))) return;

        File.Delete(_dataPath + string.Format("/characterProfile_{0}", _selectedFileIndex));

        // Reset the character profile to an empty format.
        CharacterFile _profile = _characterFiles[_selectedFileIndex];
        _profile._nickName = string.Empty;
        _profile._currency = 0;

        // The level restarts at 1 while every other counter goes to 0 and the attribute list
        // becomes empty.
        PlayerStats_Profile _statProfile = new PlayerStats_Profile
        {
            _classID = string.Empty,
            _currentExp = 0,
            _skillPoints = 0,
            _classTier = 0,
            _currentLevel = 1,
            _attributePoints = 0,
            _attributes = new AttributeStruct[0]
        };

        PlayerCasting_SkillsProfile _skillsProfile = new PlayerCasting_SkillsProfile
        {
            _skillStructs = new SkillStruct[0]
        };

        // _voicePitch resets to 1 while every shape weight and index resets to 0.
        PlayerAppearance_Profile _appearanceProfile = new PlayerAppearance_Profile
        {
            _setSkinColorProfile = new ColorAdjustShader_Profile(),
            _hairColorProfile = new ColorAdjustShader_Profile(),
            _miscColorProfile = new ColorAdjustShader_Profile(),
            _setRaceTag = string.Empty,
            _headWidth = 0,
            _displayBoobs = false,
            _muzzleWeight = 0,
            _setTexture = 0,
            _voicePitch = 1,
            _heightWeight = 0,
            _torsoWeight = 0,
            _boobWeight = 0,
            _armWeight = 0,
            _bellyWeight = 0,
            _bottomWeight = 0,
            _setHairStyle = 0,
            _setEar = 0,
            _setEye = 0,
            _setMouth = 0,
            _setTail = 0,
            _setMisc = 0,
            _capeDyeIndex = 0,
            _chestDyeIndex = 0,
            _hairIsBodyColor = false,
            _helmDyeIndex = 0,
            _hideCape = false,
            _hideHelm = false,
            _legsDyeIndex = 0,
            _widthWeight = 0
        };

        _profile._inventoryProfile = new ItemData[0];
        _profile._statsProfile = _statProfile;
        _profile._appearanceProfile = _appearanceProfile;
        _profile._skillsProfile = _skillsProfile;

        // Reloading from disk marks the deleted slot empty because its file is gone. The list is
        // then cleared before it is filled again.
        Cache_CharacterFiles();
        _charSelectManager.Clear_SelectEntries();
        _charSelectManager.Initalize_CharacterFiles(_characterFiles);
    }

    /// <summary>
    /// Writes pretty-printed JSON, then reloads it, so the range checks in the loader and the
    /// network settings apply right away. Corrected values are not written back to the file.
    /// </summary>
    [ContextMenu("Save Host Settings Profile")]
    public void Save_HostSettingsData(ServerHostSettings_Profile _newProfile)
    {
        // Check for directory validation.
        if (!Directory.Exists(_dataPath)) { Directory.CreateDirectory(_dataPath); }

        // Create a new string to convert our profile into json data.
        string _json = JsonUtility.ToJson(_newProfile, true);

        // Create our save file.
        File.WriteAllText(_dataPath + "/hostSettings.json", _json);
        Load_HostSettingsData();
    }

    [ContextMenu("Load Host Settings Profile")]
    public void Load_HostSettingsData()
    {
        // Ensure we are targeting a valid file path.
        if (!File.Exists(_dataPath + "/hostSettings.json"))
        {
            // Without a file, the current profile and network manager values stay as they are.
            return;
        }

        string _json = File.ReadAllText(_dataPath + "/hostSettings.json");
        _hostSettingsProfile = JsonUtility.FromJson<ServerHostSettings_Profile>(_json);

        // An empty name, or one containing '<' or '>', is replaced by the default name.
        if (string.IsNullOrEmpty(_hostSettingsProfile._serverName) || _hostSettingsProfile._serverName.Contains("<") || _hostSettingsProfile._serverName.Contains(">"))
        {
            _hostSettingsProfile._serverName = "Atlyss Server";
        }
        // Only values from 2 to 99 are kept. 0 becomes 1, 100 becomes 1, 16 stays 16.
        if (_hostSettingsProfile._maxAllowedConnections <= 1 || _hostSettingsProfile._maxAllowedConnections > 99)
        {
            _hostSettingsProfile._maxAllowedConnections = 1;
        }

        // Load into our menu manager and application.
        MainMenuManager._current.Load_HostSettings();
        AtlyssNetworkManager._current._serverName = _hostSettingsProfile._serverName;
        AtlyssNetworkManager._current._serverPassword = _hostSettingsProfile._serverPassword;
        AtlyssNetworkManager._current.maxConnections = _hostSettingsProfile._maxAllowedConnections;
        // The port is set only when the active transport exposes one. The ushort cast wraps large
        // values: 70000 becomes 4464.
        if (Mirror.Transport.active is Mirror.PortTransport _portTransport) _portTransport.Port = (ushort)_hostSettingsProfile._serverPort;
        AtlyssNetworkManager._current._serverMotd1 = _hostSettingsProfile._motd_1;
        AtlyssNetworkManager._current._serverMotd2 = _hostSettingsProfile._motd_2;
        AtlyssNetworkManager._current._serverMotd3 = _hostSettingsProfile._motd_3;
    }
}

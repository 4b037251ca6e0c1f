/*
 * Carries a saved character from client to server and builds the player from it. On the client,
 * Client_SendCharacterFileData shows the load screen and waits for NetworkClient.ready. It then
 * sends one PlayerProfileDataMessage built from ProfileDataManager's character file and the
 * password typed in the main menu. On the server, the handler that Init_RegisterProfileMessage
 * registers checks the password, and Assign_PlayerData then spawns the player prefab for the
 * connection. It applies stats, appearance, inventory, stat calculations and skills in timed
 * stages before MapInstancingManager sends the player to the hub. Init_RegisterProfileMessage must
 * run on the server before any profile arrives.
 */
using System.Collections;
using System.Linq;
using Mirror;
using UnityEngine;

public class ProfileDataSender : MonoBehaviour
{
    /// <summary>
    /// Blocks a second send of the profile. It is set in Client_SendCharacterFileData and cleared
    /// by the coroutine 1.5 seconds after the message goes out.
    /// </summary>
    private bool _isSendingData = false;
    private AtlyssNetworkManager _nM;
    
    /// <summary>
    /// Expects AtlyssNetworkManager on the same GameObject; its player prefab and map instancing
    /// manager are used when the player is built.
    /// </summary>
    void Awake() => _nM = GetComponent<AtlyssNetworkManager>();

    public void Init_RegisterProfileMessage() => NetworkServer.RegisterHandler<PlayerProfileDataMessage>(OnRecieve_PlayerProfileData);

    [ClientCallback]
    public void Client_SendCharacterFileData()
    {
        if (!NetworkClient.active) return;
        // The coroutine is started before the flag is set, but it always yields at least once, for
        // the 0.35 second wait, before sending. So the flag is already true when the send happens.
        if (_isSendingData) return;
        
        StartCoroutine(Init_ClientConnectionToServer());
        LoadSceneManager._current.Init_LoadScreen();
        _isSendingData = true;
    }

    [ClientCallback]
    IEnumerator Init_ClientConnectionToServer()
    {
        if (!NetworkClient.active) yield break;

        // Waits until the connection is ready, then a further 0.35 seconds, before sending.
        while (!NetworkClient.ready) { yield return null; }
        yield return new WaitForSeconds(0.35f);
        OnSend_CharacterFileData();
        
        yield return new WaitForSeconds(1.5f);
        _isSendingData = false;
    }

    [ClientCallback]
    void OnSend_CharacterFileData()
    {
        if (!NetworkClient.active) return;
        
        // Grab the File Manager.
        ProfileDataManager _dataManager = ProfileDataManager._current;
        
        // Send PlayerData Message.
        PlayerProfileDataMessage _dataMessage = new PlayerProfileDataMessage{
            _sentPassword = MainMenuManager._current._inputPassword,
            _nickName = _dataManager._characterFile._nickName,
            _currency = _dataManager._characterFile._currency,
            _isAltWeaponEquipped = _dataManager._characterFile._isAltWeaponEquipped,
            _statsProfile = _dataManager._characterFile._statsProfile,
            _inventoryProfile = _dataManager._characterFile._inventoryProfile,
            _appearanceProfile = _dataManager._characterFile._appearanceProfile,
            _skillsProfile = _dataManager._characterFile._skillsProfile
        };
        
        // Everything travels in this one message, which the server reads in
        // OnRecieve_PlayerProfileData.
        NetworkClient.connection.Send(_dataMessage);
    }
    
    [ServerCallback]
    void OnRecieve_PlayerProfileData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;
        
        // The password is checked only when the server has one set and the peer's address is not
        // "localhost". For example, with server password "abc", a remote peer that sends an empty
        // password is logged and disconnected, and no player is built.
        if (!string.IsNullOrEmpty(AtlyssNetworkManager._current._serverPassword) && _conn.address != "localhost")
        {
            if (_message._sentPassword != AtlyssNetworkManager._current._serverPassword)
            {
                HostConsole._current.New_LogMessage($"connection ID {_conn.connectionId} disconnected, incorrect password was recieved.");
                _conn.Disconnect();
                return;
            }
        }
        
        // Generate Player object.
        StartCoroutine(Assign_PlayerData(_conn, _message));
    }

    [ServerCallback]
    IEnumerator Assign_PlayerData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) yield break;
        
        HostConsole._current.New_LogMessage($"Profile player data recieved from connection ID {_conn.connectionId}.");
        // Each stage waits 0.65 seconds and stops if the connection reference is null. Seven such
        // waits put the hub send about 4.55 seconds after the message arrives.
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;

        GameObject _playerObject = Instantiate(_nM.playerPrefab);
        Player _player = _playerObject.GetComponent<Player>();
        PlayerInventory _pInventory = _player.GetComponent<PlayerInventory>();
        PlayerCombat _pCombat = _player.GetComponent<PlayerCombat>();
        PlayerStats _pStats = _player.GetComponent<PlayerStats>();
        PlayerVisual _pVisual = _player.GetComponent<PlayerVisual>();
        PlayerCasting _pCasting = _player.GetComponent<PlayerCasting>();

        // These conditions stay until SendPeer_ToScene sets In_Game and Active at its end.
        _player._currentGameCondition = GameCondition.Loading_Game;
        _player._currentPlayerCondition = PlayerCondition.Connecting;
        // The new object becomes the connection's player before the client is marked ready.
        NetworkServer.AddPlayerForConnection(_conn, _playerObject);
        NetworkServer.SetClientReady(_conn);
        
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;

        Assign_PlayerStats(_player, _pStats, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Stats profile applied for {_player._nickname}.");
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] {_player._nickname} connected to the server.");
        HostConsole._current.Create_PeerListEntry(_conn.connectionId, _player);
        // The public join announcement is sent only outside solo mode; console logs and the peer
        // list entry are made either way.
        if(!AtlyssNetworkManager._current._inSoloMode)
            HostConsole._current.Init_ServerMessage($"{_player._nickname} connected to the server.");
        // Example: nickname Ann on connection 3 gives the object the name "Ann (connID: 3)".
        _playerObject.name = $"{_player._nickname} (connID: {_conn.connectionId})";
        
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;
        
        Assign_PlayerVisual(_pVisual, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Visual profile applied for {_player._nickname}.");

        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;
        
        Assign_PlayerInventory(_pInventory, _message);
        // The alt-weapon flag is set together with the inventory, so the equipped alt weapon is
        // present when it applies.
        _pCombat._isUsingAltWeapon = _message._isAltWeaponEquipped;
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Inventory profile applied for {_player._nickname}.");
        
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;

        // Stat calculations run after stats, appearance and inventory are in place. Without a
        // PlayerStats component the coroutine ends here, so skills are not applied and the player
        // is not sent to a map.
        if(_pStats){
            _pStats.Apply_StatCalculations();
            HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Initial Stat calculations applied for {_player._nickname}.");
        } else {
            yield break;
        }

        
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;
        
        Assign_PlayerSkill(_player, _pCasting, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Skills applied for {_player._nickname}.");
        
        yield return new WaitForSeconds(0.65f);
        if (_conn == null) yield break;
        
        // First instance, Instance manager.
        if (_nM._mapInstanceManager._loadedInstances.Count <= 0)
            _nM._mapInstanceManager.Init_LoadSubScene(_nM._mapInstanceManager._hubMap);
        
        // ..then Send player client to map.
        _nM._mapInstanceManager.Init_SendPeer_ToScene(_conn, string.Empty, _nM._mapInstanceManager._hubMap, _nM._mapInstanceManager._hubMainSpawnPointTag);
    }

    [ServerCallback]
    void Assign_PlayerStats(Player _player, PlayerStats _pStats, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;
        
        PlayerStats_Profile _sProfile = _message._statsProfile;

        string _nickName = _message._nickName;
        // A blank nickname, or one containing an angle bracket, becomes the literal "null"; for
        // example "<b>Ann" is stored as "null".
        if (string.IsNullOrWhiteSpace(_nickName) || _nickName.Contains('<') || _nickName.Contains('>'))
        {
            _nickName = "null";
        }
        
        _player._nickname = _nickName;
        _pStats._currentLevel = _sProfile._currentLevel;
        _pStats._currentExp = _message._statsProfile._currentExp;
        // An empty class ID leaves _syncClass as it is on the fresh prefab.
        if(_sProfile._classID != string.Empty){
            _pStats._syncClass = _sProfile._classID;
        }
        _pStats._currentSkillPoints = _sProfile._skillPoints;
        _pStats._currentAttributePoints = _sProfile._attributePoints;

        // Attributes are written by position into _syncAttributes, so it must already hold at
        // least as many slots as the profile's array; Init_AttributeListing runs just before.
        _pStats.Init_AttributeListing();
        for (int i = 0; i < _message._statsProfile._attributes.Length; i++)
        {
            AttributeStruct _attribute = new AttributeStruct
            {
                _attributeID = _message._statsProfile._attributes[i]._attributeID,
                _attributeName = _message._statsProfile._attributes[i]._attributeName,
                _attributeValue = _message._statsProfile._attributes[i]._attributeValue
            };
            
            _pStats._syncAttributes[i] = _attribute;
        }
    }

    [ServerCallback]
    void Assign_PlayerSkill(Player _player, PlayerCasting _pCast, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;
        
        // Initialize our race object.
        ScriptablePlayerRace _replicatedRace = GameManager._current.LocateRace(_message._appearanceProfile._setRaceTag);
        // Race and class are looked up by tag and ID. A class that is not found leaves the class
        // name empty, and a race that is not found sends an empty race name.
        ScriptablePlayerBaseClass _baseClass = GameManager._current.LocateClass(_message._statsProfile._classID);
        
        string _currentClassName = string.Empty;
        if (_baseClass)
        {
            _currentClassName = _baseClass._className;
        }
        
        // The server builds the skill library directly. Non-host clients receive the same inputs
        // by target RPC, as race and class names plus tier, and the host player gets no RPC.
        _pCast.Init_SkillLibrary(_replicatedRace, _baseClass, _message._statsProfile._classTier);
        if (!_player._isHostPlayer)
        {
            _pCast.Target_Client_InitSkillLibrary(_replicatedRace ? _replicatedRace._raceName : string.Empty, _currentClassName, _message._statsProfile._classTier);
        }
        
        // Initialize skills.
        for (int i = 0; i < _pCast._skillLibrary.Count; i++)
        {
            SkillStruct _skillStruct = new SkillStruct
            {
                _skillLibraryIndex = i,
                _rank = 0,
                _loadoutIndex = -1,
                _isAppliedToLoadout = false
            };
            _pCast._syncSkills.Add(_skillStruct);
        }
        
        // Modify our skill objects with all of our skill data.
        PlayerCasting_SkillsProfile _sProfile = _message._skillsProfile;
        // Saved skills overwrite the defaults by index up to the shorter length. Example: with 5
        // library entries and 3 saved skills, the first 3 come from the profile and the last 2
        // keep their defaults; with 7 saved skills, the extra 2 are ignored.
        for (int i = 0; i < _sProfile._skillStructs.Length && i < _pCast._syncSkills.Count; i++)
        {
            _pCast._syncSkills[i] = _sProfile._skillStructs[i];
        }
    }

    [ServerCallback]
    void Assign_PlayerInventory(PlayerInventory _pInventory, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;
        
        // Inventory Slots then items.
        _pInventory._currentCurrency = _message._currency;
        // The slot limit comes from the game's stat logic, not from the client's profile.
        _pInventory._maxInventoryStruct = GameManager._current._statLogics._maxInventorySlotStruct;
        // Items are appended to _syncInventory in profile order, and each keeps its own
        // _slotNumber, equipped flag and alt-weapon flag.
        for (int i = 0; i < _message._inventoryProfile.Length; i++)
        {
            ItemData[] _inventory = _message._inventoryProfile;
            
            ItemStruct _itemStruct = new ItemStruct
            {
                _itemName = _inventory[i]._itemName,
                _quantity = _inventory[i]._quantity,
                _maxQuantity = _inventory[i]._maxQuantity,
                _isEquipped = _inventory[i]._isEquipped,
                _isAltWeapon = _inventory[i]._isAltWeapon,
                _slotNumber = _inventory[i]._slotNumber,
                _statStruct = _inventory[i]._statStruct,
                _modifierIndex = _inventory[i]._modifierIndex
            };
            
            _pInventory._syncInventory.Add(_itemStruct);
        }
    }

    [ServerCallback]
    void Assign_PlayerVisual(PlayerVisual _pVisual, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;
        
        PlayerAppearance_Profile _profile = _message._appearanceProfile;
        // Copies the profile into a flat struct. The nested skin, hair and misc color profiles
        // each become separate hue, brightness, contrast and saturation fields, and each _setX
        // cosmetic maps to an _xID field.
        PlayerAppearanceStruct _appearanceStruct = new PlayerAppearanceStruct
        {
            // Player Race.
            _setRaceTag = _profile._setRaceTag,
            
            // Limb Weights.
            _armWeight = _profile._armWeight,
            _bellyWeight = _profile._bellyWeight,

            // Skin Colors.
            _bodyColorBrightness = _profile._setSkinColorProfile._brightness,
            _bodyColorContrast = _profile._setSkinColorProfile._contrast,
            _bodyColorHue = _profile._setSkinColorProfile._hue,
            _bodyColorSaturation = _profile._setSkinColorProfile._saturation,
            
            // Dyes.
            _helmDyeIndex = _profile._helmDyeIndex,
            _chestDyeIndex = _profile._chestDyeIndex,
            _capeDyeIndex = _profile._capeDyeIndex,
            _legsDyeIndex = _profile._legsDyeIndex,
            
            // Chest
            _boobWeight = _profile._boobWeight,
            _bottomWeight = _profile._bottomWeight,
            _displayBoobs = _profile._displayBoobs,
            
            // Ear cosmetics.
            _earID = _profile._setEar,

            // Eye cosmetics.
            _eyeID = _profile._setEye,
            
            // Hair Style.
            _hairStyleHue = _profile._hairColorProfile._hue,
            _hairStyleBrightness = _profile._hairColorProfile._brightness,
            _hairStyleContrast = _profile._hairColorProfile._contrast,
            _hairStyleSaturation = _profile._hairColorProfile._saturation,
            _hairIsBodyColor = _profile._hairIsBodyColor,
            _hairStyleID = _profile._setHairStyle,

            // Head width.
            _headWidth = _profile._headWidth,

            // Height.
            _heightWeight = _profile._heightWeight,

            // Misc cosmetics.
            _miscHue = _profile._miscColorProfile._hue,
            _miscBrightness = _profile._miscColorProfile._brightness,
            _miscContrast = _profile._miscColorProfile._contrast,
            _miscSaturation = _profile._miscColorProfile._saturation,
            _miscID = _profile._setMisc,

            // Mouth cosmetics.
            _mouthID = _profile._setMouth,

            // MUzzle Weight.
            _muzzleWeight = _profile._muzzleWeight,
            
            // Tail cosmetics.
            _tailID = _profile._setTail,

            // Body texture.
            _textureID = _profile._setTexture,

            // Torso weight.
            _torsoWeight = _profile._torsoWeight,

            // Voice pitch.
            _voicePitch = _profile._voicePitch,

            // Width weight.
            _widthWeight = _profile._widthWeight,

            // Hide Helm.
            _hideHelm = _profile._hideHelm,

            // Hide cape.
            _hideCape = _profile._hideCape
        };

        _pVisual._playerAppearanceStruct = _appearanceStruct;
        
        // Voice pitch is written twice: once in the appearance struct above and once directly onto
        // the PlayerSound component.
        PlayerSound _pSound = _pVisual.GetComponent<PlayerSound>();
        _pSound._voicePitch = _profile._voicePitch;
    }
}

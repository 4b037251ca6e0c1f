using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelectManager : MonoBehaviour
{
    private MainMenuManager _mainMenuManager;

    [SerializeField]
    private Transform _baseCamTransform = null;
    public Transform _mainCamTransform = null;

    [SerializeField]
    private Vector3 _defaultCameraRotation = Vector3.zero;
    public Vector3 _defaultCameraPosition = Vector3.zero;
    [SerializeField]
    private float _cameraSensitivity = 12.25f;

    private bool _loadCameraEffect = false;

    // Each character entry in the character select screen.
    [Header("Character Select Manager")]
    [SerializeField]
    private GameObject _characterSelectPrefab = null;
    [SerializeField]
    private Transform _characterSelectListContent = null; // Parent transform for each entry.

    [Header("UI")]
    [SerializeField]
    private GameObject _characterSelectCanvasObject = null;
    [SerializeField]
    private Button _characterCreateButton = null, _characterDeleteButton = null, _characterDeleteConfirmButton = null, _enterGameButton = null, _returnButton = null;
    [SerializeField]
    private Text _gameModeTypeHeader = null; // Displays what the selection is for.

    [Header("Character Delete Prompt")]
    [SerializeField]
    private InputField _characterDeleteConfirmInput = null; // Needs the player to type their character name exactly.

    private bool _deleteCharacterPrompt = false;

    [Header("Audio")]
    [SerializeField]
    private AudioSource _musicAsrc = null; // Menu background music.

    private List<CharacterSelectListDataEntry> _characterSelectEntries = new List<CharacterSelectListDataEntry>(); // Cached character select entries.

    private bool _isSendingCharacterFile = false; // Is the manager currently sending the selected character file data to the local host?

    void Awake()
    {
        // Needs a MainMenuManager on the same GameObject. Every per-frame handler reads its state.
        _mainMenuManager = this.GetComponent<MainMenuManager>();
    }

    void Update()
    {
        if (this._isSendingCharacterFile)
        {
            // The fade closes a share of the remaining volume each frame, so the volume nears zero
            // without reaching it. At 60 fps and volume 1, one frame leaves about 0.942.
            this._musicAsrc.volume = Mathf.Lerp(this._musicAsrc.volume, 0, 3.5f * Time.deltaTime);
        }

        this.Handle_CameraControl();
        this.Handle_CharacterSelectControl();
        this.Handle_HeaderText();
    }

    // Displays the type of join that the player has selected for this server.
    private void Handle_HeaderText()
    {
        switch(this._mainMenuManager._networkInitCondition)
        {
            case NetworkInitCondition.Singleplayer:
                {
                    this._gameModeTypeHeader.text = "Singleplayer";
                    break;
                }
            case NetworkInitCondition.Host_Multiplayer:
                {
                    this._gameModeTypeHeader.text = "Host Game";
                    break;
                }
            case NetworkInitCondition.Join_Multiplayer:
                {
                    this._gameModeTypeHeader.text = "Join Game";
                    break;
                }

            // Any other condition leaves the previous header text unchanged.
            default:
                {
                    break;
                }
        }
    }

    // Resets the camera pitch & yaw.
    public void Reset_CameraRotation()
    {
        this._baseCamTransform.eulerAngles = this._defaultCameraRotation;
        this._mainCamTransform.localPosition = this._defaultCameraPosition;
    }

    private void Handle_CameraControl()
    {
        if (this._mainMenuManager._mainMenuCondition == MainMenuCondition.In_Game) // If in-game, don't do anything camera-related!
        {
            return;
        }

        // Camera control runs only in character select or character creation.
        if(this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect && MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation) // If both menus are false, don't do anything camera related!
        {
            return;
        }

        InputControlManager _inputControlManager = InputControlManager.current;
        float horiz = _inputControlManager.altHoriz_input;

        if(this._loadCameraEffect) // If the character select screen is confirmed, play a small flourish!
        {
            // This runs before the UI check below, so the flourish keeps turning even while a UI
            // element is selected. At 60 fps each frame closes about 6% of the remaining angle
            // (3.65 / 60).
            this._baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Lerp(this._baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation, Quaternion.Euler(new Vector3(-80.12f, 180, 0)), 3.65f * Time.deltaTime);
        }

        // Returning here leaves the cursor lock and visibility as they were last set.
        if (EventSystem.current.currentSelectedGameObject != null) // If the player's trying to use UI, don't do anything!
        {
            return;
        }

        // The player wants to look around while holding down Right Click like in the actual game! :)
        if (Input.GetKey(KeyCode.Mouse1))
        {
            // The rotation is per frame, not scaled by deltaTime. For example, horiz 0.5 with
            // sensitivity 12.25 turns the yaw by 6.125 degrees each frame.
            this._baseCamTransform.Rotate(new Vector3(0f, horiz * this._cameraSensitivity, 0f));

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }

    // Controls all the buttons available for interaction. I apologize if this looks gross.
    private void Handle_CharacterSelectControl()
    {
        if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect || this._isSendingCharacterFile) // Not in the character select window? Do not run!
        {
            return;
        }

        this.Logic_CharacterSelectButtons();
    }

    // Locks or unlocks the character select buttons depending on the delete prompt and the selected slot.
    private void Logic_CharacterSelectButtons()
    {
        // This runs every frame in character select, so any interactable state set elsewhere gets
        // overwritten here.
        if (this._deleteCharacterPrompt)
        {
            this._characterCreateButton.interactable = false;
            this._characterDeleteButton.interactable = false;
            this._enterGameButton.interactable = false;
            this._returnButton.interactable = false;

            // Disabling every entry keeps the selected file from changing while the prompt is
            // open.
            for (int i = 0; i < this._characterSelectEntries.Count; i++)
            {
                if (this._characterSelectEntries[i]._characterFileSelectButton.interactable)
                {
                    this._characterSelectEntries[i]._characterFileSelectButton.interactable = false;
                }
            }

            // Only allow deletion once the typed name matches the character's name.
            this._characterDeleteConfirmButton.interactable = this._characterDeleteConfirmInput.text == ProfileDataManager._current._characterFile._nickName;
        }

        else
        {
            this._returnButton.interactable = true;

            for (int i = 0; i < this._characterSelectEntries.Count; i++)
            {
                if (!this._characterSelectEntries[i]._characterFileSelectButton.interactable)
                {
                    this._characterSelectEntries[i]._characterFileSelectButton.interactable = true;
                }
            }

            // Cleared every frame outside the prompt, so a reopened prompt always starts empty.
            this._characterDeleteConfirmInput.text = string.Empty;

            // Create is only for an empty slot; delete and enter need a filled one.
            this._characterCreateButton.interactable = ProfileDataManager._current._characterFile._isEmptySlot;
            this._characterDeleteButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
            this._enterGameButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
        }
    }

    // Displays the active character appearance in the character select screen.
    public void Apply_CharacterSelectDisplay()
    {
        if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect)
        {
            return;
        }

        // Store these for cleaner code.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        // Needs a CharacterCreationManager on the same GameObject.
        CharacterCreationManager _ccm = this.GetComponent<CharacterCreationManager>();

        // Deactivate all of the character creation models, then activate only the active race.
        for (int i = 0; i < _ccm._raceDisplayModels.Length; i++)
        {
            _ccm._raceDisplayModels[i].gameObject.SetActive(false);
        }

        // The race index is also used to pick the display model, so _raceDisplayModels must follow
        // the same order as _scriptablePlayerRaces and be at least as long. If no race name
        // matches, every model stays hidden.
        for (int i = 0; i < _ccm._scriptablePlayerRaces.Length; i++)
        {
            // If this index's name is the same as the current selected race name, apply the model control logic.
            if (_pdm._characterFile._appearanceProfile._setRaceTag == _ccm._scriptablePlayerRaces[i]._raceName)
            {
                _ccm._raceDisplayModels[i].gameObject.SetActive(true);
                Display_CharacterRaceLogic(_ccm._raceDisplayModels[i], _ccm._raceDisplayModels[i].GetComponent<RaceModelEquipDisplay>());
            }
        }

        // Applies the stored appearance and equipment to the given race model.
        void Display_CharacterRaceLogic(PlayerRaceModel _setRaceModel, RaceModelEquipDisplay _setRaceModelED)
        {
            // Cleared before applying so the model is treated as a select-screen display, not a
            // creation display.
            _setRaceModel._isCharacterCreationDisplay = false;

            Apply_BodyProportions();
            Apply_Colors();
            Apply_Features();
            Apply_EquipmentDisplay();

            // Runs after all fields are set so the model is built from the new values.
            _setRaceModel.Apply_CharacterDisplay();

            _ccm._characterRefreshEffect.Play();
            // Stop before Play restarts the sound from its start if it is still playing.
            _ccm._characterRefreshSound.Stop();
            _ccm._characterRefreshSound.Play();

            void Apply_BodyProportions()
            {
                // Width goes on x and height on y; depth stays 1.
                _setRaceModel._armatureTransform.localScale = new Vector3(_pap._widthWeight, _pap._heightWeight, 1f);
                _setRaceModel._headBoneTransform.localScale = new Vector3(_pap._headWidth, 1f, 1f);

                _setRaceModel._muzzleWeight = _pap._muzzleWeight;
                _setRaceModel._bellyWeight = _pap._bellyWeight;
                _setRaceModel._bottomWeight = _pap._bottomWeight;
                _setRaceModel._torsoWeight = _pap._torsoWeight;
                _setRaceModel._armWeight = _pap._armWeight;
                _setRaceModel._boobWeight = _pap._boobWeight;
                _setRaceModel._displayBoobs = _pap._displayBoobs;

                // Clamp proportions if the player has limited them in the settings.
                if (SettingsManager._current._limitProportionsToggle.isOn)
                {
                    // Only the upper bound is capped. For example, a belly weight of 50 becomes
                    // 35, and a value of 20 is left as is.
                    if (_setRaceModel._bellyWeight > 35f)
                    {
                        _setRaceModel._bellyWeight = 35f;
                    }

                    if (_setRaceModel._boobWeight > 40f)
                    {
                        _setRaceModel._boobWeight = 40f;
                    }

                    if (_setRaceModel._bottomWeight > 40f)
                    {
                        _setRaceModel._bottomWeight = 40f;
                    }
                }
            }

            void Apply_Colors()
            {
                _setRaceModel._SetTextureIndex = _pap._setTexture;

                _setRaceModel._setSkinColorProfile._hue = _pap._setSkinColorProfile._hue;
                _setRaceModel._setSkinColorProfile._brightness = _pap._setSkinColorProfile._brightness;
                _setRaceModel._setSkinColorProfile._contrast = _pap._setSkinColorProfile._contrast;
                _setRaceModel._setSkinColorProfile._saturation = _pap._setSkinColorProfile._saturation;

                _setRaceModel._setHairColorProfile._hue = _pap._hairColorProfile._hue;
                _setRaceModel._setHairColorProfile._brightness = _pap._hairColorProfile._brightness;
                _setRaceModel._setHairColorProfile._contrast = _pap._hairColorProfile._contrast;
                _setRaceModel._setHairColorProfile._saturation = _pap._hairColorProfile._saturation;
                _setRaceModel._hairHueIsBodyHue = _pap._hairIsBodyColor;

                _setRaceModel._setMiscColorProfile._hue = _pap._miscColorProfile._hue;
                _setRaceModel._setMiscColorProfile._brightness = _pap._miscColorProfile._brightness;
                _setRaceModel._setMiscColorProfile._contrast = _pap._miscColorProfile._contrast;
                _setRaceModel._setMiscColorProfile._saturation = _pap._miscColorProfile._saturation;

                _setRaceModelED._helmDyeIndex = _pap._helmDyeIndex;
                _setRaceModelED._chestDyeIndex = _pap._chestDyeIndex;
                _setRaceModelED._legsDyeIndex = _pap._legsDyeIndex;
                _setRaceModelED._capeDyeIndex = _pap._capeDyeIndex;
            }

            void Apply_Features()
            {
                _setRaceModel._SetEarIndex = _pap._setEar;
                _setRaceModel._SetMiscIndex = _pap._setMisc;
                _setRaceModel._SetTailIndex = _pap._setTail;
                _setRaceModel._SetHairIndex = _pap._setHairStyle;
                _setRaceModel._SetEyeIndex = _pap._setEye;
                _setRaceModel._SetMouthIndex = _pap._setMouth;

                _setRaceModel.Reset_Expression();
            }

            void Apply_EquipmentDisplay()
            {
                // Old helm, chest, leggings and weapon displays are cleared first so pieces from a
                // previously shown character don't stay on the model. Capes are not removed here.
                _setRaceModelED.Remove_HelmDisplay();
                _setRaceModelED.Remove_ChestPieceDisplay();
                _setRaceModelED.Remove_LeggingsDisplay();
                _setRaceModelED.Remove_WeaponDisplay();

                for (int i = 0; i < _pdm._characterFile._inventoryProfile.Length; i++)
                {
                    if (!_pdm._characterFile._inventoryProfile[i]._isEquipped)
                    {
                        continue;
                    }

                    ScriptableItem _item = GameManager._current.LocateItem(_pdm._characterFile._inventoryProfile[i]._itemName);

                    if (!_item)
                    {
                        continue;
                    }

                    if (_item._isArmor)
                    {
                        ScriptableArmor _armor = (ScriptableArmor)_item;

                        // The exact type comparison means only ScriptableHelm itself is hidden,
                        // not types derived from it.
                        if (_pap._hideHelm && _armor.GetType() == typeof(ScriptableHelm))
                        {
                            continue;
                        }

                        _setRaceModelED.Apply_ArmorDisplay(_armor);
                    }

                    if (_item.GetType() == typeof(ScriptableWeapon))
                    {
                        // A weapon is shown only when its alt flag matches the character's
                        // alt-weapon state, so only one of the two weapon sets is displayed.
                        if (_pdm._characterFile._inventoryProfile[i]._isAltWeapon && _pdm._characterFile._isAltWeaponEquipped)
                        {
                            _setRaceModelED.Apply_WeaponDisplay((ScriptableWeapon)_item);
                        }

                        if (!_pdm._characterFile._inventoryProfile[i]._isAltWeapon && !_pdm._characterFile._isAltWeaponEquipped)
                        {
                            _setRaceModelED.Apply_WeaponDisplay((ScriptableWeapon)_item);
                        }
                    }
                }
            }
        }
    }

    // Prompts to delete the file of the active selected character.
    public void Init_DeleteCharacterPrompt(bool isTrue)
    {
        if(isTrue)
        {
            // The input field is only activated when the prompt opens. Closing it just clears the
            // flag.
            this._characterDeleteConfirmInput.ActivateInputField(); // Give the player control over the entered character name.
        }

        this._deleteCharacterPrompt = isTrue;
    }

    // Deletes the character of the active selected character.
    public void Init_DeleteCharacter()
    {
        // Deletes the active file, closes the prompt and redraws the model. The entry list is not
        // rebuilt here.
        ProfileDataManager._current.Delete_ProfileData();

        this._deleteCharacterPrompt = false;

        this.Apply_CharacterSelectDisplay();
    }

    // Adds each given character file to the character select menu.
    public void Initalize_CharacterFiles(CharacterFile[] _characterFiles)
    {
        // Entries are only appended, never replaced, so calling this twice without
        // Clear_SelectEntries adds a second set.
        if (_characterFiles.Length == 0)
        {
            return;
        }

        for (int i = 0; i < _characterFiles.Length; i++)
        {
            CharacterSelectListDataEntry _newEntry = this.Append_CharacterEntryToList(_characterFiles[i]);
            // The entry ID is the file's position in the given array.
            _newEntry._dataID = i;
        }
    }

    // Creates a new entry in the character select list for the given character file.
    private CharacterSelectListDataEntry Append_CharacterEntryToList(CharacterFile _characterFile)
    {
        GameObject _entryObject = Instantiate(this._characterSelectPrefab);
        // SetParent keeps the world transform, which changes the local scale to make up for the
        // parent's scale. The scale is reset to one afterwards.
        _entryObject.transform.SetParent(this._characterSelectListContent);
        _entryObject.transform.position = Vector3.zero;
        _entryObject.transform.localScale = Vector3.one;

        CharacterSelectListDataEntry _entry = _entryObject.GetComponent<CharacterSelectListDataEntry>();
        _entry._characterFileData = _characterFile;

        this._characterSelectEntries.Add(_entry);

        return _entry;
    }

    // Goes through each Character File Entry and deletes its entry.
    public void Clear_SelectEntries()
    {
        for (int i = 0; i < this._characterSelectEntries.Count; i++)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied right away.
            Destroy(this._characterSelectEntries[i].gameObject);
        }

        this._characterSelectEntries.Clear();
    }

    // Called when the player has selected their character.
    public void Select_CharacterFile()
    {
        // Once a client is running, a second selection is ignored.
        if (NetworkClient.active) // Prevent selecting twice in the same session.
        {
            return;
        }

        // Started before any network setup, so the buttons lock for 0.95 seconds in every join
        // mode.
        this.StartCoroutine(this.Refresh_EnterGameButton());

        switch (this._mainMenuManager._networkInitCondition)
        {
            case NetworkInitCondition.Singleplayer:
                {
                    this._mainMenuManager.Init_SingleplayerHost(); // Creates a single-player server.

                    // Waits 0.15 seconds so the host started on the line above has time to bring
                    // its local client up, since Send_CharacterFile returns without sending while
                    // NetworkClient.active is false.
                    base.Invoke(nameof(Send_CharacterFile), 0.15f);
                    break;
                }

            case NetworkInitCondition.Host_Multiplayer:
                {
                    this._mainMenuManager.Init_MultiplayerHost(); // Create's listen server.

                    base.Invoke(nameof(Send_CharacterFile), 0.15f);
                    break;
                }
            case NetworkInitCondition.Join_Multiplayer:
                {
                    // The join case schedules no send from here; it only enables the join server
                    // element.
                    this._mainMenuManager._joinServerElement.isEnabled = true;
                    break;
                }
        }

        // Hidden in every case, including join.
        this._characterSelectCanvasObject.SetActive(false);
    }

    // Disables the Enter Game button for a short moment after selection.
    private IEnumerator Refresh_EnterGameButton()
    {
        this._enterGameButton.interactable = false;
        this._returnButton.interactable = false;

        yield return new WaitForSeconds(0.95f);

        this._enterGameButton.interactable = true;
        this._returnButton.interactable = true;
    }

    // Begins the Coroutine to send the character file to the local server that was created.
    public void Send_CharacterFile()
    {
        // The flag keeps the file from being sent twice while a send is already in progress.
        if (!NetworkClient.active || this._isSendingCharacterFile) // Check if a cached character was previously selected and try not to, of course, send it more than once.
        {
            return;
        }

        // Set before the coroutine starts so a second call in the meantime returns at the guard.
        // While it is set, Update fades the music and the select buttons are left alone.
        this._isSendingCharacterFile = true; // Declare that the manager is sending the character data.

        this.StartCoroutine(this.Process_SendCharacterFile());
    }

    // Sends the client's selected character file to the server. A short delay is needed to not cause any errors.
    // Host still uses this so the host (you!) can still join. :3 <3
    private IEnumerator Process_SendCharacterFile()
    {
        if (!NetworkClient.isConnected)
        {
            // The flag is cleared so a later Send_CharacterFile call can try again.
            this._isSendingCharacterFile = false; // Nothing was sent.
            yield break;
        }

        this._loadCameraEffect = true;

        yield return new WaitForSeconds(1.6f);

        // The menu switches to In_Game before the file is sent, which also makes
        // Handle_CameraControl return early and ends the camera flourish after its 1.6 second run.
        this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.In_Game);

        AtlyssNetworkManager._current._profileDataSender.Client_SendCharacterFileData();

        // The sending flag stays set for 0.85 seconds after the send, 2.45 seconds in all, so the
        // music fade and the button lockout last that long.
        yield return new WaitForSeconds(0.85f); // AWait for the character data to be processed before allowing the player to send... again.

        this._isSendingCharacterFile = false;
    }

    public void Init_DisconnectClient()
    {
        if(NetworkServer.active)
        {
            // Server and client both active means this is a host, so the whole host is stopped.
            // The client disconnect below runs in every case.
            if(NetworkClient.isConnected) // If the Client and Host both exist, that means the player is hosting a game and wants to return to main menu!
            {
                AtlyssNetworkManager._current.StopHost();
            }
        }

        NetworkClient.Disconnect();

        this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.MainMenu);
    }
}

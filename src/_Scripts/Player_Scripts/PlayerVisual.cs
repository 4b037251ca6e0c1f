/*
 * Builds the visible character model of one networked player, keeps it matched to synced
 * appearance data, and drives its animation and effects through Mirror. Once the SyncVar
 * appearance struct carries a race tag, a coroutine spawns that race's model under the container
 * and wires its components. Apply_NetworkedCharacterDisplay then copies every appearance field and
 * equipped item onto the model, and the SyncVar hook repeats that copy on each later change.
 * Animation cross-fades go through Send_CrossFadeAnim, which relays them by Command or ClientRpc
 * and plays them locally, possibly after a latency delay. Each frame, Update sets animator
 * parameters, runs water ripple effects and hides or shows peer models per scene, using the
 * model's render layer as its visibility state.
 */
using System.Collections; 
using System.Collections.Generic; 
using Mirror; 
using UnityEngine.Rendering;
using UnityEngine;

public class PlayerVisual: NetworkBehaviour
{
    private Player _player;
    private PlayerMove _pMove;
    private PlayerSound _pSound;
    private PlayerEquipment _pEquip;
    private PlayerCombat _pCombat;
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Runs when the synced struct changes, so a change to any single field, such as _hideHelm,
    /// reapplies the whole display. It does nothing until the model exists, because
    /// Apply_NetworkedCharacterDisplay returns early without a race model.
    /// </summary>
    private void OnAppearanceStructChange(PlayerAppearanceStruct _old, PlayerAppearanceStruct _new)
    {
        Apply_NetworkedCharacterDisplay();
    }

    /// <summary>
    /// The whole appearance travels as one struct in one SyncVar. Changing a field means
    /// reassigning the whole struct, as Cmd_HideHelmDisplay does, so that Mirror sees the change
    /// and the hook runs.
    /// </summary>
    [Header("Player Visual Parameters")] 
    [SyncVar (hook = nameof(OnAppearanceStructChange))] public PlayerAppearanceStruct _playerAppearanceStruct; 
    [Header("Player Model")]
    [SerializeField] private Transform _raceModelContainer = null; 
    /// <summary>
    /// Emit_RenderDisplay rewrites the layer of this object's hierarchy, and Handle_PeerCullDisplay
    /// reads that layer back as the model's current hidden or shown state. Update also eases its
    /// local rotation back to identity unless _preventRotationLerp is set.
    /// </summary>
    public RotateObject _raceModelRotater = null;
    public bool _preventRotationLerp = false;
    public GameObject _raceModelObject = null;
    public PlayerRaceModel _playerRaceModel = null;
    public RaceModelEquipDisplay _raceModelED = null;
    public RenderModify _raceModelRenderMod = null;
    /// <summary>
    /// The local player's camera uses this as its offset; Locate_RaceTag keeps only the height.
    /// </summary>
    public Vector3 _headPos = new Vector3(0f, 0f, 0f);

    [Header("Player Animator")] 
    public Animator _visualAnimator = null;
    [HideInInspector] public bool _isIdleAnim = true;
    [SyncVar] public float _movementAnimSpeedMod = 0f;
    /// <summary>
    /// Scales the speed ratio into the animator's movement speed: moving at exactly the base speed
    /// with the default 0.04 gives 0.04, before the race multiplier is applied.
    /// </summary>
    public float _animSpeedModify = 0.04f;

    [Header("Effects")] 
    public LerpScale _blockOrbEffect = null;  
    [SerializeField] private ParticleSystem _teleportEffect = null; 
    public ParticleSystem _doubleJumpRingEffect = null;
    public ParticleSystem _blockShatterEffect = null;
    public ParticleSystem _dashEffect = null;
    public ParticleSystem _levelupEffect = null;
    public ParticleSystem _hurtCloudEffect = null;
    public ParticleSystem _knockbackCloudEffect = null;
    public ParticleSystem _waterEnterEffect = null;
    public ParticleSystem _waterExitEffect = null;
    public ParticleSystem _waterRippleEffect = null;
    public ParticleSystem _waterRippleEffectFoot = null;
    public ParticleSystem[] _footStepEffects = null;
    public ParticleSystem _landEffect = null;
    /// <summary>
    /// This is the length of the downward water ray in Update. With the default 3.5, the body ray
    /// covers 6 to 9.5 units above the player's pivot, and the foot sphere cast covers 3.5 units
    /// down to about the pivot.
    /// </summary>
    public float _wateRippleDetector = 3.5f;
    public float _wateRippleFootDetector = 3.5f;
    
    [Header("Attribute Effects")] 
    public ParticleSystem[] _attributeEffects;
    public ParticleSystem _attributeCircleEffect = null;

    /// <summary>
    /// Caches sibling components on this GameObject. The spawn coroutine and Update use _pSound,
    /// _pEquip, _pCombat and _pMove without null checks, so these components must be on the same
    /// object.
    /// </summary>
    void Awake()
    {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>(); 
        _pSound = GetComponent<PlayerSound>(); 
        _pEquip = GetComponent<PlayerEquipment>(); 
        _pCombat = GetComponent<PlayerCombat>(); 
    } 
    void Start()
    {
        // If a model is already assigned before Start, runtime spawning is skipped entirely.
        if(!_raceModelObject)
        {
            Init_CheckRaceTag(); 
        }
    }

    void Init_CheckRaceTag() => StartCoroutine(Locate_RaceTag());
   
    /// <summary>
    /// Waits at least one frame, then checks once per frame until the synced race tag is filled in,
    /// because on a client the SyncVar value can arrive after Start.
    /// </summary>
    IEnumerator Locate_RaceTag()
    {
        // The subject of my karmic punishment: Doing a character model check 
        // based off a networked tag. 
        // Furthermore, all of these routines are to setup a few object references
        // based off a SyncVar PlayerAppearanceStruct. 
        do { yield return null; } while(_playerAppearanceStruct._setRaceTag == string.Empty);  
        // Another path may have assigned a model during the wait; stopping here avoids spawning a
        // second copy.
        if(_raceModelObject) { yield break; }  
        ScriptablePlayerRace _findRace = GameManager._current.LocateRace(_playerAppearanceStruct._setRaceTag);  
        // An unknown tag ends the routine silently and leaves _playerRaceModel null, so every
        // method guarded on it stays a no-op.
        if (!_findRace) { yield break; } 
        _raceModelObject = Instantiate(_findRace._raceModel);  
        // The model is parented first, so the zero localPosition below puts it at the container's
        // origin; its world rotation is matched to the player's.
        _raceModelObject.transform.SetParent(_raceModelContainer); 
        _raceModelRenderMod = _raceModelObject.GetComponentInChildren<RenderModify>(); 
        _visualAnimator = _raceModelObject.GetComponentInChildren<Animator>();
        _playerRaceModel = _raceModelObject.GetComponent<PlayerRaceModel>(); 
        _raceModelED = _raceModelObject.GetComponent<RaceModelEquipDisplay>(); 
        _raceModelObject.transform.localPosition = Vector3.zero; 
        _raceModelObject.transform.rotation = transform.rotation; 
        // All equipment visuals are removed here, so that the final
        // Apply_NetworkedCharacterDisplay adds back exactly what _pEquip holds.
        _raceModelED.Remove_ChestPieceDisplay();
        _raceModelED.Remove_HelmDisplay(); 
        _raceModelED.Remove_LeggingsDisplay();
        _raceModelED.Remove_WeaponDisplay(); 
        // The model's animation manager gets references back to this player's components and to
        // this visual.
        PlayerModelAnimManager _pAnimManager = _playerRaceModel.GetComponentInChildren<PlayerModelAnimManager>();
        _pAnimManager._player = GetComponent<Player>(); 
        _pAnimManager._pCombat = GetComponent<PlayerCombat>(); 
        _pAnimManager._pSound = GetComponent<PlayerSound>(); 
        _pAnimManager._pVisual = this; 
        // The model starts on the cull layer and plays the teleport effect. Handle_PeerCullDisplay
        // later moves it to Default once this player shares the main player's scene.
        RenderPlayerModel(false); 
        _pSound.ReCache_AudioSources(); 
        // The head bone is read only after this 0.45 s wait, and only by the local player.
        yield return new WaitForSeconds(0.45f);  
        if(isLocalPlayer)
        {
            // Only the bone's world height is kept, plus 0.45. A head bone at (12, 1.6, -3) gives
            // a camera offset of (0, 2.05, 0).
            _headPos = _playerRaceModel._headBoneTransform.position; 
            _headPos.x = 0f; 
            _headPos.z = 0f; 
            _headPos.y += 0.45f; 
            CameraFunction._current.positionAdjust = _headPos; 
        }
        // This final apply picks up appearance changes that arrived while the model did not yet
        // exist, when the hook returned early.
        Apply_NetworkedCharacterDisplay(); 
    }  
    void Update()
    {
        Iterate_AnimationCondition(); 
        Handle_PeerCullDisplay();
        // Both water queries use this object's own physics scene, so players in separate scenes
        // test against their own water.
        PhysicsScene _pScene = gameObject.scene.GetPhysicsScene(); 
        // The body ripple needs both a Water-layer hit and PlayerWater reporting that the player
        // is in water. The foot ripple below uses the opposite in-water condition.
        if(_pScene.Raycast(origin: transform.position + Vector3.up * 9.5f, Vector3.down, out RaycastHit _hit, _wateRippleDetector, LayerMask.GetMask("Water"), QueryTriggerInteraction.UseGlobal) 
            && GetComponentInChildren<PlayerWater>()._isInWater) 
        {
            // The ripple follows the hit point every frame. Play is called only when the effect is
            // not already emitting, so it is not restarted each frame.
            _waterRippleEffect.transform.position = _hit.point;  
            if(!_waterRippleEffect.isEmitting) 
            { 
                _waterRippleEffect.Play();
            }
        }
        else
        {
            _waterRippleEffect.Stop();
        }
        Vector3 _footOrigin = transform.position; 
        _footOrigin.y = transform.position.y + 3.5f; 
        // A sphere of radius 0.3 is cast from 3.5 units above the pivot, so shallow water at foot
        // height can be detected even when the player is not counted as in water.
        if(_pScene.SphereCast(origin: _footOrigin, 0.3f, Vector3.down, out RaycastHit _spHit, _wateRippleFootDetector, LayerMask.GetMask("Water"), QueryTriggerInteraction.UseGlobal)
            && !GetComponentInChildren<PlayerWater>()._isInWater)
        {
            _waterRippleEffectFoot.transform.position = _spHit.point;  
            if(!_waterRippleEffectFoot.isEmitting) 
            { 
                _waterRippleEffectFoot.Play();
            }
        }
        else 
        { 
            if(_waterRippleEffectFoot.isEmitting) { _waterRippleEffectFoot.Stop(); }
        }  
    } 
    void Handle_PeerCullDisplay() 
    {
        // We prevent this from overwriting other players 
        // when doing mainPlayer checks as that will result in issues when mirror
        // spawns a player in a new scene. 
        // We hide all players who are physically and logically not in the same scene 
        // and show players/untags Cull Object Render if they are in the same scene and layer.
        // If your client has no mainplayer reference, don't do anything. 
        if(!Player._mainPlayer) { return; } 
        // If this peer player is not in a game session, don't do anything. 
        if(_player._currentGameCondition != GameCondition.In_Game) { return; } 
        if(!Player._mainPlayer && _raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Default"))
        {
            Emit_RenderDisplay(true); 
            _teleportEffect.Play(); 
        }
        else 
        { 
            // This is a seperate physics scene seperating let's say Dungeon Instance physics 
            // from Host World physics. If a Peer player is in a seperate physics representation than your player, do the following.   
            if(gameObject.scene != Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer != 
            LayerMask.NameToLayer("Cull Object Render"))
            {
                // A peer in another scene that is still on a visible layer plays the teleport
                // effect and sound, then moves to the cull layer. Because of the layer check, this
                // happens once per transition rather than every frame.
                _teleportEffect.Play(); 
                _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, volumeScale: 1.05f);  
                Emit_RenderDisplay(false); 
            }
            if(gameObject.scene == Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer == 
            LayerMask.NameToLayer("Cull Object Render"))
            {
                // This is the reverse transition: the peer is back in the main player's scene but
                // still culled. The sound plays only if the audio source is enabled.
                _teleportEffect.Play(); 
              if(_pSound._aSrcGeneral.enabled)
                { 
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, volumeScale: 1.05f);
                }  
                Emit_RenderDisplay(true); 
            }
        }   
    }  

    [ContextMenu("Apply_Display(Debug)")]
    public void Apply_NetworkedCharacterDisplay() 
    { 
        // Until the race model exists there is nothing to write to; Locate_RaceTag calls this
        // again after spawning.
        if(!_playerRaceModel) { return; } 
        _playerRaceModel._SetTextureIndex = _playerAppearanceStruct._textureID; 
        _playerRaceModel._displayBoobs = _playerAppearanceStruct._displayBoobs; 
        _playerRaceModel._headBoneTransform.localScale = new Vector3(_playerAppearanceStruct._headWidth, 1f, 1f); 
        _playerRaceModel._armatureTransform.localScale = new Vector3(_playerAppearanceStruct._widthWeight, 
        _playerAppearanceStruct._heightWeight, 1f); 
        // The cap uses this client's own settings toggle and changes only the displayed value.
        // With the toggle on, a synced belly weight of 50 shows as 35 while the SyncVar keeps 50,
        // so different clients can show different proportions.
        if(SettingsManager._current._limitProportionsToggle.isOn) 
        {
            _playerRaceModel._bellyWeight = Mathf.Min(_playerAppearanceStruct._bellyWeight, 35f);
            _playerRaceModel._boobWeight = Mathf.Min(_playerAppearanceStruct._boobWeight, 40f);
            _playerRaceModel._bottomWeight = Mathf.Min(_playerAppearanceStruct._bottomWeight, 40f);
        }
        else 
        {
            _playerRaceModel._bellyWeight = _playerAppearanceStruct._bellyWeight; 
            _playerRaceModel._boobWeight = _playerAppearanceStruct._boobWeight; 
            _playerRaceModel._bottomWeight = _playerAppearanceStruct._bottomWeight;
        }
        _playerRaceModel._torsoWeight = _playerAppearanceStruct._torsoWeight; 
        _playerRaceModel._muzzleWeight = _playerAppearanceStruct._muzzleWeight; 
        _playerRaceModel._armWeight = _playerAppearanceStruct._armWeight;
        _playerRaceModel._SetEarIndex = _playerAppearanceStruct._earID; 
        _playerRaceModel._SetHairIndex = _playerAppearanceStruct._hairStyleID; 
        _playerRaceModel._SetMiscIndex = _playerAppearanceStruct._miscID; 
        _playerRaceModel._SetEyeIndex = _playerAppearanceStruct._eyeID; 
        _playerRaceModel._SetMouthIndex = _playerAppearanceStruct._mouthID; 
        _playerRaceModel._SetTailIndex = _playerAppearanceStruct._tailID;  
        ColorAdjustShader_Profile _setSkinColorSettings = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._bodyColorHue, _brightness = _playerAppearanceStruct._bodyColorBrightness, _contrast = _playerAppearanceStruct._bodyColorContrast, _saturation = _playerAppearanceStruct._bodyColorSaturation };
        ColorAdjustShader_Profile _setHairColorSettings = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._hairStyleHue, _brightness = _playerAppearanceStruct._hairStyleBrightness, _contrast = _playerAppearanceStruct._hairStyleContrast, _saturation = _playerAppearanceStruct._hairStyleSaturation };
        ColorAdjustShader_Profile _setMiscColorSettings = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._miscHue, _brightness = _playerAppearanceStruct._miscBrightness, _contrast = _playerAppearanceStruct._miscContrast, _saturation = _playerAppearanceStruct._miscSaturation }; 
        _playerRaceModel._setSkinColorProfile = _setSkinColorSettings; 
        _playerRaceModel._setHairColorProfile = _setHairColorSettings; 
        _playerRaceModel._setMiscColorProfile = _setMiscColorSettings; 
        _playerRaceModel._hairHueIsBodyHue = _playerAppearanceStruct._hairIsBodyColor; 
        _raceModelED._helmDyeIndex = _playerAppearanceStruct._helmDyeIndex; 
        _raceModelED._chestDyeIndex = _playerAppearanceStruct._chestDyeIndex; 
        _raceModelED._legsDyeIndex = _playerAppearanceStruct._legsDyeIndex; 
        _raceModelED._capeDyeIndex = _playerAppearanceStruct._capeDyeIndex; 
        _raceModelED._hideHelmVisual = _playerAppearanceStruct._hideHelm; 
        _raceModelED._hideCapeVisual = _playerAppearanceStruct._hideCape; 
        // Called after every field is set, so the model rebuilds from a complete set of values.
        _playerRaceModel.Apply_CharacterDisplay(); 
        // Empty slots are skipped and each armor piece is applied. Weapons match only on the exact
        // ScriptableWeapon type, and only the weapon whose alt flag matches the current alt-weapon
        // mode is displayed.
        for(int i = 0; i < _pEquip._equips.Length; i++)
        { 
            if(_pEquip._equips[i]._scriptableEquip != null) 
            {
                if(_pEquip._equips[i]._scriptableEquip._isArmor)
                {
                    ScriptableArmor _armor = (ScriptableArmor)_pEquip._equips[i]._scriptableEquip; 
                    _raceModelED.Apply_ArmorDisplay(_armor); 
                }
                if(_pEquip._equips[i]._scriptableEquip.GetType() == typeof(ScriptableWeapon))
                {
                    if(_pCombat._isUsingAltWeapon && _pEquip._equips[i]._heldItem._isAltWeapon) 
                    {
                        ScriptableWeapon _sw = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip; 
                        _raceModelED.Apply_WeaponDisplay(_sw);
                    }
                    if(!_pCombat._isUsingAltWeapon && !_pEquip._equips[i]._heldItem._isAltWeapon)
                    {
                        ScriptableWeapon _sw = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip; 
                        _raceModelED.Apply_WeaponDisplay(_sw);
                    }
                }
            }  
        }
        // Called last, after the body parts and equipment may have changed.
        _raceModelRenderMod.FindRenders();  
    }  
    
    /// <summary>
    /// _index must fall within _footStepEffects; there is no bounds check.
    /// </summary>
    public void Play_FootstepEffect(int _index) => _footStepEffects[_index].Play(); 
    /// <summary>
    /// On a pure client, only the owner sends the Command. On the server or host, an Rpc goes to
    /// the other clients. In every case the caller also plays the animation locally, either
    /// immediately or after a latency delay.
    /// </summary>
    public void Send_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer, LatencyCheck _latencyCheck)
    {
        if(isClientOnly && isLocalPlayer) { Cmd_CrossFadeAnim(_animName, _animFadeTime, _animLayer); }  
        if(isServer) { Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer); } 
        if(_latencyCheck == LatencyCheck.REF_LATENCY) 
        {
            // The loop does not break, so the last matching range wins. With a latency of 120 and
            // ranges (0,100)→0 and (100,200)→0.1, the animation waits 0.1 s; if nothing matches,
            // or the value is 0 or less, it plays at once.
            LatencyBuffers[] _latBuffers = GameManager._current._latencyBuffers; 
            float _latBase = 0f; 
            for(int i = 0; i < _latBuffers.Length; i++) 
            {
                if(_player._latency >= _latBuffers[i]._latencyThreshold.x && _player._latency <= _latBuffers[i]._latencyThreshold.y) 
                {
                    _latBase = _latBuffers[i]._bufferValue;
                }
            } 
            if(_latBase <= 0f) { Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer); } 
            else { StartCoroutine(Emit_AnimTime(_animName, _animFadeTime, _animLayer, _time: _latBase)); }
        }
        else { Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer); }
    }
    /// <summary>
    /// Plays the same cross-fade after the buffered delay.
    /// </summary>
    IEnumerator Emit_AnimTime(string _animName, float _animFadeTime, int _animLayer, float _time)
    {
        yield return new WaitForSeconds(_time); 
        Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    } 
    /// <summary>
    /// The layer callback runs before CrossFade, so its parameter and trigger changes are set in
    /// the same call.
    /// </summary>
    public void Local_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) 
    {
        if(!_visualAnimator) { return; } 
        // When cross fading an animation we do not directly modulate the animation callback, rather
        // we handle SFX, VFX, states etc. etc. based off a string check in this method.
        Iterate_AnimationCallback(_animName, _animLayer);  
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer); 
    }  
    /// <summary>
    /// Runs on the server: it plays the animation on the server's animator, then relays it to the
    /// other clients. The owner is excluded from the Rpc because it already played locally.
    /// </summary>
    [Command] void Cmd_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) 
    {
        if(!_visualAnimator) { return; } 
        Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer); 
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer); 
    }  
    [ClientRpc(includeOwner = false)] 
    void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if(!_visualAnimator) { return; } 
        Iterate_AnimationCallback(_animName, _animLayer);
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer); 
    } 
    /// <summary>
    /// Maps the animator layer index to side effects: parameters, resets of other layers and
    /// sounds. Layers not listed here get no side effects.
    /// </summary>
    void Iterate_AnimationCallback(string _animName, int _animLayer)
    {
        switch(_animLayer)
        {
            case 0: // Action Layer 
                // On layer 0, any state other than "Idle" counts as movement, and only "Alt_Move"
                // sets the alt-movement flag.
                _visualAnimator.SetBool("_inMovement", _animName != "Idle"); 
                _visualAnimator.SetBool("_inAltMovement", _animName == "Alt_Move"); 
                break; 
            case 1: // Attack Layer (Full Mask) 
            if(_animName == "hurt_big") { _pSound._aSrcGeneral.PlayOneShot(_pSound._knockbackSlapSfx, 0.25f); } 
                break;  
            case 2: // Attack Layer 2 (Hold Layer) 
                // Only the server can broadcast the reset; every peer still fires the idle reset
                // trigger locally.
                if(_animName != "Hold_None" && isServer) { Rpc_AltMovementBool(false); }
                if(_animName != "Hold_None") { _visualAnimator.SetTrigger("_resetIdle2Anim"); }  
                break;  
            case 3:  // Attack Layer 3 (End Layer) 
                if(isServer) { Rpc_AltMovementBool(false); } 
                // Reset Layer 5
                _visualAnimator.CrossFade("Empty", 0f, 9);  
                // Reset Layer 6 
                _visualAnimator.SetTrigger("_resetIdle2Anim");
                break; 
            case 6: // Attach Layer 8: Held Items. No functional code for idle state. 
                break; 
            case 7: // FullMask Action Layer. 
                _visualAnimator.SetTrigger("_resetIdle2Anim"); 
                break; 
            case 8: // Used for emote fullbody animations.  
                _visualAnimator.CrossFade("Idle", 0f, 0); 
                _visualAnimator.CrossFade("Empty", 0f, 3); 
                _visualAnimator.CrossFade("Empty", 0f, 9);
                break; 
            case 9: // End Layer 2 (Movement CameraLook)
                if(isServer) { Rpc_AltMovementBool(false); }
                _visualAnimator.SetTrigger("_resetIdle2Anim"); 
                break; 
        }
    }
    /// <summary>
    /// The server sets the climb speed on its own animator, then sends it to every client,
    /// including the owner, since this Rpc does not exclude the owner.
    /// </summary>
    [Command] 
    public void Cmd_ChangeClimbAnimationSpeed(float _value)
    {
        if(_visualAnimator)
        {
           _visualAnimator.SetFloat("_climbAnimSpd", _value); 
           Rpc_SetPlaybackSpeed(_value); 
        }  
    } 
    [ClientRpc] void Rpc_SetPlaybackSpeed(float _value)
    {
         if(_visualAnimator) 
        { 
            _visualAnimator.SetFloat("_climbAnimSpd", _value);
        }  
    } 
    /// <summary>
    /// Runs only on clients, every frame, for each player object.
    /// </summary>
    [ClientCallback] void Iterate_AnimationCondition()
    {
        if(!_playerRaceModel) { return; }
        // If alt noise movement animation speed is low enough with the correct parameters... 
        // change settings on noise and animation. 
        float _calcMovementMod = (_pMove._movSpeed + _pMove._currentRevUpSpeed) / GameManager._current._statLogics._baseMoveSpeed;
        _movementAnimSpeedMod = _calcMovementMod * _animSpeedModify;   
        // send to the clients 
        _visualAnimator.SetBool("_isBlocking", _pCombat._isBlocking); 
        _visualAnimator.SetFloat("_movAnimSpd", _playerRaceModel._baseMovementMultiplier * _movementAnimSpeedMod);
        // If this race has an alt movement animation, then handle it. 
        if(_playerRaceModel._hasAltMovementAnim)
        { 
            // Alt movement starts only when rev-up is at its maximum, the weapon is put away and
            // the animator is already in movement. The flag is set locally at once and sent by
            // Command for the others.
            if(_pMove._currentRevUpSpeed >= GameManager._current._statLogics._maxRevUpMoveSpeed && _pCombat._currentSheathCondition == WeaponSheatheCondition.PutAway)
            {
                if(!_visualAnimator.GetBool("_inAltMovement") && _visualAnimator.GetBool("_inMovement")) { 
                    Cmd_AltMovementAnimBool(true); 
                    _visualAnimator.SetBool("_inAltMovement", true); 
                }
            }
            else 
            {
                // Any other state clears alt movement, but only if it is currently set, so no
                // Command is sent every frame.
                if(_visualAnimator.GetBool("_inAltMovement")) 
                { 
                    Cmd_AltMovementAnimBool(false); 
                    _visualAnimator.SetBool("_inAltMovement", false);   
                }
            }
        }  
        if(!_preventRotationLerp) 
        { 
            // The lerp factor is 18.5 × deltaTime, which is about 0.31 per frame at 60 fps. After
            // 10 frames, about 2.5% of the offset remains.
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.Lerp(_raceModelRotater.gameObject.transform.localRotation, Quaternion.identity, Time.deltaTime * 18.5f);
        } 
        // While the player is dead, the spin and rotation are zeroed every frame and the lerp lock
        // is cleared.
        if(_player._currentPlayerCondition == PlayerCondition.Dead)
        {
            // If I die while spinning keep this variable to false so
            // the player's spinning model respawns the spinning model, 
            // otherwise a P2P reference to the player version will get spun 
            // propelling the ghost player into large distances. 
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity; 
            _raceModelRotater.Alter_RotationValues(Vector3.zero); 
            _preventRotationLerp = false;  
        }
    } 
    /// <summary>
    /// On the server, the flag is applied locally and then broadcast to all clients, but only for
    /// races that have an alt movement animation.
    /// </summary>
    [Command] void Cmd_AltMovementAnimBool(bool _isTrue) 
    {
        if(!_playerRaceModel) { return; } 
        if(_playerRaceModel._hasAltMovementAnim) 
        { 
            _visualAnimator.SetBool("_inAltMovement", _isTrue);
            Rpc_AltMovementBool(_isTrue);    
        } 
    } 
    [ClientRpc] void Rpc_AltMovementBool(bool _isTrue) 
    {
        if(!_playerRaceModel) { return; } 
        if(_playerRaceModel._hasAltMovementAnim) 
        { 
            _visualAnimator.SetBool("_inAltMovement", _isTrue);
        } 
    } 
    [Command] 
    public void Cmd_HideHelmDisplay(bool _isTrue) 
    { 
        // The struct is copied, changed and assigned back whole, so that Mirror detects the change
        // and the hook reapplies the display on clients.
        PlayerAppearanceStruct _pStruct = _playerAppearanceStruct; 
        _pStruct._hideHelm = _isTrue; 
        _playerAppearanceStruct = _pStruct;
    }
    /// <summary>
    /// Changes visibility and always plays the teleport effect, whether the model is being shown or
    /// hidden.
    /// </summary>
    public void RenderPlayerModel(bool _isTrue) 
    {
        if(!_playerRaceModel) { return; } 
        Emit_RenderDisplay(_isTrue); 
        _teleportEffect.Play(); 
    }  
    void Emit_RenderDisplay(bool _isTrue) 
    {
        if(!_playerRaceModel) { return; } 
        if(!_raceModelRenderMod) { return; }  
        // Passing true includes inactive children, so parts enabled later already carry the right
        // layer.
        Transform[] _allRenders = _raceModelRotater.gameObject.GetComponentsInChildren<Transform>(true); 
        if(_isTrue) 
        {
            for(int i = 0; i < _allRenders.Length; i++) 
            {
                _allRenders[i].gameObject.layer = LayerMask.NameToLayer("Default");
            }
        } 
        else 
        {
            for(int i = 0; i < _allRenders.Length; i++) 
            {
                _allRenders[i].gameObject.layer = LayerMask.NameToLayer("Cull Object Render");
            }
        }
    }  
    [Command] 
    public void Cmd_ResetSpinPlayerModel() 
    { 
        Local_ResetSpinPlayerModel(); 
        Rpc_ResetSpinPlayerModel(); 
    } 

    /// <summary>
    /// Each client rolls its own random values within ±_value, so the spin can differ between
    /// clients.
    /// </summary>
    [ClientRpc] public void Rpc_RandomSpinPlayerModel(float _value) 
    {
        float _randX = Random.Range(-_value, _value); 
        float _randY = Random.Range(-_value, _value);  
        float _randZ = Random.Range(-_value, _value);  
        _raceModelRotater.Alter_RotationValues(new Vector3(_randX, _randY, _randZ));  
    }  
    [ClientRpc] public void Rpc_ResetSpinPlayerModel() 
    { 
        Local_ResetSpinPlayerModel(); 
    } 
    /// <summary>
    /// Spin and rotation are zeroed, and the lerp lock is released, so Update's easing resumes from
    /// identity.
    /// </summary>
    public void Local_ResetSpinPlayerModel() 
    {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity; 
        _raceModelRotater.Alter_RotationValues(Vector3.zero); 
        _preventRotationLerp = false;   
    } 
    /// <summary>
    /// Each call cancels any pending reset and starts a new one, so the lock runs from the latest
    /// call. For example, calls at 0 s and 0.5 s, each with 1 s, keep the lerp off until 1.5 s.
    /// </summary>
    [ClientRpc] public void Rpc_PreventRotationLerp(float _time) 
    { 
        _preventRotationLerp = true;  
        StopCoroutine(nameof(PreventRotationLerp_Reset)); 
        StartCoroutine(nameof(PreventRotationLerp_Reset), _time); 
    } 
    IEnumerator PreventRotationLerp_Reset(float _time) 
    {
        yield return new WaitForSeconds(_time); 
        _preventRotationLerp = false;
    }  
}

using UnityEngine;
using UnityEngine.UI;
using Mirror;

/*
    -Packed code related to race model equipment/armor display
*/
public class RaceModelEquipDisplay : MonoBehaviour
{
    #region Variables and References

    // scene reference 
    private PlayerRaceModel _pRM = null;

    // shaders variables
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");    

    #region Playe Race Model Armor Renders

    [Header("Armor Overlay / Meshes")]
    public SkinnedMeshRenderer _armorBodyMesh = null;
    public SkinnedMeshRenderer _armorArmMesh = null;
    public SkinnedMeshRenderer _armorBoobMesh = null;
    public SkinnedMeshRenderer _armorFeetMesh = null;

    [Space]
    [SerializeField] private Texture _clearTexture = null;

    #endregion
    
    #region Helm Display Variables

    [Header("Helm Display Rendering")]
    public EquipDisplayArray _helms = null; 
    public bool _hasHeadBlendWeights = false;
    public bool _hideHelmVisual = false; 

    #endregion

    #region Chestpiece Display Variables

    [Header("Chestpiece Display Rendering")]
    [SerializeField] private Transform _robeSkirtObjectContainer = null; // parent object container for robe skirt skinned renders
    [SerializeField] private Transform _armCuffObjectContainer = null; // parent object container armcuff skinned renders
    public MeshFilter _neckCollarMesh = null;
    public MeshFilter[] _shoulderPadRenders = new MeshFilter[2];
    [HideInInspector] public int _currentRobeMeshObjectIndex = 0;
    [HideInInspector] public int _currentArmCuffObjectIndex = 0;

    public bool _preventArmTexturing = false;    
    public bool _jiggleLockArmor = false;
    private bool _usingBoobLockArmor = false;
    private bool _cullUpperLegs = false;
    
    #endregion

    #region Leggings Display Variables

    [Header("Legging Display Rendering")]
    [SerializeField] private Transform _bootCuffObjectContainer = null; // parent obj container for bootcuff skinned renders
    [SerializeField] private Transform _leggingPieceObjectContainer = null; // parent object container of legging piece skinned renders
    [HideInInspector] public int _currentBootCuffObjectIndex = 0;
    [HideInInspector] public int _currentLegPieceObjectIndex = 0;

    // skinned mesh renders array for objects
    [HideInInspector] public SkinnedMeshRenderer[] _robeSkirtObjects;
    [HideInInspector] public SkinnedMeshRenderer[] _armCuffObjects;
    [HideInInspector] public SkinnedMeshRenderer[] _leggingPieceObjects;
    [HideInInspector] public SkinnedMeshRenderer[] _bootCuffObjects;
    private ScriptableArmor _cachedLegs = null;

    #endregion

    #region Cape Display Variables

    [Header("Cape Display Rendering")]
    public GameObject _capeContainer = null;
    public bool _hideCapeVisual = false;

    #endregion

    #region Dye Display Variables

    [Header("Armor Dye Display")]
    [HideInInspector] public int _helmDyeIndex = 0;
    [HideInInspector] public int _chestDyeIndex = 0;
    [HideInInspector] public int _legsDyeIndex = 0;
    [HideInInspector] public int _capeDyeIndex = 0;
    private ScriptableArmorDye _helmDye = null;
    private ScriptableArmorDye _chestDye = null;
    private ScriptableArmorDye _legsDye = null;
    private ScriptableArmorDye _capeDye = null;

    #endregion

    #region Weapon Display Variables

    [Header("Weapon Mesh Display")]
    public Transform _backWeaponRenderContainer; // parent object container for back weapon mesh rend
    public Transform _hipWeaponRenderContainer; // parent object container for hip weapon mesh rend
    public Transform _hipWeaponPos_skinny, _hipWeaponPos_medium, _hipWeaponPos_fat; // container for hip weapon container position
    public Transform _rightHandWeaponRenderContainer; // parent object container for right hand mesh rend
    public Transform _leftHandWeaponRenderContainer; // parent object container for left hand mesh rend

    [Space]
    public MeshRenderer[] _backWeaponRenders;
    public MeshRenderer[] _hipWeaponRenders;
    public MeshRenderer[] _rightHandWeaponRenders;
    public MeshRenderer[] _leftHandWeaponRenders;
    
    [HideInInspector] public ScriptableWeaponType _scriptWeaponType = null;

    /// <summary>
    /// Holds the filter and material picked for the drawn or sheathed render, so mesh, texture and
    /// colour values can be assigned after selection.
    /// </summary>
    private struct WeaponDisplayParams 
    {
        public MeshFilter _unsheathedFilter; 
        public Material _unsheathedMat; 
        public MeshFilter _sheathedFilter;
        public Material _sheathedMat;
    }

    [Header("Shield Display")]
    public MeshRenderer _sheathedShieldRender = null;
    public MeshRenderer _unsheathedShieldRender = null;

    #endregion

    #endregion

    void Awake()
    {   
        // The true argument includes inactive children, so every part renderer is collected even
        // if it starts disabled. The array order follows the hierarchy order and is what the
        // one-based part indices map onto.
        _robeSkirtObjects = _robeSkirtObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _armCuffObjects = _armCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _bootCuffObjects = _bootCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _leggingPieceObjects = _leggingPieceObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        _backWeaponRenders = _backWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _hipWeaponRenders = _hipWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _rightHandWeaponRenders = _rightHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _leftHandWeaponRenders = _leftHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);

        // All weapon renders start active. Remove_WeaponDisplay and Disable_AllWeaponRenders later
        // switch off the ones not in use.
        for (int i = 0; i < _backWeaponRenders.Length; i++)
        {
            _backWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _hipWeaponRenders.Length; i++)
        {
            _hipWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
        {
            _rightHandWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
        {
            _leftHandWeaponRenders[i].gameObject.SetActive(true);
        }

        _pRM = GetComponent<PlayerRaceModel>();
    }

    void Start()
    {
        // Hip container placement runs once here, from the bottom weight at start. Later changes
        // to _bottomWeight do not move it.
        Init_HipWeaponPositioning();
        Apply_WeaponMeshesToRenderModifier();
    }

    void Update()
    {
        Apply_EquipmentVisualDisplay();
    }

    /// <summary>
    /// Method loops with game update for character armoring/weapon visuals
    /// </summary>
    private void Apply_EquipmentVisualDisplay()
    {
        // High Renders hides the armor appearance from other players in-game aside from our main player character
        //  so no other game object armor textures will apply to our player model
        if (_hideHelmVisual)
        {
            // Hiding runs every frame while the flag is set. Remove_HelmDisplay also resets ears,
            // helm hair, the misc container and head blend shape 4.
            Remove_HelmDisplay(); // remove head utilies (includes the head mask)
            _helms.gameObject.SetActive(false);
        }
        else // Once we are x meters away from a High Render, re-apply our armor(s) applied overlays
        {
            if (!_helms.gameObject.activeInHierarchy)
            {
                // This only runs on the frame the helm container is found inactive, so the helm is
                // re-applied once per hide/show cycle, not every frame. Slot 0 of _equips is cast
                // to ScriptableArmor here.
                PlayerEquipment _pEquips = GetComponentInParent<PlayerEquipment>();
                if (_pEquips._equips[0]._scriptableEquip != null)
                {
                    Apply_ArmorDisplay((ScriptableArmor)_pEquips._equips[0]._scriptableEquip);
                }
                _helms.gameObject.SetActive(true);
            }
        }
        
        // apply boob armor display based off player setting value
        _armorBoobMesh.enabled = _pRM._displayBoobs;

        // This CrossFade with zero duration on layer 6 runs every frame, so the layer always
        // matches the current boob lock flag.
        if (_usingBoobLockArmor)
        {
            _pRM._raceAnimator.CrossFade("Boob_Armor", 0.0f, 6);
        }
        else
        {
            _pRM._raceAnimator.CrossFade("Empty", 0.0f, 6);
        }

        // Culls the Upper Leg Mesh from existence - set by upper leg armor values
        if (_cullUpperLegs)
        {
            // These are the renderers' instanced materials. Setting the tint to clear every frame
            // keeps the upper leg hidden while the culling flag is set. Remove_ChestPieceDisplay
            // restores the tint to white.
            Material[] playerHumMats = _pRM._baseBodyMesh.materials;
            Material[] armorHumMats = _armorBodyMesh.materials;

            playerHumMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
            armorHumMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
        }

        // On the character creation display, weapon removal and armor blend shape syncing are
        // skipped completely.
        if (_pRM._isCharacterCreationDisplay)
        {
            // We want to do nothing if we are on the character creation (there is no equipment menu occurring) 
            //  Execution would ruin our render display   
        }
        else
        {
            // While our incoming player is buffering incoming data from the server, remove all our weapon displays on.
            //  This prevents our equipment position from being moved around during attack movement
            if (GetComponentInParent<Player>())
            {
                Player _player = GetComponentInParent<Player>();
                if (_player._bufferingStatus)
                {
                    Remove_WeaponDisplay();
                }
            }
            

            // Armor blend shapes copy the body weights every frame. Body armor shapes 0 to 3 take
            // the belly, bottom, torso and muzzle weights in that order.
            _armorArmMesh.SetBlendShapeWeight(0, _pRM._armWeight);
            _armorBodyMesh.SetBlendShapeWeight(0, _pRM._bellyWeight);
            _armorBodyMesh.SetBlendShapeWeight(1, _pRM._bottomWeight);
            _armorBodyMesh.SetBlendShapeWeight(2, _pRM._torsoWeight);
            _armorBodyMesh.SetBlendShapeWeight(3, _pRM._muzzleWeight);
            _armorBoobMesh.SetBlendShapeWeight(0, _pRM._boobWeight); // breast armor mesh

            // robe skirt is just adjusted by the bottom and belly blendshape
            _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
            _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(1, _pRM._bellyWeight);

            // legging piece skinned render objects blend value
            if (_leggingPieceObjects.Length > 0)
            {
                _leggingPieceObjects[_currentLegPieceObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
            }

            // arm cuff skinned render objects blend value
            if (_armCuffObjects.Length > 0)
            {
                _armCuffObjects[_currentArmCuffObjectIndex].SetBlendShapeWeight(0, _pRM._armWeight);
            }            

            // feet armor display meshes
            if (_bootCuffObjects.Length > 0)
            {
                _bootCuffObjects[_currentBootCuffObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
            }
        }
    }

    /// <summary>
    /// Method applies visible changes involved with equipment state 
    /// </summary>
    public void Apply_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        ScriptablePlayerRace _scriptableRace = _pRM._scriptablePlayerRace;
        // All four dye indices are read on every call, whichever slot is being applied. Each index
        // must be in range of _armorDyes, even for slots that are not changing.
        _helmDye = GameManager._current._statLogics._armorDyes[_helmDyeIndex];
        _chestDye = GameManager._current._statLogics._armorDyes[_chestDyeIndex];
        _legsDye = GameManager._current._statLogics._armorDyes[_legsDyeIndex];
        _capeDye = GameManager._current._statLogics._armorDyes[_capeDyeIndex];

        Material[] humanMats = _armorBodyMesh.materials;
        Material[] feetMats = _armorFeetMesh.materials;
        Material[] boobMats = _armorBoobMesh.materials;
        float _hue;
        float _saturation;
        float _brightness;
        float _contrast;

        // Starting colour values for this call. Dyeable armor starts from the global default dye
        // and non-dyeable armor uses its own colour params. The slot branches below swap in the
        // slot's dye only when the armor is dyeable and that dye entry is not null.
        if(_scriptArmor._canDyeArmor)
        {
            _hue = GameManager._current._statLogics._defaultArmorDye._dyeParams._hue;
            _saturation = GameManager._current._statLogics._defaultArmorDye._dyeParams._saturation;
            _brightness = GameManager._current._statLogics._defaultArmorDye._dyeParams._brightness;
            _contrast = GameManager._current._statLogics._defaultArmorDye._dyeParams._contrast;
        }
        else
        {
            _hue = _scriptArmor._colorAdjustParams._hue;
            _saturation = _scriptArmor._colorAdjustParams._saturation;
            _brightness = _scriptArmor._colorAdjustParams._brightness;
            _contrast = _scriptArmor._colorAdjustParams._contrast;
        }

        #region Helm Display

        // Helm Mesh Display
        if(_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            ScriptableHelm _scriptableHelm = (ScriptableHelm)_scriptArmor;

            if(_scriptArmor._canDyeArmor && _helmDye)
            {
                _hue = _helmDye._dyeParams._hue;
                _saturation = _helmDye._dyeParams._saturation;
                _brightness = _helmDye._dyeParams._brightness;
                _contrast = _helmDye._dyeParams._contrast;
            }

            // Disable all helms except the index of the current one we need
            foreach(GameObject g in _helms._displayArray)
            {
                g.SetActive(false);
            }
            // _helmIndex must be a valid index into _helms._displayArray. The same index selects
            // the renderer that gets the colour values below.
            _helms._displayArray[_scriptableHelm._helmIndex].SetActive(true);

            // default race bool
            if(_pRM._scriptablePlayerRace._hairStyleMeshes != null) // Dwarf will have no hair meshes
            {
                // bool will define which hairstyle display to use
                _pRM._useHelmHair = _scriptableHelm._useHelmHairDisplay;
            }

            // Fallback measure for custom scenario - when we don't have a misc display, we'll just treat
            //  it as a regular helm and having it hide the hair renders/face. Otherwise, we want it on
            //   regardless and we don't hide the hair renders
            if(_pRM._miscSkinnedDisplays.Length == 0)
            {
                _pRM._miscDisplayContainer.gameObject.SetActive(!_scriptableHelm._hideMisc);
            } 

            // Altered Human Face Mesh weights (Hair and Eyebrows) when wearing helms
            if(_hasHeadBlendWeights)
            {
                // Blend shape 4 on the base body mesh is the head weight used under helms.
                // Remove_HelmDisplay sets it back to 0.
                _pRM._baseBodyMesh.SetBlendShapeWeight(4, _scriptableHelm._blendHelmValue);
            }

            // Toggling race model hide ear bool
            //  Set this bool equal (assigns true/false directly basded off the value we get from)
            _pRM._hideEars = _scriptableHelm._hideEars;                

            _helms._displayArray[_scriptableHelm._helmIndex].GetComponent<MeshRenderer>().material.SetFloat(_HUE, _hue);
            _helms._displayArray[_scriptableHelm._helmIndex].GetComponent<MeshRenderer>().material.SetFloat(_BRIGHTNESS, _brightness);
            _helms._displayArray[_scriptableHelm._helmIndex].GetComponent<MeshRenderer>().material.SetFloat(_CONTRAST, _contrast);
            _helms._displayArray[_scriptableHelm._helmIndex].GetComponent<MeshRenderer>().material.SetFloat(_SATURATION, _saturation);
        }
        
        #endregion

        #region Chestpiece Display

        // Chestpiece Mesh Display
        if(_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            ScriptableChestpiece _scriptableChest = (ScriptableChestpiece)_scriptArmor;
            
            if(_scriptArmor._canDyeArmor && _chestDye)
            {
                _hue = _chestDye._dyeParams._hue;
                _saturation = _chestDye._dyeParams._saturation;
                _brightness = _chestDye._dyeParams._brightness;
                _contrast = _chestDye._dyeParams._contrast;
            }

            // toggle usage of boob lock
            _usingBoobLockArmor = _scriptableChest._lockBoobs;
            _jiggleLockArmor = _scriptableChest._disableJiggleBoobBones;

            // Jiggle lock control
            if (_scriptableChest._disableJiggleBoobBones)
            {
                _pRM._boobDynamicBones[0].enabled = false;
                _pRM._boobDynamicBones[1].enabled = false;
            }
            else
            {
                // we always want boob jiggles (if there are ever any other use for the dynamic bone, it will have to be disabled in code)
                _pRM._boobDynamicBones[0].enabled = true;
                _pRM._boobDynamicBones[1].enabled = true;
            }

            // User boolean setting for boob armor
            Texture clothArmor = _scriptArmor._armorTexture;
            // The boob override texture is used for the body and boob materials only when boobs
            // are displayed. The arms always get the plain armor texture.
            if (_pRM._displayBoobs && _scriptableChest._boobOverrideTexture)
            {
                clothArmor = _scriptableChest._boobOverrideTexture;
            }

            // Mesh Textures
            humanMats[_scriptableRace._bodyMaterialIndex].mainTexture = clothArmor;
            humanMats[_scriptableRace._bodyMaterialIndex].SetFloat(_HUE, _hue);
            humanMats[_scriptableRace._bodyMaterialIndex].SetFloat(_SATURATION, _saturation);
            humanMats[_scriptableRace._bodyMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
            humanMats[_scriptableRace._bodyMaterialIndex].SetFloat(_CONTRAST, _contrast);

            boobMats[0].mainTexture = clothArmor;
            boobMats[0].SetFloat(_HUE, _hue);
            boobMats[0].SetFloat(_SATURATION, _saturation);
            boobMats[0].SetFloat(_BRIGHTNESS, _brightness);
            boobMats[0].SetFloat(_CONTRAST, _contrast);

            // _preventArmTexturing blocks arm texturing both here and when the chestpiece is
            // removed.
            if (_scriptableChest._textureArms && !_preventArmTexturing)
            {
                Material[] armorMats = _armorArmMesh.materials;

                for(int i = 0; i < armorMats.Length; i++)
                {
                    armorMats[i].mainTexture = _scriptArmor._armorTexture;
                    armorMats[i].SetFloat(_HUE, _hue);
                    armorMats[i].SetFloat(_SATURATION, _saturation);
                    armorMats[i].SetFloat(_BRIGHTNESS, _brightness);
                    armorMats[i].SetFloat(_CONTRAST, _contrast);
                }

                _armorArmMesh.materials = armorMats;
            }

            // Neck Collar Display
            if(_scriptableChest._neckCollarMesh != null)
            {
                _neckCollarMesh.gameObject.SetActive(true);
                _neckCollarMesh.mesh = _scriptableChest._neckCollarMesh;
            }
            else
            {
                _neckCollarMesh.gameObject.SetActive(false);
            }

            // Robe Skirt and UpperLeg Texturing (default value of zero - or 1 less than our index accounting for null object at index 0)
            if (_scriptableChest._robeSkirtIndex > 0)
            {
                // Part indices on the scriptable are one-based and 0 means none. For example,
                // _robeSkirtIndex 3 selects _robeSkirtObjects[2]. The arm cuff, legging piece and
                // boot cuff indices below follow the same rule.
                _currentRobeMeshObjectIndex = _scriptableChest._robeSkirtIndex - 1;

                // activate robe skirt, the robe skirt texture if applicable and set float values 
                _robeSkirtObjects[_currentRobeMeshObjectIndex].gameObject.SetActive(true);
                if(_scriptableChest._robeSkirtTexture)
                {
                    _robeSkirtObjects[_currentRobeMeshObjectIndex].material.mainTexture = _scriptableChest._robeSkirtTexture;
                }
                else // default to armor texture
                {
                    _robeSkirtObjects[_currentRobeMeshObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                }


                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_HUE, _hue);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_CONTRAST, _contrast);

                // update cull boolean
                _cullUpperLegs = _scriptableChest._cullUpperLegs;

                if(!_cullUpperLegs)
                {
                    // if their is a cloth overriding the default cloth/armor texture, use that
                    if(_scriptableChest._legOverrideTexture)
                    {
                        humanMats[_scriptableRace._upperLegMaterialIndex].mainTexture = _scriptableChest._legOverrideTexture;
                    }
                    else // otherwise default to argor texture on the upper legs
                    {
                        humanMats[_scriptableRace._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                    }

                    humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_HUE, _hue);
                    humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                    humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                    humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
                }                
            }
            else // Deactivate Robe Skirts - set robeMesh index variable to 0; 
            {
                // can't deactivate the parent game object of the array, so iterate through all the objects and really
                //  deactivate them all.
                for(int i = 0; i < _robeSkirtObjects.Length; i++)
                {
                    _robeSkirtObjects[i].gameObject.SetActive(false);
                }
            }

            // ArmCuff Texturing
            if(_scriptableChest._armCuffIndex > 0)
            {
                _currentArmCuffObjectIndex = _scriptableChest._armCuffIndex - 1;
                _armCuffObjects[_currentArmCuffObjectIndex].gameObject.SetActive(true);
                _armCuffObjects[_currentArmCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_HUE, _hue);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_CONTRAST, _contrast);
            }
            else // deactivate all armcuffs
            {
                for(int i = 0; i < _armCuffObjects.Length; i++)
                {
                    _armCuffObjects[i].gameObject.SetActive(false);
                }
            }

            // Shoulder Pad Rendering
            switch (_scriptableChest._shoulderPadDisplayType)
            {
                case ScriptableChestpiece.ShoulderPadDisplayType.None:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Both:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Left:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Right:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

            // only display and apply mesh if the chest has them 
            if (_scriptableChest._shoulderpadMesh)
            {
                _shoulderPadRenders[0].mesh = _scriptableChest._shoulderpadMesh;
                _shoulderPadRenders[1].mesh = _scriptableChest._shoulderpadMesh;

                // both shoulder pad renders get the same material and texture
                _shoulderPadRenders[0].GetComponent<MeshRenderer>().material.mainTexture = _scriptableChest._shoulderpadTexture; // left

                _shoulderPadRenders[1].GetComponent<MeshRenderer>().material.mainTexture = _scriptableChest._shoulderpadTexture; // right
            }
        }
        
        #endregion

        #region Leggings Dislay

        else if(_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            ScriptableLeggings _scriptableLeg = (ScriptableLeggings)_scriptArmor;
            // Kept so that removing the chestpiece can re-apply the leggings' leg textures.
            _cachedLegs = _scriptArmor;

            if(_scriptArmor._canDyeArmor && _legsDye)
            {
                _hue = _legsDye._dyeParams._hue;
                _saturation = _legsDye._dyeParams._saturation;
                _brightness = _legsDye._dyeParams._brightness;
                _contrast = _legsDye._dyeParams._contrast;
            }

            // lower leg texture application constraints
            if(!_scriptableLeg._textureUpperLegOnly)
            {
                humanMats[_scriptableRace._lowerLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                humanMats[_scriptableRace._lowerLegMaterialIndex].SetFloat(_HUE, _hue);
                humanMats[_scriptableRace._lowerLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                humanMats[_scriptableRace._lowerLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                humanMats[_scriptableRace._lowerLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
            }            

            // upper leg constraints when cloth robes/skirts are underneath (Robe Upper Leg should be covered)
            for(int i = 0; i < _robeSkirtObjects.Length; i++) // getting our length of our skin render array
            {
                // Only the last pass of this loop does anything, so it checks the last robe skirt
                // object alone. When that object is inactive, the leggings texture covers the
                // upper legs. When the array is empty, the upper legs keep their current texture.
                if(i == _robeSkirtObjects.Length - 1)
                {
                    if(!_robeSkirtObjects[i].gameObject.activeInHierarchy)
                    {
                        humanMats[_scriptableRace._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                        humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_HUE, _hue);
                        humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                        humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                        humanMats[_scriptableRace._upperLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
                    }
                    break;
                }
            }
            
            // LegPiece Mesh Rendering
            if(_scriptableLeg._leggingPieceIndex > 0)
            {
                _currentLegPieceObjectIndex = _scriptableLeg._leggingPieceIndex - 1;
                _leggingPieceObjects[_currentLegPieceObjectIndex].gameObject.SetActive(true);
                _leggingPieceObjects[_currentLegPieceObjectIndex].material.SetFloat(_HUE, _hue);
                _leggingPieceObjects[_currentLegPieceObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _leggingPieceObjects[_currentLegPieceObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _leggingPieceObjects[_currentLegPieceObjectIndex].material.SetFloat(_CONTRAST, _contrast);
            }
            else
            {
                for(int i = 0; i < _leggingPieceObjects.Length; i++)
                {
                    _leggingPieceObjects[i].gameObject.SetActive(false);
                }
            }

            // BootCuff Display and Texture
            if(_scriptableLeg._bootCuffIndex > 0)
            {
                _currentBootCuffObjectIndex = _scriptableLeg._bootCuffIndex - 1;
                _bootCuffObjects[_currentBootCuffObjectIndex].gameObject.SetActive(true);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_HUE, _hue);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_CONTRAST, _contrast);
            }
            else
            {
                for(int i = 0; i < _bootCuffObjects.Length; i++)
                {
                    _bootCuffObjects[i].gameObject.SetActive(false);
                }
            }

            // Feet Texturing - Boots
            if(_scriptableLeg._textureFeet)
            {
                feetMats[0].mainTexture = _scriptArmor._armorTexture;
                feetMats[0].SetFloat(_HUE, _hue);
                feetMats[0].SetFloat(_SATURATION, _saturation);
                feetMats[0].SetFloat(_BRIGHTNESS, _brightness);
                feetMats[0].SetFloat(_CONTRAST, _contrast);
            }
        }
        #endregion

        // Material and Property Application
        GetComponent<RenderModify>().FindRenders(); // reassigned render array for mat 
        _pRM.Apply_CharacterDisplay();
    }    

    /// <summary>
    /// Method removes render overlay for armor on playerm model
    /// </summary>
    public void Remove_ArmorDisplay(ScriptableArmor _scriptArmor)
    {                 
        // removing helm display
        if(_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            Remove_HelmDisplay();
        }

        // removing chestpiece display
        if(_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            Remove_ChestPieceDisplay();
        }

        // removing leggings display
        if(_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            Remove_LeggingsDisplay();
        }
    }        

    public void Remove_HelmDisplay()
    {
        // disable all head display utilties
        foreach(GameObject g in _helms._displayArray)
        {
            g.SetActive(false);
        }

        _pRM._useHelmHair = false;
        _pRM._hideEars = false;
        _pRM._miscDisplayContainer.gameObject.SetActive(true);

        // Resetting Blendweights
        if(_hasHeadBlendWeights) // blend weights will be stored under 'armor body mesh'
        {
            _pRM._baseBodyMesh.SetBlendShapeWeight(4, 0.0f);
        }

        _pRM.Apply_CharacterDisplay(); // update the render mods (material, _propblok)
    }

    public void Remove_ChestPieceDisplay()
    {
        // The chestpiece texture is replaced with _clearTexture, not removed, so the overlay
        // materials stay in place.
        Material[] humanHumMats = _armorBodyMesh.materials;
        Material[] humanBoobMats = _armorBoobMesh.materials;
        Material[] humanArmorMats = _armorArmMesh.materials;
        ScriptablePlayerRace _scriptableRace = _pRM._scriptablePlayerRace;

        humanHumMats[_scriptableRace._bodyMaterialIndex].mainTexture = _clearTexture;
        humanBoobMats[0].mainTexture = _clearTexture;        

        if (!_preventArmTexturing)
        {
            for(int i = 0; i < humanArmorMats.Length; i++)
            {
                humanArmorMats[i].mainTexture = _clearTexture;
            }

            _armorArmMesh.materials = humanArmorMats;
        }

        // removing robe skirts
        for(int i = 0; i < _robeSkirtObjects.Length; i++)
        {
            _robeSkirtObjects[i].gameObject.SetActive(false);
        }

        // removing arm cuffs
        for(int i = 0; i < _armCuffObjects.Length; i++)
        {
            _armCuffObjects[i].gameObject.SetActive(false);
        }

        // Clearing the flag stops the per-frame culling, and the white tint restores the upper
        // legs that were tinted clear.
        _cullUpperLegs = false;
        Material[] playerHumMats = _pRM._baseBodyMesh.materials;
        Material[] armorHumMats = _armorBodyMesh.materials;

        playerHumMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);
        armorHumMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);

        // remove neck collar display
        _neckCollarMesh.gameObject.SetActive(false);

        // hide shoulderpads
        _shoulderPadRenders[0].gameObject.SetActive(false);
        _shoulderPadRenders[1].gameObject.SetActive(false);

        // if we have the upper and lower leg cached, we need to retexture these after removing chest
        if (_cachedLegs)
        {
           // Robe skirts and arm cuffs were switched off above, so when the cached leggings are
           // re-applied the leggings branch sees the last robe skirt as inactive and retextures
           // the upper legs as well. Keep this call after those loops.
           Apply_ArmorDisplay(_cachedLegs);
        } else // clear it otherwise
        {
           humanHumMats[_scriptableRace._lowerLegMaterialIndex].mainTexture = _clearTexture;
           humanHumMats[_scriptableRace._upperLegMaterialIndex].mainTexture = _clearTexture;
        }

        _usingBoobLockArmor = false;
        _pRM._boobDynamicBones[0].enabled = true;
        _pRM._boobDynamicBones[1].enabled = true;
    }

    public void Remove_LeggingsDisplay()
    {
        Material[] humanHumMats = _armorBodyMesh.materials;
        Material[] humanFeetMats = _armorFeetMesh.materials;
        ScriptablePlayerRace _scriptableRace = _pRM._scriptablePlayerRace;


        humanHumMats[_scriptableRace._lowerLegMaterialIndex].mainTexture = _clearTexture;
        
        for(int i = 0; i < _robeSkirtObjects.Length; i++)
        {
            // The loop stops at the first active robe skirt, and the upper leg texture is cleared
            // only when no robe skirt is active. This keeps the chestpiece's upper leg texture
            // under a robe. When the array is empty, nothing is cleared.
            if(_robeSkirtObjects[i].gameObject.activeInHierarchy)
            {
                break;
            }

            if(i >= _robeSkirtObjects.Length - 1)
            {
                if(!_robeSkirtObjects[i].gameObject.activeInHierarchy)
                {
                    humanHumMats[_scriptableRace._upperLegMaterialIndex].mainTexture = _clearTexture;
                }
                break;
            }
        }

        // removing bootcuffs
        for(int i = 0; i < _bootCuffObjects.Length; i++)
        {
            _bootCuffObjects[i].gameObject.SetActive(false);
        }

        // removing legpiece rendes
        for(int i = 0; i < _leggingPieceObjects.Length; i++)
        {
            _leggingPieceObjects[i].gameObject.SetActive(false);
        }

        // Feet material 0 is always cleared, even for leggings that never textured the feet.
        humanFeetMats[0].mainTexture = _clearTexture;
        // Clearing the cache keeps a later chestpiece removal from re-applying these leggings.
        _cachedLegs = null;
    }    

    #region Weapon Display / Mesh Positioning

    private void Apply_WeaponMeshesToRenderModifier()
    {
        // GetComponentInParent also searches this GameObject. Each weapon and both shield renders
        // are added once per Start, so a second call would add duplicates to the list.
        RenderModify _modify = GetComponentInParent<RenderModify>();

        // iterate through all renders and add to dynamic render list 
        foreach(MeshRenderer rend in _rightHandWeaponRenders)
        {
            _modify._dynamicObjRenders.Add(rend);
        }

        // iterate through all renders and add them to the dynamic render list
        foreach(MeshRenderer rend in _leftHandWeaponRenders)
        {
            _modify._dynamicObjRenders.Add(rend);
        }

        // iterate through all back weapon renders and add to list
        foreach(MeshRenderer rend in _backWeaponRenders)
        {
            _modify._dynamicObjRenders.Add(rend);
        }

        // iterates thorugh all hip weapon renders and add to render list
        foreach(MeshRenderer rend in _hipWeaponRenders)
        {
            _modify._dynamicObjRenders.Add(rend);
        }

        _modify._dynamicObjRenders.Add(_sheathedShieldRender);
        _modify._dynamicObjRenders.Add(_unsheathedShieldRender);
    }

    /// <summary>
    /// Method called for hip renders for character initialization.
    /// Method assigns proper container position based off character's body figure.
    /// Hip weapon display shown equipped under a characters waist sheath.
    /// </summary>
    private void Init_HipWeaponPositioning()
    {
        // method repositions the hip weapon container on our instantiated render model (w/ weapon renders)
        if(_pRM._bottomWeight <= -20.0f) // skinny
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_skinny.position;
        }

        if(_pRM._bottomWeight > -20.0f && _pRM._bottomWeight < 90.0f) // medium
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_medium.position;
        }

        if(_pRM._bottomWeight >= 90.0f) // fat
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_fat.position;
        }
    }

    public void Apply_WeaponDisplay (ScriptableWeapon _scriptWeapon)
    {
        // A null weapon returns before any current display is removed.
        if(!_scriptWeapon)
        {
            return;
        }

        // This must be set before any Apply_*DisplayParams call, because those pick renders
        // through _scriptWeaponType. Remove_WeaponDisplay does not use this field; it reads
        // PlayerCombat's current weapon type instead.
        _scriptWeaponType = _scriptWeapon.weaponType;

        // remove any active displays incase identical weapon types are equipping over each other
        Remove_WeaponDisplay();

        #region Equipping Weapon Mesh Display

        // WeaponDisplayParams is a local struct, so only the chosen filter and material travel
        // from the selection code to the assignments inside the Apply_* methods. Nothing is kept
        // after this method returns.
        if(_scriptWeapon.weaponMesh)
        {
            WeaponDisplayParams wep = default;

            // Get our state of the weapon display (this method can also be called during buffering for proper re-display)
            if(GetComponentInParent<PlayerCombat>())
            {
                PlayerCombat _pCombat = GetComponentInParent<PlayerCombat>();

                if(_pCombat._currentSheathCondition == WeaponSheatheCondition.TakenOut)
                {
                    Apply_WeaponDisplayParams(ref _scriptWeapon, ref wep);
                }
                if(_pCombat._currentSheathCondition == WeaponSheatheCondition.PutAway)                
                {
                    Apply_SheathedDisplayParams(ref _scriptWeapon, ref wep);
                }
            }
            else if(Player._mainPlayer)
            {
                switch(Player._mainPlayer.GetComponent<PlayerCombat>()._currentSheathCondition)
                {
                    case WeaponSheatheCondition.TakenOut:
                        Apply_WeaponDisplayParams(ref _scriptWeapon, ref wep);
                        break;
                    case WeaponSheatheCondition.PutAway:
                        Apply_SheathedDisplayParams(ref _scriptWeapon, ref wep);
                        break;
                }
            }
            else
            {
                Apply_WeaponDisplayParams(ref _scriptWeapon, ref wep);
            }
        }
        else
        {
            Debug.LogError("Weapon Display Scriptable Weapon Object " + _scriptWeapon._itemName + " does not have a mesh.");
        }

        #endregion
    }

    public void Remove_WeaponDisplay()
    {
        // Disable every weapon render aside from the one matching the current weapon type and sheath state
        if (GetComponentInParent<PlayerCombat>())
        {
            PlayerCombat _pCombat = GetComponentInParent<PlayerCombat>();
            // With no equipped weapon or weapon type, every weapon render is disabled.
            if(_pCombat._equippedWeapon && _pCombat._currentScriptableWeaponType)
            {
                if(_pCombat._currentSheathCondition == WeaponSheatheCondition.PutAway)
                {
                    // iterate through all back render array objects and set them all disactive
                    if (!_pCombat._currentScriptableWeaponType._heldOnHip)
                    {
                        int i;
                        // The render at the current type's back index is skipped, not turned on,
                        // so it keeps whatever active state it had. Every other back render is
                        // disabled. If the index is outside the array, every back render ends up
                        // disabled. The hip and hand loops below follow the same pattern.
                        for(i = 0; i < _backWeaponRenders.Length; i++)
                        {
                            // if the index does not equal the value of back weapon index, disable the object render
                            if(i == _pCombat._currentScriptableWeaponType._backWeaponIndex)
                            {
                                continue;
                            }
                            else
                            {
                                _backWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for(int j = 0; j < _hipWeaponRenders.Length; j++)
                        {
                            _hipWeaponRenders[j].gameObject.SetActive(false);
                        }
                    }
                    else // hip weapon type 
                    {
                        // Like above, remove all back weapon renders
                        for(int j = 0; j < _backWeaponRenders.Length; j++)
                        {
                            _backWeaponRenders[j].gameObject.SetActive(false);
                        }

                        // Looks for weapon index within hip render and remove all of them
                        int i;
                        for(i = 0; i < _hipWeaponRenders.Length; i++)
                        {
                            // if the index does not equal the value of hip weapon index, disable the object render
                            if(i == _pCombat._currentScriptableWeaponType._hipWeaponIndex)
                            {
                                continue;
                            }
                            else
                            {
                                _hipWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }
                    }

                    for(int j = 0; j < _rightHandWeaponRenders.Length; j++)
                    {
                        _rightHandWeaponRenders[j].gameObject.SetActive(false);
                    }

                    for(int j = 0; j < _leftHandWeaponRenders.Length; j++)
                    {
                        _leftHandWeaponRenders[j].gameObject.SetActive(false);
                    }
                }

                if(_pCombat._currentSheathCondition == WeaponSheatheCondition.TakenOut)
                {
                    if(_pCombat._currentScriptableWeaponType._rightHandWeapon)
                    {
                        int i;
                        for(i = 0; i < _rightHandWeaponRenders.Length; i++)
                        {
                            // check if it is the specific index needed for current weapon in hand
                            if(i == _pCombat._currentScriptableWeaponType._rightHandWeaponindex)
                            {
                                continue;
                            }
                            else
                            {
                                _rightHandWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for(int j = 0; j < _leftHandWeaponRenders.Length; j++)
                        {
                            _leftHandWeaponRenders[j].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        int i;
                        for(i = 0; i < _leftHandWeaponRenders.Length; i++)
                        {
                            // check if it is the specific index needed for current weapon in hand
                            if(i == _pCombat._currentScriptableWeaponType._leftHandWeaponIndex)
                            {
                                continue;
                            }
                            else
                            {
                                _leftHandWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for(int j = 0; j < _rightHandWeaponRenders.Length; j++)
                        {
                            _rightHandWeaponRenders[j].gameObject.SetActive(false);
                        }
                    }

                    for(int j = 0; j < _backWeaponRenders.Length; j++)
                    {
                        _backWeaponRenders[j].gameObject.SetActive(false);
                    }

                    for(int j = 0; j < _hipWeaponRenders.Length; j++)
                    {
                        _hipWeaponRenders[j].gameObject.SetActive(false);
                    }
                }
            }
            else // _equipped weapon or _currentScriptableType is null
            {
                Disable_AllWeaponRenders();
            }
        }
        else // no player combat component
        {
            Disable_AllWeaponRenders();
        }

        // Set back to true on every removal. When a drawn weapon is applied afterwards,
        // Apply_WeaponDisplayParams sets it to false again, so the drawn state wins in
        // Apply_WeaponDisplay.
        _pRM._canAltIdleAnim = true;
    }

    private void Apply_WeaponDisplayParams(ref ScriptableWeapon _scriptWeapon, ref WeaponDisplayParams _weaponDisplay)
    {
        MeleeWeaponTrail _temp_meleeTrail;

        // _rightHandWeapon chooses the hand, and that hand's index must be valid in its render
        // array. The render is turned on here because the removal pass only skips it.
        if(_scriptWeaponType._rightHandWeapon)
        {
            _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].gameObject.SetActive(true);
            _temp_meleeTrail = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeleeWeaponTrail>();
                              
            _weaponDisplay._unsheathedFilter = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeshFilter>();
            _weaponDisplay._unsheathedMat = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].material;
        }
        else
        {
            _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].gameObject.SetActive(true);
            _temp_meleeTrail = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeleeWeaponTrail>();
            
            _weaponDisplay._unsheathedFilter = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeshFilter>();
            _weaponDisplay._unsheathedMat = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].material;
        }

        // Setting weapon trail if available
        if(_temp_meleeTrail)
        {
            _temp_meleeTrail._colors = _scriptWeapon.trailColors; // sets weapon trail colors
        }

        _weaponDisplay._unsheathedFilter.mesh = _scriptWeapon.weaponMesh;
        _weaponDisplay._unsheathedMat.mainTexture = _scriptWeapon.weaponTexture;
        _weaponDisplay._unsheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
        _weaponDisplay._unsheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
        _weaponDisplay._unsheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
        _weaponDisplay._unsheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);

        // When the weapon type has no sheathe clip handle, an empty state name is passed to layer
        // 2.
        _pRM._raceAnimator.CrossFade((_scriptWeapon.weaponType._weaponTypeSheatheClipHandle != null) ? _scriptWeapon.weaponType._weaponTypeSheatheClipHandle : "", 
            0.0f, 2);
        _pRM._canAltIdleAnim = false;
    }

    private void Apply_SheathedDisplayParams(ref ScriptableWeapon _scriptWeapon, ref WeaponDisplayParams _weaponDisplay)
    {
        // _heldOnHip chooses the hip or back render, and that index must be valid in its array.
        if(_scriptWeaponType._heldOnHip)
        {
            _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].gameObject.SetActive(true);

            _weaponDisplay._sheathedFilter = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].GetComponent<MeshFilter>();
            _weaponDisplay._sheathedMat = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].material;
        }
        else
        {
            _backWeaponRenders[_scriptWeaponType._backWeaponIndex].gameObject.SetActive(true);

            _weaponDisplay._sheathedFilter = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshFilter>();
            _weaponDisplay._sheathedMat = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].material;
        }

        _weaponDisplay._sheathedFilter.mesh = _scriptWeapon.weaponMesh;
        _weaponDisplay._sheathedMat.mainTexture = _scriptWeapon.weaponTexture;
        _weaponDisplay._sheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
        _weaponDisplay._sheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
        _weaponDisplay._sheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
        _weaponDisplay._sheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);

        // we want a weapon on display and assigned to the character (aside from a character displaying their weapon within the weapon shop)
        _pRM._raceAnimator.CrossFade("Hold_None", 0.0f, 2);
        _pRM._canAltIdleAnim = true;

    }

    /// <summary>
    /// Used when there is no PlayerCombat or no equipped weapon. It disables every hand, back and
    /// hip render, with no index kept.
    /// </summary>
    private void Disable_AllWeaponRenders()
    {
        // If we enter this area, there is no weapon scriptable equipped and we need to disable every display
        for(int i = 0; i < _rightHandWeaponRenders.Length; i++)
        {
            _rightHandWeaponRenders[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < _leftHandWeaponRenders.Length; i++)
        {
            _leftHandWeaponRenders[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < _backWeaponRenders.Length; i++)
        {
            _backWeaponRenders[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < _hipWeaponRenders.Length; i++)
        {
            _hipWeaponRenders[i].gameObject.SetActive(false);
        }
    }

    #endregion
}

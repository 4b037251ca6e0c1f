/*
 * Drives how one player race model looks on screen. Awake collects the ear, tail and misc
 * renderers under their containers and the child Animator. Update then runs every frame: random
 * blinks, a random alternate idle, eye and mouth textures that time out, the boob mesh toggle and
 * the dynamic bone switches. Apply_CharacterDisplay pushes the chosen skin textures and skin
 * colour profile onto the body materials, then runs the sub-steps for ears, hair, misc and tails,
 * which copy the body's first-material colour values. The _Set…Index properties wrap around the
 * lengths of their arrays so the selection can be cycled forwards and backwards.
 */
using System;
using UnityEngine;

public class PlayerRaceModel : MonoBehaviour
{
	public ScriptablePlayerRace _scriptablePlayerRace;
	public bool _isCharacterCreationDisplay = false;
	[HeaderAttribute ("Base Display")]
	public Transform _armatureTransform = null;
	public Transform _headBoneTransform = null;
	public SkinnedMeshRenderer _baseBodyMesh = null;
	public SkinnedMeshRenderer _baseArmMesh = null;
	public SkinnedMeshRenderer _baseBoobMesh = null;
	public SkinnedMeshRenderer _baseFeetMesh = null;
	public bool _displayBoobs = false;
	private int _setTextureIndex;
	/// <summary>
	/// Wraps around one step at each end: with 3 skin groups, -1 becomes 2 and 3 becomes 0. Any
	/// other value below 0 also lands on the last group, and any value above the end lands on 0. It
	/// reads _scriptablePlayerRace, so the race asset must be assigned before this is set.
	/// </summary>
	public int _SetTextureIndex { get => _setTextureIndex; set {
			if (value < 0) value = _scriptablePlayerRace._skinTextureGroups.Length - 1;
			if (value >= _scriptablePlayerRace._skinTextureGroups.Length) value = 0;
			_setTextureIndex = value;
		}
	}
	public ColorAdjustShader_Profile _setSkinColorProfile;
	private bool _restBlink = false;
	private bool _isIdleAnim = true;
	public bool _canAltIdleAnim = true;
	[HeaderAttribute ("Animator Params")]
	public float _baseMovementMultiplier = 1;
	public float _ledgeClimbOffset = 1;
	public Animator _raceAnimator = null;
	public bool _hasAltMovementAnim = false;
	[HeaderAttribute ("Hands")]
	public Transform _leftHandBone = null;
	public Transform _rightHandBone = null;
	[HeaderAttribute ("Blendshape Weights")]
	[HideInInspector]
	public float _headWidth = 1;
	[HideInInspector]
	public float _muzzleWeight = 0;
	[HideInInspector]
	public float _heightWeight = 1;
	[HideInInspector]
	public float _widthWeight = 1;
	[HideInInspector]
	public float _torsoWeight = 0;
	[HideInInspector]
	public float _armWeight = 0;
	[HideInInspector]
	public float _boobWeight = 0;
	[HideInInspector]
	public float _bellyWeight = 0;
	[HideInInspector]
	public float _bottomWeight = 0;
	[HeaderAttribute ("Dynamic Bones")]
	public DynamicBone[] _boobDynamicBones = new DynamicBone[2];
	public DynamicBone[] _assDynamicBones = new DynamicBone[2];
	public DynamicBone[] _bellyDynamicBone = null;
	[HeaderAttribute ("Eyes / Mouth")]
	public SkinnedMeshRenderer _faceMesh = null;
	private EyeCondition _currentEyeCondition = EyeCondition.Center;
	private MouthCondition _currentMouthCondition = MouthCondition.Closed;
	private int _setEyeIndex;
	/// <summary>
	/// Wraps around the race's eye texture sets the same way as the skin index, so
	/// Handle_CharacterExpression always indexes inside _eyeTextures.
	/// </summary>
	public int _SetEyeIndex { get => _setEyeIndex; set {
			if (value < 0) value = _scriptablePlayerRace._eyeTextures.Length - 1;
			if (value >= _scriptablePlayerRace._eyeTextures.Length) value = 0;
			_setEyeIndex = value;
		}
	}
	private int _setMouthIndex;
	/// <summary>
	/// Wraps around the race's mouth texture sets, which keeps the mouth lookup in
	/// Handle_CharacterExpression in range.
	/// </summary>
	public int _SetMouthIndex { get => _setMouthIndex; set {
			if (value < 0) value = _scriptablePlayerRace._mouthTextures.Length - 1;
			if (value >= _scriptablePlayerRace._mouthTextures.Length) value = 0;
			_setMouthIndex = value;
		}
	}
	/// <summary>
	/// Duration in seconds of the current eye condition; the two _current… buffers below count the
	/// seconds that have passed toward their durations.
	/// </summary>
	private float _eyeConditionBuffer;
	private float _mouthConditionBuffer;
	private float _currentEyeConditionBuffer;
	private float _currentMouthConditionBuffer;
	[HideInInspector]
	public bool _eyeConditionIsInfinite;
	[HideInInspector]
	public bool _mouthConditionIsInfinite;
	[HeaderAttribute ("Ears")]
	[SerializeField]
	private Transform _earDisplayContainer = null;
	public SkinnedMeshRenderer[] _earDisplays = null;
	private int _setEarIndex = 0;
	/// <summary>
	/// Depends on _earDisplays, which Awake fills, so setting this before Awake runs has no array
	/// to wrap against.
	/// </summary>
	public int _SetEarIndex { get => _setEarIndex; set {
			if (value < 0) value = _earDisplays.Length - 1;
			if (value >= _earDisplays.Length) value = 0;
			_setEarIndex = value;
		}
	}
	public bool _hideEars = false;
	[HeaderAttribute ("HairStyles")]
	public ColorAdjustShader_Profile _setHairColorProfile;
	public MeshFilter _hairStyleMeshFilter = null;
	public MeshRenderer _hairStyleMeshRenderer = null;
	private int _setHairIndex = 0;
	public int _SetHairIndex { get => _setHairIndex; set {
			if (value < 0) value = _scriptablePlayerRace._hairStyleMeshes.Length - 1;
			if (value >= _scriptablePlayerRace._hairStyleMeshes.Length) value = 0;
			_setHairIndex = value;
		}
	}
	public bool _useHelmHair = false;
	public bool _hairHueIsBodyHue = false;
	[HeaderAttribute ("Misc Objects")]
	public Transform _miscDisplayContainer = null;
	public MeshRenderer[] _miscDisplays;
	public SkinnedMeshRenderer[] _miscSkinnedDisplays;
	public ColorAdjustShader_Profile _setMiscColorProfile;
	private int _setMiscIndex = 0;
	/// <summary>
	/// Both arrays share this one index. When both are non-empty, the value must be below both
	/// lengths or it becomes 0. With 3 mesh displays and 5 skinned ones, -1 first becomes 4 and
	/// then 0. When both arrays are empty, the value is stored unchanged.
	/// </summary>
	public int _SetMiscIndex { get => _setMiscIndex; set {
			if (value < 0) {
				if (_miscDisplays.Length != 0) value = _miscDisplays.Length - 1;
				if (_miscSkinnedDisplays.Length != 0) value = _miscSkinnedDisplays.Length - 1;
			}
			if (_miscDisplays.Length != 0) { if (value >= _miscDisplays.Length) value = 0; }
			if (_miscSkinnedDisplays.Length != 0) { if (value >= _miscSkinnedDisplays.Length) value = 0; }
			_setMiscIndex = value;
		}
	}
	public bool _copyBodyColorProfile = false;
	[HeaderAttribute ("Tails")]
	[SerializeField]
	private Transform _tailDisplayContainer = null;
	public SkinnedMeshRenderer[] _tailDisplays = null;
	private int _setTailIndex = 0;
	public int _SetTailIndex { get => _setTailIndex; set {
			if (value < 0) value = _tailDisplays.Length - 1;
			if (value >= _tailDisplays.Length) value = 0;
			_setTailIndex = value;
		}
	}
	[SerializeField]
	private bool _tailIsBodyColor = false;

	// Get Components
	void Awake()
	{
		// Passing true includes inactive children. This matters because the Apply_ methods
		// deactivate every option that isn't selected. Child order sets which index picks which
		// display.
		_earDisplays = _earDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		_tailDisplays = _tailDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		_miscDisplays = _miscDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);
		_miscSkinnedDisplays = _miscDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		_raceAnimator = GetComponentInChildren<Animator>();
	}

	// Handle all non critical displays every frame
	void Update()
	{
		Handle_CharacterBlinkEffect();
		Handle_CharacterAltIdle();
		Handle_CharacterExpression();
		// Exactly one of torso and boob weight is forced to 0 each frame, depending on whether the
		// boob mesh is shown.
		_baseBoobMesh.enabled = _displayBoobs;
		if (_displayBoobs) _torsoWeight = 0;
		else _boobWeight = 0;
		// Without a SettingsManager instance, the dynamic bones are left as they are.
		if (!SettingsManager._current) return;
		// When the jiggle toggle is on, all five listed bones are turned off. Otherwise
		// Set_DynamicBoneParams decides which ones to turn on.
		if (SettingsManager._current._jiggleBonesToggle.isOn)
		{
			_assDynamicBones[0].enabled = false;
			_assDynamicBones[1].enabled = false;
			_bellyDynamicBone[0].enabled = false;
			_boobDynamicBones[0].enabled = false;
			_boobDynamicBones[1].enabled = false;
		}
		else Set_DynamicBoneParams();
	}

	void Handle_CharacterExpression()
	{
		// Material slot 0 of the face mesh takes the eye texture and slot 1 takes the mouth
		// texture.
		Material[] _materials = _faceMesh.materials;
		#region EyeWork
		switch (_currentEyeCondition)
		{
			case EyeCondition.Center:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._center;
				break;

			case EyeCondition.Up:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._up;
				break;

			case EyeCondition.Down:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._down;
			 break;

			case EyeCondition.Left:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._left;
				break;

			case EyeCondition.Right:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._right;
				break;

			case EyeCondition.Hurt:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._hurt;
				break;

			case EyeCondition.Happy:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._happy;
				break;

			case EyeCondition.Pissed:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._pissed;
				break;

			case EyeCondition.Closed:
				_materials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._closed;
				break;
		}
		#endregion

		#region MouthWork
		switch (_currentMouthCondition)
		{
			case MouthCondition.Closed:
				_materials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._closed;
				break;

			case MouthCondition.Open:
				_materials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._open;
				break;

			case MouthCondition.Hurt:
				_materials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._hurt;
				break;

			case MouthCondition.Happy:
				_materials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._happy;
				break;

			case MouthCondition.Pissed:
				_materials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._pissed;
				break;
		}
		#endregion

		#region ExpressionCleanup
		// Elapsed time grows by deltaTime until it reaches the duration. The reset back to Center
		// or Closed happens after the textures were chosen, so it shows on the next frame.
		// Example: Set_EyeCondition(Hurt, 0.5f) shows Hurt until about 0.5 s of frames have
		// passed.
		if (_currentEyeConditionBuffer < _eyeConditionBuffer && !_eyeConditionIsInfinite)
		{
			_currentEyeConditionBuffer += Time.deltaTime;
		}
		if (_currentMouthConditionBuffer < _mouthConditionBuffer && !_mouthConditionIsInfinite)
		{
			_currentMouthConditionBuffer += Time.deltaTime;
		}
		if (!_eyeConditionIsInfinite && _currentEyeConditionBuffer >= _eyeConditionBuffer && _currentEyeCondition != EyeCondition.Center)
		{
			_currentEyeCondition = EyeCondition.Center;
		}
		if (!_mouthConditionIsInfinite && _currentMouthConditionBuffer >= _mouthConditionBuffer && _currentMouthCondition != MouthCondition.Closed)
		{
			_currentMouthCondition = MouthCondition.Closed;
		}
		#endregion
	}
	void ResetRestBlink() =>  _restBlink = false;
	void Handle_CharacterBlinkEffect()
	{
		// Under a dead Player, face blend shape 0 is held at 1 and the eyes are re-closed for 1 s
		// every frame. The early return skips the random blink.
		if (!_isCharacterCreationDisplay && GetComponentInParent<Player>())
		{
			if (GetComponentInParent<Player>()._currentPlayerCondition == PlayerCondition.Dead)
			{
				_faceMesh.SetBlendShapeWeight(0, 1);
				Set_EyeCondition(EyeCondition.Closed, 1f);
				return;
			}
		}
		if (!_restBlink)
			{
				// If flaggeed for a rest blink, do not execute this part
				int _theBlink = UnityEngine.Random.Range(0, 1200);
				// 50 of the 1200 possible values pass, so each non-resting frame has about a 4.2%
				// chance to blink. A blink snaps the eyelid shape to 100 and blocks further blinks
				// for a random 0.1–4.85 s.
				if (_theBlink >= 1150)
				{
					_faceMesh.SetBlendShapeWeight(0, 100);
					Invoke("ResetRestBlink", UnityEngine.Random.Range(.1f, 4.85f));
					_restBlink = true;
				}
			}
			// Eases the eyelid shape back toward 0 every frame. At 60 fps, 9.5 × 1/60 removes
			// about 16% of the remaining weight per frame.
			_faceMesh.SetBlendShapeWeight(0, Mathf.Lerp(_faceMesh.GetBlendShapeWeight(0), 0, 9.5f * Time.deltaTime));
	}
	void ResetIdleAlt() => _isIdleAnim = true;
	void Handle_CharacterAltIdle()
	{
		// Inside a PlayerVisual, the alternate idle only plays while the local main player is Idle
		// and not air-attacked. A PlayerCombat component is expected on a parent as well.
		if (GetComponentInParent<PlayerVisual>())
		{
			PlayerVisual _visual = GetComponentInParent<PlayerVisual>();
			PlayerCombat _playerCombat = GetComponentInParent<PlayerCombat>();
			if (_visual.isLocalPlayer && Player._mainPlayer._currentPlayerAction != PlayerAction.Idle) return;
			if (_playerCombat._isAirAttacked) return;
		}
		if (!_isIdleAnim || !_canAltIdleAnim) return;
		// The same roughly 4.2% per-frame roll as blinking. If the animator is mid-movement, the
		// roll is dropped and no cooldown starts.
		int _theRand = UnityEngine.Random.Range(0, 1200);
		if (_theRand >= 1150)
		{
			if (_raceAnimator.GetBool("_inMovement")) return;
			// Crossfades to Idle_02 over 0.12 on layer 0, then blocks another alternate idle for a
			// random 6.85–20.25 s.
			_raceAnimator.CrossFade("Idle_02", .12f, 0);
			_isIdleAnim = false;
			Invoke("ResetIdleAlt", UnityEngine.Random.Range(6.85f, 20.25f));
		}
	}
	public void Apply_CharacterDisplay()
	{
		// Texture slots come from the race asset's material indices. The upper and lower leg slots
		// both take the same leg texture.
		Material[] _materialArray = _baseBodyMesh.materials;

		// This section will assign our textures
		_materialArray[_scriptablePlayerRace._headMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._headTexture;
		_materialArray[_scriptablePlayerRace._bodyMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
		_materialArray[_scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
		_materialArray[_scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
		_baseArmMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
		_baseFeetMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;

		// This section applies our profile for HSVC
		foreach (Material _material in _materialArray)
		{
			_material.SetFloat(_HUE, _setSkinColorProfile._hue);
			_material.SetFloat(_BRIGHTNESS, _setSkinColorProfile._brightness);
			_material.SetFloat(_CONTRAST, _setSkinColorProfile._contrast);
			_material.SetFloat(_SATURATION, _setSkinColorProfile._saturation);
		}

		// The edited array is assigned back to the renderer. The steps after this read the body's
		// first material, so that material must already hold the skin profile.
		_baseBodyMesh.materials = _materialArray;

		Material[] _armMaterials = _baseArmMesh.materials;
		// Only the arm material at the race's arm index gets the colour values. They are copied
		// from the body's first material, not read from the profile again.
		_armMaterials[_scriptablePlayerRace._armMaterialIndex].SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
		_armMaterials[_scriptablePlayerRace._armMaterialIndex].SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
		_armMaterials[_scriptablePlayerRace._armMaterialIndex].SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
		_armMaterials[_scriptablePlayerRace._armMaterialIndex].SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
		_baseArmMesh.materials = _armMaterials;

		_baseFeetMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
		_baseFeetMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
		_baseFeetMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
		_baseFeetMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));

		// These run last because the ear, boob, tail and body-hue hair steps copy colour values
		// from the body material set above.
		Apply_CharacterMeshWeights();
		Apply_CharacterBoobDisplay();
		Apply_CharacterEarDisplay();
		Apply_CharacterHairDisplay();
		Apply_CharacterMiscDisplay();
		Apply_CharacterTailDisplay();
	}

	// Internal Functions

	private static readonly int _HUE = Shader.PropertyToID("_Hue");
	private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
	private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
	private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
	private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
	
	/// <summary>
	/// Body blend shapes 0–3 take belly, bottom, torso and muzzle. Face shape 1 also takes muzzle,
	/// while face shape 0 is the blink shape. Character creation displays skip all of this.
	/// </summary>
	void Apply_CharacterMeshWeights() // This sets our height, width, and additional body blend shapes
	{
		if (_isCharacterCreationDisplay) return;
		
		_baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
		_baseBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
		_baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
		_baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);

		_faceMesh.SetBlendShapeWeight(1, _muzzleWeight);
		_baseArmMesh.SetBlendShapeWeight(0, _armWeight);
		_baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
	}
	void Apply_CharacterBoobDisplay()
	{
		if (!_displayBoobs) return;
		// Apply skin color profiles
		_baseBoobMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
		_baseBoobMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
		_baseBoobMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
		_baseBoobMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
		_baseBoobMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
	}
	void Set_DynamicBoneParams()
	{
		// Needs a RaceModelEquipDisplay on this same object. The boob bones are only switched on
		// here and never off, so only the settings toggle in Update turns them off.
		if (!GetComponent<RaceModelEquipDisplay>()._jiggleLockArmor)
		{
			_boobDynamicBones[0].enabled = true;
			_boobDynamicBones[1].enabled = true;
		}
		if (_isCharacterCreationDisplay) return;
		// The bottom and belly bones only move once their blend weight reaches 45. Example: a
		// bottom weight of 44 keeps both bottom bones off.
		_assDynamicBones[0].enabled = _bottomWeight >= 45;
		_assDynamicBones[1].enabled = _bottomWeight >= 45;
		_bellyDynamicBone[0].enabled = _bellyWeight >= 45;
	}
	void Apply_CharacterEarDisplay()
	{
		// With no ear displays, nothing is selected or coloured.
		if (_earDisplays.Length == 0) return;
		// This sets the current ear display
		for (int _index = 0; _index < _earDisplays.Length; _index++)
		{
			// Each ear renderer's parent object is switched on or off, so every option must sit
			// under its own parent.
			if (_index != _SetEarIndex) _earDisplays[_index].transform.parent.gameObject.SetActive(false);
			else _earDisplays[_index].transform.parent.gameObject.SetActive(true);
		}
		SkinnedMeshRenderer _earDisplay = _earDisplays[_setEarIndex];
		if (!_earDisplay) return;
		// Hiding ears only disables the renderer; the selected parent stays active.
		_earDisplay.enabled = !_hideEars;
		// The Texture converts to bool through Unity's object check, so it is false when no ear
		// texture is assigned, and the ear keeps its current texture.
		bool _useTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture; // This is used for the default display
		if (_useTexture) _earDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture;
		// Apply skin color profiles
		_earDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
		_earDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
		_earDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
		_earDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
	}
	void Apply_CharacterHairDisplay()
	{
		// Only a null array stops this step; the helm hair mesh replaces the chosen style whenever
		// _useHelmHair is set.
		if (_scriptablePlayerRace._hairStyleMeshes == null) return;
		// Apply hairstyle mesh
		if (_useHelmHair) _hairStyleMeshFilter.mesh = _scriptablePlayerRace._helmHairMesh;
		else _hairStyleMeshFilter.mesh = _scriptablePlayerRace._hairStyleMeshes[_setHairIndex];
		// Apply skin color profiles
		if (_hairHueIsBodyHue)
		{
			_hairStyleMeshRenderer.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
			_hairStyleMeshRenderer.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
			_hairStyleMeshRenderer.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
			_hairStyleMeshRenderer.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
		}
		else
		{
			_hairStyleMeshRenderer.material.SetFloat(_HUE, _setHairColorProfile._hue);
			_hairStyleMeshRenderer.material.SetFloat(_BRIGHTNESS, _setHairColorProfile._brightness);
			_hairStyleMeshRenderer.material.SetFloat(_CONTRAST, _setHairColorProfile._contrast);
			_hairStyleMeshRenderer.material.SetFloat(_SATURATION, _setHairColorProfile._saturation);
		}
	}

	void Apply_CharacterMiscDisplay()
	{
		// This sets the display to display, all other displays are turned off
		if (_miscDisplays.Length != 0)
		{
			// Only the selected misc display is coloured with the misc profile; the other displays
			// are just deactivated.
			MeshRenderer _miscMesh = _miscDisplays[_setMiscIndex];
			_miscMesh.material.SetFloat(_HUE, _setMiscColorProfile._hue);
			_miscMesh.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
			_miscMesh.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
			_miscMesh.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);
			for (int _index = 0; _index < _miscDisplays.Length; _index++)
			{
				if (_index != _setMiscIndex)_miscDisplays[_index].gameObject.SetActive(false);
				else _miscDisplays[_index].gameObject.SetActive(true);
			}
		}
		if (_miscSkinnedDisplays.Length != 0)
		{
			// Uses the same shared index as the mesh displays, so both lists are expected to line
			// up option by option.
			SkinnedMeshRenderer _miscSkin = _miscSkinnedDisplays[_setMiscIndex];
			_miscSkin.material.SetFloat(_HUE, _setMiscColorProfile._hue);
			_miscSkin.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
			_miscSkin.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
			_miscSkin.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);
			for (int _index = 0; _index < _miscSkinnedDisplays.Length; _index++)
			{
				if (_index != _setMiscIndex) _miscSkinnedDisplays[_index].gameObject.SetActive(false);
				else _miscSkinnedDisplays[_index].gameObject.SetActive(true);
			}
		}
	}
	void Apply_CharacterTailDisplay()
	{
		// With no tail displays, the step does nothing.
		if (_tailDisplays.Length == 0) return;
		// This sets the current tail display
		for (int _index = 0; _index < _tailDisplays.Length; _index++)
		{
			if (_index != _SetTailIndex) _tailDisplays[_index].transform.parent.gameObject.SetActive(false);
			else _tailDisplays[_index].transform.parent.gameObject.SetActive(true);
		}
		SkinnedMeshRenderer _tailDisplay = _tailDisplays[_setTailIndex];
		// This part sets the tail texture if the skin group has one
		if (_scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture) _tailDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture;
		// This apply skin color profiles
		if (_tailIsBodyColor)
		{
			_tailDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
			_tailDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
			_tailDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
			_tailDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
		}
	}

	// External Functions

	public void Reset_Expression() { _eyeConditionIsInfinite = false; _mouthConditionIsInfinite = false; _currentEyeCondition = EyeCondition.Center; _currentMouthCondition = MouthCondition.Closed; }

	/// <summary>
	/// A time of 0 or less makes the condition hold until another Set or Reset_Expression call. A
	/// positive time counts down in Handle_CharacterExpression: Set_EyeCondition(Happy, 2f) shows
	/// Happy for about 2 s and then reverts to Center.
	/// </summary>
	public void Set_EyeCondition(EyeCondition _eyeCondition, float _time) { if (_time <= 0) _time = 0;
		_eyeConditionIsInfinite = _time <= 0; _currentEyeCondition = _eyeCondition; _eyeConditionBuffer = _time; _currentEyeConditionBuffer = 0;}

	/// <summary>
	/// Works like Set_EyeCondition, but a finite mouth condition reverts to Closed when its time
	/// runs out.
	/// </summary>
	public void Set_MouthCondition(MouthCondition _mouthCondition, float _time) { if (_time <= 0) _time = 0;
		_mouthConditionIsInfinite = _time <= 0; _currentMouthCondition = _mouthCondition; _mouthConditionBuffer = _time; _currentMouthConditionBuffer = 0;}
}

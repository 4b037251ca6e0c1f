/*
 * Asset that defines one playable race: its name, description, default name choices, model and
 * base stats, and the weapons, armour and items a new character starts with. It also holds the
 * skin, eye, mouth and hair options, the material slot each body part uses on the model, and the
 * voice clips and footstep pitch.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "race_", menuName = "ScriptableObjects/Game Logic/Playable Race", order = 0)]
public class ScriptablePlayerRace : ScriptableObject
{
    [Header("Race Parameters")]
    public string _raceName = string.Empty;
    [TextArea(4, 5)]
    public string _raceDescription = string.Empty;
    public string[] _raceDefaultNames = new string[0];
    public GameObject _raceModel = null;
    public StatStruct _raceStatStruct;

    [Header("Starting Gear")]
    public ScriptableWeapon[] _startingWeapons = new ScriptableWeapon[0];
    public ScriptableChestpiece[] _startingChestpieces = new ScriptableChestpiece[0];
    public ScriptableLeggings[] _startingLeggings = new ScriptableLeggings[0];
    public ScriptableItem[] _startingItems = new ScriptableItem[0];

    [Header("Appearance")]
    public SkinTextureGroup[] _skinTextureGroups = new SkinTextureGroup[0];
    public EyeTextureGroup[] _eyeTextures = new EyeTextureGroup[0];
    public MouthTextureGroup[] _mouthTextures = new MouthTextureGroup[0];
    public Mesh[] _hairStyleMeshes = new Mesh[0];
    public Mesh _helmHairMesh = null;

    [Header("Model Material Indices")]
    public int _headMaterialIndex = 0;
    public int _bodyMaterialIndex = 1;
    public int _upperLegMaterialIndex = 2;
    public int _lowerLegMaterialIndex = 3;
    /// <summary>
    /// Defaults to 0, the same material slot as the head.
    /// </summary>
    public int _armMaterialIndex = 0;

    [Header("Audio")]
    public AudioClip[] _chatVoiceClips = new AudioClip[0];
    public float _footstepPitch = 1f;
}

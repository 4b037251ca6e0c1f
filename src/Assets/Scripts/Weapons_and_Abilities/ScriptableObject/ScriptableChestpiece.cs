/*
 * Armor asset holding chestpiece display settings for the body, collar, robe skirt, legs, arms and
 * shoulderpads, each with textures, meshes, indices or toggles.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "chestPiece_", menuName = "ScriptableObjects/Item/Equipment/Armor/Chestpiece", order = 1)]
public class ScriptableChestpiece : ScriptableArmor
{
    /// <summary>
    /// Flags are set in Awake so each chestpiece asset marks itself as equipment and armor when
    /// Unity creates or loads it, whatever the inspector holds.
    /// </summary>
    private void Awake() 
    {
        this._isEquipmentItem = true; 
        this._isArmor = true;
    }

    [Header("Chestpiece Params")]
    public Texture _boobOverrideTexture = null;
    public bool _lockBoobs = false;
    public bool _disableJiggleBoobBones = false;

    [Header("Collar Display")]
    public Mesh _neckCollarMesh = null;

    [Header("Robe Skirt Display")]
    public int _robeSkirtIndex = 0;
    public Texture _robeSkirtTexture = null;

    public Texture _legOverrideTexture = null;
    public bool _cullUpperLegs = true;

    [Header("Arms Display")]
    public int _armCuffIndex = 0;
    public bool _textureArms = true;

    [Header("Shoulderpad Display")]
    public ShoulderPadDisplayType _shoulderPadDisplayType = ShoulderPadDisplayType.None;
    public Mesh _shoulderpadMesh = null;
    public Texture _shoulderpadTexture = null;

    /// <summary>
    /// Stored as a byte; None is the default set on the field above.
    /// </summary>
    public enum ShoulderPadDisplayType : byte 
    {
        None,
        Both,
        Left,
        Right
    };
}

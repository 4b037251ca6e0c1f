using UnityEngine;

[CreateAssetMenu(fileName = "leggings_", menuName = "ScriptableObjects/Item/Equipment/Armor/Leggings", order = 2)]
public class ScriptableLeggings : ScriptableArmor
{
    [Header("Leggings Params")]
    [Range (0,99)]
    public int _bootCuffIndex = 0;
    public int _leggingPieceIndex = 0;
    /// <summary>
    /// When true, the dropped-item display keeps the lower leggings mesh hidden.
    /// </summary>
    public bool _textureUpperLegOnly = false;
    public bool _textureFeet = true;
}

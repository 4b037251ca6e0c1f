/*
 * Base asset for armor pieces; validation marks it as armor, and it holds the texture, dye flag
 * and colour profile that item visuals apply.
 */
using UnityEngine;

public class ScriptableArmor : ScriptableEquipment
{
    protected override void OnValidate() 
    {
        base.OnValidate();
        this._isArmor = true;
    }

    [Header("Armor Visuals")]
    public Texture _armorTexture = null;
    public bool _canDyeArmor = true;
    public ColorAdjustShader_Profile _colorAdjustParams = new ColorAdjustShader_Profile { _hue = 0, _saturation = 1, _brightness = 0, _contrast = 1 };
}

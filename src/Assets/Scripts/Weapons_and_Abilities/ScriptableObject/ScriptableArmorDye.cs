/*
 * Consumable asset holding a hue, saturation, brightness and contrast profile, starting from the
 * same defaults as the armor profile.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "dyeConsumable_", menuName = "ScriptableObjects/Item/Consumables/Armor Dye", order = 1)]
public class ScriptableArmorDye : ScriptableConsumable
{
    [Header("Scriptable Armor Dye")]
    public ColorAdjustShader_Profile _dyeParams = new ColorAdjustShader_Profile { _hue = 0, _saturation = 1, _brightness = 0, _contrast = 1 };
}

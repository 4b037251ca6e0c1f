/*
 * Armor asset holding helm display settings: a helm index, hair, ear and misc hiding toggles, and
 * a blend value.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "helm_", menuName = "ScriptableObjects/Item/Equipment/Armor/Helm", order = 0)]
public class ScriptableHelm : ScriptableArmor 
{
    [Header("Helm Params")]
    public int _helmIndex = 0;
    public bool _useHelmHairDisplay = false;
    public bool _hideHair = false;
    public bool _hideEars = false;
    public bool _hideMisc = false;

    /// <summary>
    /// The inspector shows a slider limited to 0 through 100, starting at 0.
    /// </summary>
    [Range(0, 100)]
    public float _blendHelmValue = 0f;
}

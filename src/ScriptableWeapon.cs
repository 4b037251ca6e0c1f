/*
 * Weapon asset data: type, element, damage range, colour adjustment, mesh, texture, trail colours
 * and projectile prefabs. In the editor, OnValidate forces the damage range to integers with the
 * maximum at least one above the minimum.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weapon_", menuName = "ScriptableObjects/Item/Equipment/Weapon", order = 4)]
public class ScriptableWeapon : ScriptableEquipment
{
    // Weapon asset parameters
    [Header("Weapon Parameters")]
    public ScriptableWeaponType weaponType = null;
    public ScriptableCombatElement _combatElement;

    public Vector2 _damageRange = new Vector2(1.0f, 5.0f);

    public ColorAdjustShader_Profile _textureColorAdjust = new ColorAdjustShader_Profile { _hue = 1.0f, _brightness = 0.0f, _contrast = 1.0f, _saturation = 1.0f };
    
    [Header("Weapon Visuals")]
    public Mesh weaponMesh;
    public Texture weaponTexture;

    [Header("Weapon Trail")]
    public Color[] trailColors = new Color[] { Color.white, Color.red };

    [Header("Projectile Parameters")]
    public GameObject[] _weaponProjectiles;
    public float _projectilePoolTime = 3.0f;

    void OnValidate()
    {
        if (_damageRange.x <= 0) { _damageRange.x = 1.0f; }
        // Example: x 4.6, y 3 gives x 2 here; the next check raises y to 3, and rounding keeps 2
        // and 3.
        if (_damageRange.x > _damageRange.y) { _damageRange.x = _damageRange.y - 1.0f; }
        // Example: x 2.4, y 2.9 gives y 3.4; rounding then yields 2 and 3.
        if (_damageRange.y < _damageRange.x + 1) { _damageRange.y = _damageRange.x + 1.0f; }

        _damageRange.x = Mathf.RoundToInt(_damageRange.x);
        _damageRange.y = Mathf.RoundToInt(_damageRange.y);
    }
}

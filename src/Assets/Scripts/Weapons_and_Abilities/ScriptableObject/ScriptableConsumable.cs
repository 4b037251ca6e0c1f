/*
 * Base item for consumables: marks itself consumable on Awake and holds level, class, cooldown and
 * town-only settings.
 */
using UnityEngine;

public class ScriptableConsumable : ScriptableItem
{
    private void Awake() 
    {
        this._isConsumableItem = true;
    }

    [Header("Scriptable Consumable")]

    public int _levelRequirement = 0;
    public ScriptablePlayerBaseClass _baseClassRequirement;

    [Space]
    public float _consumableCooldown = 1.5f;
    public bool _useOnlyInTown = false;

    /// <summary>
    /// Does nothing here; subclasses override it to apply their effect.
    /// </summary>
    public virtual void Use_Consumable(StatusEntity _statusEntity) 
    {
        
    }
}

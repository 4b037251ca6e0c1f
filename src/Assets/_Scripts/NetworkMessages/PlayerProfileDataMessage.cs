/*
 * Mirror network message carrying a whole player profile, from sent password and nickname through
 * appearance, stats, skills and inventory.
 */
using Mirror;

public struct PlayerProfileDataMessage : NetworkMessage
{
    public string _sentPassword;

    public string _nickName;
 
    public int _currency;

    public bool _isAltWeaponEquipped;

    public PlayerAppearance_Profile _appearanceProfile;
    
    public PlayerStats_Profile _statsProfile;

    public PlayerCasting_SkillsProfile _skillsProfile;
    
    public ItemData[] _inventoryProfile;
}

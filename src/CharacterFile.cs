/// <summary>
/// Serializable data holders with no logic: a saved character's name, currency, profiles, inventory
/// and quick-slot item names, and a hosted server's name, password, messages, connection limit and
/// port.
/// </summary>
[System.Serializable]
public class CharacterFile
{
    public string _nickName;
    public int _currency;
    public PlayerAppearance_Profile _appearanceProfile;
    public PlayerStats_Profile _statsProfile;
    public PlayerCasting_SkillsProfile _skillsProfile;
    public ItemData[] _inventoryProfile;

    public bool _isAltWeaponEquipped, _isEmptySlot;
    /// <summary>
    /// A new instance starts with five empty (null) quick-slot entries.
    /// </summary>
    public string[] _quickItemSlotProfile = new string[5];
}
[System.Serializable]
public class ServerHostSettings_Profile
{
    public string _serverName, _serverPassword;
    public string _motd_1, _motd_2, _motd_3;
    public int _maxAllowedConnections;
    public int _serverPort;
}

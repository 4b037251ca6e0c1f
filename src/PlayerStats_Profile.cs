using System;

/// <summary>
/// Plain serializable data; a fresh profile starts at level 1 with an empty attribute array.
/// </summary>
[Serializable]
public class PlayerStats_Profile
{
    public string _classID = string.Empty;
    public int _classTier;
    public int _currentLevel = 1;
    public int _currentExp;
    public int _skillPoints;
    public int _attributePoints;
    public AttributeStruct[] _attributes = new AttributeStruct[0];
}

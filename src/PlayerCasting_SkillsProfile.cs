/*
 * Serializable data holders: a loadout slot pairs a skill asset with its SkillStruct, a library
 * slot adds tier and tag, and the profile holds SkillStructs.
 */
using UnityEngine;

[System.Serializable]
public class SkillLoadOutSlot {
    public ScriptableSkill _scriptSkill;
    public SkillStruct _skillStruct;
}

[System.Serializable]
public class SkillLibrarySlot {
    public ScriptableSkill _scriptSkill;
    public SkillTier _skillTier;
    public string _skillTag = string.Empty;
}

[System.Serializable]
public class PlayerCasting_SkillsProfile {
    public SkillStruct[] _skillStructs;
}

// The start: what the player prefab, the stats and skills menus and the action bar hold for stats and skills (built in code). No game rule lives here.
using UnityEngine;

public static partial class Host
{
    /// <summary>The player prefab's part for stats and skills: the level-up effect with its growing ring, the cast effect's turning ground glyph.</summary>
    static void PlayerSkillsParts(GameObject go)
    {
        var castEffect = go.GetComponentInChildren<PlayerCastEffect>(true);
        var glyph = Child<Light>(castEffect.transform, "GroundGlyph", false);
        glyph.gameObject.AddComponent<RotateObject>();
        Set(castEffect, "_groundGlyphObject", glyph);
        var levelUp = Child<ParticleSystem>(go.transform, "LevelUpEffect", false);
        Child<LerpScale>(levelUp.transform, "Ring", false);
        go.GetComponent<PlayerVisual>()._levelupEffect = levelUp;
    }

    /// <summary>The main scene's part for skills: each action bar slot's highlight (the CanvasGroup a set skill lights up).</summary>
    static void SkillsSceneParts(GameObject inGameUI)
    {
        foreach (var slot in inGameUI.GetComponentsInChildren<ActionSlot>(true)) Child<CanvasGroup>(slot.transform, "Highlight");
    }
}

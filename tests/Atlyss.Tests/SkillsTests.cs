// Issue 13: experience, level up, attribute points, class; skill library, loadout, casting, cooldowns, played from a solo session.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each test plays a fresh solo session; the component properties read from _player each time,
/// because a restart replaces the player object.
/// </summary>
public class SkillsTests : GameTest
{
    Player _player;
    PlayerStats Stats => _player.GetComponent<PlayerStats>();
    PlayerCasting Casting => _player.GetComponent<PlayerCasting>();
    StatusEntity Status => _player.GetComponent<StatusEntity>();
    static StatsMenuCell StatsCell => TabMenu._current._statsCell;
    static SkillsMenuCell SkillsCell => TabMenu._current._skillsCell;
    static ActionBarManager Bar => ActionBarManager._current;
    static T[] Entries<T>(TabMenuCell cell) where T : ListDataEntry => cell._listDataEntries.Cast<T>().ToArray();
    /// <summary>
    /// Experience needed to finish a level, read from the game's curve and truncated to int; it
    /// must match the stat struct's _experience.
    /// </summary>
    static int ExpToLevel(int level) => (int)GameManager._current._statLogics._experienceCurve.Evaluate(level);

    int _slot;
    /// <summary>
    /// Creates the character and starts solo without booting again, as the menu is already up.
    /// </summary>
    void StartSolo() { _slot = Play.CreateCharacter("Nibbs", 0); Restart(false); }
    /// <summary>
    /// Booting reloads the menu from DataPath, so the session after it sees only what was saved to
    /// disk.
    /// </summary>
    void Restart(bool boot) { if (boot) Host.BootToMenu(DataPath); _player = Play.StartSolo(_slot); Host.Run(0.1f); }
    void LeaveAndRestart() { UnityEngine.Object.FindObjectOfType<InGameUI>().Disonnect_Game(); Host.Run(0.1f); Restart(true); }
    /// <summary>
    /// The key is held for one 0.02 s step and released, so it counts as one press.
    /// </summary>
    static void Key(KeyCode key) { Input.Press(key); Host.Run(0.02f); Input.Release(key); Host.Run(0.02f); }

    /// <summary>Picks the skill entry up, holds it over an action bar slot (-1: off the bar) and lets go.</summary>
    static void DragToSlot(SkillListDataEntry entry, int slot)
    {
        // A left-button pointer down picks the entry up; Mouse0 is then held for the frames the
        // drag lasts.
        entry.OnPointerDown(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
        Input.Press(KeyCode.Mouse0);
        Host.Run(0.04f);
        // Showing a slot's tooltip marks it as the slot under the pointer; with -1 no slot is
        // marked, so the release drops the skill off the bar.
        if (slot >= 0) Bar.Init_SkillToolTip(slot);
        Input.Release(KeyCode.Mouse0);
        Host.Run(0.04f);
        // Hidden again so the next drag starts with no slot marked.
        Bar.Disable_SkillToolTip();
    }

    /// <summary>Level 2 by the server's debug key, then the skill point spent on Mend and Mend dragged onto the slot.</summary>
    void LearnMendOnSlot(int slot)
    {
        // F7 raises the level to 2, which grants the one skill point spent below.
        Key(KeyCode.F7);
        Key(InputControlManager.current.statMenu);
        // The stat menu is open, so the skills cell has entries; Mend is the first.
        var mend = Entries<SkillListDataEntry>(SkillsCell)[0];
        mend.Init_RankUpSkill();
        Host.Run(0.04f);
        DragToSlot(mend, slot);
        Key(InputControlManager.current.statMenu);
    }

    [Fact]
    public void Experience_FillsTheBarThenLevelsUp_PointsGrantedAndReplenished()
    {
        StartSolo();
        var expText = Host.Get<Text>(UnityEngine.Object.FindObjectOfType<InGameUI>(), "_text_experienceCounter");
        // 30 shown as 60.00% means level 1 needs 50.
        Stats.GainExp(30, 1);                           // what a level 1 creep's death grants
        Host.Run(0.1f);
        Assert.Equal((1, 30, ExpToLevel(1)), (Stats._currentLevel, Stats._currentExp, Stats._statStruct._experience));
        Assert.Equal("30 (60.00%)", expText.text);

        // Health and mana lowered first, so the level up can be seen to refill both to their
        // maxima.
        Status.Subtract_health(20);
        Status.Change_Mana(5);
        // 30 more makes 60: 50 finish level 1 and the other 10 carry into level 2.
        Stats.GainExp(30, 1);
        Host.Run(0.1f);
        Assert.Equal((2, 10, ExpToLevel(2)), (Stats._currentLevel, Stats._currentExp, Stats._statStruct._experience));
        Assert.Equal((2, 1), (Stats._currentAttributePoints, Stats._currentSkillPoints));
        var messages = _player.GetComponent<ChatBehaviour>()._gameLogicMessages;
        Assert.Contains("Obtained Skill Points. (+1)", messages);
        Assert.Equal((Stats._statStruct._maxHealth, Stats._statStruct._maxMana), (Status._currentHealth, Status._currentMana));

        Key(KeyCode.F7);                                // the server's level-up key; skill points come on even levels
        // Level 3 adds 2 attribute points (4 in all) and no skill point, so skill points stay at
        // 1.
        Assert.Equal((3, 4, 1), (Stats._currentLevel, Stats._currentAttributePoints, Stats._currentSkillPoints));
        Assert.Equal("Obtained Attribute Points. (+2)", messages.Last());   // and no skill points announced
    }

    [Fact]
    public void AttributePoints_ListedProjectedApplied_OverspendAndNoneLeftRefused()
    {
        StartSolo();
        // Level 2 brings 2 attribute points to place.
        Key(KeyCode.F7);
        Key(InputControlManager.current.statMenu);
        var entries = Entries<AttributeListDataEntry>(StatsCell);
        Assert.Equal(new[] { "Strength", "Mind", "Dexterity", "Vitality" }, entries.Select(e => e._dataNameText.text));
        var strength = entries[0];
        int value = Stats._playerAttributes[0]._attributeValue;
        var before = Stats._statStruct;
        var attackText = Host.Get<Text>(StatsCell, "_statsCell_attackCounter");

        // Holding the button repeats it up to the 2 points there are, and no further; the minus button takes them back.
        Input.Press(KeyCode.Mouse0);
        Host.Run(0.02f);
        // With the mouse held, the apply button repeats during the 0.6 s but stops at the 2 points
        // there are; _phantomAtbPoints counts points not yet placed.
        strength.Init_ApplyAttributePoint();
        Host.Run(0.6f);
        Input.Release(KeyCode.Mouse0);
        Assert.Equal((2, value + 2, 0), (strength._pointsPutIn, strength._heldAttributeValue, StatsCell._phantomAtbPoints));
        // Both points back; with none put in, the entry leaves its applying state.
        strength.Init_RemoveAttributePoint();
        strength.Init_RemoveAttributePoint();
        Host.Run(0.1f);
        Assert.Equal((0, false, 2), (strength._pointsPutIn, strength._isApplyingAttributePoints, StatsCell._phantomAtbPoints));

        // One point placed: the menu projects the stats it would give.
        strength.Init_ApplyAttributePoint();
        Host.Run(0.04f);
        // One strength point projects 2 more attack, shown on the counter as +(2).
        Assert.Equal(before._attack + 2, StatsCell._projectionStatStruct._attack);
        Assert.EndsWith("+(2)</color>", attackText.text);
        strength.Init_ApplyAttributePoint();
        Host.Run(0.04f);
        // The second point uses the last one, so the single-point button turns off.
        Assert.False(strength._attributeButton_singlePoint.interactable);
        // Applying commits both points: attack +4 and max health +6, so each strength point gave 2
        // attack and 3 health here.
        StatsCell.Apply_AttributePoints();
        Host.Run(0.1f);
        Assert.Equal((value + 2, 0), (Stats._playerAttributes[0]._attributeValue, Stats._currentAttributePoints));
        Assert.Equal((before._attack + 4, before._maxHealth + 6), (Stats._statStruct._attack, Stats._statStruct._maxHealth));
        Assert.Contains($">{before._attack + 4}</color>", attackText.text);

        // With no points left the press changes nothing.
        strength.Init_ApplyAttributePoint();            // none left
        Assert.Equal((false, value + 2), (strength._isApplyingAttributePoints, strength._heldAttributeValue));
    }

    [Fact]
    public void Class_SetByTheDebugKey_ShownAndNamesTheSkillLibraryAfterRestart()
    {
        StartSolo();
        var classTag = Host.Get<Text>(StatsCell, "_statsCell_baseClassTag");
        // A new character is Novice with Mend as its only skill.
        Assert.Equal("Novice", classTag.text);
        Assert.Equal(new[] { "Mend" }, Casting._skillLibrary.Select(s => s._scriptSkill._skillName));

        // F8 makes the character a Mystic; the stats cell shows it at once.
        Key(KeyCode.F8);
        Assert.Equal("Mystic", classTag.text);
        // After the leave and a boot, the library adds Quicken at Class tier, so the skills cell
        // holds two entries.
        LeaveAndRestart();
        Assert.Equal(new[] { ("Mend", SkillTier.Novice), ("Quicken", SkillTier.Class) }, Casting._skillLibrary.Select(s => (s._scriptSkill._skillName, s._skillTier)));
        Assert.Equal(2, SkillsCell._listDataEntries.Count);
        SkillsCell.Select_SkillTab((int)SkillTier.Class);
        Host.Run(0.04f);
        Assert.Equal("Mystic Skillbook", Host.Get<Text>(SkillsCell, "_skillsCell_classHeader").text);
        Assert.Equal("Mystic", Host.Get<Text>(StatsCell, "_statsCell_baseClassTag").text);
    }

    [Fact]
    public void Skill_RankedSlottedCast_SpendsManaCoolsDown_RefusedWhileCooling_HitDelaysCast()
    {
        StartSolo();
        Key(KeyCode.F7);
        Key(InputControlManager.current.statMenu);
        var mend = Entries<SkillListDataEntry>(SkillsCell)[0];
        // Mend is still rank 0 here, so the drag leaves the slot empty.
        DragToSlot(mend, 0);                            // not learned yet: rank 0 stays off the bar
        Assert.Null(Casting._skillLoadoutSlots[0]._scriptSkill);
        mend.Init_RankUpSkill();
        // 0.4 s for the menu's rank-up command to go through.
        Host.Run(0.4f);                                 // the menu's command buffer
        Assert.Equal((1, 0), (Casting._playerSkillStructs[0]._rank, Stats._currentSkillPoints));
        // The only skill point is spent, so the rank stays 1.
        mend.Init_RankUpSkill();                        // no skill point left
        Host.Run(0.04f);
        Assert.Equal(1, Casting._playerSkillStructs[0]._rank);
        DragToSlot(mend, 0);
        Key(InputControlManager.current.statMenu);
        Assert.Equal("Mend", Casting._skillLoadoutSlots[0]._scriptSkill._skillName);
        Assert.Equal("Mend", Host.Get<ActionSlot[]>(Bar, "_actionSlots")[0]._scriptSkill._skillName);

        int mana = Status._currentMana;
        Key(InputControlManager.current.actionBar_0);   // cast time 0.85 s
        Assert.True(Casting._isCasting);
        Assert.Equal("Mend", Host.Get<Text>(Bar, "_castBarTag").text);
        // 0.3 s into the 0.85 s cast a 3-point hit lands.
        Host.Run(0.3f);
        Status.TakeDamage(new DamageStruct { _damageValue = 3, _damageElement = GameManager._current._statLogics._defaultCombatElement, _conditionSlots = new ConditionSlot[0] });
        Host.Run(0.6f);
        // At 0.9 s the cast would be over without the hit; it must then end within 0.6 s more.
        Assert.True(Casting._isCasting);                // the hit set it back by half a second
        Assert.True(Host.RunUntil(() => !Casting._isCasting, 0.6f));

        // The cast costs 8 mana and applies Regeneration.
        Assert.Equal(mana - 8, Status._currentMana);
        Assert.Contains("Regeneration", Status._syncConditions);
        float cooldown = Casting._skillCoolDowns[0];
        Assert.InRange(cooldown, 5f, 6f);
        Host.Run(0.04f);
        var cooldownImage = Host.Get<ActionSlot[]>(Bar, "_actionSlots")[0]._skillCoolDown;
        Assert.True(cooldownImage.enabled);
        // Right after the cast, the slot's cooldown fill stays near full.
        Assert.InRange(cooldownImage.fillAmount, 0.8f, 1f);

        Host.Run(0.5f);                                 // past the global cooldown
        // Pressed during Mend's own cooldown: no cast starts, and the cooldown keeps counting
        // down.
        Key(InputControlManager.current.actionBar_0);
        Assert.False(Casting._isCasting);
        Assert.InRange(Casting._skillCoolDowns[0], 4f, cooldown - 0.5f);

        Key(InputControlManager.current.statMenu);      // the skill's icon dragged and let go off the bar: the cooldown runs on
        DragToSlot(mend, -1);
        // Taken off the bar, the skill's cooldown keeps running and is not reset.
        Assert.InRange(Casting._skillCoolDowns[0], 3.5f, cooldown - 0.5f);
    }

    [Fact]
    public void CastGlyph_LaidFaceDownWithItsXAndYIgnored_TurnsOnlyAboutItsOwnZ()
    {
        StartSolo();
        var glyph = _player.GetComponentInChildren<PlayerCastEffect>(true).GetComponentInChildren<RotateObject>(true);
        Host.Set(glyph, "_ignoreX", true);              // as the inspector sets them
        Host.Set(glyph, "_ignoreY", true);
        // Turning 90° about X points local forward down, the glyph lying face down.
        glyph.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        glyph.Alter_RotationValues(new Vector3(3f, 3f, 20f));   // a glyph skill's turn speed (PlayerCastEffect) and stray x, y rates
        Host.Run(1f);
        // After a second, forward still points down within half a degree, so the x and y rates
        // were ignored, while the changed rotation shows the turn about z.
        Assert.True(Vector3.Angle(Vector3.down, glyph.transform.forward) < 0.5f, glyph.transform.forward.ToString());
        Assert.NotEqual(Quaternion.Euler(90f, 0f, 0f), glyph.transform.localRotation);
    }

    [Fact]
    public void Loadout_AndRanks_SavedWithTheCharacter_FoundAfterRestart()
    {
        StartSolo();
        // Mend at rank 1 placed on the third slot, index 2.
        LearnMendOnSlot(2);
        Assert.Equal("Mend", Casting._skillLoadoutSlots[2]._scriptSkill._skillName);

        LeaveAndRestart();
        Assert.Equal("Mend", Casting._skillLoadoutSlots[2]._scriptSkill._skillName);
        // Rank, slot index and applied flag come back from the file, as do level 2 and the spent
        // skill point.
        Assert.Equal((1, 2, true), (Casting._skillLoadoutSlots[2]._skillStruct._rank, Casting._skillLoadoutSlots[2]._skillStruct._loadoutIndex, Casting._skillLoadoutSlots[2]._skillStruct._isAppliedToLoadout));
        Assert.Equal((2, 0), (Stats._currentLevel, Stats._currentSkillPoints));
        Assert.Equal("Mend", Host.Get<ActionSlot[]>(Bar, "_actionSlots")[2]._scriptSkill._skillName);

        // Clearing the loadout empties the slot again.
        SkillsCell.Clear_SkillLoadout();                // the skills menu's clear button, in town
        Host.Run(0.04f);
        Assert.Null(Casting._skillLoadoutSlots[2]._scriptSkill);
    }

    [Fact]
    public void StatRules_AttributesPlusRaceBase_ExperienceScaledByLevelDifference()
    {
        StartSolo();
        var logic = GameManager._current._statLogics;
        var race = GameManager._current.LocateRace("Imp")._raceStatStruct;
        var attrs = Stats._playerAttributes;
        // Each base stat is the race's base plus, for every attribute, its value times that
        // attribute's per-point stat.
        int Sum(System.Func<StatStruct, int> stat) => stat(race) + Enumerable.Range(0, attrs.Count).Sum(i => attrs[i]._attributeValue * stat(logic._statAttributes[i]._attributeStatStruct));
        Assert.Equal(Sum(s => s._maxHealth), Stats._baseStatStruct._maxHealth);   // before equipment
        Assert.Equal(Sum(s => s._maxMana), Stats._baseStatStruct._maxMana);
        Assert.Equal(Sum(s => s._attack), Stats._baseStatStruct._attack);
        Assert.Equal(Sum(s => s._defense), Stats._baseStatStruct._defense);

        // Returns how much _currentExp rose for one kill of a creep of the given level.
        int Gain(int exp, int creepLevel) { int before = Stats._currentExp; Stats.GainExp(exp, creepLevel); return Stats._currentExp - before; }
        Assert.Equal(10, Gain(10, 1));                  // same level: as given
        // One level above: 10 × 1.02 = 10.2, truncated to 10.
        Assert.Equal(10, Gain(10, 2));                  // one above: x1.02, rounded down
        // Two above: 10 × 1.35 = 13.5, truncated to 13.
        Assert.Equal(13, Gain(10, 3));                  // two above: x1.35
        Key(KeyCode.F7); Key(KeyCode.F7);               // level 3
        // At level 3, a level 2 creep gives 100 × 0.98 = 98.
        Assert.Equal(98, Gain(100, 2));                 // one below: x0.98
        Assert.Equal(65, Gain(100, 1));                 // two below: x0.65
        // A level 10 creep is far above, so 1000 is capped at 35% of what level 3 needs.
        Assert.Equal((int)(0.35f * ExpToLevel(3)), Gain(1000, 10));   // far above: capped at 35% of the level's need
    }
}

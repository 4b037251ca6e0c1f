// Issue 14: conditions applied (skill, item), ticking, ending and shown; the selected target shown — from a solo session, on keys and clicks.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ConditionsTests : GameTest
{
    Player _player;
    StatusEntity Status => _player.GetComponent<StatusEntity>();
    PlayerStats Stats => _player.GetComponent<PlayerStats>();
    static InputControlManager Keys => InputControlManager.current;
    /// <summary>
    /// Each half lasts 0.02 s so the game sees the key held for at least one frame, then sees it
    /// released, before the next step.
    /// </summary>
    static void Key(KeyCode key) { Input.Press(key); Host.Run(0.02f); Input.Release(key); Host.Run(0.02f); }
    string[] Applied => Status._appliedConditions.Select(c => c._scriptableCondition._conditionName).ToArray();
    static string[] Listed => InGameUI._current._conditionDataEntries.Select(e => e._conditionData._scriptableCondition._conditionName).ToArray();

    void StartSolo() => _player = Play.StartSolo(Play.CreateCharacter("Nibbs", 0));

    /// <summary>Sent to the field as its portal does; its first active creep.</summary>
    Creep EnterField()
    {
        _player.Cmd_SceneTransport(Host.FieldScene, "startPoint");
        // The scene path changes before the player counts as in game, so both conditions are
        // awaited.
        Assert.True(Host.RunUntil(() => _player.gameObject.scene.path == Host.FieldScene && _player._currentGameCondition == GameCondition.In_Game, 20f));
        Creep slime = null;
        // The assignment inside the predicate keeps the creep that satisfied it, so no second
        // search is needed.
        Assert.True(Host.RunUntil(() => (slime = Object.FindObjectsOfType<Creep>().FirstOrDefault(c => c._currentCreepCondition == CreepCondition.Active)) != null, 10f));
        return slime;
    }

    /// <summary>The item dropped at the player's feet (as a creep's drop lands), picked up with the interact key.</summary>
    void PickUp(string item)
    {
        var inv = _player.GetComponent<PlayerInventory>();
        GameManager._current.SpawnItemObject(new ItemStruct { _itemName = item, _quantity = 1, _modifierIndex = -1 }, null, _player.transform.position + new Vector3(0f, 1f, 1f), 0, _player.gameObject.scene);
        // One second lets the dropped item land within reach before the interact key is pressed.
        Host.Run(1f);
        Input.Press(Keys.interact);
        // The key stays held until the item is in the inventory, for up to 3 s.
        Assert.True(Host.RunUntil(() => inv._heldItems.Any(h => h._itemName == item), 3f), "picked up " + item);
        Input.Release(Keys.interact);
        Host.Run(0.1f);
    }

    /// <summary>The inventory opened, the pointer over the item's entry, right click, the inventory closed.</summary>
    void Use(string item)
    {
        Key(Keys.statMenu);
        var entry = TabMenu._current._itemCell._listDataEntries.Cast<ItemListDataEntry>().First(e => e._itemData._itemName == item);
        // Right click acts on the entry under the pointer, so the entry is entered first and left
        // afterwards.
        entry.OnPointerEnter(new PointerEventData(EventSystem.current));
        Key(KeyCode.Mouse1);
        entry.OnPointerExit(new PointerEventData(EventSystem.current));
        Key(Keys.statMenu);
    }

    [Fact]
    public void StatusCondition_FromASkill_HealsEachSecond_EndsWithItsEntry()
    {
        StartSolo();
        Key(KeyCode.F7);                                // level 2: a skill point for Mend
        Key(Keys.statMenu);
        var mend = TabMenu._current._skillsCell._listDataEntries.Cast<SkillListDataEntry>().First();
        // Mend is ranked up with the level 2 point, then pressed and released over action bar slot
        // 0, so that actionBar_0 casts it.
        mend.Init_RankUpSkill();
        Host.Run(0.4f);
        mend.OnPointerDown(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
        Input.Press(KeyCode.Mouse0);
        Host.Run(0.04f);
        ActionBarManager._current.Init_SkillToolTip(0);
        Input.Release(KeyCode.Mouse0);
        Host.Run(0.04f);
        ActionBarManager._current.Disable_SkillToolTip();
        Key(Keys.statMenu);

        // Losing 40 health leaves room for every heal tick to show in full.
        Status.Subtract_health(40);
        int hp = Status._currentHealth;
        Key(Keys.actionBar_0);                          // Mend: 0.85 s cast, then Regeneration: +4 health each second for 5 s
        Assert.True(Host.RunUntil(() => Status._syncConditions.Count > 0, 1f));
        Assert.Equal(new[] { "Regeneration" }, Status._syncConditions);
        Assert.Equal(new[] { "Regeneration" }, Applied);
        Assert.Equal(new[] { "Regeneration" }, Listed);
        // The on-screen entry holds the very condition object that was applied, not a copy.
        Assert.Same(Status._appliedConditions[0], InGameUI._current._conditionDataEntries[0]._conditionData);

        // Ticks land 1 s, 2 s and 3 s after the condition starts. At 1.1 s one tick (+4) has
        // landed, and at 3.1 s three (+12).
        Host.Run(0.5f);
        Assert.Equal(hp, Status._currentHealth);        // none before the first second
        Host.Run(0.6f);
        Assert.Equal(hp + 4, Status._currentHealth);
        Host.Run(2f);
        Assert.Equal(hp + 12, Status._currentHealth);   // once a second, not once each half second
        // About 1.9 s of the 5 s remain, shown as "2".
        Assert.Equal("2", Host.Get<Text>(InGameUI._current._conditionDataEntries[0], "_conditionDurationCounter").text);

        Host.Run(2f);
        Assert.Empty(Status._syncConditions);
        Assert.Empty(Status._appliedConditions);
        Host.Run(0.04f);
        Assert.Empty(InGameUI._current._conditionDataEntries);
        // There are four or five ticks (+16 to +20), depending on whether the last one lands
        // before the condition ends.
        Assert.InRange(Status._currentHealth, hp + 16, hp + 20);
    }

    [Fact]
    public void ItemConditions_StatsSpeedAndModel_AppliedInOrder_EndAfterTheirDurationOrAtDeath()
    {
        StartSolo();
        PickUp("Might Tonic");
        PickUp("Swiftness Tonic");
        PickUp("Frog Brew");
        var move = _player.GetComponent<PlayerMove>();
        int attack = Stats._statStruct._attack;
        // The speed bonus is a share of the base move speed, added to the current speed. At 25%,
        // 0.25 × base is added.
        float speed = move._movSpeed, baseSpeed = GameManager._current._statLogics._baseMoveSpeed;

        Use("Might Tonic");                             // +5 attack for 10 s
        Assert.Equal(attack + 5, Stats._statStruct._attack);
        Host.Run(1.5f);                                 // the items' shared cooldown
        Use("Swiftness Tonic");                         // +25% speed for 8 s
        Assert.Equal(speed + baseSpeed * 0.25f, move._movSpeed, 3);
        Host.Run(1.5f);
        Use("Frog Brew");                               // polymorph for 5 s
        // The cast time of the polymorph, used to check that it lasts its 5 s.
        float frog = Time.time;
        Assert.Equal(new[] { "Might", "Swiftness", "Polymorph" }, Status._syncConditions);
        Assert.Equal(new[] { "Might", "Swiftness", "Polymorph" }, Applied);
        Assert.Equal(new[] { "Might", "Swiftness", "Polymorph" }, Listed);
        Assert.DoesNotContain(_player.GetComponent<PlayerInventory>()._heldItems, h => h._itemName.Contains("Tonic") || h._itemName == "Frog Brew");

        // Polymorph ends after its duration, the others keep their places and effects; death ends the rest, undoing them.
        Assert.True(Host.RunUntil(() => !Applied.Contains("Polymorph"), 6f));
        // ±0.1 s allows for the frame steps of the run.
        Assert.InRange(Time.time - frog, 4.9f, 5.1f);
        Assert.Equal(new[] { "Might", "Swiftness" }, Applied);
        Assert.Equal((attack + 5, speed + baseSpeed * 0.25f), (Stats._statStruct._attack, move._movSpeed));
        // The condition list on screen catches up a frame after the applied list.
        Host.Run(0.04f);
        Assert.Equal(new[] { "Might", "Swiftness" }, Listed);
        Status.Subtract_health(Status._currentHealth);  // a deadly hit
        Host.Run(0.1f);
        Assert.Empty(Status._syncConditions);
        Assert.Empty(Status._appliedConditions);
        Assert.Empty(InGameUI._current._conditionDataEntries);
        Assert.Equal((attack, speed), (Stats._statStruct._attack, move._movSpeed));
    }

    /// <summary>Picks the target under the cursor, as a skill needing a target asks.</summary>
    void ClickTarget(Transform at)
    {
        _player.GetComponent<PlayerTargeting>().Init_TargetSelection(-1);
        // The screen point 1 m above the target's origin, so the click lands on its body rather
        // than at its feet.
        Input.mousePosition = CameraFunction._current._mainCamera.WorldToScreenPoint(at.position + Vector3.up);
        Key(KeyCode.Mouse0);
    }

    /// <summary>To the field, 6 m from its slime once the camera has caught up.</summary>
    Creep ToTheFieldSlime()
    {
        var slime = EnterField();
        // The offset is 6 m on each of x and z, which is about 8.5 m in a straight line.
        _player.transform.position = slime.transform.position + new Vector3(-6f, 0f, -6f);
        Host.Run(1.5f);                                 // the camera catches up
        return slime;
    }

    [Fact]
    public void TargetConditions_ShownForTheTargetPickedLast()
    {
        StartSolo();
        var slime = ToTheFieldSlime().GetComponent<StatusEntity>();
        Resources.Load<ScriptableCondition>("_condition/condition_regeneration").Apply_ConditionToEntity(slime);   // one condition each, from elsewhere
        Resources.Load<ScriptableCondition>("_condition/condition_might").Apply_ConditionToEntity(Status);
        ClickTarget(slime.transform);
        // The list is read once. The later checks show it is refilled in place when the target
        // changes, not replaced.
        var grid = TargetInfoDisplayManager._current._conditionDataEntries;
        Assert.Same(slime._appliedConditions.Single(), grid.Single()._conditionData);
        ClickTarget(_player.transform);                 // the player picks itself instead
        Assert.Same(Status, TargetInfoDisplayManager._current._setStatusEntityTarget);
        Assert.Same(Status._appliedConditions.Single(), grid.Single()._conditionData);
    }

    [Fact]
    public void Target_PickedWithTheCursor_Shown_ClearedWhenARecallScrollTakesThePlayerHome()
    {
        StartSolo();
        PickUp("Recall Scroll");
        var slime = ToTheFieldSlime();

        var targeting = _player.GetComponent<PlayerTargeting>();
        var info = TargetInfoDisplayManager._current;
        var slimeStatus = slime.GetComponent<StatusEntity>();
        ClickTarget(slime.transform);
        Assert.Same(slimeStatus, targeting._syncSelectedEntity);
        Assert.True(slimeStatus._isTargeted);
        Assert.Equal(1f, Host.Get<CanvasGroup>(info, "_displayGroup").alpha);
        Assert.Equal("Slime", Host.Get<Text>(info, "_targetNameField").text);
        Assert.Equal("<color=yellow>1</color>", Host.Get<Text>(info, "_targetLevelCounter").text);
        Assert.Equal(1f, Host.Get<Image>(info, "_targetHealthFill").fillAmount);
        slimeStatus.Subtract_health(10);                // a hit from elsewhere
        Host.Run(0.04f);
        // The slime has 40 health, and 10 off leaves 30 / 40 = 0.75.
        Assert.Equal(30f / 40f, Host.Get<Image>(info, "_targetHealthFill").fillAmount);

        Host.RunUntil(() => _player._currentPlayerAction == PlayerAction.Idle, 2f);   // the click swung the sword too
        Use("Recall Scroll");                           // Recall: back to the Sanctum
        Assert.Equal(new[] { "Recall" }, Applied);
        Assert.True(Host.RunUntil(() => _player.gameObject.scene.path == Host.HubScene && _player._currentGameCondition == GameCondition.In_Game, 20f));
        // Gives the arrival in the hub time to clear the target and end Recall.
        Host.Run(0.2f);
        Assert.Empty(Status._appliedConditions);
        Assert.Null(targeting._syncSelectedEntity);     // the target is left behind
        Assert.Null(info._setStatusEntityTarget);
        Assert.Equal(0f, Host.Get<CanvasGroup>(info, "_displayGroup").alpha);
    }

    [Fact]
    public void StatConditions_OnACreep_OneEnding_LeavesTheOthersBonusAndTheCreepsOwnStats()
    {
        StartSolo();
        var slime = EnterField();
        var status = slime.GetComponent<StatusEntity>();
        var might = Resources.Load<ScriptableCondition>("_condition/condition_might");   // +5 attack for 10 s
        // Stackable and not refreshable, so a second Might adds a second instance instead of
        // resetting the first.
        might._isStackable = true;
        might._isRefreshable = false;
        // A copy of the slime's stats taken before either Might.
        var stats = slime._statStruct;
        might.Apply_ConditionToEntity(status);
        Host.Run(1f);
        might.Apply_ConditionToEntity(status);          // a second Might, a second later
        // Two Mights give +5 each.
        Assert.Equal(stats._attack + 10, slime._statStruct._attack);
        // The first Might ends about 10 s after it was applied, leaving only the second.
        Assert.True(Host.RunUntil(() => status._appliedConditions.Count == 1, 10f));
        // The expected stats are the originals plus the one remaining +5.
        stats._attack += 5;
        Assert.Equal(stats, slime._statStruct);         // the second's bonus stays, on the slime's level-grown health and the rest
    }
}

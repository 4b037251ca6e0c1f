// Issue 5: the shipped data, loaded through GameManager as the game does, is found by the names the game looks it up by.
using UnityEngine;

public class DataTests : GameTest
{
    [Fact]
    public void GameManager_LocatesEachShippedAssetByItsName()
    {
        var gm = GameManager._current;
        // Each loop loads every asset of that type from all Resources folders and requires the
        // lookup by its name to return that same instance, so a duplicate name or a lookup that
        // builds a new object fails.
        foreach (var item in Resources.LoadAll<ScriptableItem>("")) Assert.Same(item, gm.LocateItem(item._itemName));
        foreach (var race in Resources.LoadAll<ScriptablePlayerRace>("")) Assert.Same(race, gm.LocateRace(race._raceName));
        foreach (var cls in Resources.LoadAll<ScriptablePlayerBaseClass>("")) Assert.Same(cls, gm.LocateClass(cls._className));
        foreach (var creep in Resources.LoadAll<ScriptableCreep>("")) Assert.Same(creep, gm.LocateCreep(creep._creepName));
        // Combat elements are checked through the default one alone, not by a scan.
        Assert.Same(gm._statLogics._defaultCombatElement, gm.LocateCombatElement(gm._statLogics._defaultCombatElement._elementName));

        // Sorting makes load order irrelevant; exactly these two races may ship.
        Assert.Equal(new[] { "Imp", "Poon" }, Resources.LoadAll<ScriptablePlayerRace>("").Select(r => r._raceName).OrderBy(n => n));
        Assert.NotNull(gm.LocateClass(gm._statLogics._emptyClassName));
        Assert.Equal(4, gm._statLogics._statAttributes.Length);
        Assert.Contains(gm._statLogics._statAttributes, a => a._attributeName == "Strength");
        Assert.True(GameManager._globalGravity < 0);
        // An unknown name must give null, not throw.
        Assert.Null(gm.LocateItem("No Such Item"));
    }
}

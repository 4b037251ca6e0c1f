// Issue 11: combat — swings, charge, jump attack, bow, block, the damage rule, creep AI, death, exp, drops, respawn, arena waves — in the field of a solo session, on keys.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class CombatTests : GameTest
{
    static Player P => Player._mainPlayer;
    static InputControlManager Keys => InputControlManager.current;

    /// <summary>Solo session with the race's starting weapon (0 sword, 1 bow), sent to the field (Outer Sanctum) as the world portal's teleport does.</summary>
    static void EnterField(int weapon = 0)
    {
        Play.StartSolo(Play.CreateCharacter("Nibbs", 0, weapon));
        P.Cmd_SceneTransport(Host.FieldScene, "startPoint");
        Assert.True(Host.RunUntil(() => P.gameObject.scene.path == Host.FieldScene && P._currentGameCondition == GameCondition.In_Game, 10f));
    }

    /// <summary>The field spawner's slime once it stands active; it never dodges (evasion is the damage rule test's).</summary>
    static Creep FieldSlime()
    {
        Creep c = null;
        Assert.True(Host.RunUntil(() => (c = Object.FindObjectsOfType<Creep>().FirstOrDefault(x => x._parentCreepSpawner && !x._parentCreepSpawner.GetComponent<CreepArena>())) && c._currentCreepCondition == CreepCondition.Active, 10f));
        c._statStruct._evasion = 0f;
        return c;
    }

    static int Health(Component c) => c.GetComponent<StatusEntity>()._currentHealth;

    /// <summary>Stands the player `distance` south of the creep, facing it.</summary>
    static void StandBefore(Creep c, float distance = 2.5f)
    {
        var at = c.transform.position; at.y = 0f;
        P.transform.SetPositionAndRotation(at + Vector3.back * distance, Quaternion.LookRotation(Vector3.forward));
    }

    static void Tap(KeyCode key) { Input.Press(key); EngineHost.Step(1); Input.Release(key); }

    /// <summary>Swings (or shoots) at the creep until it dies; the weapon comes out on the first press.</summary>
    static void Kill(Creep c, float distance = 2.5f)
    {
        for (int i = 0; i < 60 && c._currentCreepCondition != CreepCondition.Dead; i++)
        {
            StandBefore(c, distance);
            Tap(Keys.attack);
            Host.Run(0.3f);
        }
        Assert.Equal(CreepCondition.Dead, c._currentCreepCondition);
    }

    static FloatingValue[] NumbersOver(Component c) => Object.FindObjectsOfType<FloatingValue>().Where(f => f._setFollowObject == c.transform).ToArray();
    static bool Shows(FloatingValue f, FloatTextColor color) => f._textMesh.colorGradientPreset == f._floatGradients[(int)color];

    [Fact]
    public void Sword_KillsSlime_GainsExp_DropsItemsAndCurrency_SpawnerRespawnsIt()
    {
        var slimeData = Resources.Load<ScriptableCreep>("_creep/creep_slime");
        slimeData._itemDrops[0]._dropChance = 1f;   // its jelly always drops
        EnterField();
        var c = FieldSlime();
        c.GetComponent<ItemDropEntity>()._currencyRange = 0;   // its coins: the median exactly
        var stats = P.GetComponent<PlayerStats>();
        int max = c._statStruct._maxHealth;
        Assert.Equal((int)GameManager._current._statLogics._maxHealthCurve.Evaluate(0) + slimeData._creepStatStruct._maxHealth, max);

        StandBefore(c);
        Tap(Keys.attack);   // takes the sword out and swings: the clip's event turns the hit box on
        Assert.True(Host.RunUntil(() => Health(c) < max, 1f));
        Assert.Equal(WeaponSheatheCondition.TakenOut, P.GetComponent<PlayerCombat>()._currentSheathCondition);
        var number = NumbersOver(c).Single();
        Assert.Equal(max - Health(c), number._value);
        Assert.True(Shows(number, FloatTextColor.Damage) || Shows(number, FloatTextColor.Critical));

        Kill(c);
        var logic = GameManager._current._statLogics;
        Assert.Equal((int)((int)logic._experienceCurve.Evaluate(c._creepLevel) * logic._experienceGainPercent) + slimeData._creepStatStruct._experience, stats._currentExp);
        Host.Run(0.1f);
        var drops = Object.FindObjectsOfType<ItemObject>().Where(o => o.gameObject.scene == c.gameObject.scene).ToArray();
        Assert.Contains(drops, o => o._itemStruct._itemName == "Slime Jelly" && o._taggedID == P.netIdentity);
        Assert.Contains(drops, o => o._currencyDropAmount == slimeData._medianCurrencyDrop && o._taggedID == P.netIdentity);

        Assert.True(Host.RunUntil(() => c._currentCreepCondition == CreepCondition.Active, 8f));   // the same creep, back at full health
        Assert.Equal(max, Health(c));
        Assert.True(Vector3.Distance(c.transform.position, Host.CreepSpawnerPosition) < 8f);
    }

    [Fact]
    public void Drops_CoinsKeepTheirMedian_JellyReachesItsDropQuantity_AnEmptyPoolListMakesAPool()
    {
        var slimeData = Resources.Load<ScriptableCreep>("_creep/creep_slime");
        slimeData._itemDrops[0]._dropChance = 1f;   // its jelly (drop quantity 2) always drops
        EnterField();
        var drop = FieldSlime().GetComponent<ItemDropEntity>();
        for (int i = 0; i < 30; i++) drop.Server_DropItem(P.netIdentity);   // as thirty deaths would
        var chest = new GameObject("Chest");   // a chest: its trigger pours ten coin drops, 1 to 9999 coins each
        var trigger = chest.AddComponent<InteractTrigger>();
        var coins = chest.AddComponent<ItemDropEntity>();
        coins._itemDrops = new ItemDrop[0];
        coins._currencyMedian = 5000;
        coins._currencyRange = 4999;
        coins._currencyRate = 10;
        trigger._onTriggerInvoked.AddListener(coins.Interactable_DropItems);
        trigger.Init_InvokeTrigger();
        Host.Run(3f);

        Assert.Equal(slimeData._medianCurrencyDrop, drop._currencyMedian);
        Assert.Equal(5000, coins._currencyMedian);
        var items = Object.FindObjectsOfType<ItemObject>();
        Assert.All(items.Where(o => o._currencyDropAmount > 0), o => Assert.InRange(o._currencyDropAmount, 1, 5000 + 4999));
        var jelly = items.Where(o => o._itemStruct._itemName == "Slime Jelly").Select(o => o._itemStruct._quantity).ToArray();
        Assert.Equal(30, jelly.Length);
        Assert.All(jelly, q => Assert.InRange(q, 1, 2));
        Assert.Contains(2, jelly);

        // With no pool left (none set up, or all gone idle), a requested object gets a pool of its own.
        var pools = Host.Get<System.Collections.Generic.List<ObjectPool>>(PoolManager._current, "objectPools");
        pools.Clear();
        var number = GameManager._current.Spawn_FloatingText(7, P.netIdentity, FloatTextColor.Damage, 1f, 1f);
        Assert.True(number && number.gameObject.activeSelf);
        Assert.Contains(pools, p => p._objectPool.Contains(number.gameObject));
    }

    [Fact]
    public void Bow_ShootsArrowsThatKillTheSlime()
    {
        EnterField(weapon: 1);
        var c = FieldSlime();
        var combat = P.GetComponent<PlayerCombat>();
        Assert.Equal("Wooden Bow", combat._equippedWeapon._itemName);

        StandBefore(c, 10f);
        Tap(Keys.attack);
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<ProjectileObject>(), 1f));   // the clip's event shot the weapon's projectile
        var arrow = Object.FindObjectOfType<ProjectileObject>().GetComponent<DamageCollider>();
        Assert.Equal(P.gameObject, arrow._parentObject);
        Assert.True(Host.RunUntil(() => Health(c) < c._statStruct._maxHealth, 1f));
        Kill(c, 10f);
        Assert.True(P.GetComponent<PlayerStats>()._currentExp > 0);
    }

    [Fact]
    public void ChargedSwingAndJumpAttack_HitTheSlime()
    {
        EnterField();
        var c = FieldSlime();
        var combat = P.GetComponent<PlayerCombat>();
        var anim = P.GetComponentInChildren<PlayerModelAnimManager>();
        c._creepBehavior.enabled = false;   // the slime doesn't swing back: only the player's attacks here
        StandBefore(c);
        Tap(Keys.attack);   // the sword out, a swing
        Host.Run(0.6f);

        // Charge: holding the attack key charges in steps of the weapon type's charge time; releasing swings the charged clip.
        int hp = Health(c);
        StandBefore(c);
        Input.Press(Keys.attack);
        Host.Run(0.3f);
        Assert.True(combat._isChargingWeapon);
        Host.Run(2f * combat._currentScriptableWeaponType._chargeTime);
        Assert.True(anim._scepterChargeEffects[1].isPlaying);   // the second charge step's effect
        Input.Release(Keys.attack);
        Assert.True(Host.RunUntil(() => Health(c) < hp, 1f));
        Assert.False(combat._isChargingWeapon);
        Assert.True(P.GetComponent<PlayerVisual>()._visualAnimator.GetCurrentAnimatorStateInfo(3).IsName("ChargeAttack_Sword_2"));

        // Jump attack: attack while airborne past the weapon type's air time; the jump hit box is on until landing.
        Host.Run(0.6f);
        hp = Health(c);
        StandBefore(c);
        var move = P.GetComponent<PlayerMove>();
        Tap(Keys.jump);
        Assert.True(Host.RunUntil(() => move._airTime > 0.7f, 2f));
        Tap(Keys.attack);
        bool airAttacked = false;
        for (int f = 0; f < 75 && (Health(c) == hp || !airAttacked); f++) { EngineHost.Step(1); airAttacked |= combat._isAirAttacked && combat._meleeJumpHitBox.enabled; }
        Assert.True(airAttacked);
        Assert.True(Health(c) < hp);
        Assert.True(Host.RunUntil(() => !combat._isAirAttacked && !combat._meleeJumpHitBox.enabled, 3f));
    }

    [Fact]
    public void Slime_WandersThenAggroesChasesAndHitsThePlayer()
    {
        EnterField();
        var c = FieldSlime();
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._target && c._pathFindCtrl._target.name.EndsWith("_wanderPositioner"), 8f));
        var from = c.transform.position;
        Assert.True(Host.RunUntil(() => Vector3.Distance(from, c.transform.position) > 1f, 20f));   // a new wander position every 2.5–6 s
        Assert.Null(c._aggroedNetObj);

        // In its line of sight: it aggroes, chases to its stopping distance and its attack clip's hit box lands.
        var ahead = c.transform.forward; ahead.y = 0f; ahead.Normalize();
        P.transform.SetPositionAndRotation(new Vector3(c.transform.position.x, 0f, c.transform.position.z) + ahead * 12f, Quaternion.LookRotation(-ahead));
        var se = P.GetComponent<StatusEntity>();
        P.GetComponent<PlayerStats>()._statStruct._evasion = 0f;   // its hits always land
        int hp = se._currentHealth;
        Assert.True(Host.RunUntil(() => c._aggroedNetObj == P.netIdentity, 1f));
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._target == P.transform, 0.1f));
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._isStoppedAndNearTarget, 5f));
        Assert.True(Host.RunUntil(() => se._currentHealth < hp, 5f));
    }

    [Fact]
    public void Block_DrainsStamina_ABlockedHitCostsStaminaNotHealth()
    {
        EnterField();
        var c = FieldSlime();
        var combat = P.GetComponent<PlayerCombat>();
        var se = P.GetComponent<StatusEntity>();
        P.GetComponent<PlayerStats>()._statStruct._evasion = 0f;   // its hits always land
        StandBefore(c, 2.5f);
        P.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        c.transform.rotation = Quaternion.LookRotation(Vector3.back);
        Assert.True(Host.RunUntil(() => c._aggroedNetObj == P.netIdentity, 1f));
        int hp = se._currentHealth;
        Assert.True(Host.RunUntil(() => se._currentHealth < hp, 6f));   // the first hit lands unblocked; the next comes after its attack rate

        Input.Press(KeyCode.Mouse1);
        Assert.True(Host.RunUntil(() => combat._isBlocking, 1f));
        hp = se._currentHealth;
        int stamina = se._currentStamina;
        Host.Run(0.5f);
        Assert.True(se._currentStamina < stamina);   // holding the block drains stamina
        int lowest = int.MaxValue, dropAtHit = 0;
        var blockHit = Host.Get<System.Collections.Generic.List<ObjectPool>>(PoolManager._current, "objectPools").First(p => p._poolTag == "blockHit");
        for (int f = 0; f < 200 && dropAtHit < 5; f++)
        {
            int before = se._currentStamina;
            EngineHost.Step(1);
            if (before - se._currentStamina >= 5) dropAtHit = before - se._currentStamina;   // a light blocked hit: 5 stamina (StatusEntity's block rules)
            lowest = Mathf.Min(lowest, se._currentStamina);
        }
        Input.Release(KeyCode.Mouse1);
        Assert.True(dropAtHit >= 5);
        Assert.Equal(hp, se._currentHealth);
        Assert.Contains(blockHit._objectPool, o => o.activeSelf);
    }

    [Fact]
    public void DamageRule_Defense_Critical_Evasion_AndNoWeaponNoAttack()
    {
        EnterField();
        var c = FieldSlime();
        c._creepBehavior.enabled = false;   // the slime doesn't swing back: only the player's hits here
        var stats = P.GetComponent<PlayerStats>();
        stats._statStruct._criticalRate = 0f;
        c._statStruct._defense = 0;
        int Hit()
        {
            int hp = Health(c);
            StandBefore(c);
            Tap(Keys.attack);
            Host.RunUntil(() => Health(c) != hp, 0.5f);
            Host.Run(0.3f);
            return hp - Health(c);
        }

        // Defense: atk² / (atk + def × reduction) — none takes the whole attack, a wall of it leaves the 1–3 minimum.
        Hit();   // takes the sword out
        c.GetComponent<StatusEntity>()._currentHealth = c._statStruct._maxHealth = 1000;
        int open = Hit();
        c._statStruct._defense = 1000;
        int walled = Hit();
        Assert.InRange(walled, 1, 3);
        Assert.True(open > walled, $"{open} vs {walled}");

        // Critical: a sure crit doubles the output and shows as a critical number.
        c._statStruct._defense = 0;
        stats._statStruct._criticalRate = 1f;
        Host.Run(0.5f);
        int crit = Hit();
        Assert.Equal(0, crit % 2);
        Assert.True(crit > open, $"{crit} vs {open}");   // twice a roll of the same range (7–11 here) tops any plain hit
        Assert.Contains(NumbersOver(c), f => Shows(f, FloatTextColor.Critical));

        // Evasion: a sure dodge takes nothing and shows a miss.
        stats._statStruct._criticalRate = 0f;
        c._statStruct._evasion = 1f;
        Host.Run(0.5f);
        Assert.Equal(0, Hit());
        Assert.Contains(NumbersOver(c), f => Shows(f, FloatTextColor.Miss));

        // With the weapon taken off (the equip menu's un-equip), the attack key does nothing.
        c._statStruct._evasion = 0f;
        var inventory = P.GetComponent<PlayerInventory>();
        P.GetComponent<PlayerEquipment>().Cmd_UnEquipItem(Enumerable.Range(0, inventory._syncInventory.Count).First(i => inventory._syncInventory[i]._isEquipped && inventory._syncInventory[i]._itemName == "Wooden Sword"));
        Host.Run(1f);
        Assert.Null(P.GetComponent<PlayerCombat>()._equippedWeapon);
        Assert.Equal(0, Hit());
        Assert.Equal(PlayerAction.Idle, P._currentPlayerAction);
    }

    [Fact]
    public void Arena_EnteringStartsItsWaves_ClearingThemEndsItAndClearsItsCreeps()
    {
        EnterField();
        var arena = Object.FindObjectOfType<CreepArena>();
        Assert.False(arena._arenaEnabled);
        P.transform.position = Host.ArenaPosition;
        Assert.True(Host.RunUntil(() => arena._arenaEnabled, 1f));

        var spawner = arena.GetComponent<CreepSpawner>();
        int lastWave = 0;
        System.Action watch = () => lastWave = Mathf.Max(lastWave, arena._currentWave);
        EngineHost.FrameEnd += watch;
        for (int kills = 0; kills < 8 && arena._arenaEnabled; kills++)
        {
            Creep c = null;
            Assert.True(Host.RunUntil(() => (c = Object.FindObjectsOfType<Creep>().FirstOrDefault(x => x._parentCreepSpawner == spawner && x._currentCreepCondition == CreepCondition.Active)) || !arena._arenaEnabled, 10f));
            if (!c) break;
            Assert.Equal(P.netIdentity, c._aggroedNetObj);   // arena creeps go for the peers in its trigger
            Kill(c);
            Host.RunUntil(() => !c, 4f);   // a kill counts once the spawner removes the body
            Host.Run(0.1f);
        }
        EngineHost.FrameEnd -= watch;
        Assert.Equal(1, lastWave);   // the second wave came once the first's creeps were dead
        Assert.False(arena._arenaEnabled);   // and clearing it ended the session
        Assert.Equal(0, arena._currentWave);
        Host.Run(Host.Get<float>(spawner, "_invokeTimeToClearDisable") + 0.1f);   // its spawner is disabled: the arena's creeps are cleared, none comes again, the arena is reset
        Assert.False(Host.RunUntil(() => Object.FindObjectsOfType<Creep>().Any(x => x._parentCreepSpawner == spawner), 20f));
        Assert.False(Host.Get<bool>(arena, "_arenaWasEnabled"));
        Assert.Null(Host.Get<object>(arena, "_setArenaSlot"));
        Assert.Equal(2, P.GetComponent<PlayerStats>()._currentLevel);   // four slimes' experience (15 each) passes the curve's 50 for level 1
    }
}

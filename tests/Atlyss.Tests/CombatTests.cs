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
        // Both the scene and the game condition must hold; a scene change alone is not enough.
        Assert.True(Host.RunUntil(() => P.gameObject.scene.path == Host.FieldScene && P._currentGameCondition == GameCondition.In_Game, 10f));
    }

    /// <summary>The field spawner's slime once it stands active; it never dodges (evasion is the damage rule test's).</summary>
    static Creep FieldSlime()
    {
        Creep c = null;
        // The lambda assigns c on every try, so c holds the last creep found. Creeps of a spawner
        // that carries a CreepArena are left out, so only the field slime is picked.
        Assert.True(Host.RunUntil(() => (c = Object.FindObjectsOfType<Creep>().FirstOrDefault(x => x._parentCreepSpawner && !x._parentCreepSpawner.GetComponent<CreepArena>())) && c._currentCreepCondition == CreepCondition.Active, 10f));
        c._statStruct._evasion = 0f;
        return c;
    }

    static int Health(Component c) => c.GetComponent<StatusEntity>()._currentHealth;

    /// <summary>Stands the player `distance` south of the creep, facing it.</summary>
    static void StandBefore(Creep c, float distance = 2.5f)
    {
        // The player goes on y = 0 whatever the creep's height. A creep at (4, 0.6, 10) with
        // distance 2.5 puts the player at (4, 0, 7.5), facing +z.
        var at = c.transform.position; at.y = 0f;
        P.transform.SetPositionAndRotation(at + Vector3.back * distance, Quaternion.LookRotation(Vector3.forward));
    }

    /// <summary>
    /// The key is down for exactly one engine step.
    /// </summary>
    static void Tap(KeyCode key) { Input.Press(key); EngineHost.Step(1); Input.Release(key); }

    /// <summary>Swings (or shoots) at the creep until it dies; the weapon comes out on the first press.</summary>
    static void Kill(Creep c, float distance = 2.5f)
    {
        // Up to 60 rounds of 0.3 s, about 18 s of game time. The player is placed again each round
        // because the creep moves.
        for (int i = 0; i < 60 && c._currentCreepCondition != CreepCondition.Dead; i++)
        {
            StandBefore(c, distance);
            Tap(Keys.attack);
            Host.Run(0.3f);
        }
        Assert.Equal(CreepCondition.Dead, c._currentCreepCondition);
    }

    static FloatingValue[] NumbersOver(Component c) => Object.FindObjectsOfType<FloatingValue>().Where(f => f._setFollowObject == c.transform).ToArray();
    /// <summary>
    /// The colour is matched by the preset at the enum's index, so FloatTextColor's order must
    /// follow _floatGradients.
    /// </summary>
    static bool Shows(FloatingValue f, FloatTextColor color) => f._textMesh.colorGradientPreset == f._floatGradients[(int)color];

    [Fact]
    public void Sword_KillsSlime_GainsExp_DropsItemsAndCurrency_SpawnerRespawnsIt()
    {
        var slimeData = Resources.Load<ScriptableCreep>("_creep/creep_slime");
        slimeData._itemDrops[0]._dropChance = 1f;   // its jelly always drops
        EnterField();
        var c = FieldSlime();
        // With range 0 the coin drop equals the median, which lets the exact check on the currency
        // amount below hold.
        c.GetComponent<ItemDropEntity>()._currencyRange = 0;   // its coins: the median exactly
        var stats = P.GetComponent<PlayerStats>();
        int max = c._statStruct._maxHealth;
        // The curve value is truncated before the creep's own health is added: a curve value of
        // 40.7 and creep health 20 give 60.
        Assert.Equal((int)GameManager._current._statLogics._maxHealthCurve.Evaluate(0) + slimeData._creepStatStruct._maxHealth, max);

        StandBefore(c);
        Tap(Keys.attack);   // takes the sword out and swings: the clip's event turns the hit box on
        Assert.True(Host.RunUntil(() => Health(c) < max, 1f));
        // Checked after the hit, so one press has both drawn the sword and swung it.
        Assert.Equal(WeaponSheatheCondition.TakenOut, P.GetComponent<PlayerCombat>()._currentSheathCondition);
        var number = NumbersOver(c).Single();
        // Exactly one floating number, and it shows the health lost.
        Assert.Equal(max - Health(c), number._value);
        Assert.True(Shows(number, FloatTextColor.Damage) || Shows(number, FloatTextColor.Critical));
        var render = c.GetComponent<RenderModify>();   // the hit's red tint fades back, then the shader refresh ends
        Assert.True(render._RefreshShader && Host.RunUntil(() => !render._RefreshShader, 2f));

        Kill(c);
        var logic = GameManager._current._statLogics;
        // Truncated twice. Curve 10.9, percent 1.5 and creep exp 5 give (int)(10 × 1.5) + 5 = 20.
        Assert.Equal((int)((int)logic._experienceCurve.Evaluate(c._creepLevel) * logic._experienceGainPercent) + slimeData._creepStatStruct._experience, stats._currentExp);
        Host.Run(0.1f);
        var drops = Object.FindObjectsOfType<ItemObject>().Where(o => o.gameObject.scene == c.gameObject.scene).ToArray();
        // Drops are tagged to the killer's network identity.
        Assert.Contains(drops, o => o._itemStruct._itemName == "Slime Jelly" && o._taggedID == P.netIdentity);
        Assert.Contains(drops, o => o._currencyDropAmount == slimeData._medianCurrencyDrop && o._taggedID == P.netIdentity);

        // The same object c returns, so the spawner revives it rather than making a new one.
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
        // Thirty calls on one entity. The median check below shows that dropping leaves
        // _currencyMedian as it was.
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
        // Every coin drop lies from 1 to 9999, that is median plus range.
        Assert.All(items.Where(o => o._currencyDropAmount > 0), o => Assert.InRange(o._currencyDropAmount, 1, 5000 + 4999));
        var jelly = items.Where(o => o._itemStruct._itemName == "Slime Jelly").Select(o => o._itemStruct._quantity).ToArray();
        Assert.Equal(30, jelly.Length);
        Assert.All(jelly, q => Assert.InRange(q, 1, 2));
        Assert.Contains(2, jelly);

        // With no pool left (none set up, or all gone idle), a requested object gets a pool of its own.
        var pools = Host.Get<System.Collections.Generic.List<ObjectPool>>(PoolManager._current, "objectPools");
        // This clears the manager's own list, so the next spawn finds no pool.
        pools.Clear();
        var number = GameManager._current.Spawn_FloatingText(7, P.netIdentity, FloatTextColor.Damage, 1f, 1f);
        Assert.True(number && number.gameObject.activeSelf);
        // The new pool must be added to that same list instance.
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
        // Only plain hits, so the slime lives through the first two hits.
        P.GetComponent<PlayerStats>()._statStruct._criticalRate = 0f;   // no crits: it lives through the first two hits for the third
        StandBefore(c);
        Tap(Keys.attack);   // the sword out, a swing
        Host.Run(0.6f);

        // Charge: holding the attack key charges in steps of the weapon type's charge time; releasing swings the charged clip.
        int hp = Health(c);
        StandBefore(c);
        Input.Press(Keys.attack);
        Host.Run(0.3f);
        Assert.True(combat._isChargingWeapon);
        // Two charge times held reaches the second step, whose effect is index 1.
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
        // Runs up to 75 frames until health has dropped and an air attack has been seen.
        // airAttacked accumulates because both flags may be off again by the loop's end.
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
        // 20 s covers several waits of 2.5 to 6 s before a wander move.
        Assert.True(Host.RunUntil(() => Vector3.Distance(from, c.transform.position) > 1f, 20f));   // a new wander position every 2.5–6 s
        Assert.Null(c._aggroedNetObj);

        // In its line of sight: it aggroes, chases to its stopping distance and its attack clip's hit box lands.
        var ahead = c.transform.forward; ahead.y = 0f; ahead.Normalize();
        // The player stands 12 ahead of the slime on y = 0, facing back at it.
        P.transform.SetPositionAndRotation(new Vector3(c.transform.position.x, 0f, c.transform.position.z) + ahead * 12f, Quaternion.LookRotation(-ahead));
        var se = P.GetComponent<StatusEntity>();
        P.GetComponent<PlayerStats>()._statStruct._evasion = 0f;   // its hits always land
        int hp = se._currentHealth;
        Assert.True(Host.RunUntil(() => c._aggroedNetObj == P.netIdentity, 1f));
        // Only 0.1 s is allowed: the path target must switch right after aggro.
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._target == P.transform, 0.1f));
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._isStoppedAndNearTarget, 5f));
        Assert.True(Host.RunUntil(() => se._currentHealth < hp, 5f));
    }

    /// <summary>Holds the slime where it stands, looking north (+z), with no wander target; returns its position on the ground.</summary>
    static Vector3 HoldNorth(Creep c)
    {
        c._suppressWandererBehavior = true;
        c._pathFindCtrl._target = null;
        c.transform.rotation = Quaternion.identity;
        var at = c.transform.position; at.y = 0f;
        return at;
    }

    /// <summary>An object of the creep's scene at `at`: a Ground-layer block of `size` (a wall), or with no size a bare mark.</summary>
    static GameObject Place(Creep c, Vector3 at, Vector3? size = null)
    {
        var go = new GameObject("Placed");
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(go, c.gameObject.scene);
        go.transform.position = at;
        if (size.HasValue) { go.layer = LayerMask.NameToLayer("Ground"); go.AddComponent<BoxCollider>().size = size.Value; }
        return go;
    }

    [Fact]
    public void Slime_SeesOnlyAPlayerInClearView_SwingsOnlyAsManyClipsAsSet()
    {
        EnterField();
        var c = FieldSlime();
        var at = HoldNorth(c);

        // Sight: a player in its cone but off to its side goes unseen behind a wall, and is seen with the wall moved to just before the slime.
        P.transform.position = at + new Vector3(6f, 0f, 12f);
        // From the slime to the player at (6, 12), the sight line crosses z = 6 at x = 3, inside
        // this wall's x span of 1.5 to 4.5.
        var wall = Place(c, at + new Vector3(3f, 1.5f, 6f), new Vector3(3f, 3f, 1f));
        // RunUntil with Assert.False waits the whole second, so no aggro may happen in it.
        Assert.False(Host.RunUntil(() => c._aggroedNetObj, 1f));
        // With the wall at x from −1.5 to 1.5, the line at x = 3 passes clear of it.
        wall.transform.position = at + new Vector3(0f, 1.5f, 6f);
        Assert.True(Host.RunUntil(() => c._aggroedNetObj == P.netIdentity, 1f));

        // Swings: set to one swing, it plays only its first attack clip.
        Object.Destroy(wall);
        Host.Set(c._creepBehavior, "_maxAttackSwings", 1);
        Host.Set(c._creepBehavior, "_attackRate", 0.5f);
        // Every hit misses, so the player survives the 250 frames.
        P.GetComponent<PlayerStats>()._statStruct._evasion = 1f;   // its hits all miss: the player lives
        StandBefore(c);
        var played = new System.Collections.Generic.HashSet<string>();
        for (int f = 0; f < 250; f++)
        {
            EngineHost.Step(1);
            // Animator layer 1 is read every frame, so a state held only briefly is still
            // recorded.
            played.UnionWith(new[] { "Attack01", "Attack02", "Attack03" }.Where(n => c._creepAnim.GetCurrentAnimatorStateInfo(1).IsName(n)));
        }
        Assert.Equal(new[] { "Attack01" }, played);
    }

    [Fact]
    public void Pathing_ACreepFacesATargetItStopsBy_APathIsWorkedOutOnceASecond()
    {
        EnterField();
        var c = FieldSlime();
        var at = HoldNorth(c);

        // A target east of it within its stopping distance: it stops there and turns to face it.
        c._pathFindCtrl._target = Place(c, c.transform.position + Vector3.right * 2f).transform;
        // A dot above 0.95 means facing within about 18° of east.
        Assert.True(Host.RunUntil(() => c._pathFindCtrl._isStoppedAndNearTarget && Vector3.Dot(c.transform.forward, Vector3.right) > 0.95f, 2f));

        // A path entity (PathfindController) on the server works its path out again each second, not each frame.
        var go = Place(c, at + new Vector3(-20f, 0.5f, 0f));
        go.AddComponent<Mirror.NetworkIdentity>();
        var pather = go.AddComponent<PathfindController>();
        pather._rb = go.GetComponent<Rigidbody>();
        pather._rb.useGravity = false;
        Host.Set(pather, "_rayCaster_jumpCheck", go.transform);
        pather._setPos = go.transform.position + Vector3.forward * 30f;
        Mirror.NetworkServer.Spawn(go);
        // After the path is found, it must stay the same array object for at least another 0.5 s,
        // then be replaced within 1 s. Assert.Same compares references, so a recompute giving
        // equal corners still counts as new.
        Assert.True(Host.RunUntil(() => pather._foundCorners.Length > 0, 1.5f));
        Host.Run(0.2f);
        var path = pather._foundCorners;
        Host.Run(0.3f);
        Assert.Same(path, pather._foundCorners);
        Assert.True(Host.RunUntil(() => pather._foundCorners != path, 1f));
    }

    [Fact]
    public void Spawners_ADistanceSpawnerBringsItsCreepBack_AnArenaWithNoSlotsStartsNothing()
    {
        EnterField();
        var c = FieldSlime();
        var spawner = c._parentCreepSpawner;

        // Spawn by distance: the slime goes while no player is near and comes back when one is.
        Host.Set(spawner, "_spawnByDistance", true);
        // The radius of 30 leaves out the player at 150. The next step moves the player to 10 from
        // the spawner.
        Host.Set(spawner, "_distanceDetectionRadius", 30f);   // the player stands 150 away, at the field's start
        Assert.True(Host.RunUntil(() => !c, 1f));
        P.transform.position = Host.CreepSpawnerPosition + Vector3.forward * 10f;
        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<Creep>().Any(x => x._parentCreepSpawner == spawner && x._currentCreepCondition == CreepCondition.Active), 5f));

        // An arena with no slots set: entering it starts no session and spawns nothing.
        var arena = Object.FindObjectOfType<CreepArena>();
        // An empty array of the field's own element type, taken by name from the game's assembly,
        // so the assignment fits the field.
        Host.Set(arena, "_creepArenaSlots", System.Array.CreateInstance(typeof(CreepArena).Assembly.GetType("CreepArenaSlot"), 0));
        P.transform.position = Host.ArenaPosition;
        Host.Run(1f);
        Assert.False(arena._arenaEnabled);
        Assert.DoesNotContain(Object.FindObjectsOfType<Creep>(), x => x._parentCreepSpawner == arena.GetComponent<CreepSpawner>());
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
        // First throws if no pool has the tag "blockHit".
        var blockHit = Host.Get<System.Collections.Generic.List<ObjectPool>>(PoolManager._current, "objectPools").First(p => p._poolTag == "blockHit");
        // Ends at the first frame with a drop of 5 or more, or after 200 frames.
        for (int f = 0; f < 200 && dropAtHit < 5; f++)
        {
            int before = se._currentStamina;
            EngineHost.Step(1);
            // Any one-frame drop of 5 or more counts as a hit, so the hold drain must stay below 5
            // per frame.
            if (before - se._currentStamina >= 5) dropAtHit = before - se._currentStamina;   // a light blocked hit: 5 stamina (StatusEntity's block rules)
            lowest = Mathf.Min(lowest, se._currentStamina);
        }
        Input.Release(KeyCode.Mouse1);
        Assert.True(dropAtHit >= 5);
        Assert.Equal(hp, se._currentHealth);
        Assert.Contains(blockHit._objectPool, o => o.activeSelf);
    }

    [Fact]
    public void HitBoxes_ACreepsGivenAWeapon_AndOneReusedAfterItsHitLimit_StillDealDamage()
    {
        EnterField();
        var c = FieldSlime();
        var se = P.GetComponent<StatusEntity>();
        P.GetComponent<PlayerStats>()._statStruct._evasion = 0f;   // its hits always land
        // includeInactive true finds the hit box even while it is off.
        c._creepBehavior.GetComponentInChildren<DamageCollider>(true)._scriptWeapon = Resources.Load<ScriptableWeapon>("_item/weapon_woodenSword");
        StandBefore(c);
        c.transform.rotation = Quaternion.LookRotation(Vector3.back);
        int hp = se._currentHealth;
        Assert.True(Host.RunUntil(() => se._currentHealth < hp, 6f));

        // The player's hit box, done after one hit, is taken off and put back as a pool reuses one: it hits again.
        c._creepBehavior.enabled = false;
        var box = Host.Get<DamageCollider>(P.GetComponent<PlayerCombat>(), "_meleeDamageCollider");
        // After one hit the box disables itself. The deactivate and reactivate below stand in for
        // a pool's reuse.
        box._hitsToDisable = 1;
        for (int i = 0; i < 2; i++)
        {
            hp = Health(c);
            StandBefore(c);
            Tap(Keys.attack);   // the first takes the sword out too
            Assert.True(Host.RunUntil(() => Health(c) < hp, 1f), "hit " + i);
            Host.Run(0.6f);
            box.gameObject.SetActive(false);
            box.gameObject.SetActive(true);
        }
    }

    [Fact]
    public void Arrow_StoppedBeforeItsMovementDelay_StaysPut_ItsDelayedSpawnIsPlacedWithoutAParent()
    {
        EnterField(weapon: 1);
        var c = FieldSlime();
        c._creepBehavior.enabled = false;
        var arrowPrefab = P.GetComponent<PlayerCombat>()._equippedWeapon._weaponProjectiles[0].GetComponent<ProjectileObject>();
        var spark = new GameObject("Spark");
        spark.AddComponent<DamageCollider>();
        Host.Set(arrowPrefab, "_timeBeforeMovement", 0.3f);
        arrowPrefab._parentTransform = null;   // a weapon's arrow has none (a skill's projectile gets its caster)
        arrowPrefab._delaySpawns = new[] { new DelaySpawn { _objectToSpawn = spark, _timeDelay = 0.1f } };

        StandBefore(c, 1.5f);
        Tap(Keys.attack);
        ProjectileObject arrow = null;
        Assert.True(Host.RunUntil(() => arrow = Object.FindObjectOfType<ProjectileObject>(), 1f));
        // This 0.2 s window ends before the 0.3 s movement delay, so the hit comes from the arrow
        // still at 1.5.
        Assert.True(Host.RunUntil(() => Health(c) < c._statStruct._maxHealth, 0.2f));   // it hits the slime before it moves, and stops
        Host.Run(0.5f);
        // Only horizontal speed is checked; any fall under gravity is ignored.
        Assert.Equal(0f, Vector3.ProjectOnPlane(arrow.GetComponent<Rigidbody>().velocity, Vector3.up).magnitude);   // and is not launched after
        // Excludes the template spark and leaves exactly one spawned clone.
        var spawned = Object.FindObjectsOfType<DamageCollider>().Single(d => d.name == "Spark" && d.gameObject != spark);
        Assert.Null(spawned.transform.parent);   // taken out of its pool as the spawn ends
    }

    [Fact]
    public void DamageRule_Defense_Critical_Evasion_AndNoWeaponNoAttack()
    {
        EnterField();
        var c = FieldSlime();
        c._creepBehavior.enabled = false;   // the slime doesn't swing back: only the player's hits here
        var stats = P.GetComponent<PlayerStats>();
        stats._statStruct._criticalRate = 0f;
        stats._statStruct._attack = 100;   // whatever its strength, a plain hit tops the 1–3 minimum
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
        // Current and max are both set to 1000, so the slime lives through the remaining hits.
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
        // An even result shows that a whole plain roll was doubled.
        Assert.Equal(0, crit % 2);
        Assert.True(crit > open, $"{crit} vs {open}");   // twice a roll of the same range tops any plain hit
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
        // First throws unless an equipped Wooden Sword is in the inventory.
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
        // The highest wave is kept every frame, because _currentWave returns to 0 when the session
        // ends.
        System.Action watch = () => lastWave = Mathf.Max(lastWave, arena._currentWave);
        EngineHost.FrameEnd += watch;
        for (int kills = 0; kills < 8 && arena._arenaEnabled; kills++)
        {
            Creep c = null;
            // Also ends when the arena turns off; c then stays null and the loop breaks.
            Assert.True(Host.RunUntil(() => (c = Object.FindObjectsOfType<Creep>().FirstOrDefault(x => x._parentCreepSpawner == spawner && x._currentCreepCondition == CreepCondition.Active)) || !arena._arenaEnabled, 10f));
            if (!c) break;
            Assert.Equal(P.netIdentity, c._aggroedNetObj);   // arena creeps go for the peers in its trigger
            Kill(c);
            // The result is not checked: a body still present after 4 s only delays the next wave.
            Host.RunUntil(() => !c, 4f);   // a kill counts once the spawner removes the body
            Host.Run(0.1f);
        }
        EngineHost.FrameEnd -= watch;
        // Wave 1 means a second wave ran; no third ever began.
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

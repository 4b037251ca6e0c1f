// The start: what the combat prefabs and the field's creeps hold (hit boxes, the creep base and model, clips with their events and curves, layers, effect pools, a creep spawner and an arena).
using System;
using System.Linq;
using Mirror;
using UnityEngine;

public static partial class Host
{
    /// <summary>Layer of the damage colliders (hit boxes, projectiles); it meets neither the creeps' own body, sight and push colliders nor other hit boxes.</summary>
    public const int HitboxLayer = 13;
    /// <summary>Where the field's slime spawner and arena stand, around the field's origin.</summary>
    public static Vector3 CreepSpawnerPosition => FieldOrigin + new Vector3(0f, 0f, -150f);
    public static Vector3 ArenaPosition => FieldOrigin + new Vector3(0f, 0f, 150f);
    static GameObject[] _effectPrefabs;
    static readonly string[] EffectPoolTags = { "blockHit", "critHit", "missHit", "deAggro" };

    /// <summary>Called from BuildPrefabs once the player, the creep base and Movement's race model controller exist.</summary>
    static void BuildCombatPrefabs()
    {
        LayerMask.SetLayerName(HitboxLayer, "Hitbox");
        foreach (var l in new[] { "Hitbox", "Ignore Raycast", "Creep_PushCollider", "AI_Navigation" })
            Physics.IgnoreLayerCollision(HitboxLayer, LayerMask.NameToLayer(l));
        _effectPrefabs = EffectPoolTags.Select(t => { var e = Prefab("Effect_" + t); e.AddComponent<ParticleSystem>(); e.AddComponent<AudioSource>(); return Done(e); }).ToArray();

        // Player: the root collider on PlayerObject; hit boxes in front (melee) and around (jump); where air attacks and shots start.
        PlayerPrefab.layer = LayerMask.NameToLayer("PlayerObject");
        var combat = PlayerPrefab.GetComponent<PlayerCombat>();
        combat._meleeHitBox.gameObject.layer = combat._meleeJumpHitBox.gameObject.layer = HitboxLayer;
        combat._meleeHitBox.transform.localPosition = new Vector3(0f, 1f, 1.75f);
        ((BoxCollider)combat._meleeJumpHitBox).size = new Vector3(4f, 3f, 4f);
        combat._meleeJumpHitBox.transform.localPosition = new Vector3(0f, 1f, 0f);
        Set(combat, "_airAttackCastPos", Go("AirAttackCastPos", PlayerPrefab.transform).transform);
        Get<Transform>(combat, "_airAttackCastPos").localPosition = new Vector3(0f, 1f, 0f);
        combat._rangeWeaponBulletPos = Go("RangeWeaponBulletPos", PlayerPrefab.transform).transform;
        combat._rangeWeaponBulletPos.localPosition = new Vector3(0f, 1.5f, 1f);

        // The race models' clips (Movement's controller): weapon swings turn the hit box on, the bow's shot fires its projectile (PlayerModelAnimManager's events).
        for (int i = 1; i <= 3; i++) Clip("Attack_Sword_" + i, IntEvent(0f, "Set_WeaponForce", i - 1), Event(0.1f, "Init_HitboxCollider"));
        for (int i = 1; i <= 2; i++) Clip("ChargeAttack_Sword_" + i, IntEvent(0f, "Set_WeaponForce", 2), Event(0.1f, "Init_HitboxCollider"));
        Clip("JumpAttack_Sword", Event(0.1f, "Init_JumpHitboxCollider"));
        Clip("JumpAttackLand_Sword", Event(0.1f, "Init_ResetAllHitboxes"));
        Clip("Attack_Bow_1", IntEvent(0.1f, "Init_RangedWeaponAttack", 0));

        // Projectiles fly straight (their own speed, no engine gravity) and hit on the hit box layer.
        foreach (var p in DataPrefabPaths().Where(p => p.Contains("Projectile_")).Select(p => Resources.Load<GameObject>(p)).Where(p => p))
        {
            p.layer = HitboxLayer;
            p.GetComponent<Rigidbody>().useGravity = false;
        }

        BuildCreepBaseParts();
        BuildCreepModel(Resources.Load<GameObject>("prefab/Creep_Slime"));
    }

    static AnimationEvent IntEvent(float time, string function, int value) => new AnimationEvent { time = time, functionName = function, intParameter = value };
    /// <summary>Adds clips to the Animator's controller (made if it has none).</summary>
    static void AddClips(Animator a, params AnimationClip[] clips)
    {
        a.runtimeAnimatorController ??= new RuntimeAnimatorController { name = a.name + "_controller" };
        a.runtimeAnimatorController.animationClips = a.runtimeAnimatorController.animationClips.Concat(clips).ToArray();
    }

    /// <summary>The creep base (AtlyssNetworkManager's _creepObject): body, push and sight colliders, name tag and aggro icon, effects.</summary>
    static void BuildCreepBaseParts()
    {
        var go = CreepPrefab; var t = go.transform;
        var creep = go.GetComponent<Creep>();
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        var rb = go.GetComponent<Rigidbody>();
        rb.useGravity = false;   // the pathfinder applies its own gravity
        rb.drag = 100f;
        var body = Add<CapsuleCollider>(go);
        body.center = new Vector3(0f, 1f, 0f);
        body.radius = 1f;
        creep._creepSubCollider = body;

        var path = go.GetComponent<RaycastPathFinder>();
        var push = Child<SphereCollider>(t, "PushCollider", false);
        push.isTrigger = true;
        push.radius = 1.25f;
        push.gameObject.layer = LayerMask.NameToLayer("Creep_PushCollider");
        path._pushCollider = push;
        path._blockRayCaster = Go("BlockRayCaster", t).transform;
        path._blockRayCaster.localPosition = new Vector3(0f, 1f, 0f);
        Set(path, "_layer", (LayerMask)LayerMask.GetMask("Ground"));

        var sight = Go("LineOfSight", t);
        sight.layer = LayerMask.NameToLayer("Ignore Raycast");
        sight.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        var los = sight.AddComponent<CustomPrimitiveColliders.ConeCollider>();
        var cone = sight.AddComponent<MeshCollider>();
        cone.isTrigger = true;
        cone.enabled = false;
        var cls = sight.AddComponent<CreepLineOfSight>();
        Set(cls, "_baseCreep", creep);
        cls._coneCollider = los;
        cls._meshCollider = cone;
        cls._layerMask = LayerMask.GetMask("Ground", "PlayerObject");
        creep._cLineOfSight = cls;

        var tag = Go("CreepTag", t);
        Set(creep, "_creepTagPos", tag.transform);
        Set(go.GetComponent<StatusEntity>(), "_nameTagElement", Child<NameTagElement>(tag.transform, "NameTag"));
        var icon = Go("AggroIcon", tag.transform);
        Set(creep, "_aggroIconPos", icon.transform);
        Set(creep, "_aggroIconAnim", icon.AddComponent<Animator>());
        foreach (var fx in new[] { "_spawnInEffect", "_hurtEffect", "_bloodEffect", "_deathBloodEffect" })
        {
            var ps = Child<ParticleSystem>(t, fx, false);
            Child<AudioSource>(ps.transform, "Audio", false);
            Set(creep, fx, ps);
        }
        var shadow = Go("ShadowProjection", t);
        Go("Projector", shadow.transform);
        Set(creep, "_shadowProjectionObject", shadow);
        creep._creepDynamicASrc = Child<AudioSource>(t, "DynamicAudio", false);
        creep._creepAggroASrc = Child<AudioSource>(t, "AggroAudio", false);
        Done(go);
        creep._creepObject = null;   // the model is made at spawn (Creep.Spawn_CreepObject)
    }

    /// <summary>A creep's model prefab: its CreepBehavior, the trigger it is hurt through, and the attack hit box its attack clips turn on.</summary>
    static void BuildCreepModel(GameObject go)
    {
        go.AddComponent<CombatCreep>();
        var hurt = Child<CapsuleCollider>(go.transform, "Hurtbox", false);
        hurt.isTrigger = true;
        hurt.center = new Vector3(0f, 1.5f, 0f);
        hurt.radius = 1.5f;
        hurt.height = 3f;

        var anim = go.GetComponentInChildren<Animator>(true);
        var box = Child<BoxCollider>(anim.transform, "AttackHitbox", false);
        box.gameObject.layer = HitboxLayer;
        box.isTrigger = true;
        box.enabled = false;
        box.center = new Vector3(0f, 1.5f, 2f);
        box.size = new Vector3(3f, 3f, 3f);
        var damage = box.gameObject.AddComponent<DamageCollider>();
        damage._parentObject = go;
        damage._damageForce = 10f;
        // Attack clips: the hit box is on from 0.3 s to 0.5 s (a stepped curve on its collider's m_Enabled).
        var on = new AnimationCurve(new Keyframe(0f, 0f, 0f, float.PositiveInfinity), new Keyframe(0.3f, 1f, float.PositiveInfinity, float.PositiveInfinity), new Keyframe(0.5f, 0f, float.PositiveInfinity, 0f));
        AddClips(anim, new[] { 1, 2, 3 }.Select(i => { var c = new AnimationClip { name = "Attack0" + i, length = 1f }; c.SetCurve("AttackHitbox", typeof(BoxCollider), "m_Enabled", on); return c; }).ToArray());
        Done(go);
    }

    /// <summary>Main scene: the pools whose effects the game asks for by tag (PoolManager.GenerateObject(null, tag, ...)).</summary>
    static void AddEffectPools(PoolManager pool)
    {
        for (int i = 0; i < EffectPoolTags.Length; i++)
            pool.objectPools.Add(new ObjectPool
            {
                _poolTag = EffectPoolTags[i], _spawnedPrefab = _effectPrefabs[i], _objectContainer = Go("_pool_" + EffectPoolTags[i], pool.containerParent),
                _objectPool = new System.Collections.Generic.List<GameObject>(), _objectCount = 2
            });
    }

    /// <summary>Field scene: the ground creeps wander on (AI_Navigation), a slime spawner away from the start point, and an arena of two waves.</summary>
    static void BuildFieldCombat()
    {
        var nav = Go("NavigationPlane");
        nav.layer = LayerMask.NameToLayer("AI_Navigation");
        var navBox = nav.AddComponent<BoxCollider>();
        navBox.isTrigger = true;
        navBox.size = new Vector3(400f, 0.1f, 400f);
        nav.transform.position = FieldOrigin;

        var slime = Resources.Load<ScriptableCreep>("_creep/creep_slime");
        var spawner = Go("CreepSpawner_Slime");
        spawner.transform.position = CreepSpawnerPosition;
        spawner.AddComponent<NetworkIdentity>();
        var cs = spawner.AddComponent<CreepSpawner>();
        cs._creepToSpawn = new[] { slime };
        Set(cs, "_spawnRadius", 2f);

        var arenaGo = Go("CreepArena");
        arenaGo.transform.position = ArenaPosition;
        arenaGo.AddComponent<NetworkIdentity>();
        var arenaSpawner = arenaGo.AddComponent<CreepSpawner>();
        Set(arenaSpawner, "_spawnRadius", 4f);
        Set(arenaSpawner, "_timeBetweenSpawns", 0.5f);
        Set(arenaSpawner, "_spawnByTrigger", true);
        Set(arenaSpawner, "_respawnCreeps", false);
        var trigger = arenaGo.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0f, 2f, 0f);
        trigger.size = new Vector3(24f, 4f, 24f);
        var arena = arenaGo.AddComponent<CreepArena>();
        // CreepArenaSlot/CreepArenaWave are internal to the game's assembly: built as the inspector would, by their field names.
        var asm = typeof(CreepArena).Assembly;
        var waves = Array.CreateInstance(asm.GetType("CreepArenaWave"), 2);
        for (int i = 0; i < 2; i++)
        {
            var w = Activator.CreateInstance(waves.GetType().GetElementType(), true);
            Set(w, "_creepPool", new[] { slime });
            Set(w, "_creepCount", 2);
            waves.SetValue(w, i);
        }
        var slot = Activator.CreateInstance(asm.GetType("CreepArenaSlot"), true);
        Set(slot, "_creepArenaWaves", waves);
        Set(slot, "_creepArenaChance", 100);
        var slots = Array.CreateInstance(slot.GetType(), 1);
        slots.SetValue(slot, 0);
        Set(arena, "_creepArenaSlots", slots);
        FinishRoots();
    }
}

// The start: the prefabs the game instantiates (player, race models, item and creep objects, UI list entries), registered as assets.
using System.IO;
using System.Linq;
using Mirror;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Prefab roots that BuildPrefabs assigns while it runs; code that reads them needs
    /// BuildPrefabs to have finished.
    /// </summary>
    public static GameObject FloatingTextPrefab, EmptyPrefab, CharacterSelectEntryPrefab, ConditionEntryPrefab, ZoneEntryPrefab,
        AttributeEntryPrefab, SkillEntryPrefab, ItemEntryPrefab;

    /// <summary>A prefab asset root (no lifecycle until instantiated).</summary>
    static GameObject Prefab(string name, bool ui = false)
    {
        var go = EngineHost.Prefab(name);
        // In Unity, adding a RectTransform replaces the plain Transform, so a UI entry's root can
        // be laid out under a Canvas.
        if (ui) go.AddComponent<RectTransform>();
        return go;
    }
    /// <summary>
    /// Makes count placeholder clips named by index. For example, Clips("land", 3) gives land_0,
    /// land_1 and land_2, so each clip's number matches its slot in the array.
    /// </summary>
    static AudioClip[] Clips(string name, int count) => Enumerable.Range(0, count).Select(i => new AudioClip { name = name + "_" + i }).ToArray();
    /// <summary>An asset the prefab references that the data folder doesn't hold.</summary>
    static T Asset<T>(string name) where T : ScriptableObject { var a = ScriptableObject.CreateInstance<T>(); a.name = name; return a; }
    /// <summary>
    /// Runs EngineHost.FillPlaceholders on the finished root and hands the same object back, so
    /// each builder can end with return Done(go).
    /// </summary>
    static GameObject Done(GameObject prefab) { EngineHost.FillPlaceholders(prefab); return prefab; }

    static void BuildPrefabs()
    {
        // The flag stays set for every builder below, and the finally block clears it even if one
        // of them throws.
        EngineHost.buildingPrefabs = true;
        try
        {
            EmptyPrefab = Prefab("EmptyContainer");
            FloatingTextPrefab = BuildFloatingText();
            CharacterSelectEntryPrefab = Entry<CharacterSelectListDataEntry>("CharacterSelectEntry", e => Link(e, "_characterFileSelectButton"));
            ConditionEntryPrefab = Entry<ConditionListDataEntry>("ConditionEntry", null);
            ZoneEntryPrefab = Entry<ZoneSelectionEntry>("ZoneSelectionEntry", null);
            AttributeEntryPrefab = Entry<AttributeListDataEntry>("AttributeEntry", null);
            SkillEntryPrefab = Entry<SkillListDataEntry>("SkillEntry", null);
            ItemEntryPrefab = Entry<ItemListDataEntry>("ItemEntry", null);

            // Race models: one per race asset, at the path its _raceModel names.
            foreach (var file in Directory.GetFiles(Path.Combine(EngineHost.resourcesPath, "_race"), "*.json"))
            {
                // Reads each race file's _raceModel string. A missing key casts to null, and the
                // next line skips it along with an empty string.
                var path = (string)JObject.Parse(File.ReadAllText(file))["_raceModel"];
                // Registered under the full data path but named by its last part; for example,
                // "prefab/race/Foo" builds a model named "Foo".
                if (!string.IsNullOrEmpty(path)) EngineHost.RegisterAsset(path, BuildRaceModel(Path.GetFileName(path)));
            }
            // The other prefabs the data names (creep models, effects, projectiles, skill objects): a plain form of each kind.
            foreach (var path in DataPrefabPaths())
                if (!Resources.Load<GameObject>(path)) EngineHost.RegisterAsset(path, BuildDataPrefab(Path.GetFileName(path)));
            // Order matters here. BuildPlayer adds the Water child that MovementPrefabParts looks
            // up through PlayerPrefab. MovementPrefabParts also reaches the race models through
            // the race assets, so it follows the registration loop above.
            ItemPrefab = BuildItemObject();
            CreepPrefab = BuildCreepBase();
            PlayerPrefab = BuildPlayer();
            MovementPrefabParts();
            BuildCombatPrefabs();
        }
        finally { EngineHost.buildingPrefabs = false; }

        // Race models know their race (the race asset names its model: loaded after the model is registered).
        foreach (var race in Resources.LoadAll<ScriptablePlayerRace>("_race"))
            if (race._raceModel) race._raceModel.GetComponent<PlayerRaceModel>()._scriptablePlayerRace = race;
    }

    /// <summary>
    /// A UI list entry: a RectTransform root with an Image and a component T. The wire callback
    /// links T's fields; passing null links nothing.
    /// </summary>
    static GameObject Entry<T>(string name, System.Action<T> wire) where T : Component
    {
        var go = Prefab(name, true);
        go.AddComponent<Image>();   // the entry's backdrop
        var c = go.AddComponent<T>();
        wire?.Invoke(c);
        return Done(go);
    }

    static GameObject BuildFloatingText()
    {
        var go = Prefab("FloatingText");
        var fv = go.AddComponent<FloatingValue>();
        FloatingTextParts(fv);
        // Makes one empty TMP_ColorGradient for each value of FloatTextColor, so the array's
        // length equals the enum's count.
        Set(fv, "_floatGradients", System.Enum.GetValues(typeof(FloatTextColor)).Cast<object>().Select(_ => ScriptableObject.CreateInstance<TMP_ColorGradient>()).ToArray());
        return Done(go);
    }

    /// <summary>A race model: PlayerRaceModel and RaceModelEquipDisplay with the meshes, bones and containers they drive.</summary>
    static GameObject BuildRaceModel(string name)
    {
        var go = Prefab(name);
        var rm = go.AddComponent<PlayerRaceModel>();
        var ed = go.AddComponent<RaceModelEquipDisplay>();
        var t = go.transform;

        // The head and hand bones sit under the armature. The hair and the hand-held weapon and
        // shield containers are parented to those bones below, so they follow them.
        var armature = Go("Armature", t);
        rm._armatureTransform = armature.transform;
        rm._headBoneTransform = Go("Head", armature.transform).transform;
        // Puts the head bone 1.6 units above the model's root.
        rm._headBoneTransform.localPosition = new Vector3(0f, 1.6f, 0f);
        rm._leftHandBone = Go("LeftHand", armature.transform).transform;
        rm._rightHandBone = Go("RightHand", armature.transform).transform;

        var model = Go("Model", t);
        model.AddComponent<Animator>();
        // Two ScepterCharge particle children under the animated Model object.
        model.AddComponent<PlayerModelAnimManager>()._scepterChargeEffects = Children<ParticleSystem>(model.transform, "ScepterCharge", 2, false);
        var render = go.AddComponent<RenderModify>();   // on the root: RaceModelEquipDisplay looks for it in its parents
        render._objModel = go;

        // The last argument is the number of material slots: four for the body, two for the face
        // and one for the other meshes.
        rm._baseBodyMesh = Skin(t, "BodyMesh", 4);
        rm._baseArmMesh = Skin(t, "ArmMesh", 1);
        rm._baseBoobMesh = Skin(t, "BoobMesh", 1);
        rm._baseFeetMesh = Skin(t, "FeetMesh", 1);
        rm._faceMesh = Skin(t, "FaceMesh", 2);
        // The render list holds only the five base skinned meshes; the armor meshes and display
        // children are not in it.
        render._skinnedObjRenders = new[] { rm._baseBodyMesh, rm._baseArmMesh, rm._baseBoobMesh, rm._baseFeetMesh, rm._faceMesh };

        // The ears and tails containers each get two holders, and each holder has its own Animator
        // and skinned mesh.
        Set(rm, "_earDisplayContainer", Displays(t, "Ears", 2));
        Set(rm, "_tailDisplayContainer", Displays(t, "Tails", 2));
        rm._miscDisplayContainer = Go("Misc", t).transform;
        var hair = Go("Hair", rm._headBoneTransform);
        rm._hairStyleMeshFilter = hair.AddComponent<MeshFilter>();
        rm._hairStyleMeshRenderer = hair.AddComponent<MeshRenderer>();
        // The dynamic bones sit under the armature beside the head and hand bones.
        rm._boobDynamicBones = Children<DynamicBone>(armature.transform, "BoobBone", 2, false);
        rm._assDynamicBones = Children<DynamicBone>(armature.transform, "AssBone", 2, false);
        rm._bellyDynamicBone = Children<DynamicBone>(armature.transform, "BellyBone", 1, false);

        // Equipment display.
        ed._armorBodyMesh = Skin(t, "ArmorBodyMesh", 4);
        ed._armorArmMesh = Skin(t, "ArmorArmMesh", 1);
        ed._armorBoobMesh = Skin(t, "ArmorBoobMesh", 1);
        ed._armorFeetMesh = Skin(t, "ArmorFeetMesh", 1);
        ed._helms = Child<EquipDisplayArray>(t, "Helms", false);
        ed._helms._displayArray = Children<MeshRenderer>(ed._helms.transform, "Helm", 8, false).Select(r => r.gameObject).ToArray();   // each helm display is a mesh render (its material is tinted)
        // Each string is both the container's object name and the RaceModelEquipDisplay field that
        // Set fills, so the two must match. Each container gets four single-material skinned
        // children, for example _armCuffObjectContainer_0 to _3.
        foreach (var c in new[] { "_robeSkirtObjectContainer", "_armCuffObjectContainer", "_bootCuffObjectContainer", "_leggingPieceObjectContainer" })
        {
            var box = Go(c, t);
            for (int i = 0; i < 4; i++) Skin(box.transform, c + "_" + i, 1);
            Set(ed, c, box.transform);
        }
        ed._neckCollarMesh = MeshObj(t, "NeckCollar");
        ed._shoulderPadRenders = new[] { MeshObj(t, "ShoulderPad_L"), MeshObj(t, "ShoulderPad_R") };
        ed._capeContainer = Go("Cape", t);
        // The four weapon containers each hold eight slots. The back and hip ones hang from the
        // root, and the hand ones hang from the hand bones.
        ed._backWeaponRenderContainer = Weapons(t, "BackWeapons");
        ed._hipWeaponRenderContainer = Weapons(t, "HipWeapons");
        ed._rightHandWeaponRenderContainer = Weapons(rm._rightHandBone, "RightHandWeapons");
        ed._leftHandWeaponRenderContainer = Weapons(rm._leftHandBone, "LeftHandWeapons");
        // Three hip positions, one for each body build the field names give.
        ed._hipWeaponPos_skinny = Go("HipPos_Skinny", t).transform;
        ed._hipWeaponPos_medium = Go("HipPos_Medium", t).transform;
        ed._hipWeaponPos_fat = Go("HipPos_Fat", t).transform;
        ed._sheathedShieldRender = Child<MeshRenderer>(t, "SheathedShield", false);
        // Each shield renderer also gets a MeshFilter on its own object. The sheathed one hangs
        // from the root and the unsheathed one from the left hand bone.
        ed._sheathedShieldRender.gameObject.AddComponent<MeshFilter>();
        ed._unsheathedShieldRender = Child<MeshRenderer>(rm._leftHandBone, "UnsheathedShield", false);
        ed._unsheathedShieldRender.gameObject.AddComponent<MeshFilter>();
        return Done(go);
    }

    /// <summary>
    /// Gives the renderer as many named shared materials as the count. For example, Skin(t,
    /// "FaceMesh", 2) gives FaceMesh_mat0 and FaceMesh_mat1.
    /// </summary>
    static SkinnedMeshRenderer Skin(Transform parent, string name, int materials)
    {
        var r = Child<SkinnedMeshRenderer>(parent, name, false);
        r.sharedMaterials = Enumerable.Range(0, materials).Select(i => new Material((Shader)null) { name = name + "_mat" + i }).ToArray();
        return r;
    }
    /// <summary>A container whose children each hold one skinned display under its own object (ears, tails).</summary>
    static Transform Displays(Transform parent, string name, int count)
    {
        var box = Go(name, parent);
        for (int i = 0; i < count; i++)
        {
            var holder = Go(name + "_" + i, box.transform);
            holder.AddComponent<Animator>();
            Skin(holder.transform, "mesh", 1);
        }
        return box.transform;
    }
    static MeshFilter MeshObj(Transform parent, string name)
    {
        // The filter and its renderer sit on the same child; the caller gets the filter.
        var f = Child<MeshFilter>(parent, name, false);
        f.gameObject.AddComponent<MeshRenderer>();
        return f;
    }
    static Transform Weapons(Transform parent, string name)
    {
        var box = Go(name, parent);
        // Each of the eight slots carries a MeshRenderer, a MeshFilter and a MeleeWeaponTrail on
        // its own child.
        for (int i = 0; i < 8; i++)
        {
            var r = Child<MeshRenderer>(box.transform, name + "_" + i, false);
            r.gameObject.AddComponent<MeshFilter>();
            r.gameObject.AddComponent<MeleeWeaponTrail>();
        }
        return box.transform;
    }

    /// <summary>
    /// Scans every JSON file under the resources folder at any depth and every value nested
    /// anywhere in it. Values that are not strings become null and are dropped. Only strings
    /// starting with "prefab/" are kept, and Distinct keeps one copy of a path named in several
    /// files. The caller then skips paths Resources.Load already resolves, such as the race models
    /// registered above.
    /// </summary>
    static System.Collections.Generic.IEnumerable<string> DataPrefabPaths() =>
        Directory.GetFiles(EngineHost.resourcesPath, "*.json", SearchOption.AllDirectories)
            .SelectMany(f => JToken.Parse(File.ReadAllText(f)).SelectTokens("$..*").OfType<JValue>())
            .Select(v => v.Value as string).Where(v => v != null && v.StartsWith("prefab/")).Distinct();

    static GameObject BuildDataPrefab(string name)
    {
        var go = Prefab(name);
        // The kind is chosen by name prefix. "Projectile_X" and "SkillObject_X" become networked
        // hit objects, "Creep_X" and "PolymorphModel_X" become models, and any other name becomes
        // an effect.
        if (name.StartsWith("Projectile_") || name.StartsWith("SkillObject_"))
        {
            // Networked hit objects: a trigger with the DamageCollider that deals the hit.
            go.AddComponent<NetworkIdentity>();
            // A kinematic Rigidbody lets the trigger raise its events while the object is moved by
            // code rather than by physics.
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<DamageCollider>();
            if (name.StartsWith("Projectile_")) go.AddComponent<ProjectileObject>();
            else go.AddComponent<SkillObject>();
        }
        else if (name.StartsWith("Creep_") || name.StartsWith("PolymorphModel_"))
        {
            // A model: animated skinned mesh, with the RenderModify that tints it.
            var model = Go("Model", go.transform);
            model.AddComponent<Animator>();
            Skin(model.transform, "Mesh", 1);
            // Unlike the race model, no render list is filled here; only the flag is set.
            go.AddComponent<RenderModify>()._findRendersOnStart = true;
            Child<AudioSource>(go.transform, "Audio", false);
        }
        else
        {
            // An effect: particles and a sound.
            go.AddComponent<ParticleSystem>();
            go.AddComponent<AudioSource>();
        }
        return Done(go);
    }

    static GameObject BuildItemObject()
    {
        var go = Prefab("ItemObject");
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<ItemObject>();
        ItemObjectParts(go);
        return Done(go);
    }

    static GameObject BuildCreepBase()
    {
        // The one shared creep root: networking, a physics body and capsule, status, drops,
        // tinting, path finding and wandering, with Creep added last. No model child is made here.
        var go = Prefab("CreepObject");
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<NetworkTransform>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        go.AddComponent<StatusEntity>();
        go.AddComponent<ItemDropEntity>();
        go.AddComponent<RenderModify>();
        go.AddComponent<RaycastPathFinder>();
        go.AddComponent<WanderBehavior>();
        go.AddComponent<Creep>();
        return Done(go);
    }

    /// <summary>The player: every component the scripts get from it, the race model container, hit boxes, chat and name tag.</summary>
    static GameObject BuildPlayer()
    {
        var go = Prefab("_player");
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<NetworkTransform>();
        var cc = go.AddComponent<CharacterController>();
        // With Unity's default controller height of 2, a center of 1 makes the capsule span from
        // the root's feet (0) to 2.
        cc.center = new Vector3(0f, 1f, 0f);
        var player = go.AddComponent<Player>();
        var move = go.AddComponent<PlayerMove>();
        go.AddComponent<PlayerStats>();
        var combat = go.AddComponent<PlayerCombat>();
        var visual = go.AddComponent<PlayerVisual>();
        go.AddComponent<PlayerSound>();
        go.AddComponent<PlayerInteract>();
        go.AddComponent<PlayerInventory>();
        go.AddComponent<PlayerEquipment>();
        go.AddComponent<PlayerCasting>();
        go.AddComponent<PlayerTargeting>();
        go.AddComponent<PlayerDungeoneering>();
        go.AddComponent<PlayerClimbing>();
        go.AddComponent<PlayerGroundConstraint>();
        go.AddComponent<ChatBehaviour>();
        var status = go.AddComponent<StatusEntity>();
        Set(move, "_playerController", cc);
        Set(move, "_baseGravityMultiplier", 8f);   // how fast falling speeds up (the prefab's tuning)
        var sound = go.GetComponent<PlayerSound>();
        sound._generalSounds = Clips("general", 12);
        // One clip for each GroundMaterial value, named footstep_0 upward, and the same for
        // landing sounds.
        sound._footstepSounds = Clips("footstep", System.Enum.GetValues(typeof(GroundMaterial)).Length);
        sound._landSounds = Clips("land", System.Enum.GetValues(typeof(GroundMaterial)).Length);
        // This child must exist before PlayerSkillsParts, which finds it through
        // GetComponentInChildren and hangs the ground glyph under it.
        Child<PlayerCastEffect>(go.transform, "CastEffect", false);
        PlayerSkillsParts(go);
        // Uses the unarmed weapon type from resources if one loads, otherwise a new asset with
        // that name. The player starts with it as the current weapon type too.
        combat._unarmedScriptableWeaponType = Resources.Load<ScriptableWeaponType>("_weaponType/weaponType_unarmed") ?? Asset<ScriptableWeaponType>("weaponType_unarmed");
        combat._currentScriptableWeaponType = combat._unarmedScriptableWeaponType;
        var novice = Resources.Load<ScriptablePlayerBaseClass>("_class/class_novice");
        // The novice skills are set only when the class_novice asset loads; otherwise the field
        // stays untouched.
        if (novice) Set(go.GetComponent<PlayerCasting>(), "_noviceSkills", novice._classSkills);
        var chat = go.GetComponent<ChatBehaviour>();
        BuildChat(chat);

        Set(visual, "_raceModelContainer", Go("RaceModelContainer", go.transform).transform);
        visual._raceModelRotater = Child<RotateObject>(go.transform, "RaceModelRotater", false);
        // MovementPrefabParts finds this child later, puts it on the Water layer and gives it a
        // trigger sphere.
        Child<PlayerWater>(go.transform, "Water", false);
        Child<LerpScale>(go.transform, "BlockOrb", false);
        // The orb is found again with includeInactive true, so it is found even while inactive.
        visual._blockOrbEffect = go.GetComponentInChildren<LerpScale>(true);

        // Hit boxes: trigger colliders carrying the DamageCollider that deals the weapon's damage.
        foreach (var (col, dmg) in new[] { ("_meleeHitBox", "_meleeDamageCollider"), ("_meleeJumpHitBox", "_meleeJumpDamageCollider") })
        {
            // Each hit box is a trigger BoxCollider set into PlayerCombat by field name. Its
            // DamageCollider points back at the player root through _parentObject.
            var box = Child<BoxCollider>(go.transform, col, false);
            box.isTrigger = true;
            Set(combat, col, box);
            var damage = box.gameObject.AddComponent<DamageCollider>();
            damage._parentObject = go;
            Set(combat, dmg, damage);
        }
        Set(status, "_nameTagElement", Child<NameTagElement>(go.transform, "NameTag"));
        // Done's return value is not needed here because go is returned below, after the two
        // fields are cleared.
        Done(go);
        visual._raceModelObject = null;   // made from the race asset at spawn (PlayerVisual.Locate_RaceTag)
        // Cleared after Done rather than before, so the finished prefab leaves with these two
        // empty whatever Done filled in.
        visual._visualAnimator = null;
        return go;
    }
}

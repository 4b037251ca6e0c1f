// The start: what the item object prefab, the item menu, the quick item bar and the pools hold for items (built in code). No game rule lives here.
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    public static GameObject CoinPickupPrefab;

    /// <summary>The item object prefab: body and its solid collider on "Interactable" (what the interact sphere finds), the pickup trigger, name tag and visuals.</summary>
    static void ItemObjectParts(GameObject go)
    {
        CoinPickupPrefab = BuildCoinPickup();
        go.AddComponent<NetworkTransform>();
        var io = go.GetComponent<ItemObject>();
        io._rb = go.AddComponent<Rigidbody>();
        go.layer = LayerMask.NameToLayer("Interactable");
        var body = go.AddComponent<CapsuleCollider>();   // turned off while it flies to the player (ItemObject.FixedUpdate)
        body.radius = 0.3f; body.height = 0.6f; body.center = new Vector3(0f, 0.3f, 0f);
        var trigger = go.AddComponent<SphereCollider>();   // meets the player it flies to (ItemObjectVisual.OnTriggerEnter)
        trigger.isTrigger = true; trigger.radius = 0.6f;
        var v = go.AddComponent<ItemObjectVisual>();

        var tag = Child<NameTagElement>(go.transform, "NameTag");
        Set(v, "_nameTagElement", tag);
        v._itemNameText = Child<Text>(tag.transform, "ItemName");
        var visual = Go("Visual", go.transform);
        v._itemVisualObject = visual;
        v._itemObjectParticle = Child<ParticleSystem>(visual.transform, "Particle", false);
        Set(v, "_rareParticleEffect", Child<ParticleSystem>(visual.transform, "RareParticle", false));
        Set(v, "_legendaryParticleEffect", Child<ParticleSystem>(visual.transform, "LegendaryParticle", false));
        Child<TrailRenderer>(visual.transform, "Trail", false);
        Child<AudioSource>(go.transform, "Audio", false);

        var sprite = Go("SpriteVisual", visual.transform);
        Set(v, "_spriteVisualContainer", sprite);
        Set(v, "_itemVisualSpriteRend", Child<SpriteRenderer>(sprite.transform, "Sprite", false));
        var equip = Go("EquipVisual", visual.transform);
        Set(v, "_equipMeshVisualContainer", equip);
        foreach (var f in new[] { "_chestPieceMeshObject", "_armsMeshObject", "_robeSkirtObject", "_baseLeggingsMeshObject", "_lowerLeggingsMeshObject", "_weaponMeshObject" })
        {
            var r = Child<MeshRenderer>(equip.transform, f, false);
            r.gameObject.AddComponent<MeshFilter>();
            Set(v, f, r);
        }
        v._itemVisualMeshObject = equip;
        var coins = Go("CurrencyVisual", visual.transform);
        Set(v, "_currencyMeshVisualContainer", coins);
        var meshes = new GameObject[4];
        for (int i = 0; i < meshes.Length; i++) { meshes[i] = Go("Coins_" + i, coins.transform); meshes[i].AddComponent<MeshRenderer>(); }
        Set(v, "_currencyMeshes", meshes);
    }

    /// <summary>The main scene's part for items: the pools its PoolManager holds (floating text, coin pickup effect), item menu slot buttons, quick slot menu elements.</summary>
    static void ItemSceneParts(PoolManager pool, GameObject inGameUI, GameObject tabMenu)
    {
        foreach (var s in tabMenu.GetComponentsInChildren<ItemSlotUI>(true)) Add<Button>(s.gameObject);
        foreach (var q in inGameUI.GetComponentsInChildren<QuickItemSlot>(true)) Add<MenuElement>(q.gameObject);
        foreach (var (tag, prefab) in new[] { ("floatText", FloatingTextPrefab), ("coinPickup", CoinPickupPrefab) })
        {
            var box = Go("_container" + prefab.name, pool.containerParent);
            pool.objectPools.Add(new ObjectPool { _poolTag = tag, _spawnedPrefab = prefab, _objectContainer = box, _objectPool = new List<GameObject>(), _objectCount = 3 });
        }
    }

    /// <summary>The floating number: a container it moves, holding the scaler and the text.</summary>
    static void FloatingTextParts(FloatingValue fv)
    {
        var number = Go("Number", fv.transform);
        Set(fv, "_setNumberContainer", number.transform);
        var scale = Child<LerpScale>(number.transform, "Scale", false);
        scale.gameObject.AddComponent<TMPro.TextMeshPro>();
    }

    static GameObject BuildCoinPickup()
    {
        var go = Prefab("CoinPickupEffect");
        go.AddComponent<ParticleSystem>();
        go.AddComponent<AudioSource>();
        return Done(go);
    }
}

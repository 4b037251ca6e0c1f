// The start: what the travel parts of the map scenes hold — the hub's Portal and WorldPortal, a field zone scene (partitions, portals, podiums)
// and a dungeon scene (a locked door, its key, a teleporter pad, the way out), with the links the editor's OnValidate would set.
using Mirror;
using UnityEngine;

public static partial class Host
{
    public const string FieldZoneScene = "Assets/Scenes/map_effoldTerrace.unity", DungeonScene = "Assets/Scenes/map_catacombs.unity";
    /// <summary>Where the hub's portals stand (the hub is at the world's origin).</summary>
    public static readonly Vector3 HubPortalPos = new Vector3(-12f, 0f, 12f), HubWorldPortalPos = new Vector3(12f, 0f, 12f);

    static void RegisterTravelScenes()
    {
        EngineHost.RegisterScene(SceneName(FieldZoneScene), BuildFieldZoneScene);
        EngineHost.RegisterScene(SceneName(DungeonScene), BuildDungeonScene);
    }

    /// <summary>A networked interactable standing on the ground: NetworkIdentity, T and the solid collider PlayerInteract finds (layer Interactable).</summary>
    static T Interactable<T>(string name, Vector3 pos, Transform parent = null, Vector3? size = null) where T : Component
    {
        var go = Go(name, parent);
        go.transform.position = pos;
        go.layer = LayerMask.NameToLayer("Interactable");
        var box = go.AddComponent<BoxCollider>();
        box.size = size ?? new Vector3(1f, 2f, 1f);
        box.center = new Vector3(0f, box.size.y / 2f, 0f);
        if (typeof(NetworkBehaviour).IsAssignableFrom(typeof(T))) go.AddComponent<NetworkIdentity>();
        if (typeof(Portal).IsAssignableFrom(typeof(T))) go.AddComponent<AudioSource>();   // the portal's hum (Portal.Handle_PortalEffect)
        return go.AddComponent<T>();
    }

    static Portal ScenePortal(string name, Vector3 pos, string scene, string caption, string spawnTag, Transform parent = null)
    {
        var p = Interactable<Portal>(name, pos, parent);
        p._scenePortal._subScene = scene;
        p._scenePortal._portalCaptionTitle = caption;
        p._scenePortal._spawnPointTag = spawnTag;
        return p;
    }

    static void BuildHubPortals()
    {
        ScenePortal("Portal_EffoldTerrace", HubPortalPos, FieldZoneScene, "Effold Terrace", "startPoint");
        Interactable<WorldPortal>("WorldPortal", HubWorldPortalPos, null, new Vector3(2f, 2f, 2f))._worldPortalSlots = Resources.LoadAll<ScriptableMapData>("_mapData");
    }

    static SpawnPoint AddSpawnPoint(MapInstance map, string tag, Vector3 pos)
    {
        var sp = Child<SpawnPoint>(map.transform, "SpawnPoint_" + tag, false);
        sp._spawnPointTag = tag;
        sp.transform.position = pos;
        map._instanceSpawnPoints.Add(sp);
        return sp;
    }

    // ---- field zone: two partitions, each with two portals (A0<->B0, A1<->B1), a podium session and a way back to the hub ----
    public static Vector3 PartitionOrigin(int p) => FieldZoneOrigin + new Vector3(60f + 60f * p, 0f, 60f);

    static void BuildFieldZoneScene()
    {
        var map = BuildMapScene("Effold Terrace", ZoneType.Explorable, false, FieldZoneOrigin);
        var fzi = map.gameObject.AddComponent<FieldZoneInstance>();
        var parts = new MapPartition[2];
        for (int p = 0; p < 2; p++)
        {
            var o = PartitionOrigin(p);
            var root = Go("Partition_" + (char)('A' + p));
            root.transform.position = o;
            var camHolder = Go("MinimapCamHolder", root.transform);
            var session = Go("Session_0", root.transform);
            for (int i = 0; i < 2; i++)
            {
                var podium = Interactable<PortalPodium>("PortalPodium_" + i, o + new Vector3(-4f + 8f * i, 0f, 10f), session.transform);
                podium._fieldZoneInstance = fzi;
            }
            parts[p] = new MapPartition
            {
                _partitionObject = root, _partitionTag = (char)('A' + p) + "1",
                _partitionMinimapCam = Child<Camera>(camHolder.transform, "MinimapCam", false),
                _fieldZonePortals = new FieldZonePortal[2],
                _sessionContainers = new[] { new GameSessionContainer { _networkObjectsToEnable = new NetworkIdentity[0], _sessionContainer = session.transform } },
            };
            for (int k = 0; k < 2; k++)
            {
                var fp = Interactable<FieldZonePortal>("FieldZonePortal_" + k, o + new Vector3(-10f + 20f * k, 0f, 0f), root.transform, new Vector3(1f, 3f, 0.3f));
                fp.gameObject.AddComponent<Animator>();
                var trigger = fp.gameObject.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.size = new Vector3(4f, 3f, 4f);
                trigger.center = new Vector3(0f, 1.5f, 0f);
                Go("_spawnPoint", fp.transform).transform.localPosition = new Vector3(0f, 0.1f, -5f);
                fp._fieldZoneInstance = fzi;                               // OnValidate: FindObjectOfType<FieldZoneInstance>()
                fp._portalSpawnPoint = fp.transform.Find("_spawnPoint");  // OnValidate: transform.Find("_spawnPoint")
                fp._partitionIndex = 1 - p;                                 // the partition it leads to
                fp._scenePortal._portalCaptionTitle = "Partition " + (char)('A' + (1 - p));
                parts[p]._fieldZonePortals[k] = fp;
            }
            ScenePortal("Portal_Sanctum", o + new Vector3(0f, 0f, -10f), HubScene, "Sanctum", "startPoint", root.transform);
        }
        for (int p = 0; p < 2; p++)
            for (int k = 0; k < 2; k++) parts[p]._fieldZonePortals[k]._targetPortal = parts[1 - p]._fieldZonePortals[k];
        fzi._mapPartitions = parts;
        FinishRoots();
    }

    // ---- dungeon: arrival, a Ruby key to the west, the locked door north, behind it a teleporter pad to the exit portal ----
    static void BuildDungeonScene()
    {
        BuildMapScene("Sanctum Catacombs", ZoneType.Dungeon, false, DungeonOrigin);
        var d = DungeonOrigin;

        var key = Interactable<DungeonKey>("DungeonKey_Ruby", d + new Vector3(-6f, 0f, 0f), null, new Vector3(0.5f, 1f, 0.5f));
        var keyTrigger = key.gameObject.AddComponent<InteractTrigger>();
        key._keyType = DungeonKey_Type.Ruby;
        for (int i = 0; i < 3; i++)
        {
            key._keyVisuals[i] = Go("KeyVisual_" + (DungeonKey_Type)i, key.transform);
            key._keyPickupEffects[i] = Go("PickupEffect_" + (DungeonKey_Type)i, key.transform);
            key._keyPickupEffects[i].SetActive(false);
        }
        keyTrigger._onTriggerInvoked.AddListener(key.Init_PickupKey);

        // The door's lock panel (what the player interacts with) beside the passage; its leaf blocks the way until opened.
        var door = Interactable<InteractTrigger>("Door_Ruby", d + new Vector3(1.5f, 0f, 5.5f), null, new Vector3(1f, 2f, 0.5f));
        door._requireDungeonKey = true;
        door._dungeonKeyType = DungeonKey_Type.Ruby;
        var leaf = Go("DoorLeaf", door.transform);
        leaf.transform.localPosition = new Vector3(-1.5f, 0f, 1f);
        var wall = leaf.AddComponent<BoxCollider>();
        wall.size = new Vector3(6f, 4f, 0.5f);
        wall.center = new Vector3(0f, 2f, 0f);
        door._onTriggerInvoked.AddListener(() => leaf.SetActive(false));

        var pad = Go("Teleporter", null);
        pad.transform.position = d + new Vector3(0f, 0f, 12f);
        var padTrigger = pad.AddComponent<BoxCollider>();
        padTrigger.isTrigger = true;
        padTrigger.size = new Vector3(2f, 1f, 2f);
        padTrigger.center = new Vector3(0f, 0.5f, 0f);
        Child<AudioSource>(pad.transform, "Audio", false);
        Child<MeshRenderer>(pad.transform, "PadMesh", false);
        var tp = pad.AddComponent<Teleporter>();
        tp._isEnabled = true;
        Set(tp, "_teleporterGlyphs", Go("Glyphs", pad.transform));
        var point = Go("TeleportPoint", null).transform;
        point.position = d + new Vector3(0f, 0.1f, 40f);
        Set(tp, "_teleportPoint", point);

        ScenePortal("Portal_Sanctum", d + new Vector3(0f, 0f, 42f), HubScene, "Sanctum", "startPoint");
        FinishRoots();
    }
}

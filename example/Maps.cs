// The start: the map scenes the game loads additively (MapInstancingManager), each with its MapInstance, spawn points and ground.
using Mirror;
using UnityEngine;

public static partial class Host
{
    /// <summary>Where each map scene stands in the world: the game loads every map into the one 3D physics scene (MapInstancingManager, LocalPhysicsMode.Physics2D),
    /// so each is built around an origin of its own, 1000 apart (a map's ground is 400 wide). The hub stands at the world's origin.</summary>
    public static readonly Vector3 FieldOrigin = new Vector3(1000f, 0f, 0f), FieldZoneOrigin = new Vector3(2000f, 0f, 0f), DungeonOrigin = new Vector3(3000f, 0f, 0f);

    static MapInstance BuildMapScene(string mapName, ZoneType zone, bool isHub, Vector3 origin)
    {
        var root = Go("_MapInstance");
        root.AddComponent<NetworkIdentity>();
        var map = root.AddComponent<MapInstance>();
        map._mapName = mapName;
        map._zoneType = zone;
        map._isHubMap = isHub;
        map._forceAbstractInstance = false;   // one shared instance: players are sent into the loaded one
        map._unloadMapIfEmpty = !isHub;

        // Environment: the ground players stand on (layer Ground).
        var env = Go("Environment", root.transform);
        map._environmentGroup = env;
        var ground = Go("Ground", env.transform);
        ground.layer = LayerMask.NameToLayer("Ground");
        var box = ground.AddComponent<BoxCollider>();
        box.size = new Vector3(400f, 1f, 400f);
        ground.transform.position = origin + new Vector3(0f, -0.5f, 0f);

        foreach (var (tag, pos) in new[] { ("startPoint", new Vector3(0f, 0.1f, 0f)), ("respawnPoint", new Vector3(5f, 0.1f, 5f)) })
        {
            var sp = Child<SpawnPoint>(root.transform, "SpawnPoint_" + tag, false);
            sp._spawnPointTag = tag;
            sp.transform.position = origin + pos;
            map._instanceSpawnPoints.Add(sp);
        }

        Set(map, "_skyboxCamera", Child<Camera>(root.transform, "SkyboxCamera", false));
        Set(map, "_directionalLightObj", Child<Light>(root.transform, "DirectionalLight", false));
        Set(map, "_weatherASrc", Child<AudioSource>(root.transform, "WeatherAudio", false));
        if (isHub) BuildHubPortals();
        if (isHub) BuildHubMovementParts();
        FinishRoots();
        return map;
    }
}

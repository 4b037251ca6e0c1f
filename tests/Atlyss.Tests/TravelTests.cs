// Issue 16: travel — scene portals, zone selection, field zone partitions, dungeon doors and keys, teleporter pads — from a solo session, on keys.
using System.Linq;
using Mirror;
using UnityEngine;
using Object = UnityEngine.Object;

public class TravelTests : GameTest
{
    /// <summary>
    /// These properties read the current singletons on every use, so they follow whatever instance
    /// exists after travel or reload.
    /// </summary>
    static Player P => Player._mainPlayer;
    static InputControlManager Keys => InputControlManager.current;
    static LoadSceneManager LoadScreen => LoadSceneManager._current;

    /// <summary>
    /// Each test starts in a fresh solo session with a newly created character, standing in the
    /// hub.
    /// </summary>
    public TravelTests() => Play.StartSolo(Play.CreateCharacter("Nibbs", 0));

    /// <summary>Walks with the movement keys (camera facing +z), along x then along z, until near the point or until stop holds.</summary>
    static void WalkTo(Vector3 to, System.Func<bool> stop = null)
    {
        foreach (bool alongX in new[] { true, false })
        {
            // The signed distance still to cover along the current axis.
            float Left() => alongX ? to.x - P.transform.position.x : to.z - P.transform.position.z;
            float start = Left();
            // An axis already within 0.4 is skipped, so no key is pressed for it.
            if (Mathf.Abs(start) < 0.4f) continue;
            var key = alongX ? (start > 0 ? Keys.right : Keys.left) : (start > 0 ? Keys.forward : Keys.backward);
            Input.Press(key);
            // The loop runs while the remaining distance keeps start's sign and the product
            // exceeds 0.16, so the tolerance shrinks as start grows. With start 3 it stops at
            // 0.053 left, with start 0.5 at 0.32. It also stops after 600 frames or once stop
            // returns true.
            for (int f = 0; f < 600 && Left() * start > 0.16f && !(stop?.Invoke() ?? false); f++) EngineHost.Step(1);
            Input.Release(key);
            // Two idle frames after release let the player settle before the second axis or the
            // caller's next step.
            EngineHost.Step(2);
        }
    }

    /// <summary>Holds the interact key until done holds (or 4 s pass).</summary>
    static void Interact(System.Func<bool> done)
    {
        Input.Press(Keys.interact);
        // RunUntil's result is ignored here; callers assert the outcome themselves.
        Host.RunUntil(done, 4f);
        Input.Release(Keys.interact);
        EngineHost.Step(1);
    }

    /// <summary>Interacts with what's in reach to travel: the load screen shows while loading, the player ends In_Game and Active with it gone.</summary>
    static void Travel()
    {
        Interact(() => P._currentGameCondition == GameCondition.Loading_Game);
        // The loading screen must already be up in the same frame Loading_Game is first seen.
        Assert.True(LoadScreen._isLoadingScreen);
        Assert.True(Host.RunUntil(() => P._currentGameCondition == GameCondition.In_Game && P._currentPlayerCondition == PlayerCondition.Active, 20f));
        EngineHost.Step(1);
        // One extra frame after arrival passes before the loading screen is expected to be gone.
        Assert.False(LoadScreen._isLoadingScreen);
    }

    /// <summary>
    /// Only x and z are compared, within 0.05, so a height difference at the spawn point does not
    /// fail the check.
    /// </summary>
    static void AssertAt(Vector3 expected) => Assert.True(Vector3.Distance(new Vector3(expected.x, 0f, expected.z), new Vector3(P.transform.position.x, 0f, P.transform.position.z)) < 0.05f, $"at {P.transform.position}, expected {expected}");
    static void AssertIn(string scene, ZoneType zone) { Assert.Equal(scene, P.gameObject.scene.path); Assert.Equal(zone, P._playerZoneType); }

    static ZoneSelectionEntry[] OpenZoneSelection()
    {
        // Reaching this spot, 2.5 units south of the hub's world portal, is expected to open the
        // zone selection without pressing interact.
        WalkTo(Host.HubWorldPortalPos + new Vector3(0f, 0f, -2.5f));
        Assert.True(Host.RunUntil(() => ZoneSelectionManager._current._isOpen, 3f));   // once the last interaction's buffer runs out
        EngineHost.Step(1);
        return ZoneSelectionManager._current.GetComponentsInChildren<ZoneSelectionEntry>();
    }

    [Fact]
    public void ScenePortal_HubToFieldZoneAndBack()
    {
        AssertIn(Host.HubScene, ZoneType.Safe);
        // The hub is captured before leaving, so its loaded state and peer list can be checked
        // from the field zone.
        var hub = GameManager._current._loadedHubScene;

        WalkTo(Host.HubPortalPos + new Vector3(0f, 0f, -1.8f));
        Travel();
        AssertIn(Host.FieldZoneScene, ZoneType.Explorable);
        var fzi = Object.FindObjectOfType<FieldZoneInstance>();
        AssertAt(fzi._lastUsedPortal._portalSpawnPoint.position);   // the field zone session starts the group at a portal of a random partition
        // The hub scene stays loaded while the player is listed only in the field zone instance's
        // peers.
        Assert.True(hub && hub._loadedScene.isLoaded);
        Assert.DoesNotContain(P.netIdentity, hub._peersInInstance);
        Assert.Contains(P.netIdentity, fzi.GetComponent<MapInstance>()._peersInInstance);

        // Single requires exactly one portal in the active partition that leads back to the hub.
        var exit = fzi._mapPartitions[fzi._mapPartitionIndex]._partitionObject.GetComponentsInChildren<Portal>().Single(p => p._scenePortal._subScene == Host.HubScene);
        WalkTo(exit.transform.position + new Vector3(0f, 0f, 1.8f));
        Travel();
        AssertIn(Host.HubScene, ZoneType.Safe);
        AssertAt(hub._instanceSpawnPoints.Single(s => s._spawnPointTag == "startPoint").transform.position);
        Assert.Contains(P.netIdentity, hub._peersInInstance);
    }

    [Fact]
    public void ZoneSelection_OneEntryPerMap_ChosenEntryTravels()
    {
        var sent = new System.Collections.Generic.List<SceneMessage>();
        // The replaced handler records every scene message the client receives, so unloads can be
        // checked afterwards.
        NetworkClient.ReplaceHandler<SceneMessage>(m => sent.Add(m));
        var maps = Resources.LoadAll<ScriptableMapData>("_mapData");
        var entries = OpenZoneSelection();
        // Titles are compared sorted, so there must be exactly one entry per map asset, in any
        // order.
        Assert.Equal(maps.Select(m => m._mapCaptionTitle).OrderBy(t => t), entries.Select(e => e._zoneTitleText.text).OrderBy(t => t));

        // Choosing the hub you stand in sends you to its start point; it is not unloaded on your client (MapInstancingManager:198).
        entries.Single(e => e._zoneTitleText.text == "Sanctum").Select_Entry();
        Travel();
        AssertIn(Host.HubScene, ZoneType.Safe);
        Assert.DoesNotContain(sent, m => m.sceneOperation == SceneOperation.UnloadAdditive);

        OpenZoneSelection().Single(e => e._zoneTitleText.text == "Effold Terrace").Select_Entry();
        Travel();
        AssertIn(Host.FieldZoneScene, ZoneType.Explorable);
        AssertAt(Object.FindObjectOfType<FieldZoneInstance>()._lastUsedPortal._portalSpawnPoint.position);
        // Leaving the hub for the field zone must send an additive unload naming the hub scene.
        Assert.Contains(sent, m => m.sceneOperation == SceneOperation.UnloadAdditive && m.sceneName == Host.HubScene);
    }

    [Fact]
    public void FieldZone_PodiumsOpenThePortals_StandingInOneMovesToTheNextPartition()
    {
        WalkTo(Host.HubPortalPos + new Vector3(0f, 0f, -1.8f));
        Travel();
        var fzi = Object.FindObjectOfType<FieldZoneInstance>();
        int from = fzi._mapPartitionIndex;
        var portals = fzi._mapPartitions[from]._fieldZonePortals;
        // Single requires the partition to have exactly one portal besides the one the group
        // arrived by.
        var exit = portals.Single(p => p != fzi._lastUsedPortal);
        Assert.Equal(2, fzi._sessionPortalPodiums.Length);

        foreach (var podium in fzi._sessionPortalPodiums)
        {
            // The exit stays shut until every podium is activated, checked again before each one.
            Assert.False(exit._isPortalOpen);
            WalkTo(podium.transform.position + new Vector3(0f, 0f, -1.8f));
            Interact(() => podium._podiumActivated);
            Assert.True(podium._podiumActivated);
        }
        EngineHost.Step(1);
        Assert.True(exit._isPortalOpen);
        Assert.False(fzi._lastUsedPortal._isPortalOpen);   // the way you came stays shut

        WalkTo(exit.transform.position + new Vector3(0f, 0f, 1.2f));
        Assert.True(exit._canUsePortal);   // every player of the instance stands in its trigger
        Travel();
        // With two partitions, 1 - from swaps the index: 0 becomes 1 and 1 becomes 0.
        Assert.Equal(1 - from, fzi._mapPartitionIndex);
        // Arriving through a portal makes its target the new last used portal, which the next
        // partition's shut portal refers to.
        Assert.Equal(exit._targetPortal, fzi._lastUsedPortal);
        AssertAt(exit._targetPortal._portalSpawnPoint.position);
        AssertIn(Host.FieldZoneScene, ZoneType.Explorable);
    }

    [Fact]
    public void FieldZone_DebugModeSetsUpItsOwnPartition_BackInTheHubTheHostCameraColliderMatchesTheGround()
    {
        P.Cmd_SceneTransport(Host.FieldZoneScene, "startPoint");   // as the world portal's entry does
        FieldZoneInstance fzi = null;
        // The lambda assigns fzi as it polls, so the loop ends once the instance exists and has
        // chosen its start portal.
        Assert.True(Host.RunUntil(() => (fzi = Object.FindObjectOfType<FieldZoneInstance>()) && fzi._lastUsedPortal, 5f));
        // drawn is the partition whose portals include the randomly chosen start portal.
        int drawn = System.Array.FindIndex(fzi._mapPartitions, p => p._fieldZonePortals.Contains(fzi._lastUsedPortal));
        Host.Set(fzi, "_enableDebugMode", true);   // the inspector's debug mode, set to the partition not drawn
        Host.Set(fzi, "_debugPartitionIndex", 1 - drawn);
        // Waiting for the session start lets the debug setting take effect before the partition
        // index is read.
        Assert.True(Host.RunUntil(() => fzi._sessionBegin && P._currentGameCondition == GameCondition.In_Game, 20f));
        Assert.Equal(1 - drawn, fzi._mapPartitionIndex);
        Assert.All(fzi._mapPartitions[1 - drawn]._fieldZonePortals, p => Assert.False(p._hidePortal));   // its session is the one set up
        Assert.All(fzi._mapPartitions[drawn]._fieldZonePortals, p => Assert.True(p._hidePortal));

        P.Cmd_SceneTransport(Host.HubScene, "startPoint");
        Assert.True(Host.RunUntil(() => P.gameObject.scene.path == Host.HubScene && P._currentGameCondition == GameCondition.In_Game, 10f));
        var ground = GameManager._current._loadedHubScene._environmentGroup.GetComponentInChildren<BoxCollider>();
        var clone = Object.FindObjectsOfType<BoxCollider>().Single(b => b.name.StartsWith("_hostCameraCollider_"));   // the host's camera collides with its copy
        // The copy must match the hub ground collider in size, center and world position.
        Assert.Equal(ground.size, clone.size);
        Assert.Equal(ground.center, clone.center);
        Assert.Equal(ground.transform.position, clone.transform.position);
    }

    [Fact]
    public void Dungeon_DoorRefusesWithoutTheKey_KeyOpensIt_PadTeleports_KeyGoneOnLeaving()
    {
        // Single requires exactly one dungeon entry in the zone selection.
        OpenZoneSelection().Single(e => e._zoneType == ZoneType.Dungeon).Select_Entry();
        Travel();
        AssertIn(Host.DungeonScene, ZoneType.Dungeon);
        var d = Host.DungeonOrigin;
        AssertAt(d);
        var keys = P.GetComponent<PlayerDungeoneering>();
        var chat = P.GetComponent<ChatBehaviour>();
        var door = Object.FindObjectsOfType<InteractTrigger>().Single(t => t._requireDungeonKey);
        // The door leaf stays active while the door is locked and is deactivated when the door
        // opens.
        var leaf = door.transform.Find("DoorLeaf").gameObject;

        WalkTo(d + new Vector3(0f, 0f, 4.8f));
        Interact(() => chat._chatMessages.Any(m => m.Contains("The door is locked. It needs a Ruby Key.")));
        Assert.Contains(chat._chatMessages, m => m.Contains("The door is locked. It needs a Ruby Key."));
        // A refused interaction must not mark the door as interacted with.
        Assert.False(door._wasInteractedWith);
        Assert.True(leaf.activeSelf);

        // The key lies 4.5 units west of the arrival point.
        WalkTo(d + new Vector3(-4.5f, 0f, 0f));
        Interact(() => keys._hasRubyKey);
        Assert.True(keys._hasRubyKey);
        Assert.True(Object.FindObjectOfType<DungeonKey>()._isPickedUp);

        WalkTo(d + new Vector3(0f, 0f, 4.8f));
        Interact(() => door._wasInteractedWith);
        Assert.False(leaf.activeSelf);

        // Through the door onto the teleporter pad: it puts the player at its point, by the exit portal.
        WalkTo(d + new Vector3(0f, 0f, 14f), () => P.transform.position.z > d.z + 30f);
        AssertAt(d + new Vector3(0f, 0f, 40f));
        // From the pad's point, Travel reaches the exit portal beside it.
        Travel();
        AssertIn(Host.HubScene, ZoneType.Safe);
        // Leaving the dungeon clears the Ruby Key flag.
        Assert.False(keys._hasRubyKey);
    }
}

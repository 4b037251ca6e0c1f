// The start: what the movement parts of the prefabs and the hub hold — the player's water sensor, the race model's animation clips
// with the events Unity's clips raise (dash: stamina cost and i-frames), and the hub's water volume and an interactable lever.
using System.Linq;
using UnityEngine;

public static partial class Host
{
    /// <summary>Where the hub's water pool and lever stand (all maps share one physics scene).</summary>
    public static readonly Vector3 HubWaterPos = new Vector3(-30f, 1f, 0f), HubLeverPos = new Vector3(0f, 0f, -6f);

    /// <summary>The race model Animator's controller: its clips by state name, with their animation events.</summary>
    public static RuntimeAnimatorController PlayerAnimations;

    /// <summary>Adds a clip for an Animator state with the events it raises (other areas add theirs).</summary>
    public static AnimationClip Clip(string state, params AnimationEvent[] events)
    {
        var clip = new AnimationClip { name = state, events = events };
        PlayerAnimations.animationClips = PlayerAnimations.animationClips.Append(clip).ToArray();
        return clip;
    }
    static AnimationEvent Event(float time, string function) => new AnimationEvent { time = time, functionName = function };

    static void MovementPrefabParts()
    {
        // PlayerWater senses water through a trigger of its own on its child, on layer Water, which meets only Water (the layer collision matrix).
        int waterLayer = LayerMask.NameToLayer("Water");
        for (int l = 0; l < 32; l++) if (l != waterLayer) Physics.IgnoreLayerCollision(waterLayer, l);
        var water = PlayerPrefab.GetComponentInChildren<PlayerWater>(true).gameObject;
        water.layer = waterLayer;
        var sensor = water.AddComponent<SphereCollider>();
        sensor.isTrigger = true;
        sensor.center = new Vector3(0f, 1f, 0f);

        // The prefab's dash tuning: the step per frame while dashing is the move step times dashSpeed (the script's default 105.5 throws the player off any map).
        Set(PlayerPrefab.GetComponent<PlayerMove>(), "dashSpeed", 2f);

        PlayerAnimations = new RuntimeAnimatorController { name = "playerRaceModel" };
        Clip("Dash", Event(0f, "Init_IFrameTime"), Event(0.05f, "PlayDashEffect"));
        foreach (var race in Resources.LoadAll<ScriptablePlayerRace>("_race"))
            if (race._raceModel) race._raceModel.GetComponentInChildren<PlayerModelAnimManager>(true).GetComponent<Animator>().runtimeAnimatorController = PlayerAnimations;
    }

    static void BuildHubMovementParts()
    {
        var pool = Go("WaterVolume");
        pool.layer = LayerMask.NameToLayer("Water");
        pool.transform.position = HubWaterPos;
        var box = pool.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(20f, 30f, 20f);   // deep enough to swim up within it

        Interactable<InteractTrigger>("Lever", HubLeverPos);
    }
}

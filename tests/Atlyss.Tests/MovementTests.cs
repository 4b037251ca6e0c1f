// Issue 10: moving, jumping, dashing, swimming, the camera, interacting, the PvP flag, death and respawn in the hub, on keys a player presses.
using UnityEngine;
using UnityEngine.UI;

public class MovementTests : GameTest
{
    Player _p;
    PlayerMove Move => _p.GetComponent<PlayerMove>();
    Vector3 Pos => _p.transform.position;

    Player Solo() => _p = Play.StartSolo(Play.CreateCharacter("Nibbs", 0));
    /// <summary>
    /// The 0.02 s run after release lets the release register before the next key.
    /// </summary>
    static void Tap(KeyCode key, float hold = 0.02f) { Input.Press(key); Host.Run(hold); Input.Release(key); Host.Run(0.02f); }
    static string ErrorPrompt() => Host.Get<Text>(ErrorPromptTextManager.current, "errorPromptText").text;

    [Fact]
    public void Move_WasdRelativeToCamera_LockDirectionStrafes()
    {
        Solo();
        Input.Press(KeyCode.W);
        Host.Run(0.2f);
        Assert.Equal(MovementAction.Moving, Move._currentMovementAction);
        Input.Release(KeyCode.W);
        Host.Run(0.1f);
        Assert.Equal(MovementAction.Idle, Move._currentMovementAction);
        // The ±1 allows for speeding up and for the extra 0.1 s of stopping after release.
        Assert.InRange(Pos.z, Move._movSpeed * 0.2f - 1f, Move._movSpeed * 0.2f + 1f);   // camera faces +z: W walks forward at _movSpeed
        Assert.InRange(Pos.x, -0.01f, 0.01f);

        Input.Press(KeyCode.LeftShift);   // lock direction: D strafes right, still facing the camera's yaw
        Tap(KeyCode.D, 0.2f);
        Input.Release(KeyCode.LeftShift);
        Assert.True(Pos.x > 4f);
        // DeltaAngle keeps the check valid across the 0/360 wrap.
        Assert.InRange(Mathf.DeltaAngle(_p.transform.eulerAngles.y, CameraFunction._current._RotY), -1f, 1f);

        Tap(KeyCode.D, 0.1f);   // without it the player turns to where it walks
        // Walking toward +x faces the player at 90 degrees.
        Assert.InRange(Mathf.DeltaAngle(_p.transform.eulerAngles.y, 90f), -1f, 1f);
    }

    [Fact]
    public void Jump_DoubleJumpLands_FallBelowTheMapPutsBack()
    {
        Solo();
        Tap(KeyCode.Space);
        Host.Run(0.2f);
        Assert.Equal(MovementAction.Jumping, Move._currentMovementAction);
        Assert.True(Pos.y > 1f);
        Tap(KeyCode.Space);
        Host.Run(0.2f);
        Tap(KeyCode.Space);   // a third is refused
        // Still 2: the third tap in the air did not count.
        Assert.Equal(2, Move._currentJumps);
        Assert.True(Host.RunUntil(() => Move._currentMovementAction == MovementAction.Idle, 3f));
        // Landing resets the jump count to 0.
        Assert.Equal(0, Move._currentJumps);
        Assert.InRange(Pos.y, -0.05f, 0.05f);

        Input.Press(KeyCode.W);   // walk off the hub's ground and fall
        Assert.True(Host.RunUntil(() => Pos.y < -200f, 12f));
        Input.Release(KeyCode.W);
        // Falling below the map puts the player back at exactly (0, 500, 0), not near it.
        Assert.True(Host.RunUntil(() => Pos.y > 400f, 3f));
        Assert.Equal(new Vector3(0f, 500f, 0f), Pos);
    }

    [Fact]
    public void Slope_SteeperThanTheSlideLimit_SlidesThePlayerDownIt()
    {
        Solo();
        // The test keeps the slide limit below the 50-degree tilt of the slope.
        Host.Set(Move, "defaultSlopeOffset", 40f);   // the slide limit: slopes steeper than 40 degrees slide
        Ground(new Vector3(-40f, 20f, 0f), new Vector3(40f, 1f, 10f), 50f);      // a 50-degree slope rising toward +x, high above the hub
        // The step's top face is at 21.3 + 0.2 / 2 = 21.4, where the player is placed.
        Ground(new Vector3(-41.7f, 21.3f, 0f), new Vector3(1.5f, 0.2f, 1.5f), 0f);   // a step standing out just above it
        _p.transform.position = new Vector3(-41.7f, 21.4f, 0f);
        Host.Run(0.5f);
        // Starting at x = -41.7, the player must end at least 0.5 further toward -x.
        Assert.True(Pos.x < -42.2f, $"at {Pos}");   // pushed down the slope (toward -x), not up it
    }

    static void Ground(Vector3 pos, Vector3 size, float tilt)
    {
        var go = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
        go.AddComponent<BoxCollider>().size = size;
        // Tilting about z only makes the box rise along x.
        go.transform.SetPositionAndRotation(pos, Quaternion.Euler(0f, 0f, tilt));
    }

    [Fact]
    public void Dash_CostsStaminaGivesIFrames_FatiguedRefused()
    {
        Solo();
        var status = _p.GetComponent<StatusEntity>();
        int stamina = status._currentStamina;
        Input.Press(KeyCode.W);
        Host.Run(0.1f);
        float walked = Pos.z;
        Tap(KeyCode.E);
        Assert.Equal(MovementAction.Dashing, Move._currentMovementAction);
        Host.Run(0.1f);
        Assert.True(_p._inIFrame);
        // Exactly one dash cost is taken from stamina.
        Assert.Equal(stamina - GameManager._current._statLogics._dashStaminaCost, status._currentStamina);
        // walked is 0.1 s of walking. The dash must cover over three times that in the next 0.1 s.
        Assert.True(Pos.z - walked > 3f * walked);   // faster than walking
        Host.RunUntil(() => Move._currentMovementAction == MovementAction.Moving, 2f);
        // Waiting out the cooldown means the refusal below comes from stamina alone.
        Host.Run(0.8f);   // the dash cooldown ends

        status.Change_Stamina(0);
        Tap(KeyCode.E);
        Input.Release(KeyCode.W);
        Assert.Equal("Fatigued", ErrorPrompt());
        Assert.NotEqual(MovementAction.Dashing, Move._currentMovementAction);
    }

    [Fact]
    public void Swim_InTheWaterLayerGravityLowers_SwimJumpsHigherAndMoreOften()
    {
        Solo();
        var water = _p.GetComponentInChildren<PlayerWater>();
        // Measured on land first, in the same way as in the water, so the two peaks compare.
        float landPeak = DoubleJumpPeak();
        Input.Press(KeyCode.A);   // the hub's pool lies to the left of the start
        Assert.True(Host.RunUntil(() => water._isInWater, 3f));
        Input.Release(KeyCode.A);
        Host.Run(0.5f);
        Assert.True(water._isInWater);
        Assert.True(Move._underwaterGravityScaleMod < 0f);
        Assert.True(Move._currentRevUpSpeed < 0f);   // slower in water
        Assert.True(DoubleJumpPeak() > landPeak + 1f);   // the second jump is the stronger swim-up
        Assert.True(water._isInWater);
        Tap(KeyCode.Space);   // in the water a third jump is not refused: again at the top of the first, then as soon as the swim-up allows
        float y = -1f;
        // The top is reached on the first frame y stops rising. Starting y at -1 keeps the first
        // frame from counting.
        Host.RunUntil(() => { bool top = Pos.y <= y; y = Pos.y; return top; }, 1f);
        Tap(KeyCode.Space);
        // At most 40 taps; the loop stops as soon as a third jump counts.
        for (int i = 0; i < 40 && Move._currentJumps == 2; i++) Tap(KeyCode.Space);
        Assert.Equal(3, Move._currentJumps);
        Assert.True(water._isInWater);
    }

    float DoubleJumpPeak()
    {
        float peak = 0f;
        Tap(KeyCode.Space);
        Host.Run(0.22f);
        Tap(KeyCode.Space);
        // The peak is sampled on every frame until the player lands.
        Host.RunUntil(() => { peak = Mathf.Max(peak, Pos.y); return Move._currentMovementAction == MovementAction.Idle; }, 3f);
        return peak;
    }

    [Fact]
    public void Camera_MouseTurnsIt_NotWhileTheTabMenuIsOpen_UnlessAMenuUnlocksIt()
    {
        Solo();
        var cam = CameraFunction._current;
        float rotY = cam._RotY;
        Host.Run(0.1f);
        Tap(KeyCode.Tab, 0.1f);   // the Tab menu is open: the mouse drags items, the view holds still
        Assert.True(TabMenu._current._isOpen);
        Input.SetAxis("Mouse X", 1f);
        Host.Run(0.1f);
        Input.SetAxis("Mouse X", 0f);
        // Compared exactly: with the Tab menu open the yaw must not change at all.
        Assert.Equal(rotY, cam._RotY);
        Tap(KeyCode.Tab, 0.1f);   // closed: the mouse turns it again
        Input.SetAxis("Mouse X", 1f);
        Host.Run(0.1f);
        Input.SetAxis("Mouse X", 0f);
        Host.Run(0.02f);
        // The expected turn is five inputSensitivity steps, compared to 3 decimals.
        Assert.Equal(rotY + 5 * cam.inputSensitivity, cam._RotY, 3);
        Tap(KeyCode.W, 0.2f);   // forward is now the camera's
        // Atan2(x, z) gives the heading from +z toward +x. This assumes the walk starts at x = z =
        // 0.
        Assert.InRange(Mathf.Atan2(Pos.x, Pos.z) * Mathf.Rad2Deg, cam._RotY - 1f, cam._RotY + 1f);

        InGameUI._current.Init_SettingsMenu();
        Host.Run(0.04f);
        // Opening settings unlocks the camera, and the mouse must then leave the yaw unchanged.
        Assert.True(cam.unlockedCamera);
        rotY = cam._RotY;
        Input.SetAxis("Mouse X", 1f);
        Host.Run(0.1f);
        Assert.Equal(rotY, cam._RotY);
    }

    [Fact]
    public void Interact_NearTheLeverShowsItsPrompt_FInteracts()
    {
        Solo();
        var ui = InGameUI._current;
        var lever = UnityEngine.Object.FindObjectOfType<InteractTrigger>();
        Host.Run(0.1f);
        Assert.False(Host.Get<MenuElement>(ui, "_contextPromptElement").isEnabled);
        Tap(KeyCode.S, 0.12f);   // the lever stands behind the start
        Host.Run(0.1f);
        Assert.True(Host.Get<MenuElement>(ui, "_contextPromptElement").isEnabled);
        Assert.Equal("INTERACT", Host.Get<Text>(ui, "_contextPromptText").text);
        Tap(KeyCode.F);
        Host.Run(0.1f);
        Assert.True(lever._wasInteractedWith);
    }

    [Fact]
    public void PvP_RefusedInSafeZone_FlaggedByCOutsideIt()
    {
        // Hosted, not solo, because solo refuses PvP with a different message.
        _p = Play.StartHost(Play.CreateCharacter("Nibbs", 0));
        var chat = _p.GetComponent<ChatBehaviour>();
        Tap(KeyCode.C);
        Assert.Equal("Cannot PvP Here", ErrorPrompt());
        Assert.Equal(VersusCondition.Pve, _p._currentVersusCondition);

        // With this setting off, entering the field must not flag the player.
        Assert.False(SettingsManager._current._networkFlagPvPOnMapEnter.isOn);
        _p.Cmd_SceneTransport(Host.FieldScene, "startPoint");   // what the world portal sends (PlayerInteract:397)
        Assert.True(Host.RunUntil(() => _p._playerZoneType == ZoneType.Explorable && _p._currentGameCondition == GameCondition.In_Game, 10f));
        Host.Run(0.1f);
        Assert.Equal(VersusCondition.Pve, _p._currentVersusCondition);   // not flagged on entering: the setting is off

        Tap(KeyCode.C);
        Host.Run(0.1f);
        Assert.Equal(VersusCondition.Pvp, _p._currentVersusCondition);
        Assert.Contains("Flagged for PvP.", chat._gameLogicMessages);
    }

    [Fact]
    public void PvP_RefusedInSolo()
    {
        Solo();
        Tap(KeyCode.C);
        Assert.Equal("Cannot PvP Singleplayer Mode", ErrorPrompt());
        Assert.Equal(VersusCondition.Pve, _p._currentVersusCondition);
    }

    [Fact]
    public void Death_PromptShows_ReleaseSoulRespawnsInTheHubHealed()
    {
        Solo();
        var status = _p.GetComponent<StatusEntity>();
        var prompt = UnityEngine.Object.FindObjectOfType<DeathPromptManager>();
        status.Subtract_health(status._currentHealth);   // a killing blow
        Host.Run(0.1f);
        Assert.Equal(PlayerCondition.Dead, _p._currentPlayerCondition);
        // The prompt is still hidden at 0.1 s and must show by 1.35 s.
        Assert.False(Host.Get<MenuElement>(prompt, "_deathPromptElement").isEnabled);
        Host.Run(1.25f);
        Assert.True(Host.Get<MenuElement>(prompt, "_deathPromptElement").isEnabled);

        prompt.Init_ReleaseSoul();
        Assert.True(Host.RunUntil(() => _p._currentPlayerCondition == PlayerCondition.Active, 10f));
        // Compared exactly, not within a tolerance.
        Assert.Equal(new Vector3(5f, 0.1f, 5f), Pos);   // the hub's respawnPoint
        Assert.Equal(_p.GetComponent<PlayerStats>()._statStruct._maxHealth, status._currentHealth);
        Assert.Equal(ZoneType.Safe, _p._playerZoneType);
    }
}

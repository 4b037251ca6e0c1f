// The start: the main scene (build index 1), the managers it holds on the objects their GetComponent calls imply, and their links.
using System;
using System.Linq;
using Mirror;
using MilkShake;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// Builds the main scene's objects in an order the links depend on: the races load first
    /// because character creation and the tab menu both use that one array, the pools and UI trees
    /// exist before ItemSceneParts and the menu managers reach into them, and the profile manager
    /// comes last because it points back at the character select manager. FinishRoots is called
    /// once every root object has been made.
    /// </summary>
    static void BuildMainScene()
    {
        // The array order fixes the order of both race model arrays and the number of race icon
        // slots, so index i in each of them belongs to races[i].
        var races = Resources.LoadAll<ScriptablePlayerRace>("_race");

        // Network manager: its MapInstancingManager and ProfileDataSender on the same object (AtlyssNetworkManager.Awake).
        var net = Go("_NetworkManager");
        var anm = net.AddComponent<AtlyssNetworkManager>();
        net.AddComponent<Mirror.TelepathyTransport>();   // the transport (port from the host settings)
        var mim = net.AddComponent<MapInstancingManager>();
        net.AddComponent<ProfileDataSender>();
        anm.playerPrefab = PlayerPrefab;
        // The creep entry is the base prefab from BuildCreepBaseParts, whose own _creepObject was
        // cleared there.
        anm._networkObjectLibrary = new NetworkObjectLibrary { _itemObject = ItemPrefab, _creepObject = CreepPrefab };
        mim._hubMap = HubScene;

        // Game data and pools (the server makes its GameWorldManager when it starts).
        var game = Go("_GameManager");
        // The same FloatingTextPrefab also backs the "floatText" pool that ItemSceneParts adds
        // below.
        Set(game.AddComponent<GameManager>(), "_floatingTextObject", FloatingTextPrefab);
        var pool = game.AddComponent<PoolManager>();
        // Must be set before AddEffectPools and ItemSceneParts, because both make each pool's
        // container under pool.containerParent.
        pool.containerParent = Go("_pool", game.transform).transform;
        pool._emptyContainerFab = EmptyPrefab;
        // Reads _effectPrefabs by index alongside EffectPoolTags, so BuildCombatPrefabs must
        // already have filled it; if the array is still null, the indexing throws.
        AddEffectPools(pool);

        Go("_InputControlManager").AddComponent<InputControlManager>();
        Set(Go("_AudioManager").AddComponent<AudioManager>(), "isGlobalAudioManager", true);
        Go("_EventSystem").AddComponent<EventSystem>();
        BuildSettingsManager();

        // Camera rig: CameraFunction turns and follows; the main camera (with its collision dolly) is its child.
        var rig = Go("CameraRig");
        var camFn = rig.AddComponent<CameraFunction>();
        var camGo = Go("Main Camera", rig.transform);
        camGo.tag = "MainCamera";
        // With the rig at the pivot, the camera sits 4 units back along the rig's local -Z axis
        // and faces the pivot along +Z.
        camGo.transform.localPosition = new Vector3(0f, 0f, -4f);
        camFn._mainCamera = camGo.AddComponent<Camera>();
        camGo.AddComponent<AudioListener>();
        camGo.AddComponent<CameraCollision>();
        camGo.AddComponent<WaterCamera>();
        camGo.AddComponent<Scr_QualityCrush>();
        // As a child of the main camera, the UI camera moves and turns with it.
        camFn._UICamera = Child<Camera>(camGo.transform, "UICamera", false);
        camFn.MyShaker = camGo.AddComponent<Shaker>();

        Go("_HostConsole", null, true).AddComponent<HostConsole>();
        var load = Go("_LoadSceneManager", null, true);
        load.AddComponent<Animator>();
        load.AddComponent<LoadSceneManager>();
        Go("_ErrorPrompt", null, true).AddComponent<ErrorPromptTextManager>();

        // Tooltips: each with a CanvasGroup and its MenuElement.
        var tips = Go("_ToolTipManager", null, true).AddComponent<ToolTipManager>();
        // Each tooltip is a child named after its class; for example, SkillToolTip is made under a
        // child called "SkillToolTip".
        tips._genericToolTip = Tooltip<TooltipElement>(tips.transform);
        tips._skillToolTip = Tooltip<SkillToolTip>(tips.transform);
        tips._itemToolTip = Tooltip<ItemToolTip>(tips.transform);
        tips._equipToolTip = Tooltip<EquipToolTip>(tips.transform);

        // In-game HUD (MainMenuManager._inGameUIObject) and in-game menu (_inGameMenuUIObject).
        var inGameUI = BuildInGameUI();
        // Takes the races so the item cell can show one player race model per race.
        var tabMenu = BuildTabMenu(races);
        // Has to run after both BuildInGameUI and BuildTabMenu, because it searches those two
        // trees, including inactive objects, for the ItemSlotUI and QuickItemSlot components they
        // hold by then.
        ItemSceneParts(pool, inGameUI, tabMenu);
        SkillsSceneParts(inGameUI);

        // The menu: MainMenuManager, CharacterSelectManager and CharacterCreationManager on one object, under a parent that state 5 disables.
        var menuRoot = Go("_MainMenu", null, true);
        var menuGo = Go("_MenuManagers", menuRoot.transform, true);
        var mmm = menuGo.AddComponent<MainMenuManager>();
        var csm = menuGo.AddComponent<CharacterSelectManager>();
        var ccm = menuGo.AddComponent<CharacterCreationManager>();

        var menuParent = Go("MainMenuParent", menuRoot.transform, true);
        var charMenu = Go("CharacterMenu", menuRoot.transform, true);
        var camBase = Go("CharacterCameraBase", menuRoot.transform);
        var menuCam = Child<Camera>(camBase.transform, "CharacterCamera", false);
        Set(mmm, "_mainMenuCamera", menuCam);
        Set(mmm, "_mainMenuParentObject", menuParent);
        Set(mmm, "_mainMenuCanvasObject", Go("MainMenuCanvas", menuParent.transform, true));
        Set(mmm, "_mainMenuSelectionBarObject", Go("SelectionBar", menuParent.transform, true));
        mmm._inGameUIObject = inGameUI;
        mmm._inGameMenuUIObject = tabMenu;
        mmm._characterMenuParentObject = charMenu;
        mmm._characterSelectUIObject = Go("CharacterSelect", charMenu.transform, true);
        mmm._characterCreationUIObject = Go("CharacterCreation", charMenu.transform, true);
        // The default texts set just below read these same fields, so they can only come after
        // this Link call.
        Link(mmm, "_versionDisplayText", "_serverNameInput", "_serverPasswordInput", "_serverPortInput", "_serverMaxConnectionsInput",
            "_serverMotd1Input", "_serverMotd2Input", "_serverMotd3Input", "_ipAddressField", "_passwordField", "_joinServerElement");
        // Written as InputField text, so the port and connection count are strings ("7777", "16"),
        // not numbers.
        Get<InputField>(mmm, "_serverNameInput").text = "ATLYSS Server";
        Get<InputField>(mmm, "_serverPortInput").text = "7777";
        Get<InputField>(mmm, "_serverMaxConnectionsInput").text = "16";

        Set(csm, "_baseCamTransform", camBase.transform);
        csm._mainCamTransform = menuCam.transform;
        Set(csm, "_characterSelectPrefab", CharacterSelectEntryPrefab);
        Set(csm, "_characterSelectListContent", Go("CharacterList", mmm._characterSelectUIObject.transform, true).transform);
        Set(csm, "_characterSelectCanvasObject", Go("CharacterSelectCanvas", mmm._characterSelectUIObject.transform, true));

        ccm._charSelectManager = csm;
        ccm._scriptablePlayerRaces = races;
        var display = Go("RaceDisplay", menuRoot.transform);
        // Makes one copy of each race's model under RaceDisplay, in race order, and keeps its root
        // PlayerRaceModel. Unity's GetComponent gives null when a model has none at its root.
        ccm._raceDisplayModels = races.Select(r => UnityEngine.Object.Instantiate(r._raceModel, display.transform).GetComponent<PlayerRaceModel>()).ToArray();
        // The number of icons follows races.Length, so adding a race resource adds an icon slot
        // with no change to this code.
        LinkArray(ccm, "_raceIcons", races.Length);
        LinkArray(ccm, "_customizationTabs", 4);
        Link(ccm, "_hueSlider", "_hairHueSlider", "_miscHueSlider", "_brightnessSlider", "_hairBrightnessSlider", "_miscBrightnessSlider",
            "_contrastSlider", "_hairContrastSlider", "_miscContrastSlider", "_saturationSlider", "_hairSaturationSlider", "_miscSaturationSlider",
            "_bodySlider_height", "_bodySlider_width", "_bodySlider_armWidth", "_bodySlider_chestSize", "_bodySlider_bellySize", "_bodySlider_bottomWidth",
            "_headSlider_headWidth", "_headSlider_muzzle", "_voicePitchSlider");
        Range(ccm, 0f, 100f, "_bodySlider_armWidth", "_bodySlider_chestSize", "_bodySlider_bellySize", "_bodySlider_bottomWidth", "_headSlider_muzzle");
        // 0.85 to 1.15 puts 1.0 in the middle with 0.15 on each side; the voice pitch range below
        // does the same with 0.2.
        Range(ccm, 0.85f, 1.15f, "_bodySlider_height", "_bodySlider_width", "_headSlider_headWidth");
        Range(ccm, 0.8f, 1.2f, "_voicePitchSlider");
        Range(ccm, -1f, 1f, "_brightnessSlider", "_hairBrightnessSlider", "_miscBrightnessSlider");
        Range(ccm, 0f, 2f, "_contrastSlider", "_hairContrastSlider", "_miscContrastSlider", "_saturationSlider", "_hairSaturationSlider", "_miscSaturationSlider");

        // Profiles: 15 character slots.
        var pdm = Go("_ProfileDataManager").AddComponent<ProfileDataManager>();
        Set(pdm, "_charSelectManager", csm);
        // Enumerable.Range(0, 15) runs the lambda 15 times (0 to 14), so each slot gets its own
        // new CharacterFile and no two slots share one object.
        Set(pdm, "_characterFiles", Enumerable.Range(0, 15).Select(_ => Serial(new CharacterFile())).ToArray());
        // The manager's own _characterFile goes through Serial like the 15 slot files.
        Serial(pdm._characterFile);

        FinishRoots();
    }

    /// <summary>
    /// Gives every named slider on c the same min and max; params lets a caller group the sliders
    /// that share a range into one call.
    /// </summary>
    static void Range(Component c, float min, float max, params string[] sliders)
    {
        foreach (var s in sliders) { var sl = Get<Slider>(c, s); sl.minValue = min; sl.maxValue = max; }
    }

    /// <summary>
    /// Returns the typed component, so the caller can store it straight into the matching
    /// ToolTipManager field.
    /// </summary>
    static T Tooltip<T>(Transform parent) where T : TooltipElement
    {
        var t = Child<T>(parent, typeof(T).Name);
        t.gameObject.AddComponent<CanvasGroup>();
        Link(t, "_toolTipMenuElement");
        return t;
    }

    static void BuildSettingsManager()
    {
        // Kept across loads (DontDestroyOnLoad), so everything it references lives under it.
        var go = Go("_SettingsManager", null, true);
        // VisualManager is on the same object, so it is kept across loads together with the
        // settings manager.
        var sm = go.AddComponent<SettingsManager>();
        go.AddComponent<VisualManager>();
        Link(sm, "_settingsMenuElement", "_videoTabElement", "_audioTabElement", "_inputTabElement", "_networkTabElement",
            "_videoTabContent", "_audioTabContent", "_inputTabContent", "_networkTabContent");
        Link(sm, "_masterVolumeSlider", "_gameVolumeSlider", "_guiVolumeSlider", "_ambienceVolumeSlider", "_musicVolumeSlider", "_voiceVolumeSlider");
        // The volume sliders start at 0.0001, not 0.
        Range(sm, 0.0001f, 1f, "_masterVolumeSlider", "_gameVolumeSlider", "_guiVolumeSlider", "_ambienceVolumeSlider", "_musicVolumeSlider", "_voiceVolumeSlider");
        Link(sm, "_cameraFieldOfViewSlider", "_cameraSensitivitySlider", "_cameraSmoothingSlider", "_cameraHorizPosSlider", "_cameraVertPosSlider");
        Range(sm, 60f, 120f, "_cameraFieldOfViewSlider");
        Range(sm, 0.1f, 20f, "_cameraSensitivitySlider");
        Range(sm, 1f, 30f, "_cameraSmoothingSlider");
        Range(sm, -2f, 2f, "_cameraHorizPosSlider", "_cameraVertPosSlider");

        // The widgets start at the profile's defaults, as the scene holds them before a settings.json exists.
        var d = new SettingsProfile();
        foreach (var (slider, v) in new[] { ("_masterVolumeSlider", d._masterVolume), ("_gameVolumeSlider", d._gameVolume), ("_guiVolumeSlider", d._guiVolume),
            ("_ambienceVolumeSlider", d._ambienceVolume), ("_musicVolumeSlider", d._musicVolume), ("_voiceVolumeSlider", d._voiceVolume),
            ("_cameraFieldOfViewSlider", d._cameraFieldOfView), ("_cameraSensitivitySlider", d._cameraSensitivity), ("_cameraSmoothingSlider", d._cameraSmoothing),
            ("_cameraHorizPosSlider", d._cameraHoriz), ("_cameraVertPosSlider", d._cameraVert) })
            Get<Slider>(sm, slider).value = v;
        // Sixteen toggles are linked, but only the eight listed below get a profile default; the
        // rest keep their Toggle's initial isOn.
        Link(sm, "_fullScreenToggle", "_anisoTropicTexturingToggle", "_vSyncToggle", "_cameraBitCrushShaderToggle", "_cameraUnderwaterShaderToggle",
            "_cameraShakeToggle", "_jiggleBonesToggle", "_goreEffectToggle", "_limitProportionsToggle", "_muteAllSoundToggle", "_muteMusicToggle",
            "_inputStrafeWhileHoldingWeapon", "_inputStrafeWhileCastingOffensiveSkill", "_networkDisplayHostTag", "_networkDisplayLocalNameTag", "_networkFlagPvPOnMapEnter");
        foreach (var (toggle, v) in new[] { ("_anisoTropicTexturingToggle", d._anisotropicTextureSetting), ("_vSyncToggle", d._isVsync),
            ("_cameraUnderwaterShaderToggle", d._cameraUnderwaterShaderEnabled), ("_cameraShakeToggle", d._cameraShakeEnabled),
            ("_inputStrafeWhileHoldingWeapon", d._inputStrafeWhileHoldingWeapon), ("_inputStrafeWhileCastingOffensiveSkill", d._inputStrafeWhileCastingOffensiveSkill),
            ("_networkDisplayHostTag", d._networkDisplayHostTag), ("_networkDisplayLocalNameTag", d._networkDisplayLocalPlayerNameTag) })
            Get<Toggle>(sm, toggle).isOn = v;
        // Five dropdowns are linked, but the resolution dropdown gets no options here; only the
        // four below are filled.
        Link(sm, "_fullScreenResolutionDropdown", "_antiAliasingDropdown", "_textureFilterDropdown", "_textureQualityDropdown", "_cameraRenderDistanceDropdown");
        // Each option string is split on commas, and v is an index into the result: with
        // "Off,2x,4x,8x", an _antiAliasingSetting of 2 selects "4x".
        foreach (var (dropdown, options, v) in new[] { ("_antiAliasingDropdown", "Off,2x,4x,8x", d._antiAliasingSetting), ("_textureFilterDropdown", "Bilinear,Point", d._textureFilterSetting),
            ("_textureQualityDropdown", "Full,Half,Quarter", d._textureQualitySetting), ("_cameraRenderDistanceDropdown", "Near,Medium,Far,Very Far", d._cameraRenderDistanceValue) })
        {
            var dd = Get<Dropdown>(sm, dropdown);
            dd.AddOptions(options.Split(',').ToList());
            // Set after AddOptions because Dropdown clamps value to the option count, and with no
            // options yet the index would collapse to 0.
            dd.value = v;
        }
    }

    static GameObject BuildInGameUI()
    {
        var go = Go("_InGameUI", null, true);
        var ui = go.AddComponent<InGameUI>();
        Link(ui, "_escapeMenuElement", "_minimapElement", "_contextPromptElement", "_dungeonKeySlotElement");
        // Makes one new default TMP_ColorGradient for each ZoneType value, so the array length
        // always matches the enum.
        Set(ui, "_zoneTypeGradients", Enum.GetValues(typeof(ZoneType)).Cast<object>().Select(_ => ScriptableObject.CreateInstance<TMP_ColorGradient>()).ToArray());
        Set(ui, "_conditionIconPrefab", ConditionEntryPrefab);

        var bar = Child<ActionBarManager>(go.transform, "_ActionBar");
        // LinkArray returns a plain object, so the cast gives the six slots their type. Each
        // slot's transform is then cast to RectTransform, which throws if a slot has a plain
        // Transform.
        var slots = (ActionSlot[])LinkArray(bar, "_actionSlots", 6);
        bar._actionSlotTransforms = slots.Select(s => (RectTransform)s.transform).ToArray();
        var quick = Child<QuickItemActionBarGUI>(go.transform, "_QuickItemBar");
        LinkArray(quick, "_quickItemSlots", 5);

        Link(Child<DeathPromptManager>(go.transform, "_DeathPrompt"), "_deathPromptElement");
        // The target panel takes the same condition entry prefab as the HUD, and ConditionUIParts
        // then gives both of them their grid.
        Set(Child<TargetInfoDisplayManager>(go.transform, "_TargetInfo"), "_conditionIconPrefab", ConditionEntryPrefab);
        ConditionUIParts(go);
        var zones = Child<ZoneSelectionManager>(go.transform, "_ZoneSelection");
        Link(zones, "_zoneSelectElement");
        Set(zones, "_zoneSelectPrefab", ZoneEntryPrefab);
        Set(zones, "_contentContainerPrefab", Prefab("ZoneContentContainer", true));
        Set(zones, "_mainContainer", Go("ZoneContainers", zones.transform, true).transform);   // the page containers' parent
        LinkArray(zones, "_filterTabToolTips", 4);
        return go;
    }

    /// <summary>
    /// Builds the in-game menu: four cells that share one set-up loop, then the item cell's slots,
    /// lists and race models, and the equip slots for the item and equip cells.
    /// </summary>
    static GameObject BuildTabMenu(ScriptablePlayerRace[] races)
    {
        var go = Go("_InGameMenu", null, true);
        var tab = go.AddComponent<TabMenu>();
        Link(tab, "_dollyElement");
        foreach (var b in new[] { "_button_previousCell", "_button_nextCell" })
        {
            var btn = Child<Button>(go.transform, b);
            Child<Text>(btn.transform, "Text");
            Set(tab, b, btn);
        }
        var stats = Child<StatsMenuCell>(go.transform, "StatsCell");
        stats._listDataObject_prefab = AttributeEntryPrefab;
        var skills = Child<SkillsMenuCell>(go.transform, "SkillsCell");
        skills._listDataObject_prefab = SkillEntryPrefab;
        var items = Child<ItemMenuCell>(go.transform, "ItemCell");
        items._listDataObject_prefab = ItemEntryPrefab;
        var equips = Child<EquipMenuCell>(go.transform, "EquipCell");
        equips._listDataObject_prefab = ItemEntryPrefab;
        foreach (var c in new TabMenuCell[] { stats, skills, items, equips })
        {
            // Removes "MenuCell" from the type name: StatsMenuCell gives "Stats", SkillsMenuCell
            // gives "Skills", ItemMenuCell gives "Item" and EquipMenuCell gives "Equip".
            c._menuCell_tag = c.GetType().Name.Replace("MenuCell", "");
            c._cell_ScrollViewContent = Go("Content", c.transform, true).transform;
        }
        // Lists the cells in the same order as the set-up loop: stats, skills, items, equips.
        Set(tab, "_menuCells", new TabMenuCell[] { stats, skills, items, equips });

        // Item cell: gear/consumable/trade lists, slots, tab buttons, the race models that show the player.
        Link(items, "_itemCell_quantityDropPromptElement");
        var slotBox = Go("Slots", items.transform, true);
        // Makes Slot_0 to Slot_47 under one container; ItemSceneParts later finds these ItemSlotUI
        // components and adds a Button to each.
        for (int i = 0; i < 48; i++) Child<ItemSlotUI>(slotBox.transform, "Slot_" + i);
        Set(items, "_slotContainer", slotBox.transform);
        items._itemCell_gearContent = Go("GearContent", items.transform, true).transform;
        items._itemCell_consumableContent = Go("ConsumableContent", items.transform, true).transform;
        items._itemCell_tradeContent = Go("TradeContent", items.transform, true).transform;
        LinkArray(items, "_inventoryTabButtons", 3);
        LinkArray(items, "_tabButtonHighlights", 3);
        LinkArray(items, "_tabButtonToolTips", 3);
        var modelBox = Go("RaceModelDisplay", items.transform);
        Set(items, "_raceModelDisplayContainer", modelBox.transform);
        Set(items, "_playerRaceModelDisplays", races.Select(r => UnityEngine.Object.Instantiate(r._raceModel, modelBox.transform).GetComponent<PlayerRaceModel>()).ToArray());
        // The item and equip cells each get their own eight slots, built under their own
        // transform, so they share no Image or Button.
        Set(items, "_equipSlots", EquipSlots(items.transform));
        Set(equips, "_equipSlots", EquipSlots(equips.transform));
        Link(equips, "_weaponSlotDisplay", "_altWeaponSlotDisplay");
        LinkArray(equips, "_equipFilterButtons", 8);
        return go;
    }

    /// <summary>
    /// Eight tags; a tag's place in this array becomes its slot ID, so reordering it renumbers the
    /// slots.
    /// </summary>
    static readonly string[] EquipTags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Shield", "Weapon", "Alt Weapon" };   // PlayerEquipment's slot tags
    static EquipMenuCell_EquipSlot[] EquipSlots(Transform parent)
    {
        // The indexed Select numbers the slots from 0: "Helm" gets ID 0 with EquipIcon_0,
        // EquipEmpty_0 and EquipButton_0, and "Alt Weapon" gets ID 7.
        return EquipTags.Select((tag, i) => new EquipMenuCell_EquipSlot
        {
            _equipSlot_ID = i, _equipSlot_tag = tag,
            _equipSlot_Icon = Child<Image>(parent, "EquipIcon_" + i),
            _equipSlot_emptyIcon = Child<Image>(parent, "EquipEmpty_" + i),
            _equipSlot_Button = Child<Button>(parent, "EquipButton_" + i),
        }).ToArray();
    }
}

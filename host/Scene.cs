/*
 * Builds in code the object hierarchy the game runs on. It creates a hidden Prefabs root of
 * templates, a Persistent root with the cameras and GameState, a World root, and an NGUI camera
 * holding NGUIManager and every UI screen. The roots are created inactive, have their fields
 * assigned, and are only activated at the end of Build, so no component runs before its references
 * are set. Per-screen builders create named children and assign them to the screens' public
 * fields. Fill then gives each public reference field that is still empty a blank child of the
 * right type, and small helpers wire up buttons, list template rows and the toggle objects under
 * Events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

// The game's scene and prefabs in plain code: the objects, components and inspector wiring that
// Unity would load from the scene file. Art is blank.
public static class Scene
{
    /// <summary>
    /// Parent of every object made by Event. BuildUI sets it before its first Event call, because
    /// Event uses it as the parent.
    /// </summary>
    static GameObject events;

    public static GameObject Build(bool autoTest)
    {
        GameObject prefabs = Obj("Prefabs", null);
        // The Prefabs root is never activated, so the templates under it do not run; they only
        // serve as sources to copy from.
        prefabs.SetActive(false);

        GameObject persistent = Obj("Persistent", null);
        // Persistent stays inactive until the very end of Build, after GameState and every
        // template field have been assigned.
        persistent.SetActive(false);
        GameObject cameraRoot = Obj("CameraRoot", persistent);
        GameObject mainCamera = Obj("Main Camera", cameraRoot);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>().fieldOfView = 60;
        mainCamera.AddComponent<AudioSource>();
        mainCamera.AddComponent<AudioListener>();
        mainCamera.AddComponent<Bloom>();
        mainCamera.AddComponent<BloomOptimized>();
        mainCamera.AddComponent<Antialiasing>();
        GameObject vrCamera = Obj("VRUICamera", persistent);
        // The VR UI camera starts disabled. Show relies on VR mode rather than this camera to
        // decide whether to print.
        vrCamera.AddComponent<Camera>().enabled = false;
        vrCamera.AddComponent<ColorOverlay>();

        GameObject world = Obj("World", null);
        world.SetActive(false);
        Obj("introbuilding", world);
        Obj("LoadingCameraViewBlock", world);

        // The UI is built first and returned still inactive. Its camera object is activated
        // together with the other roots below.
        GameObject nguiCamera = BuildUI(prefabs);

        GameObject gameObj = Obj("GameState", persistent);
        GameState game = gameObj.AddComponent<GameState>();
        game.primaryCamera = mainCamera;
        game.primaryCameraRoot = cameraRoot.transform;
        game.VRUICamera = vrCamera;
        game.vrRearViewBlock = Obj("VRRearViewBlock", persistent);
        game.mPlayerStartPoint = Obj("PlayerStart", world).transform;
        game.cameraStartTransform = Obj("CameraStart", world).transform;
        game.mHorizonRoot = Obj("HorizonRoot", world);
        game.mHorizon = Obj("Horizon", game.mHorizonRoot);
        game.mGroundObject = Obj("Ground", world);
        game.introTitleText = Obj("IntroTitle", world).AddComponent<TextMesh>();
        game.spawnTemplateObjRoot = Obj("SpawnTemplates", prefabs).transform;
        // The sun angle range runs from 0 to 90 degrees.
        game.mMaxSunAngle = 90f;
        game.mMinSunAngle = 0f;
        game.mStatsLogic = gameObj.AddComponent<PlayerStats>();
        game.DiffusionObj = Obj("Diffusion", persistent).AddComponent<Diffusion>();
        game.mAssetLibrary = gameObj.AddComponent<GameEventAssetLibrary>();
        game.mAudio_GameOver = new AudioClip { name = "GameOver" };

        // A single-entry array, so index 0 is the only player ship template and the next lines
        // finish it.
        game.mPlayerPrefab = new Player[] { Prefab<Player>("PlayerShip", prefabs) };
        game.mPlayerPrefab[0].shipName = "Solar Craft";
        BoxCollider shipCollider = game.mPlayerPrefab[0].gameObject.AddComponent<BoxCollider>();
        shipCollider.size = new Vector3(2, 1, 2);
        game.mPlayerPrefab[0].gameObject.AddComponent<WhizTrigger>();
        game.mSpawnManagerPrefab = Prefab<WorldSpawnManager>("SpawnManager", prefabs);
        game.SunPivotPrefab = Prefab<SunPivot>("SunPivot", prefabs);
        game.mMusicGeneratorPrefab = Prefab<MusicGenerator>("MusicGenerator", prefabs);
        game.mMusicGeneratorPrefab.gameObject.AddComponent<AudioSource>();
        game.mHudTemplate = Prefab<RaceTheSunHUD>("HUD", prefabs);
        game.editorPrefab = Prefab<WorldEditor>("WorldEditor", prefabs);
        game.floatingTextPrefab = Obj("FloatingText", prefabs);
        game.floatingTextPrefab.AddComponent<TextMesh>();
        game.GoogleAnalyticsObjPrefab = Obj("GoogleAnalytics", prefabs);
        game.GoogleAnalyticsObjPrefab.AddComponent<Analytics>();
        game.groundPrefab = Obj("GroundTile", prefabs);
        game.spawnErrorPrefab = Obj("SpawnError", prefabs);
        game.objectPreviewPrefab = Obj("ObjectPreview", prefabs);
        // Fill runs after the explicit assignments above, so it only adds blank children for the
        // fields those lines left empty.
        Fill(game.mSpawnManagerPrefab, prefabs);
        Fill(game.mPlayerPrefab[0], prefabs);
        Fill(game.SunPivotPrefab, prefabs);
        Fill(game.mMusicGeneratorPrefab, prefabs);
        Fill(game.mHudTemplate, prefabs);
        Fill(game.editorPrefab, prefabs);
        // Activation order is world, then UI, then Persistent. GameState and the player-facing
        // objects come to life last, when everything they reference already exists.
        world.SetActive(true);
        nguiCamera.SetActive(true);
        persistent.SetActive(true);

        if (autoTest)
        {
            // The tester is created active after the scene, only when --autotest was given.
            new GameObject("AutoTester").AddComponent<AutomatedTester>();
        }
        return gameObj;
    }

    static GameObject BuildUI(GameObject prefabs)
    {
        GameObject nguiCamera = Obj("NGUICamera", null);
        nguiCamera.SetActive(false);
        // Layer 8 reaches every UI object because Obj copies the parent's layer to each new child.
        nguiCamera.layer = 8;
        nguiCamera.AddComponent<Camera>().orthographic = true;
        nguiCamera.AddComponent<AudioListener>();
        nguiCamera.AddComponent<UICamera>();
        NGUIManager manager = nguiCamera.AddComponent<NGUIManager>();
        GameObject root = Obj("RootAnchor", nguiCamera);
        // Must exist before the Event calls at the end of this method.
        events = Obj("Events", nguiCamera);

        manager.screen_Launch = Screen<NGUIScreen_Launch>("Screen_Launch", root);
        manager.screen_Launch.splashScreen = Obj("Splash", root);
        Add<UILabel>(manager.screen_Launch.splashScreen, "Label").text = "LOADING";
        manager.screen_Worlds = Screen<NGUIScreen_Worlds>("Screen_Worlds", root);
        manager.screen_Options = Screen<NGUIScreen_Options>("Screen_Options", root);
        manager.screen_GameOver = Screen<NGUIScreen_GameOver>("Screen_GameOver", root);
        // The objectives panel is a child of the game-over screen, so it can only show while that
        // screen is active.
        manager.screen_Objectives = Screen<NGUIScreen_ObjectivesPanel>("Screen_Objectives", manager.screen_GameOver.gameObject);
        manager.screen_GameOver.objectivesPanel = manager.screen_Objectives;
        manager.screen_Leaderboards = Screen<NGUIScreen_Leaderboards>("Screen_Leaderboards", root);
        manager.LeaderboardScreen = manager.screen_Leaderboards.gameObject;
        manager.screen_DemoSplash = Screen<NGUIScreen_DemoSplash>("Screen_DemoSplash", root);
        manager.screen_Levelup = Screen<NGUIScreen_Levelup>("Screen_Levelup", root);
        manager.screen_Player = Screen<NGUIScreen_Player>("Screen_Player", root);
        manager.screen_Invite = Screen<NGUIScreen_RelayInvite>("Screen_Invite", root);
        manager.dialogScreen = Screen<NGUIScreen_GenericDialog>("Screen_Dialog", root);
        manager.ratingDialogScreen = Screen<NGUIScreen_RatingDialog>("Screen_RatingDialog", root);
        manager.shareDialogScreen = Screen<NGUIScreen_ShareDialogSteam>("Screen_ShareDialog", root);
        manager.loginScreen = Screen<NGUIScreen_Login>("Screen_Login", root);
        manager.gameHUD = Screen<NGUIScreen_GameHud>("Screen_GameHud", root);

        // The builders run before Fill, so the objects they create are kept and only the leftover
        // fields receive blanks.
        BuildGameHud(manager.gameHUD, prefabs);
        BuildWorlds(manager.screen_Worlds);
        BuildGameOver(manager.screen_GameOver, manager.screen_Objectives, prefabs);
        BuildPlayer(manager.screen_Player, prefabs);
        BuildOptions(manager.screen_Options);
        BuildLeaderboards(manager.screen_Leaderboards);
        BuildDialogs(manager);
        // This also creates the manager's hint-highlight objects and user-world message labels as
        // GameObject fields. They are reparented below, so this call has to come first.
        Fill(manager, nguiCamera);
        // Passing true includes inactive screens, and every screen made by Screen<T> starts
        // inactive.
        foreach (NGUIScreen_Base screen in root.GetComponentsInChildren<NGUIScreen_Base>(true))
        {
            Fill(screen, screen.gameObject);
            foreach (FieldInfo field in screen.GetType().GetFields())
            {
                // A list that still has no template row gets a generic one with every key the list
                // callers use. Lists built above already have a Template child and are skipped.
                if (field.FieldType == typeof(NGUI_ListPopulator) && field.GetValue(screen) is NGUI_ListPopulator list && list.transform.childCount == 0)
                {
                    ListRow(list.gameObject, "name", "description", "label", "score", "username", "ranklabel", "action");
                }
            }
        }
        Message(Button(manager.screen_DemoSplash.gameObject, "DismissBtn", "OK"), manager.screen_DemoSplash.gameObject, "OnDismiss");
        // The configure-ship button on the game-over screen also turns the player screen on.
        Activator(manager.screen_GameOver.configureShipBtn, manager.screen_Player.gameObject, true);

        GameObject hint = manager.hintHighlight_Parent;
        // The hint parts start as children of NGUICamera from Fill and are moved under the hint
        // root, so that toggling the root shows or hides all of them.
        manager.hintHighlight_Scale.transform.parent = hint.transform;
        manager.hintHighlight_CircleParent.transform.parent = hint.transform;
        manager.circleTex.transform.parent = manager.hintHighlight_CircleParent.transform;
        manager.hintHighlight_Ok.transform.parent = hint.transform;
        manager.hintHighlight_Text.transform.parent = hint.transform;
        MakeButton(manager.hintHighlight_Ok, "OK");
        // The hint root is hidden until something activates it, and Show prints it only while it
        // is active in the hierarchy.
        hint.SetActive(false);

        // Code events (NGUIManager.ActivateCodeEvent): objects whose OnClick shows or hides parts.
        Event("ActivateLaunchScreen", manager.screen_Launch.gameObject, true);
        Event("DeactivateLaunchScreen", manager.screen_Launch.gameObject, false);
        Event("GameHud_Activate", manager.gameHUD.gameObject, true);
        Event("GameHud_Deactivate", manager.gameHUD.gameObject, false);
        Event("DeathScreen_Activate", manager.screen_GameOver.gameObject, true);
        // One event can toggle several targets with the same state: hiding the death screen also
        // hides the play-again button.
        Event("DeathScreen_Deactivate", manager.screen_GameOver.gameObject, false, manager.screen_GameOver.playAgainBtn);
        // The pause menu's three buttons appear and disappear together through these two events.
        Event("Pause_Activate", manager.gameHUD.resumeButton, true, manager.gameHUD.mainMenuButton, manager.gameHUD.cameraToggleButton);
        Event("Pause_Deactivate", manager.gameHUD.resumeButton, false, manager.gameHUD.mainMenuButton, manager.gameHUD.cameraToggleButton);
        Event("ActivateStandardDialog", manager.dialogScreen.gameObject, true);
        Event("DeactivateStandardDialog", manager.dialogScreen.gameObject, false);
        Event("DeactivateLoginDialog", manager.loginScreen.gameObject, false);
        // The world name and author labels are moved under one parent so a single event can show
        // or hide them together.
        GameObject userWorldMsg = Obj("UserWorldMsg", manager.gameHUD.gameObject);
        manager.userWorldMsg_WorldName.transform.parent = userWorldMsg.transform;
        manager.userWorldMsg_Author.transform.parent = userWorldMsg.transform;
        userWorldMsg.SetActive(false);
        Event("UserWorldMsg_Activate", userWorldMsg, true);
        Event("UserWorldMsg_Deactivate", userWorldMsg, false);
        // Resetting the HUD hides the HUD message object.
        Event("GameHud_Reset", manager.gameHUD.hudMsgObj, false);
        Event("DeathScreen_Left_Activate", manager.screen_GameOver.endGameRunStatsLabel.gameObject, true);
        Event("DeathScreen_Right_Activate", manager.screen_Objectives.gameObject, true);
        Event("DeathScreen_RestartBtn_Activate", manager.screen_GameOver.playAgainBtn, true);
        Event("DoHighscoreAnim", manager.screen_GameOver.highscoreBanner.gameObject, true);
        // Finds by name the object that BuildDialogs created, which already ran earlier in this
        // method. Without it, Find would return null here.
        Event("Levelup_ItemSlideIn", manager.screen_Levelup.transform.Find("LevelupItemInfoParent").gameObject, true);
        Event("ActivateShareScreen", manager.shareDialogScreen.gameObject, true);
        return nguiCamera;
    }

    static void BuildWorlds(NGUIScreen_Worlds worlds)
    {
        GameObject go = worlds.gameObject;
        worlds.lockedIndicator = Obj("LockedIndicator", go);
        Add<UILabel>(worlds.lockedIndicator, "Label").text = "LOCKED";
        worlds.buttonList = Add<NGUI_ListPopulator>(go, "buttonList");
        worlds.buttonList.gameObject.AddComponent<UIGrid>();
        // Each world button row holds just one label.
        ListRow(worlds.buttonList.gameObject, "label");
        worlds.btn_Next = Button(go, "NextWorldBtn", ">");
        worlds.btn_Prev = Button(go, "PrevWorldBtn", "<");
        Back(go);
    }

    static void BuildGameHud(NGUIScreen_GameHud hud, GameObject prefabs)
    {
        // The multiplier pip template lives under the HUD. Its "Activate" child turns the active
        // visual on, and its "Filled" child turns it off.
        GameObject pip = Obj("MultiplierPip", hud.gameObject);
        UISprite active = Add<UISprite>(pip, "ActiveVisual");
        active.gameObject.SetActive(false);
        Add<UISprite>(pip, "UnactiveVisual");
        Activator(Obj("Activate", pip), active.gameObject, true);
        Activator(Obj("Filled", pip), active.gameObject, false);
        hud.multiplierPipPrefab = pip;
        hud.multiplierRoot = Obj("multiplierRoot", hud.gameObject);
        hud.multiplierPipGrid = Add<UIGrid>(hud.multiplierRoot, "MultiplierPipGrid");
        hud.multiplierLabel = Add<UILabel>(hud.multiplierRoot, "multiplierLabel");
        hud.multiplierBG = Add<UISprite>(hud.multiplierRoot, "multiplierBG");
        hud.hudMsgObj = Obj("HudMessage", hud.gameObject);
        hud.hudMsgAnim = hud.hudMsgObj.transform;
        hud.messageLabel = Add<UILabel>(hud.hudMsgObj, "MessageLabel");
        hud.extraScoreTemplate = Add<UILabel>(hud.gameObject, "ExtraScore");
        // The extra-score template activates itself when clicked.
        Activator(hud.extraScoreTemplate.gameObject, hud.extraScoreTemplate.gameObject, true);
        // The score background stays fixed for up to 5 digits, and each further digit moves it by
        // 10.
        hud.scoreBGMinDigits = 5;
        hud.scoreBGShiftPerDigit = 10;
        hud.jumpButton = MakeButton(Obj("JumpButton", hud.gameObject), "JUMP");
        // Three pickup slots and three ability slots, each with the children the HUD reads from.
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Obj("PickupSlot" + i, hud.gameObject);
            hud.pickupSlots[i] = new NGUIScreen_GameHud.PickupHudObject { holder = slot, model = Obj("model", slot), counterLabel = Add<UILabel>(slot, "counter") };
            GameObject ability = Obj("AbilitySlot" + i, hud.gameObject);
            hud.abilitySlots[i] = new NGUIScreen_GameHud.AbilityHudObject { holder = ability, icon = Add<UISprite>(ability, "icon") };
        }
        MakeButton(hud.pauseButton = Obj("PauseButton", hud.gameObject), "PAUSE");
        GameObject pauseMenu = Obj("PauseMenu", hud.gameObject);
        MakeButton(hud.resumeButton = Obj("ResumeButton", pauseMenu), "RESUME");
        MakeButton(hud.mainMenuButton = Obj("MainMenuButton", pauseMenu), "MAIN MENU");
        // With null text MakeButton adds no "Label", so the mode label added on the next line is
        // the button's only label.
        MakeButton(hud.cameraToggleButton = Obj("CameraToggleButton", pauseMenu), null);
        hud.cameraModeLabel = Add<UILabel>(hud.cameraToggleButton, "CameraModeLabel");
        MakeButton(hud.controlsToggleButton = Obj("ControlsToggleButton", pauseMenu), null);
        hud.controlsToggleLabel = Add<UILabel>(hud.controlsToggleButton, "ControlsLabel");
        // The pause menu buttons start hidden. Pause_Activate shows the first three; the controls
        // toggle has no event.
        hud.resumeButton.SetActive(false);
        hud.mainMenuButton.SetActive(false);
        hud.cameraToggleButton.SetActive(false);
        hud.controlsToggleButton.SetActive(false);
    }

    static void BuildGameOver(NGUIScreen_GameOver gameOver, NGUIScreen_ObjectivesPanel objectives, GameObject prefabs)
    {
        GameObject go = gameOver.gameObject;
        gameOver.scoreLabel = Add<UILabel>(Obj("ScoreLabel", go), "Label");
        gameOver.playAgainBtn = Obj("PlayAgainBtn", go);
        // The label is added before MakeButton, so the button shows this label. Its text is set by
        // the screen code.
        gameOver.resetBtnLabel = Add<UILabel>(gameOver.playAgainBtn, "Label");
        MakeButton(gameOver.playAgainBtn, null);
        gameOver.playAgainBtn.SetActive(false);
        MakeButton(Obj("HomeBtn", go), "HOME");
        // The same button object is shared by the game-over screen and the objectives panel.
        gameOver.configureShipBtn = objectives.configureShipBtn = MakeButton(Obj("ConfigureShipBtn", go), "CONFIGURE SHIP").gameObject;
        gameOver.fullVersionBtn = Obj("FullVersionBtn", go);
        gameOver.fullVersionLabel = Add<UILabel>(gameOver.fullVersionBtn, "Label");
        gameOver.fullVersionLabel.text = "FULL VERSION";
        MakeButton(gameOver.fullVersionBtn, null);
        gameOver.endGameRunStatsLabel = Add<UILabel>(go, "RunStats");
        gameOver.endGameRunStatsLabel.gameObject.AddComponent<UIPlayTween>();
        gameOver.rankLabel = Add<UILabel>(go, "RankLabel");
        gameOver.rankLabel.gameObject.AddComponent<UIPlayTween>();
        gameOver.endGameRunStatsLabel.gameObject.SetActive(false);
        gameOver.highscoreBanner = Add<UILabel>(go, "HighscoreBanner");
        gameOver.highscoreBanner.text = "NEW HIGHSCORE!";
        gameOver.highscoreBanner.gameObject.SetActive(false);
        MakeButton(gameOver.cameraToggleButton = Obj("CameraToggleButton", go), null);
        gameOver.cameraModeLabel = Add<UILabel>(gameOver.cameraToggleButton, "CameraModeLabel");
        MakeButton(gameOver.controlsToggleButton = Obj("ControlsToggleButton", go), null);
        gameOver.controlsToggleLabel = Add<UILabel>(gameOver.controlsToggleButton, "ControlsLabel");

        GameObject panel = objectives.gameObject;
        // The panel is hidden until the DeathScreen_Right_Activate event shows it.
        objectives.gameObject.SetActive(false);
        objectives.objectivesTable = Add<UITable>(panel, "ObjectivesTable");
        GameObject objective = Obj("Objective_0", objectives.objectivesTable.gameObject);
        GameObject animroot = Obj("Animroot", objective);
        GameObject button = Obj("Button", animroot);
        Add<UILabel>(button, "Label");
        Add<UIGrid>(button, "rewardgrid");
        // The slide-out tween calls ObjectiveLerpOutComplete on the objectives panel when it
        // finishes.
        TweenAlpha slideOut = animroot.AddComponent<TweenAlpha>();
        slideOut.enabled = false;
        slideOut.onFinished.Add(new EventDelegate(objectives, "ObjectiveLerpOutComplete"));
        TweenAlpha slideIn = animroot.AddComponent<TweenAlpha>();
        slideIn.enabled = false;
        // Putting the slide-in tween in group 1 lets event_slideIn, which also targets group 1,
        // play only that tween.
        slideIn.tweenGroup = 1;
        Obj("event_slideOut", objective).AddComponent<UIPlayTween>().tweenTarget = animroot;
        UIPlayTween playIn = Obj("event_slideIn", objective).AddComponent<UIPlayTween>();
        playIn.tweenTarget = animroot;
        playIn.tweenGroup = 1;
        objectives.objective_0 = objective;
        objectives.objectivesCenterObj = objectives.objectivesTable.gameObject;
        // The XP pip template sits under the inactive Prefabs root. Its "Activate" child turns on
        // the sprite.
        GameObject xpPip = Obj("XPPip", prefabs);
        UISprite xpSprite = Add<UISprite>(xpPip, "Sprite");
        Activator(Obj("Activate", xpPip), xpSprite.gameObject, true);
        objectives.PipPrefab = xpPip;
        objectives.xpTallyContainer = Add<UIGrid>(panel, "XPTally").gameObject;
        objectives.maxLevelMsg = Add<UILabel>(panel, "MaxLevelMsg").gameObject;
        Add<UILabel>(Obj("NextLevelLabel", panel), "Label");
        // Three ability icons on the panel are named with indices 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            Add<UISprite>(Obj("GameOver_ability_slot_" + i, panel), "icon");
        }
    }

    static void BuildPlayer(NGUIScreen_Player player, GameObject prefabs)
    {
        GameObject go = player.gameObject;
        GameObject pages = Obj("Pages", go);
        pages.AddComponent<UIGrid>();
        player.pageParent = pages;
        player.abilitiesPage = Obj("AbilitiesPage", pages);
        player.abilitiesList = Add<NGUI_ListPopulator>(player.abilitiesPage, "AbilitiesList");
        player.abilitiesList.gameObject.AddComponent<UIGrid>();
        // Clicking an ability row sends onClickAssignAbility to the player screen.
        Message(ListRow(player.abilitiesList.gameObject, "name", "description", "icon", "overlay"), go, "onClickAssignAbility");
        player.badgesLeftScreen = Add<NGUIScreen_Badge>(pages, "BadgesLeft");
        player.badgesRightScreen = Add<NGUIScreen_Badge>(pages, "BadgesRight");
        // Of the two badge pages, only the right one is marked as the right wing.
        player.badgesRightScreen.isRightWing = true;
        player.statsScreen = Add<NGUIScreen_Stats>(pages, "StatsPage");
        player.shipSelectionRoot = Obj("ShipSelection", go).transform;
        player.shipLeftAnchor = Obj("ShipLeftAnchor", go).transform;
        player.shipRightAnchor = Obj("ShipRightAnchor", go).transform;
        player.shipScalar = Obj("ShipScalar", go).transform;
        for (int i = 0; i < 3; i++)
        {
            player.abilitySlots[i] = Obj("ability_slot_" + i, go);
            Add<UISprite>(player.abilitySlots[i], "icon");
        }
        Message(MakeButton(player.btn_Next = Obj("NextBtn", go), ">").gameObject, go, "BrowseRight");
        Message(MakeButton(player.btn_Prev = Obj("PrevBtn", go), "<").gameObject, go, "BrowseLeft");
        Back(go);
        // Browse input from this screen goes to the player screen itself.
        go.AddComponent<HorizontalBrowserInput>().listener = player;
        // Both badge pages share the same pair of wing projectors, one per ship anchor.
        Projector leftWing = player.shipLeftAnchor.gameObject.AddComponent<Projector>();
        Projector rightWing = player.shipRightAnchor.gameObject.AddComponent<Projector>();
        leftWing.material = new Material { name = "LeftWingDecal" };
        rightWing.material = new Material { name = "RightWingDecal" };
        foreach (NGUIScreen_Badge badges in new NGUIScreen_Badge[] { player.badgesLeftScreen, player.badgesRightScreen })
        {
            badges.availableBadgeList = Add<NGUI_ListPopulator>(badges.gameObject, "BadgeList");
            badges.availableBadgeList.gameObject.AddComponent<UIGrid>();
            GameObject badgeRow = ListRow(badges.availableBadgeList.gameObject, "name", "overlay");
            Add<UITexture>(badgeRow, "icon");
            badges.leftWing = leftWing;
            badges.rightWing = rightWing;
        }
        // statsList is only created by this Fill, so it has to run before the template row is
        // added under it on the next line.
        Fill(player.statsScreen, player.statsScreen.gameObject);
        ListRow(player.statsScreen.statsList.gameObject, "name", "value");
    }

    static void BuildOptions(NGUIScreen_Options options)
    {
        GameObject go = options.gameObject;
        options.page_General = Obj("page_General", go);
        options.page_Visuals = Obj("page_Visuals", go);
        options.page_Controls = Obj("page_Controls", go);
        options.musicVolume = Add<UISlider>(options.page_General, "MusicVolume");
        options.fxVolume = Add<UISlider>(options.page_General, "FxVolume");
        options.LogInOutButton = MakeButton(Obj("LogInOutButton", options.page_General), null);
        options.LogInOutLabel = Add<UILabel>(options.LogInOutButton.gameObject, "Label");
        options.ResetButton = MakeButton(Obj("ResetButton", options.page_General), "RESET PROGRESS");
        options.DataPrivacyButton = MakeButton(Obj("DataPrivacyButton", options.page_General), "DATA PRIVACY");
        options.disableCloudSaves = Add<UIToggle>(options.page_General, "DisableCloudSaves");
        options.disableCloudSavesLabel = Add<UILabel>(options.disableCloudSaves.gameObject, "Label");
        options.backBtn = MakeButton(Obj("BackBtn", go), "BACK");
        // The options back button is built by hand instead of with Back because the screen needs
        // it in backBtn. It likewise sends OnScreenExit and then hides the screen.
        options.backBtn.gameObject.AddComponent<NGUI_SpecialKeyBinding>();
        Message(options.backBtn.gameObject, go, "OnScreenExit");
        Activator(options.backBtn.gameObject, go, false);
        options.resolutionLabel = Add<UILabel>(options.page_Visuals, "ResolutionLabel");
        Message(Button(options.page_Visuals, "ResolutionNext", ">"), go, "onClickResolution_Next");
        Message(Button(options.page_Visuals, "ResolutionPrev", "<"), go, "onClickResolution_Prev");
        options.qualityLabel = Add<UILabel>(options.page_Visuals, "QualityLabel");
        Message(Button(options.page_Visuals, "QualityNext", ">"), go, "onClickQuality_Next");
        Message(Button(options.page_Visuals, "QualityPrev", "<"), go, "onClickQuality_Prev");
        options.fullscreenCheck = Add<UIToggle>(options.page_Visuals, "Fullscreen");
        options.disableVSyncCheck = Add<UIToggle>(options.page_Visuals, "DisableVSync");
        // The tab buttons show their page. The controls tab also messages the screen so it can
        // react when its page opens.
        Activator(Button(go, "VisualsTab", "VISUALS"), options.page_Visuals, true);
        GameObject controlsTab = Button(go, "ControlsTab", "CONTROLS");
        Activator(controlsTab, options.page_Controls, true);
        Message(controlsTab, go, "ControlTabActivated");
        options.controllerNameLabel = Add<UILabel>(options.page_Controls, "ControllerName");
        options.controllerProfileLabel = Add<UILabel>(options.page_Controls, "ControllerProfile");
        Message(Button(options.page_Controls, "ProfileNext", ">"), go, "onClickProfile_Next");
        Message(Button(options.page_Controls, "ProfilePrev", "<"), go, "onClickProfile_Prev");
        Message(Button(options.page_Controls, "ResetControls", "RESET CONTROLS"), go, "OnClick_ResetController");
        options.inputButtonList = Add<NGUI_ListPopulator>(options.page_Controls, "InputList");
        options.inputButtonList.gameObject.AddComponent<UIGrid>();
        options.inputButtonList.gameObject.AddComponent<UIKeyNavigation>();
        GameObject row = ListRow(options.inputButtonList.gameObject, "action");
        // Each input row gets two binding buttons, btn_0 and btn_1, which send ClickAssignButton0
        // and ClickAssignButton1 to the screen.
        for (int i = 0; i < 2; i++)
        {
            GameObject binding = Button(row, "btn_" + i, null);
            Add<UILabel>(binding, "button_" + i);
            Message(binding, go, "ClickAssignButton" + i);
        }
        options.generalButtonGrid = options.page_General.AddComponent<UIGrid>();
        options.masterScrollView = go.AddComponent<UIScrollView>();
        options.scrollBar = Obj("ScrollBar", go);
    }

    static void BuildLeaderboards(NGUIScreen_Leaderboards boards)
    {
        GameObject go = boards.gameObject;
        boards.screenRoot = Obj("ScreenRoot", go);
        boards.scoresPage = Obj("ScoresPage", boards.screenRoot);
        GameObject scroll = Obj("Scroll", boards.scoresPage);
        scroll.AddComponent<UIScrollView>();
        boards.list_Board = Add<NGUI_ListPopulator>(scroll, "Board");
        boards.list_Board.gameObject.AddComponent<UIGrid>();
        // A leaderboard row has username, score and rank labels plus an avatar texture inside
        // "Avatar BG".
        GameObject row = ListRow(boards.list_Board.gameObject, "username", "score", "ranklabel");
        Add<UITexture>(Obj("Avatar BG", row), "steamavatar");
        boards.daySelectorRoot = Obj("DaySelector", boards.screenRoot);
        boards.nextDayButton = Button(boards.daySelectorRoot, "NextDay", ">");
        boards.prevDayButton = Button(boards.daySelectorRoot, "PrevDay", "<");
        boards.dayLabel = Add<UILabel>(boards.daySelectorRoot, "DayLabel");
        boards.dailyTab = Button(boards.screenRoot, "DailyTab", "TODAY");
        boards.allTimeTab = Button(boards.screenRoot, "AllTimeTab", "ALL TIME");
        boards.friendsFilter = Button(boards.screenRoot, "FriendsFilter", "FRIENDS");
        Message(boards.nextModeBtn = Button(boards.screenRoot, "NextMode", ">"), go, "BrowseRight");
        Message(boards.prevModeBtn = Button(boards.screenRoot, "PrevMode", "<"), go, "BrowseLeft");
        Message(Button(boards.screenRoot, "CloseBtn", "CLOSE"), go, "OnLeaderboardScreenClosed");
    }

    static void BuildDialogs(NGUIManager manager)
    {
        NGUIScreen_GenericDialog dialog = manager.dialogScreen;
        dialog.buttonGrid = Add<UIGrid>(dialog.gameObject, "Buttons");
        dialog.okButton = Button(dialog.buttonGrid.gameObject, "OkButton", "OK");
        dialog.cancelButton = Button(dialog.buttonGrid.gameObject, "CancelButton", "CANCEL");
        dialog.noButton = Button(dialog.buttonGrid.gameObject, "NoButton", "NO");
        dialog.inputBox = Add<UIInput>(dialog.gameObject, "InputBox");
        Add<UILabel>(dialog.inputBox.gameObject, "Label");

        NGUIScreen_Login login = manager.loginScreen;
        // The username input is not assigned to any field and is only reachable by name.
        Add<UILabel>(login.gameObject, "Login_Username").gameObject.AddComponent<UIInput>();
        login.passwordInput = Add<UILabel>(login.gameObject, "Login_Password").gameObject.AddComponent<UIInput>();
        Add<UILabel>(Obj("Login_Msg", login.gameObject), "Label");
        login.login_btn = Button(login.gameObject, "LoginBtn", "LOG IN");
        login.offline_btn = Button(login.gameObject, "OfflineBtn", "PLAY OFFLINE");
        login.register_btn = Button(login.gameObject, "RegisterBtn", "REGISTER");

        NGUIScreen_Levelup levelup = manager.screen_Levelup;
        levelup.gameObject.AddComponent<UIPanel>();
        // The level-up panel fades its alpha from 0 to 1 through a single tween.
        levelup.panels = new TweenAlpha[] { levelup.gameObject.AddComponent<TweenAlpha>() };
        levelup.panels[0].from = 0;
        levelup.panels[0].to = 1;
        levelup.nextBtn = Button(levelup.gameObject, "NextBtn", "NEXT");
        // The level-up next button messages the objectives panel, not the level-up screen.
        Message(levelup.nextBtn, manager.screen_Objectives.gameObject, "LevelUpNextButton");
        levelup.shareBtn = Button(levelup.gameObject, "ShareBtn", "SHARE");
        Add<UILabel>(Obj("LevelUpHeader", levelup.gameObject), "Label");
        // BuildUI looks this object up by name for the Levelup_ItemSlideIn event.
        GameObject info = Obj("LevelupItemInfoParent", levelup.gameObject);
        Add<UITexture>(info, "texture");
        Add<UILabel>(info, "ItemInfoHeader");
        Add<UILabel>(info, "ItemInfoDesc");
    }

    // Inspector fields the builders above left empty get a plain child object of the field's type.
    static void Fill(Component owner, GameObject parent)
    {
        // Only public instance fields are considered.
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields marked NonSerialized are skipped, as are fields that already hold a live
            // Unity object. Unity's null test treats destroyed objects as empty too, so those get
            // refilled.
            if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(owner) is UnityEngine.Object value && value)
            {
                continue;
            }
            Type type = field.FieldType;
            if (type == typeof(GameObject))
            {
                GameObject child = Obj(field.Name, parent);
                // A GameObject field whose name contains "btn" or "button", in any case, becomes a
                // clickable button labelled with the field name.
                if (field.Name.ToLower().Contains("btn") || field.Name.ToLower().Contains("button"))
                {
                    MakeButton(child, field.Name);
                }
                field.SetValue(owner, child);
            }
            else if (type == typeof(AudioClip))
            {
                // An empty clip is created, named after the field, with no child object.
                field.SetValue(owner, new AudioClip { name = field.Name });
            }
            else if (type == typeof(Transform))
            {
                field.SetValue(owner, Obj(field.Name, parent).transform);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(NGUIScreen_Base).IsAssignableFrom(type) && type != typeof(Camera) && type != typeof(Player))
            {
                Component component = Obj(field.Name, parent).AddComponent(type);
                // Component types that are buttons also get a collider and a label named after the
                // field.
                if (component is UIButton)
                {
                    MakeButton(component.gameObject, field.Name);
                }
                field.SetValue(owner, component);
            }
        }
    }

    /// <summary>
    /// A child takes its parent's layer when it is created, so objects under NGUICamera share its
    /// UI layer.
    /// </summary>
    static GameObject Obj(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.layer;
        }
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Screens start inactive, each with its own UIPanel, and wait for an event or the game to
    /// activate them.
    /// </summary>
    static T Screen<T>(string name, GameObject parent) where T : Component
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        go.AddComponent<UIPanel>();
        return go.AddComponent<T>();
    }

    static T Prefab<T>(string name, GameObject prefabs) where T : Component
    {
        return Add<T>(prefabs, name);
    }

    static GameObject Button(GameObject parent, string name, string text)
    {
        return MakeButton(Obj(name, parent), text).gameObject;
    }

    /// <summary>
    /// The collider makes the object clickable. A label is added only when text is given and no
    /// label exists yet, and an existing UIButton is reused instead of adding a second one.
    /// </summary>
    static UIButton MakeButton(GameObject go, string text)
    {
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButtonKeys>();
        if (text != null && !go.GetComponentInChildren<UILabel>())
        {
            Add<UILabel>(go, "Label").text = text;
        }
        return go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
    }

    // A list template row: one child per Hashtable key the list's callers fill in.
    static GameObject ListRow(GameObject list, params string[] keys)
    {
        // The row is always named "Template". For example, ListRow(list, "name", "value") gives a
        // Template with two labels named name and value.
        GameObject row = Obj("Template", list);
        row.AddComponent<BoxCollider>();
        row.AddComponent<UIKeyNavigation>();
        foreach (string key in keys)
        {
            // "icon" gets a sprite and "overlay" gets a bare object; every other key becomes a
            // label.
            if (key == "icon")
            {
                Obj(key, row).AddComponent<UISprite>();
            }
            else if (key == "overlay")
            {
                Obj(key, row);
            }
            else
            {
                Add<UILabel>(row, key);
            }
        }
        return row;
    }

    /// <summary>
    /// The standard back button sends OnScreenExit to the screen and then deactivates it. Message
    /// is added first, so it comes before the Activator on the object.
    /// </summary>
    static void Back(GameObject screen)
    {
        GameObject back = Button(screen, "BackBtn", "BACK");
        back.AddComponent<NGUI_SpecialKeyBinding>();
        Message(back, screen, "OnScreenExit");
        Activator(back, screen, false);
    }

    static void Message(GameObject button, GameObject target, string function)
    {
        // On click, the named function is sent to the target object.
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = function;
    }

    static void Activator(GameObject source, GameObject target, bool state)
    {
        // On click, the target is set active or inactive according to state.
        UIButtonActivate activate = source.AddComponent<UIButtonActivate>();
        activate.target = target;
        activate.state = state;
    }

    static void Event(string name, GameObject target, bool state, params GameObject[] more)
    {
        // The event object is named so NGUIManager can find it under Events by name.
        GameObject go = Obj(name, events);
        Activator(go, target, state);
        // Each extra target gets its own activator with the same state.
        foreach (GameObject other in more)
        {
            Activator(go, other, state);
        }
    }
}

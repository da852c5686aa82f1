/*
 * Covers features around a round: the building whiz-by sound and the personal-best marker, the
 * UIViewport camera fit, reading world XML into spawn patterns, the automated tester, the debug
 * keys, touch-mode toggling and edit mode. Most tests start through RoundTests.Play or Game.Start
 * and then advance time with Game.Run. They read game state, the recorded AudioSource plays, or
 * the log.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RoundExtrasTests
{
    [Fact]
    public void BuildingsWhizByAndTheHighscoreMarkerIsPassed()
    {
        GameState game = RoundTests.Play();
        Game.Run("wait 4");
        Assert.Contains(AudioSource.plays, p => p.clip.name == "whizbySound" && p.oneShot);
        // The first round's score becomes the all-time best that the next round's marker shows,
        // formatted with thousands separators.
        long best = game.mPlayer.Score();

        Game.Run("wait 4", "click PlayAgainBtn", "wait 0.2");
        TextMesh marker = game.SpawnManager().GetComponentInChildren<TextMesh>();
        Assert.Equal("Personal Best (All Time): " + best.ToString("n0"), marker.text);

        // Steering right and flying on passes the marker, which is then destroyed (Unity's
        // overloaded == reports it as null). Beating the best shows the highscore message.
        Game.Run("key RightArrow 0.5", "wait 12");
        Assert.True(marker == null);
        Assert.Equal("New all-time highscore!", NGUIManager.Instance().gameHUD.messageLabel.text);
    }

    [Fact]
    public void UIViewportFollowsItsMarkers()
    {
        Game.Start();
        // 720 pixels high for 7.2 units: 100 pixels a unit, centred on the 1280x720 screen.
        Camera source = new GameObject("Source").AddComponent<Camera>();
        source.orthographic = true;
        source.orthographicSize = 3.6f;
        GameObject go = new GameObject("Minimap");
        Camera cam = go.AddComponent<Camera>();
        UIViewport viewport = go.AddComponent<UIViewport>();
        viewport.sourceCamera = source;
        viewport.fullSize = 2f;
        viewport.topLeft = new GameObject("TL").transform;
        viewport.bottomRight = new GameObject("BR").transform;
        viewport.topLeft.position = new Vector3(-5.12f, 2.16f, 0);
        viewport.bottomRight.position = new Vector3(-2.56f, -2.16f, 0);
        Game.Run("wait 0.1");

        // On the 1280x720 screen, TL at x -5.12 is 128 px from the left (0.1) and BR at -2.56 is
        // 384 px (0.3), giving width 0.2. The bottom at y -2.16 is 144 px up (0.2) and the top at
        // 576 px (0.8), giving height 0.6. Size 1.2 is fullSize 2 times that height.
        Assert.Equal(0.1f, cam.rect.x, 3);
        Assert.Equal(0.2f, cam.rect.y, 3);
        Assert.Equal(0.2f, cam.rect.width, 3);
        Assert.Equal(0.6f, cam.rect.height, 3);
        Assert.Equal(1.2f, cam.orthographicSize, 3);
    }

    [Fact]
    public void SpawnPatternsAreReadFromWorldXml()
    {
        // A unique temp folder keeps each run's world file apart from others.
        string folder = Path.Combine(Path.GetTempPath(), "worlds-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Test.xml"), "<WorldSaveData><worldDef><worldName>Test</worldName><spawnPatterns>" +
            "<ChunkSpawnPattern mMinStage=\"2\" mMaxStage=\"4\" NextPattern=\"2\" StageFrequency=\"0.5\"><spawnObjects><WorldObj loc=\"65\" class=\"3\" /></spawnObjects></ChunkSpawnPattern>" +
            "<ChunkSpawnPattern><spawnObjects /></ChunkSpawnPattern></spawnPatterns></worldDef></WorldSaveData>");

        WorldDefinition def = WorldSaveLoad.LoadFromFile("Test", false, folder).worldDef;

        ChunkSpawnPattern first = def.spawnPatterns[0];
        Assert.Equal("Test", def.worldName);
        // NextPattern 2 is stored as index 1, one less than the attribute.
        Assert.Equal(new[] { 2, 4, 1 }, new[] { first.mMinStage, first.mMaxStage, first.nextPatternIdx });
        Assert.Equal(0.5f, first.mStageFrequency);
        Assert.Equal(new[] { 65, 3 }, new[] { first.spawnObjects[0].gridIdx, first.spawnObjects[0].classIdx });
        // A pattern without attributes keeps the values 0, -1 and -2.
        Assert.Equal(new[] { 0, -1, -2 }, new[] { def.spawnPatterns[1].mMinStage, def.spawnPatterns[1].mMaxStage, def.spawnPatterns[1].nextPatternIdx });
    }

    [Fact]
    public void TheAutomatedTesterSteersAndRestartsRounds()
    {
        GameState game = Game.Start("--autotest");
        // Both seeds are fixed to make the run repeatable. After ten seconds the tester has
        // steered off z = 0, and 35 seconds later it has restarted a round and is playing again.
        game.FixedSeed = 2;
        Random.InitState(1);
        Game.Run("click worldsButton", "click buttonList/0", "wait 10");
        Assert.NotEqual(0f, game.mPlayer.transform.position.z);
        Game.Run("wait 35");

        Assert.Contains("Autotest restart", Game.Log.ToString());
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
    }

    [Fact]
    public void DebugKeysAndTheLevelUpCheat()
    {
        GameState game = RoundTests.Play("--debug");
        // With --debug, H hides the UI camera and O finishes an objective. Shift+M, below, returns
        // to the launch screen.
        Game.Run("key H", "key L", "key O", "key V", "key E");

        Assert.False(NGUIManager.Instance().GetComponent<Camera>().enabled);
        Assert.Contains("finishing an objective!", Game.Log.ToString());

        Input.SetKey(KeyCode.LeftShift, true);
        Game.Run("key M");
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(CurrentGameState.GS_LaunchScreen, game.mCurrentState);
    }

    [Fact]
    public void TouchModeTogglesAndEditModeLoadsAWorld()
    {
        GameState game = Game.Start();
        // The first toggle switches to ForceTouch and saves it under IOSTouchMode. The next toggle
        // moves on to TouchArea.
        game.ToggleIOSTouchControls();
        Assert.Equal(IOSTouchMode.ForceTouch, game.currentIOSTouchMode);
        Assert.Equal((int)IOSTouchMode.ForceTouch, SaveGame.GetInt("IOSTouchMode", 0));
        game.ToggleIOSTouchControls();
        Assert.Equal(IOSTouchMode.TouchArea, game.currentIOSTouchMode);

        // With a world file override, GotoLaunchScreen opens the editor on that world instead of
        // the launch screen. EndEditMode removes the editor within a short wait and goes back to
        // the launch screen.
        game.overrideParms = new GameEnvironmentOverride { fileName = "Basic_optimized", filePath = GameState.BUILTIN_WORLD_DIR };
        game.GotoLaunchScreen(false);
        Assert.Equal(CurrentGameState.GS_EditMode, game.mCurrentState);
        Assert.Equal("Basic", game.editor.worldDef.worldName);

        game.EndEditMode();
        Game.Run("wait 0.1");
        Assert.True(game.editor == null);
        Assert.Equal(CurrentGameState.GS_LaunchScreen, game.mCurrentState);
    }
}

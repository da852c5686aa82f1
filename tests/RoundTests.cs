/*
 * Plays rounds end to end through the launch and worlds screens: choosing a world and being
 * refused a locked one, flying, scoring and collecting tris, dying on a building or at sunset,
 * pausing with the camera and VR control toggles, quitting through a confirmation dialog, and
 * visiting portal worlds. Play and PipLit are shared helpers that the other round test classes
 * also call.
 */
using UnityEngine;
using Xunit;

public class RoundTests
{
    // Plays the first world at level 2, where the multiplier shows; seed 2 makes the powerup in the craft's line a jump.
    public static GameState Play(params string[] options)
    {
        GameState game = Game.Start(options);
        game.FixedSeed = 2;
        game.mStats.Level = 2;
        Game.Run("click worldsButton", "click buttonList/0", "wait 2");
        return game;
    }

    public static bool PipLit(int i)
    {
        // Pip i counts as lit when the ActiveVisual under the i-th child of the multiplier grid is
        // active.
        return NGUIManager.Instance().gameHUD.multiplierPipGrid.transform.GetChild(i).Find("ActiveVisual").gameObject.activeSelf;
    }

    [Fact]
    public void WorldsScreenPlaysAWorldAndRefusesALockedOne()
    {
        GameState game = Game.Start();
        // The second world is locked, so its screen has no play entry under buttonList.
        Game.Run("click worldsButton", "click NextWorldBtn");

        Assert.Contains("Apocalypse", Game.Show());
        Assert.Contains("LOCKED", Game.Show());
        Assert.Null(GameObject.Find("buttonList/0"));

        Game.Run("click PrevWorldBtn", "click buttonList/0", "wait 2");

        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
        Assert.Equal("Basic", game.worldDef.worldName);
        Assert.Equal("Basic", game.currentMasterWorldInfo.localFile.name);
        Assert.Contains("[Screen_GameHud]", Game.Show());
        Assert.DoesNotContain("[Screen_Worlds]", Game.Show());
    }

    [Fact]
    public void ARoundFliesScoresCollectsTrisAndEndsOnABuilding()
    {
        GameState game = Play();
        NGUIScreen_GameHud hud = NGUIManager.Instance().gameHUD;
        float x = game.mPlayer.transform.position.x;
        Game.Run("wait 0.7");

        // In 0.7 s the craft moves more than 60 units and collects 3 tris, which lights pips 0 to
        // 2 and leaves pip 3 dark.
        Assert.True(game.mPlayer.transform.position.x > x + 60);
        Assert.Equal(3, game.mPlayer.LastRoundCoinsCollected());
        Assert.True(PipLit(2));
        Assert.False(PipLit(3));
        Assert.Equal(game.mPlayer.Score().ToString("n0"), hud.scoreLabel.text);

        Game.Run("wait 1");
        Assert.Equal("1/3", hud.pickupSlots[0].counterLabel.text);
        Game.Run("wait 2");

        Assert.Equal(CurrentGameState.GS_GameOver, game.mCurrentState);
        Assert.Equal("Building", game.mPlayer.DeathMethod);
        Assert.Contains("You crashed into a building.", Game.Show());
        Assert.Contains("Tris Collected: 5", Game.Show());

        // In the replay, holding right moves the craft below z -20, where it survives past x 500
        // and keeps playing.
        Game.Run("wait 4", "click PlayAgainBtn", "key RightArrow 0.5", "wait 5");
        Assert.True(game.mPlayer.transform.position.z < -20);
        Assert.True(game.mPlayer.transform.position.x > 500);
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);

        // With the sunset set 5 s away, the round ends by sunset within one second of waiting.
        game.sunPivot.secondsToSunset = 5;
        Game.Run("wait 1");
        Assert.Equal("Sunset", game.mPlayer.DeathMethod);
        Assert.Contains("The sun has set.", Game.Show());
    }

    [Fact]
    public void PauseResumeCameraAndVRControlsToggleAndQuitDialog()
    {
        GameState game = Game.Start();
        game.SetVREnabled(true);
        Game.Run("click worldsButton", "click buttonList/0", "wait 1", "key Escape");

        // Escape pauses the round, and the toggles clicked during the pause leave the craft where
        // it was.
        Assert.True(game.Paused());
        float x = game.mPlayer.transform.position.x;
        Game.Run("wait 1", "click CameraToggleButton", "click ControlsToggleButton");
        Assert.Equal(x, game.mPlayer.transform.position.x);
        Assert.Equal(CameraMode.Default, game.currentCameraMode);
        Assert.Equal("Default", NGUIManager.Instance().gameHUD.cameraModeLabel.text);
        Assert.Equal("Head tilt", NGUIManager.Instance().gameHUD.controlsToggleLabel.text);
        // The controls toggle is saved as VRControlMode 1 and shown as Head tilt.
        Assert.Equal(1, SaveGame.GetInt("VRControlMode", 0));

        Game.Run("click ResumeButton", "wait 0.5");
        Assert.False(game.Paused());
        Assert.True(game.mPlayer.transform.position.x > x);

        // Escape does not dismiss the Quit Round dialog, and the game stays paused until OK is
        // clicked.
        Game.Run("click PauseButton", "click MainMenuButton", "key Escape");
        Assert.Contains("Quit Round", Game.Show());
        Assert.True(game.Paused());
        Game.Run("click OkButton", "wait 1");

        Assert.Equal(CurrentGameState.GS_LaunchScreen, game.mCurrentState);
        Assert.False(game.Paused());
        // OK returns to the launch screen, unpauses the game and destroys the player, which
        // Unity's == reports as null.
        Assert.True(game.mPlayer == null);
        Assert.Contains("[Screen_Launch]", Game.Show());
    }

    [Fact]
    public void APortalLeadsToALocalPortalWorldAndBackAtTheNextRegion()
    {
        GameState game = Play("--debug");
        // P enters a portal through the debug keys, and with 400-unit regions the portal world
        // lasts until the next region starts.
        WorldSpawnManager.REGION_LENGTH = 400;
        Game.Run("key P", "wait 2");

        Assert.True(game.inPortalWorld);
        Assert.False(game.Paused());
        Assert.Contains(game.mLocalPortalWorlds, w => w.name == game.worldDef.worldName);
        Assert.Contains("userWorldMsg_WorldName: " + game.worldDef.worldName, Game.Show());
        Assert.True(game.roundStats.enteredPortal);
        long score = game.mPlayer.Score();

        Game.Run("wait 3");
        Assert.True(NGUIManager.Instance().gameHUD.portalIndicatorObj.activeSelf);
        Game.Run("wait 2");

        // At the region end the game returns to Basic at stage 1, with the score higher than on
        // entry and the portal indicator hidden.
        Assert.False(game.inPortalWorld);
        Assert.Equal("Basic", game.worldDef.worldName);
        Assert.Equal(1, game.mPlayer.Stage());
        Assert.True(game.mPlayer.Score() > score);
        Assert.False(NGUIManager.Instance().gameHUD.portalIndicatorObj.activeSelf);
    }
}

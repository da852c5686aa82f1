/*
 * Tests the state reached after a plain Game.Start, and that the launch screen ignores button
 * clicks until its splash has faded.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheLaunchScreen()
    {
        GameState game = Game.Start();

        Assert.True(GameState.loadSequenceDone);
        Assert.Equal(CurrentGameState.GS_LaunchScreen, game.mCurrentState);
        Assert.Contains("[Screen_Launch]", Game.Show());
        // At startup the player is signed in, in limited demo mode, with full demo lives, level 1
        // and music playing.
        Assert.True(Platform.IsSignedIn() == true);
        Assert.True(Platform.IsLimitedDemo());
        Assert.Equal(GameState.START_LIVES, game.mDemoLives);
        Assert.Contains(game.mAllGameTypes, w => w.localFile.name == "Basic");
        Assert.Equal(1, game.mStats.Level);
        Assert.NotNull(game.serverInfo);
        Assert.Equal(1f, game.mOptions.mMusicVolume);
        Assert.True(game.mMusicGenerator.GetComponent<UnityEngine.AudioSource>().isPlaying);
    }

    [Fact]
    public void TheSplashTakesTheLaunchScreensClicks()
    {
        Game.Start();
        NGUIScreen_Launch launch = NGUIManager.Instance().screen_Launch;
        launch.DoStartupInit();
        // Before FadeOutSplashScreen, clicks on either button must open neither screen.
        Game.Run("click worldsButton", "click optionsButton");
        Assert.DoesNotContain("[Screen_Worlds]", Game.Show());
        Assert.DoesNotContain("[Screen_Options]", Game.Show());

        launch.FadeOutSplashScreen();
        // Once the splash has faded, the same click on worldsButton now opens the worlds screen.
        Game.Run("click worldsButton");
        Assert.Contains("[Screen_Worlds]", Game.Show());
    }
}

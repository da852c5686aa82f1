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
        Assert.True(Platform.IsSignedIn() == true);
        Assert.True(Platform.IsLimitedDemo());
        Assert.Equal(GameState.START_LIVES, game.mDemoLives);
    }
}

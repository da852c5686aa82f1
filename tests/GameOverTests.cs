/*
 * Plays whole rounds through the text commands and checks what follows game over: the counted
 * score, XP and level-up, highscore and daily rank, demo lives, and how ads, no internet and a
 * later launch give lives back, plus the full-version purchase. Start arguments such as --offline,
 * --ads or --refuse-signin are passed to the program, and each test checks the screen text, the
 * console log and values saved through SaveGame.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class GameOverTests
{
    // Plays the first world (or the next round, from the game-over screen) until the sun sets.
    internal static void PlayRound(GameState game, bool again = false)
    {
        // From game over, PlayAgainBtn starts the next round. Otherwise the launch screen's
        // worldsButton opens the list and its first entry starts a round.
        Game.Run(again ? "click PlayAgainBtn" : "click worldsButton", again ? "wait 0.1" : "click buttonList/0");
        // Stops as soon as the state is GS_GameOver, and gives up after 200 simulated seconds,
        // leaving the caller's asserts to fail.
        for (int i = 0; i < 200 && game.mCurrentState != CurrentGameState.GS_GameOver; i++)
        {
            Game.Run("wait 1");
        }
    }

    [Fact]
    public void GameOverCountsTheScoreGivesXPAndLevelsUp()
    {
        GameState game = Game.Start();
        // One XP short of level 2, with a round played before: this round completes "Play 2 rounds".
        game.mStats.mXpTowardsNextLevel = 2;
        game.mStats.mTotalStats[(int)PlayerStatType.RoundsPlayed] = 1;
        PlayRound(game);
        long score = game.mPlayer.Score();
        Game.Run("wait 1");
        // One second in, the label must lie strictly between 1 and score − 1, so the score counts
        // up rather than appearing at once. Commas are removed because the label groups thousands.
        long counted = long.Parse(NGUIManager.Instance().screen_GameOver.scoreLabel.text.Replace(",", ""));
        Assert.InRange(counted, 1, score - 1);

        // The objectives hint must be dismissed before the rest of the game-over sequence is
        // checked.
        Game.Run("wait 3", "click hintHighlight_Ok", "wait 10");
        string screen = Game.Show();
        Assert.Contains("HighscoreBanner: NEW HIGHSCORE", screen);
        Assert.Contains("RankLabel: Daily Rank: 1", screen);
        Assert.Contains("Label: UNLOCKED LEVEL 2", screen);
        Assert.Contains("ItemInfoHeader: Multiplier", screen);

        // NextBtn leaves the level-up screen for the final game-over screen.
        Game.Run("click NextBtn", "wait 3");
        screen = Game.Show();
        Assert.DoesNotContain("[Screen_Levelup]", screen);
        Assert.Contains("Label: " + score.ToString("n0"), screen);
        Assert.Contains("Label: Level: 2/50", screen);
        Assert.Contains("Fly for 30 seconds in one run", screen);
        // Each round takes a life: 9 after the first round here, 8 after the second.
        Assert.Contains("(PlayAgainBtn) Lives 9", screen);
        Assert.Equal(score, SaveGame.GetLong("BasicHighscore", 0));
        Assert.Equal(2, SaveGame.GetInt(PlayerStats.STATNAME_LEVEL, 0));

        // The stored highscore is raised a hundredfold, so the next round cannot beat it and must
        // leave it saved as it is.
        SaveGame.SetLong("BasicHighscore", score * 100);
        PlayRound(game, true);
        Game.Run("wait 10");
        screen = Game.Show();
        Assert.DoesNotContain("NEW HIGHSCORE", screen);
        Assert.Equal(score * 100, SaveGame.GetLong("BasicHighscore", 0));
        Assert.Contains("(PlayAgainBtn) Lives 8", screen);
        Assert.Equal("FULL VERSION\n", NGUIManager.Instance().screen_GameOver.fullVersionLabel.text);

        Game.Run("click HomeBtn", "wait 5");
        Assert.Equal(CurrentGameState.GS_LaunchScreen, game.mCurrentState);
    }

    [Fact]
    public void RankFailsWithoutSignIn()
    {
        GameState game = Game.Start("--refuse-signin");
        PlayRound(game);
        Game.Run("wait 10");
        Assert.Contains("RankLabel: Couldn't Calculate Rank...", Game.Show());
    }

    [Theory]
    [InlineData("Finished", 3)]
    [InlineData("Skipped", 0)]
    public void OutOfLivesWatchesAnAd(string ad, int lives)
    {
        GameState game = Game.Start("--ads", ad);
        // One life left, so this round spends the last one and the game-over button offers an ad.
        game.mDemoLives = 1;
        PlayRound(game);
        Game.Run("wait 10");
        Assert.Contains("(PlayAgainBtn) Watch ad", Game.Show());
        Assert.Equal(0, SaveGame.GetInt("DemoLives", -1));

        // A finished ad gives 3 lives and a skipped one leaves 0. Either way the game stays on the
        // game-over screen and the count is saved.
        Game.Run("click PlayAgainBtn", "wait 1");
        Assert.Equal(lives, game.mDemoLives);
        Assert.Equal(lives, SaveGame.GetInt("DemoLives", -1));
        Assert.Equal(CurrentGameState.GS_GameOver, game.mCurrentState);
    }

    [Theory]
    [InlineData(false, 3, "label: Play")]
    [InlineData(true, 0, "label: Watch ad to Play")]
    public void WorldsScreenOffersAnAdAtZeroLives(bool offline, int lives, string label)
    {
        // Online, the ad gives 3 lives and the button reads "Play". Offline, the log reports the
        // ad as not ready and lives stay at 0.
        GameState game = Game.Start(offline ? new string[] { "--offline" } : new string[0]);
        game.mDemoLives = 0;
        Game.Run("click worldsButton");
        Assert.Contains("label: Watch ad to Play", Game.Show());

        Game.Run("click buttonList/0", "wait 1");
        Assert.Equal(lives, game.mDemoLives);
        Assert.Contains(label, Game.Show());
        Assert.Equal(offline, Game.Log.ToString().Contains("Ad not finished: Ad not ready"));
    }

    [Theory]
    [InlineData(6, 3)]
    [InlineData(1, 0)]
    public void LivesComeBackFiveMinutesAfterTheLast(int minutesAgo, int lives)
    {
        Game.Start();
        SaveGame.SetInt("DemoLives", 0);
        SaveGame.SetLong("lifeSaveTime", System.DateTime.Now.AddMinutes(-minutesAgo).Ticks);
        SaveGame.Save(false, false, false);
        Assert.Equal(lives, Game.StartWithData(StandInSettings.PersistentDataPath).mDemoLives);
    }

    [Fact]
    public void OfflineWaitsThirtySecondsForLives()
    {
        GameState game = Game.Start("--offline");
        game.mDemoLives = 1;
        PlayRound(game);
        // The click comes after the round has spent the last life. At 29 seconds after the click
        // the offline notice is still up and lives are 0; two seconds more (31 in all) must
        // restore GameState.LIVES.
        Game.Run("wait 10", "click PlayAgainBtn", "wait 29");
        Assert.Contains("Internet is not available", Game.Show());
        Assert.Equal(0, game.mDemoLives);

        Game.Run("wait 2");
        Assert.Equal(GameState.LIVES, game.mDemoLives);
        Assert.DoesNotContain("Internet is not available", Game.Show());
    }

    [Fact]
    public void FullVersionPurchaseIsAnsweredUnpaid()
    {
        GameState game = Game.Start();
        game.mDemoLives = 1;
        PlayRound(game);
        Game.Run("wait 10", "click FullVersionBtn", "wait 1");
        // The purchase attempt is logged as not purchased, and the game stays a limited demo.
        Assert.Contains("not purchased", Game.Log.ToString());
        Assert.True(Platform.IsLimitedDemo());
        Assert.Contains("(FullVersionBtn)", Game.Show());

        // A purchase of the full version, the store's one non-consumable, with no receipt that validates unlocks nothing.
        GooglePlayPlatform platform = Object.FindObjectOfType<GooglePlayPlatform>();
        // The store controller is private, so reflection reads it to find the product to hand to
        // ProcessPurchase.
        IStoreController store = (IStoreController)typeof(GooglePlayPlatform).GetField("mStoreController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform);
        platform.ProcessPurchase(new PurchaseEventArgs(System.Array.Find(store.products.all, p => p.definition.type == ProductType.NonConsumable)));
        Assert.True(Platform.IsLimitedDemo());

        // Paid, as only a test may make it: the full version then plays on with no lives left.
        typeof(GooglePlayPlatform).GetField("mIsDemoMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(platform, false);
        // The earlier round left no lives, so reaching GS_Playing from PlayAgainBtn shows that the
        // full version needs none.
        Game.Run("click HomeBtn", "wait 5");
        PlayRound(game);
        Game.Run("wait 3", "click hintHighlight_Ok", "wait 10");
        Assert.DoesNotContain("(FullVersionBtn)", Game.Show());
        Game.Run("click PlayAgainBtn", "wait 1");
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
    }
}

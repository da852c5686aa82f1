/*
 * Checks the two leaderboards. The Google Play board is seen only through the lines it writes to
 * Game.Log; the game's own NGUI board is read through Game.Show. Tests play a round first where a
 * score is needed, then check the board's filters, paging, day stepping and countdown, and what
 * each board shows when sign-in is refused.
 */
using System;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
    // The NGUI board: no button opens it on this platform (GameState.ActivateLeaderboard shows the
    // Google Play board), so it is opened through its own entry point, as a caller would.
    static void OpenNGUIBoard(GameState game)
    {
        // Opens the board on the "Basic" world's game mode. The second of waiting lets the
        // coroutine finish loading the scores.
        game.StartCoroutine(NGUIManager.Instance().screen_Leaderboards.TryInitWithWorld(game.FindGameModeByFilename("Basic")));
        Game.Run("wait 1");
    }

    [Fact]
    public void GooglePlayBoardFromGameOverAndWorlds()
    {
        GameState game = Game.Start();
        GameOverTests.PlayRound(game);
        Game.Run("wait 10", "click leaderboardBtn");
        // The daily board lists the player's score in first place, and input is not left disabled
        // after the board opens.
        Assert.Contains("Today: 1. Player " + game.mPlayer.Score(), Game.Log.ToString());
        Assert.False(UICamera.disableInput);

        Game.Run("click HomeBtn", "wait 5", "click worldsButton", "click buttonList/1");
        // Splitting on the text gives one more piece than there are occurrences, so this asserts
        // exactly two all-time listings in the log by now.
        Assert.Equal(2, Game.Log.ToString().Split("AllTime: 1. Player").Length - 1);
    }

    [Fact]
    public void BoardsNeedSignIn()
    {
        GameState game = Game.Start("--refuse-signin");
        // The second entry of the worlds list opens the Google Play board, which answers with a
        // notice when not signed in.
        Game.Run("click worldsButton", "click buttonList/1");
        Assert.Contains("Not signed in to Google Play Services", Game.Show());

        Game.Run("click OkButton");
        OpenNGUIBoard(game);
        Assert.Contains("Couldn't connect to server.", Game.Show());
        Assert.DoesNotContain("[Screen_Leaderboards]", Game.Show());
    }

    [Fact]
    public void NGUIBoardShowsScoresByFilter()
    {
        GameState game = Game.Start();
        GameOverTests.PlayRound(game);
        Game.Run("wait 10");
        OpenNGUIBoard(game);
        string screen = Game.Show();
        // Carriage returns are removed so the expected line breaks match whatever line endings the
        // dump uses.
        Assert.Contains("username: Player\n  score: " + game.mPlayer.Score() + "\n  ranklabel: 1", screen.Replace("\r", ""));
        Assert.Contains("leaderboardTitleLabel: Daily (Worldwide)", screen);
        Assert.Contains("DayLabel: TODAY", screen);
        Assert.DoesNotContain("(PrevMode)", screen);

        // Two clicks move from the daily filter to all time. The last filter hides NextMode, just
        // as the first one hides PrevMode.
        Game.Run("click NextMode", "click NextMode", "wait 0.5");
        screen = Game.Show();
        Assert.Contains("leaderboardTitleLabel: All Time (Worldwide)", screen);
        Assert.Contains("score: " + game.mPlayer.Score(), screen);
        Assert.DoesNotContain("DayLabel", screen);

        Game.Run("click NextMode", "wait 0.5");
        Assert.DoesNotContain("(NextMode)", Game.Show());
        Game.Run("click CloseBtn");
        Assert.DoesNotContain("[Screen_Leaderboards]", Game.Show());
    }

    [Fact]
    public void PagesMoveByTheLimit()
    {
        GameState game = Game.Start();
        GameOverTests.PlayRound(game);
        Game.Run("wait 10");
        OpenNGUIBoard(game);
        // The limit is set after opening, so the reload for the next mode uses one score per page.
        // The one-score board then gets a (NEXT) row, and RestoreStatics puts the limit back for
        // the next test.
        NGUIScreen_Leaderboards.HIGHSCORE_LIMIT = 1;
        Game.Run("click NextMode", "wait 0.5");
        Assert.Contains("score: (NEXT)", Game.Show());

        // Board/1 is the (NEXT) row. The second page is empty and offers only (BACK), which is
        // Board/0 there.
        Game.Run("click Board/1", "wait 0.5");
        string screen = Game.Show();
        Assert.Contains("No Scores Found", screen);
        Assert.Contains("score: (BACK)", screen);
        Assert.DoesNotContain("(NEXT)", screen);

        Game.Run("click Board/0", "wait 0.5");
        screen = Game.Show();
        Assert.Contains("username: Player", screen);
        Assert.Contains("score: (NEXT)", screen);
        Assert.DoesNotContain("(BACK)", screen);
    }

    [Fact]
    public void DaysAndCountdownFollowTheServerInfo()
    {
        GameState game = Game.Start();
        DateTime now = DateTime.UtcNow;
        // Whole days since the Unix epoch, in UTC. For example, with days = 19000 the expected
        // leaderboardIndex is 18997 % 7 = 6.
        int days = (now - new DateTime(1970, 1, 1)).Days;
        CurrentServerInfo info = game.serverInfo;
        Assert.Equal(days, info.dateCode);
        Assert.Equal((days - 3) % 7, info.leaderboardIndex);
        double left = (now.Date.AddDays(1) - now).TotalMilliseconds;
        // Milliseconds until the next UTC midnight. The server info was made before now, so its
        // value may be larger by up to the one minute allowed.
        Assert.InRange(info.dateTimeLeft, left, left + 60000);

        OpenNGUIBoard(game);
        // Milliseconds times 10000 give DateTime ticks, formatted as a clock. For example,
        // 3,723,000 ms gives 01:02:03.
        string countdown = new DateTime(GameState.Instance().GetWorldTimeLeftMS() * 10000).ToString("HH:mm:ss");
        Assert.Contains("timeLeftLabel: " + countdown, Game.Show());
        Assert.DoesNotContain("(NextDay)", Game.Show());

        // Six steps back reach the oldest day offered. PrevDay is then hidden and NextDay shown,
        // and the day label reads month/day.
        for (int i = 0; i < 6; i++)
        {
            Game.Run("click PrevDay");
        }
        DateTime day = info.currentLeaderboardDate.AddDays(-6);
        string screen = Game.Show();
        Assert.Contains("DayLabel: " + day.Month + "/" + day.Day, screen);
        Assert.DoesNotContain("(PrevDay)", screen);
        Assert.Contains("(NextDay)", screen);
    }
}

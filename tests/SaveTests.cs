/*
 * Tests that game progress, highscores and achievement progress persist across restarts and merge
 * with an online copy. Each test begins with Game.Start or Game.StartWithData and drives play
 * through Game.Run commands, so the game's singletons and files under
 * StandInSettings.PersistentDataPath carry state from one step to the next. Progress reads back
 * the achievement writes that the platform records in a tab-separated file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    // The last progress the Google Play stand-in stored for an achievement, or -1.
    static double Progress(string id)
    {
        double progress = -1;
        // Later lines overwrite earlier matches, so the value returned is the most recent write
        // for that id.
        foreach (string line in File.ReadAllLines(Path.Combine(StandInSettings.PersistentDataPath, "gpgs_stub.txt")))
        {
            string[] entry = line.Split('\t');
            if (entry[0] == "achievement" && entry[1] == id)
            {
                progress = double.Parse(entry[2], CultureInfo.InvariantCulture);
            }
        }
        return progress;
    }

    [Fact]
    public void ProgressSurvivesASecondStart()
    {
        GameState game = Game.Start();
        // A nonzero value ensures the restart check below compares against real progress rather
        // than a default of zero.
        game.mStats.mXpTowardsNextLevel = 1;
        GameOverTests.PlayRound(game);
        Game.Run("wait 10");
        long score = game.mPlayer.Score();
        int xp = game.mStats.mXpTowardsNextLevel;
        // Cloned so that later changes to the live array cannot affect the snapshot compared after
        // the restart.
        int[] objectives = (int[])game.mStats.mCurrentObjectives.Clone();

        // A new start from the same data folder must rebuild everything from disk rather than from
        // memory.
        game = Game.StartWithData(StandInSettings.PersistentDataPath);
        Assert.Equal(score, SaveGame.GetLong("BasicHighscore", 0));
        Assert.Equal(1L, game.mStats.mTotalStats[(int)PlayerStatType.RoundsPlayed]);
        // The rounds counter must be stored as long, not int, for the merge and XML round trip to
        // keep its type.
        Assert.IsType<long>(SaveGame.LocalSaveData()[PlayerStatType.RoundsPlayed.ToString()]);
        Assert.Equal(xp, game.mStats.mXpTowardsNextLevel);
        Assert.Equal(objectives, game.mStats.mCurrentObjectives);
        // The one round played used up one demo life, and that loss must persist too.
        Assert.Equal(GameState.START_LIVES - 1, game.mDemoLives);

        // With the local save lost, the highscore comes back from the board.
        File.Delete(Path.Combine(StandInSettings.PersistentDataPath, "PlayerPrefs.txt"));
        game = Game.StartWithData(StandInSettings.PersistentDataPath);
        Assert.Equal(score, SaveGame.GetLong("BasicHighscore", 0));
        // Only the highscore is recovered; the round count starts again from zero because it lived
        // in the deleted file.
        Assert.Equal(0L, game.mStats.mTotalStats[(int)PlayerStatType.RoundsPlayed]);
    }

    [Fact]
    public void MergeKeepsTheLargerNumberAndXmlKeepsTypes()
    {
        Dictionary<string, object> local = new Dictionary<string, object> { { "RoundsPlayed", 5L }, { "PlayerLevel", 2 }, { "name", "local" }, { "onlyLocal", 1 } };
        Dictionary<string, object> online = new Dictionary<string, object> { { "RoundsPlayed", 3L }, { "PlayerLevel", 4 }, { "name", "online" }, { "onlyOnline", 7L } };
        // Conflicting numbers keep the larger value whichever side it came from (5 over 3, 4 over
        // 2), a conflicting string keeps the local value, and keys present on only one side are
        // carried over.
        Dictionary<string, object> merged = SaveGame.MergeSaveDataDictionary(local, online);
        Assert.Equal(5L, merged["RoundsPlayed"]);
        Assert.Equal(4, merged["PlayerLevel"]);
        Assert.Equal("local", merged["name"]);
        Assert.Equal(1, merged["onlyLocal"]);
        Assert.Equal(7L, merged["onlyOnline"]);

        // Round trip through bytes; parsing must restore int and long exactly, because
        // Assert.Equal on boxed values fails when the types differ.
        Dictionary<string, object> parsed = SaveGame.KeyListToDictionary(SaveGame.ParseLoadedBytes(SaveGame.ConvertKeysToBytes(merged)));
        Assert.Equal(merged, parsed);
        Assert.IsType<long>(parsed["RoundsPlayed"]);
        Assert.IsType<int>(parsed["PlayerLevel"]);
        // Empty input must parse to the same keys and values as a fresh save.
        Assert.Equal(SaveGame.KeyListToDictionary(SaveGame.GetFreshSaveData()), SaveGame.KeyListToDictionary(SaveGame.ParseLoadedBytes(new byte[0])));
    }

    [Fact]
    public void OnlineSaveMergesWithTheCloudCopy()
    {
        GameState game = Game.Start();
        GooglePlayPlatform platform = Object.FindObjectOfType<GooglePlayPlatform>();
        Dictionary<string, object> cloud = new Dictionary<string, object> { { "RoundsPlayed", 7L }, { "PlayerLevel", 3 }, { "PlayerXPToNextLevel", 1 }, { "BasicHighscore", 500L } };
        bool saved = false;
        // The first save, passed true, stores the cloud dictionary without changing the local
        // level, as the next check shows.
        game.StartCoroutine(platform.DoSaveOnline(cloud, true, () => saved = true, null));
        Game.Run("wait 1");
        Assert.True(saved);
        Assert.Equal(1, game.mStats.Level);

        saved = false;
        SaveGame.SetInt("DemoLives", 4);
        // Saving local data with false merges it with the cloud copy: level 3 and highscore 500
        // arrive locally, and DemoLives 4 is kept.
        game.StartCoroutine(platform.DoSaveOnline(SaveGame.LocalSaveData(), false, () => saved = true, null));
        Game.Run("wait 1");
        Assert.True(saved);
        Assert.Equal(3, game.mStats.Level);
        Assert.Equal(500L, SaveGame.GetLong("BasicHighscore", 0));
        Assert.Equal(4, SaveGame.GetInt("DemoLives", 0));

        Dictionary<string, object> online = null;
        // Loading back shows the cloud copy now holds both the cloud's RoundsPlayed and the local
        // DemoLives.
        game.StartCoroutine(platform.DoLoadOnline(keys => online = SaveGame.KeyListToDictionary(keys), null));
        Game.Run("wait 1");
        Assert.Equal(7L, online["RoundsPlayed"]);
        Assert.Equal(4, online["DemoLives"]);
    }

    [Fact]
    public void AchievementsFollowTheStats()
    {
        GameState game = Game.Start();
        GameOverTests.PlayRound(game);
        Game.Run("wait 10");
        // This achievement's progress is the score divided by 1000, compared to three decimal
        // places.
        Assert.Equal(game.mPlayer.Score() / 1000.0, Progress("CgkI0u3lg7kQEAIQBQ"), 3);
        Assert.Equal(10, Progress("CgkI0u3lg7kQEAIQAA"), 3);

        Assert.True(Platform.SetStat("PORTALS", 4, false));
        Assert.Equal(-1, Progress("CgkI0u3lg7kQEAIQEQ"));
        // With true, the call returns false, yet it still writes three achievements, at 100, 100
        // and 50.
        Assert.False(Platform.SetStat("PORTALS", 4, true));
        Assert.Equal(100, Progress("CgkI0u3lg7kQEAIQEA"));
        Assert.Equal(100, Progress("CgkI0u3lg7kQEAIQEQ"));
        Assert.Equal(50, Progress("CgkI0u3lg7kQEAIQEg"));

        Platform.SignOut();
        // After sign-out, nothing is recorded, so the last value of 50 remains.
        Assert.False(Platform.SetStat("PORTALS", 8, true));
        Assert.Equal(50, Progress("CgkI0u3lg7kQEAIQEg"));
    }
}

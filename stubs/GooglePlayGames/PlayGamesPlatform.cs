// Stands in for Google Play Games (sign-in and its service side): one local player; scores and achievement progress kept in gpgs_stub.txt under persistentDataPath; answers come on the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        PlayGamesClientConfiguration configuration;
        LocalUser user;
        ISavedGameClient savedGameClient;
        string defaultLeaderboard;

        PlayGamesPlatform()
        {
            user = new LocalUser();
            savedGameClient = new SavedGameClient(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame
        {
            get
            {
                if (!configuration.savedGames)
                    Debug.LogError("Play Games: saved games are not enabled in the configuration");
                return configuration.savedGames ? savedGameClient : null;
            }
        }

        // No ID token was requested in the configuration.
        public string GetIdToken()
        {
            return null;
        }

        public void SignOut()
        {
            user.authenticated = false;
            Log("signed out");
        }

        public void SetDefaultLeaderboardForUI(string lbid)
        {
            defaultLeaderboard = lbid;
        }

        static string StorePath { get { return Path.Combine(Application.persistentDataPath, "gpgs_stub.txt"); } }

        static void Log(string message)
        {
            if (DebugLogEnabled)
                Debug.Log("Play Games: " + message);
        }

        static void Answer(Action<bool> callback, bool success)
        {
            if (callback != null)
                StandInFrame.Later(() => callback(success));
        }

        // One line per report: kind, id, value, UTC time.
        void Store(string kind, string id, string value)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(StorePath, kind + "\t" + id + "\t" + value + "\t" + DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + "\n");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
                Store("score", board, score.ToString(CultureInfo.InvariantCulture));
            Log("ReportScore " + score + " to " + board + ": " + user.authenticated);
            Answer(callback, user.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
                Store("achievement", achievementID, progress.ToString("R", CultureInfo.InvariantCulture));
            Answer(callback, user.authenticated);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard(this);
        }

        // The local player's best score on the board within the time scope, ranked 1 + the better scores there.
        Score BestScore(string board, TimeScope scope)
        {
            List<long> values = new List<long>();
            if (!File.Exists(StorePath))
                return null;
            DateTime now = DateTime.UtcNow;
            foreach (string line in File.ReadAllLines(StorePath))
            {
                string[] entry = line.Split('\t');
                if (entry.Length < 4 || entry[0] != "score" || entry[1] != board)
                    continue;
                long value = long.Parse(entry[2], CultureInfo.InvariantCulture);
                DateTime date = DateTime.Parse(entry[3], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if ((scope == TimeScope.Today && date.Date != now.Date) || (scope == TimeScope.Week && date < now.AddDays(-7)))
                    continue;
                values.Add(value);
            }
            if (values.Count == 0)
                return null;
            long best = values.Max();
            return new Score(user.id, best, 1 + values.Count(v => v > best));
        }

        // There are no other players, so the local player is first on any board, world or friends.
        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            Leaderboard leaderboard = (Leaderboard)board;
            if (!user.authenticated || string.IsNullOrEmpty(leaderboard.id))
            {
                Answer(callback, false);
                return;
            }
            Score best = BestScore(leaderboard.id, leaderboard.timeScope);
            bool listed = best != null && leaderboard.range.from <= 1 && leaderboard.range.from + leaderboard.range.count > 1
                && (leaderboard.userFilter == null || Array.IndexOf(leaderboard.userFilter, user.id) >= 0);
            leaderboard.localUserScore = best;
            leaderboard.scores = listed ? new IScore[] { best } : new IScore[0];
            Answer(callback, true);
        }

        // The native board view: its rows go to the console, and the app gets its focus back as it closes.
        public void ShowLeaderboardUI()
        {
            if (!user.authenticated)
            {
                Debug.Log("Play Games: ShowLeaderboardUI needs a signed-in user");
                return;
            }
            Debug.Log("Play Games leaderboard " + defaultLeaderboard);
            foreach (TimeScope scope in new TimeScope[] { TimeScope.Today, TimeScope.Week, TimeScope.AllTime })
            {
                Score best = BestScore(defaultLeaderboard, scope);
                Debug.Log("  " + scope + ": " + (best == null ? "no scores" : "1. " + user.userName + " " + best.formattedValue));
            }
            StandInFrame.Later(() => StandInEngine.SendToActiveObjects("OnApplicationFocus", true));
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            /// <summary>
            /// A fixed id and name stand for the one local player here, where Play Games gives the
            /// signed-in account's own.
            /// </summary>
            public string id { get { return authenticated ? "local_player" : string.Empty; } }
            public string userName { get { return authenticated ? "Player" : string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                // No sign-in screen appears in this stub: the result rests only on
                // StandInSettings.SignInRefused, while Play Games runs its own sign-in flow.
                authenticated = !StandInSettings.SignInRefused;
                Log("sign-in " + (authenticated ? "succeeded" : "refused"));
                Answer(callback, authenticated);
            }
        }

        class Score : IScore
        {
            public Score(string userID, long value, int rank)
            {
                this.userID = userID;
                this.value = value;
                this.rank = rank;
            }

            public string userID { get; private set; }
            public long value { get; private set; }
            public int rank { get; private set; }
            public string formattedValue { get { return value.ToString(CultureInfo.InvariantCulture); } }
        }
    }
}

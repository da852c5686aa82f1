// Stands in for Unity's Social API (UnityEngine.Social): forwards to the active platform; until one is activated, a local one with no signed-in user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                    active = new LocalPlatform();
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        // The platform of a device with no social service: nobody signs in, every call answers false.
        class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public string id { get { return string.Empty; } }
            public string userName { get { return string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: no social platform is active");
                if (callback != null) callback(false);
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                if (callback != null) callback(false);
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                if (callback != null) callback(false);
            }

            public ILeaderboard CreateLeaderboard()
            {
                return new Leaderboard(this);
            }

            public void LoadScores(ILeaderboard board, Action<bool> callback)
            {
                // Loads nothing: the leaderboard keeps its empty scores and null localUserScore,
                // and the callback gets false at once.
                if (callback != null) callback(false);
            }

            /// <summary>
            /// Shows no screen and only logs, where a platform with a social service shows its
            /// leaderboard UI.
            /// </summary>
            public void ShowLeaderboardUI()
            {
                Debug.Log("Social: no social platform is active");
            }
        }
    }
}

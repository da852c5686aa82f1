// Stands in for Unity's Social API types (UnityEngine.SocialPlatforms): the interfaces a social platform implements, and its leaderboard.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public enum UserScope { Global, FriendsOnly }

    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
        string formattedValue { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore[] scores { get; }
        IScore localUserScore { get; }
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
    }

    /// <summary>
    /// Declares only part of Unity's ISocialPlatform. Unity's interface also has achievement
    /// members such as ShowAchievementsUI and LoadAchievements. Likewise, ILocalUser here has no
    /// friends or underage.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void LoadScores(ILeaderboard board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    // A leaderboard query; its platform fills scores and localUserScore when it loads.
    internal class Leaderboard : ILeaderboard
    {
        ISocialPlatform platform;

        public Leaderboard(ISocialPlatform owner)
        {
            platform = owner;
            userScope = UserScope.Global;
            range = new Range(1, 10);
            timeScope = TimeScope.AllTime;
            scores = new IScore[0];
        }

        public string id { get; set; }
        public UserScope userScope { get; set; }
        public Range range { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore[] scores { get; internal set; }
        public IScore localUserScore { get; internal set; }
        internal string[] userFilter;

        public void SetUserFilter(string[] userIDs)
        {
            userFilter = userIDs;
        }

        public void LoadScores(Action<bool> callback)
        {
            platform.LoadScores(this, callback);
        }
    }
}

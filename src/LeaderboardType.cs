/// <summary>
/// Chooses a leaderboard's time span: all-time scores or the day's.
/// </summary>
public enum LeaderboardType
{
    AllTime,
    Daily
}

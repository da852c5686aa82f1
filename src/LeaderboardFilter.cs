/// <summary>
/// Chooses whose scores a leaderboard shows: world-wide or friends only.
/// </summary>
public enum LeaderboardFilter
{
    World,
    Friends
}

/*
 * Plain data holder for leaderboard date and indices, remaining time and a portal world.
 */
using System;

public class CurrentServerInfo
{
    public int dateCode;
    public DateTime currentLeaderboardDate;
    public int leaderboardIndex;
    public int leaderboardDailyCount;
    public long dateTimeLeft;
    public ModWorldData portalWorld;
}

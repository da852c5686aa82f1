/// <summary>
/// Tracked stats; each value's integer indexes the stat arrays and descriptions.
/// </summary>
public enum PlayerStatType
{
    RoundsPlayed,
    SecondsPlayed,
    MultiplierReached,
    Score,
    Distance,
    TrisCollected
}

/// <summary>
/// Holds one objective: its starting level, the stat it tracks, the target value, whether it counts
/// a running total or one round, and its XP reward.
/// </summary>
[System.Serializable]
public class PlayerObjective
{
    public int            mLevel;
    public PlayerStatType mType;
    public long           mValue;
    public bool           mIsCounterValue;
    public int            mXPReward;

    public PlayerObjective ( int level, PlayerStatType type, long value, bool isCounterValue, int xpReward )
    {
        mLevel          = level;
        mType           = type;
        mValue          = value;
        mIsCounterValue = isCounterValue;
        mXPReward       = xpReward;
    }
}

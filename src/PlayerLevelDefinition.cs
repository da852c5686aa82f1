/// <summary>
/// Pairs a level number with the zero or more ItemIDs it unlocks.
/// </summary>
[System.Serializable]
public class PlayerLevelDefinition
{
    public int      mLevel;
    public ItemID[] mUnlocks;

    public PlayerLevelDefinition ( int level, params ItemID[] unlocks )
    {
        mLevel   = level;
        mUnlocks = unlocks;
    }
}

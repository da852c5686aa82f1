using System;

public class PlayerCurrentStats
{
    public int Level                  = 1;
    public int mXpTowardsNextLevel    = 0;
    public int mCurrentRoundPendingXP = 0;

    public int leftDecal  = -1;
    public int rightDecal = -1;

    public int[] mAssignedAbilities = { -1, -1, -1 };

    // objective index per slot, the stat value it counts from, and whether it is done
    public int[]  mCurrentObjectives     = { -1, -1, -1 };
    public long[] mObjectiveStartValues  = new long[3];
    public bool[] mObjectiveComplete     = new bool[3];

    public long[] mTotalStats = new long[Enum.GetValues(typeof(PlayerStatType)).Length];
    public long[] mRoundStats = new long[Enum.GetValues(typeof(PlayerStatType)).Length];
}

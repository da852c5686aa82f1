/*
 * Unit-tests the progression rules in PlayerStats against a fresh PlayerCurrentStats: committing
 * round XP and levelling up, level-based unlocks and ability slots, objective tracking, and
 * ability assignment. The logic object comes from a started game. xUnit builds a new instance of
 * the class for each test, so every test begins with default stats. ForceToLevelWithObjectives is
 * used to jump between levels, and it also reassigns objectives and clears abilities the new level
 * no longer allows.
 */
using System;
using Xunit;

public class ProgressionTests
{
    PlayerStats logic = Game.Start().mStatsLogic;
    PlayerCurrentStats stats = new PlayerCurrentStats();

    [Fact]
    public void XPCommitsOnlyWhatWasEarnedAndCarriesOver()
    {
        stats.mCurrentRoundPendingXP = 2;
        // Asking to commit 5 with only 2 pending commits just the 2. That is below the level-1
        // threshold, so there is no level-up.
        Assert.False(logic.CommitXPAndCheckLevelUp(stats, 5));
        Assert.Equal(2, stats.mXpTowardsNextLevel);
        Assert.Equal(0, stats.mCurrentRoundPendingXP);

        stats.mCurrentRoundPendingXP = 2;
        // One commit of 1 brings the XP to 3, which already reports a level-up, and a second
        // brings it to 4. DoLevelup keeps the excess: 4 minus a threshold of 3 leaves 1 toward
        // level 2.
        Assert.True(logic.CommitXPAndCheckLevelUp(stats, 1));
        Assert.True(logic.CommitXPAndCheckLevelUp(stats, 1));
        logic.DoLevelup(stats);
        Assert.Equal(2, stats.Level);
        Assert.Equal(1, stats.mXpTowardsNextLevel);

        stats.Level = PlayerStats.MAX_LEVEL;
        stats.mCurrentRoundPendingXP = 5;
        // At MAX_LEVEL no level-up is reported and the level stays put, but the pending XP is
        // still cleared.
        Assert.False(logic.CommitXPAndCheckLevelUp(stats, 5));
        logic.DoLevelup(stats);
        Assert.Equal(PlayerStats.MAX_LEVEL, stats.Level);
        Assert.Equal(0, stats.mCurrentRoundPendingXP);
    }

    [Fact]
    public void LevelsUnlockItemsAndAbilitySlots()
    {
        stats.Level = 4;
        // At level 4 the star decal is unlocked but the magnet ability and any ability slot are
        // not. Level 10's definition unlocks the second badge area and the bolt decal, while level
        // 9 unlocks nothing.
        Assert.True(logic.IsDecalUnlocked(stats, ItemID.Decal_Star));
        Assert.False(logic.IsItemUnlocked(stats, ItemID.Ability_Magnet));
        Assert.Equal(0, logic.UnlockedAbilities(stats));
        Assert.Equal(new[] { ItemID.Feature_BadgeArea2, ItemID.Decal_Bolt }, logic.GetLevelDef(stats, 10).mUnlocks);
        Assert.Empty(logic.GetLevelDef(stats, 9).mUnlocks);

        stats.Level = 12;
        Assert.True(logic.IsItemUnlocked(stats, ItemID.Feature_BadgeArea2));
        Assert.True(logic.IsItemUnlocked(stats, ItemID.Decal_Bolt));
        // Ability slots grow with level: 0 at level 4, 2 at level 12, and 3 at level 20.
        Assert.Equal(2, logic.UnlockedAbilities(stats));
        stats.Level = 20;
        Assert.Equal(3, logic.UnlockedAbilities(stats));
    }

    [Fact]
    public void ObjectivesCountFromWhenTheyWereGivenAndPayXP()
    {
        // Five rounds are already played before the objectives are given. The start value records
        // that 5, so only rounds played after it count.
        stats.mTotalStats[(int)PlayerStatType.RoundsPlayed] = 5;
        logic.ForceToLevelWithObjectives(stats, 1);
        Assert.Equal(new[] { 0, 1, 2 }, stats.mCurrentObjectives);
        Assert.Equal(5, stats.mObjectiveStartValues[0]);

        logic.ResetRound(stats);
        logic.UpdateStat(stats, PlayerStatType.RoundsPlayed, 1);
        logic.UpdateStat(stats, PlayerStatType.Score, 2500);
        // One round after the start value of 5 is not enough for objective 0, while a score of
        // 2500 meets objective 1. After a second round, EndRoundFixObjectives leaves 2 XP pending.
        Assert.False(logic.ObjectiveIsComplete(stats, 0));
        Assert.True(logic.ObjectiveIsComplete(stats, 1));
        logic.UpdateStat(stats, PlayerStatType.RoundsPlayed, 1);
        logic.EndRoundFixObjectives(stats);
        Assert.Equal(2, stats.mCurrentRoundPendingXP);

        // Replacing slot 1 gives it the next objective id, 3, and starts it as not complete.
        logic.AssignObjectiveForSlot(1, stats);
        Assert.Equal(3, stats.mCurrentObjectives[1]);
        Assert.False(stats.mObjectiveComplete[1]);

        logic.ResetRound(stats);
        // ResetRound clears the round value of the score, while the total, read with the true
        // flag, keeps the 2500.
        Assert.Equal(0, logic.GetStat(stats, PlayerStatType.Score));
        Assert.Equal(2500, logic.GetStat(stats, PlayerStatType.Score, true));

        logic.ForceToLevelWithObjectives(stats, 11);
        // At level 11 every objective comes from levels 6 to 11. Past the last level no objectives
        // remain, and each slot holds -1.
        Assert.All(stats.mCurrentObjectives, i => Assert.InRange(logic.GetObjective(i).mLevel, 6, 11));
        logic.ForceToLevelWithObjectives(stats, PlayerStats.MAX_LEVEL);
        Assert.Equal(new[] { -1, -1, -1 }, stats.mCurrentObjectives);
    }

    [Fact]
    public void AbilitiesFillUnlockedSlotsAndUpgrade()
    {
        logic.ForceToLevelWithObjectives(stats, 10);
        // At level 10 slots 0 and 1 take abilities 0 and 2. Slot 2 stays -1 because it is still
        // locked.
        logic.AutoAssignAbility(stats, 0);
        logic.AutoAssignAbility(stats, 1);
        logic.AutoAssignAbility(stats, 2);
        Assert.Equal(new[] { 0, 2, -1 }, stats.mAssignedAbilities);

        // Putting ability 0 in slot 1 removes it from slot 0, so an ability occupies one slot at a
        // time.
        logic.SetAbilityActive(stats, 0, 1, true);
        Assert.Equal(new[] { -1, 0, -1 }, stats.mAssignedAbilities);

        stats.mAssignedAbilities = new[] { 2, 0, -1 };
        // Dropping to level 5 clears the abilities, since that level has no slots for them.
        logic.ForceToLevelWithObjectives(stats, 5);
        Assert.Equal(new[] { -1, -1, -1 }, stats.mAssignedAbilities);

        stats.mAssignedAbilities = new[] { 0, -1, -1 };
        // A level-up from 27 upgrades ability 0 in place to id 3.
        logic.ForceToLevelWithObjectives(stats, 27);
        logic.DoLevelup(stats);
        Assert.Equal(3, stats.mAssignedAbilities[0]);
    }
}

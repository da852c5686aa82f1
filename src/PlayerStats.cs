/*
 * Keeps the game's fixed tables for levels, unlock texts, abilities and objectives. Methods that
 * touch player data take a PlayerCurrentStats passed in, so the component holds no per-player
 * state of its own. Load fills that object from SaveGame, hands out objectives for empty or
 * invalid slots, clears abilities that are no longer allowed and tells the platform; SaveToDisk
 * writes the same keys back. During play UpdateStat adds to round and total stats, and ResetRound
 * clears the round ones. XP moves in steps: EndRoundFixObjectives adds rewards to pending XP,
 * CommitXPAndCheckLevelUp moves pending XP into level progress and reports a level-up, and
 * DoLevelup spends it.
 */
using UnityEngine;
using System;

public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Save keys for the level and the XP counted toward the next one; Load and SaveToDisk use them
    /// alongside keys built from names plus a slot number.
    /// </summary>
    public const string STATNAME_LEVEL            = "PlayerLevel";
    public const string STATNAME_XP_TO_NEXT_LEVEL = "PlayerXPToNextLevel";

    /// <summary>
    /// At this level IsMaxLevel is true: no new objectives are handed out, committed XP is dropped
    /// and DoLevelup does nothing.
    /// </summary>
    public const int MAX_LEVEL             = 50;
    /// <summary>
    /// With 10, an objective of level 6 can be handed out at levels 6 through 15.
    /// </summary>
    public const int OBJECTIVE_LEVEL_SPAN  = 10;   // an objective is handed out for this many levels from its own

    /// <summary>
    /// Indexed by (int)PlayerStatType, so its order has to follow the enum's; {0} receives the
    /// target value.
    /// </summary>
    static readonly string[] OBJECTIVE_DESCR = {
        "Play {0} rounds",              // RoundsPlayed
        "Fly for {0} seconds",          // SecondsPlayed
        "Reach a x{0} multiplier",      // MultiplierReached
        "Score {0} points",             // Score
        "Fly {0} meters",               // Distance
        "Collect {0} tris",             // TrisCollected
    };

    // The slots: slot 0 comes with the magnet, the others with their own items.
    static readonly ItemID[] ABILITY_SLOT_ITEMS = { ItemID.Ability_Magnet, ItemID.Item_AbilitySlot2, ItemID.Item_AbilitySlot3 };

    /// <summary>
    /// IsItemUnlocked scans this table: an item counts as unlocked once the player's level reaches
    /// any entry listing it. Levels without an entry unlock nothing, and level 12 unlocks two
    /// items.
    /// </summary>
    public PlayerLevelDefinition[] mLevelDefs = {
        new PlayerLevelDefinition ( 2,  ItemID.Feature_Multiplier ),
        new PlayerLevelDefinition ( 3,  ItemID.Decal_Stripes ),
        new PlayerLevelDefinition ( 4,  ItemID.Decal_Star ),
        new PlayerLevelDefinition ( 5,  ItemID.Ability_Magnet ),
        new PlayerLevelDefinition ( 6,  ItemID.Decal_Chevron ),
        new PlayerLevelDefinition ( 7,  ItemID.Feature_UserWorldPortals ),
        new PlayerLevelDefinition ( 8,  ItemID.Ability_StartShield ),
        new PlayerLevelDefinition ( 9,  ItemID.Decal_Ring ),
        new PlayerLevelDefinition ( 10, ItemID.Item_AbilitySlot2 ),
        new PlayerLevelDefinition ( 12, ItemID.Feature_BadgeArea2, ItemID.Decal_Bolt ),
        new PlayerLevelDefinition ( 14, ItemID.Feature_ApocalypseMode ),
        new PlayerLevelDefinition ( 16, ItemID.Ability_StartJump ),
        new PlayerLevelDefinition ( 18, ItemID.Decal_Wings ),
        new PlayerLevelDefinition ( 20, ItemID.Item_AbilitySlot3 ),
        new PlayerLevelDefinition ( 23, ItemID.Decal_Sun ),
        new PlayerLevelDefinition ( 25, ItemID.Feature_LabyrinthMode ),
        new PlayerLevelDefinition ( 28, ItemID.Ability_MagnetPlus ),
        new PlayerLevelDefinition ( 31, ItemID.Decal_Comet ),
        new PlayerLevelDefinition ( 35, ItemID.Decal_Triangle ),
        new PlayerLevelDefinition ( 40, ItemID.Decal_Crown ),
        new PlayerLevelDefinition ( 45, ItemID.Decal_Planet ),
        new PlayerLevelDefinition ( 50, ItemID.Decal_Halo ),
    };

    /// <summary>
    /// Display names and texts keyed by ItemID; GetItemUnlock returns the first entry with a
    /// matching ID.
    /// </summary>
    public ItemUnlock[] mItemUnlocks = {
        new ItemUnlock ( ItemID.Feature_Multiplier,       "Multiplier",        "Your point multiplier goes up with every five tris you collect." ),
        new ItemUnlock ( ItemID.Feature_UserWorldPortals, "World Portals",     "Portals to other worlds now appear." ),
        new ItemUnlock ( ItemID.Feature_BadgeArea2,       "Second Wing Decal", "Put a decal on your right wing too." ),
        new ItemUnlock ( ItemID.Feature_ApocalypseMode,   "Apocalypse",        "A new world where the sky falls on you." ),
        new ItemUnlock ( ItemID.Feature_LabyrinthMode,    "Labyrinth",         "A new world of narrow tunnels." ),
        new ItemUnlock ( ItemID.Item_AbilitySlot2,        "Ability Slot 2",    "Fit a second ability to your craft." ),
        new ItemUnlock ( ItemID.Item_AbilitySlot3,        "Ability Slot 3",    "Fit a third ability to your craft." ),
        new ItemUnlock ( ItemID.Ability_Magnet,           "Magnet",            "Pulls nearby tris towards your craft." ),
        new ItemUnlock ( ItemID.Ability_StartShield,      "Starting Shield",   "Start each round with a shield." ),
        new ItemUnlock ( ItemID.Ability_StartJump,        "Starting Jump",     "Start each round with a jump." ),
        new ItemUnlock ( ItemID.Ability_MagnetPlus,       "Strong Magnet",     "Your magnet reaches twice as far." ),
        new ItemUnlock ( ItemID.Decal_Stripes,            "Stripes",           "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Star,               "Star",              "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Chevron,            "Chevron",           "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Ring,               "Ring",              "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Bolt,               "Bolt",              "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Wings,              "Wings",             "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Sun,                "Sun",               "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Comet,              "Comet",             "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Triangle,           "Triangle",          "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Crown,              "Crown",             "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Planet,             "Planet",            "A wing decal." ),
        new ItemUnlock ( ItemID.Decal_Halo,               "Halo",              "A wing decal." ),
    };

    /// <summary>
    /// Each slot in mAssignedAbilities stores an index into this array, and those indexes are
    /// saved, so reordering entries changes what saved slots mean. Strong Magnet names Magnet as
    /// the item it replaces.
    /// </summary>
    public PlayerAbility[] mAbilityDefs = {
        new PlayerAbility ( "Magnet",          "Pulls nearby tris towards your craft.", "mag-ability",    ItemID.Ability_Magnet,      ItemID.Undefined ),
        new PlayerAbility ( "Starting Shield", "Start each round with a shield.",       "shield-ability", ItemID.Ability_StartShield, ItemID.Undefined ),
        new PlayerAbility ( "Starting Jump",   "Start each round with a jump.",         "jump-ability",   ItemID.Ability_StartJump,   ItemID.Undefined ),
        new PlayerAbility ( "Strong Magnet",   "Your magnet reaches twice as far.",     "mag2-ability",   ItemID.Ability_MagnetPlus,  ItemID.Ability_Magnet ),
    };

    /// <summary>
    /// mCurrentObjectives and the save store indexes into this array. Entries come in groups for
    /// levels 1, 6, 11 and so on up to 46. With the ten-level span, a player at level 7 can be
    /// given any objective from the level 1 and level 6 groups, seven in all.
    /// </summary>
    public PlayerObjective[] mObjectives = {
        new PlayerObjective ( 1,  PlayerStatType.RoundsPlayed,      2,       true,  1 ),
        new PlayerObjective ( 1,  PlayerStatType.Score,             2000,    false, 1 ),
        new PlayerObjective ( 1,  PlayerStatType.TrisCollected,     10,      true,  1 ),
        new PlayerObjective ( 1,  PlayerStatType.SecondsPlayed,     30,      false, 1 ),
        new PlayerObjective ( 6,  PlayerStatType.Score,             10000,   false, 2 ),
        new PlayerObjective ( 6,  PlayerStatType.Distance,          3000,    false, 1 ),
        new PlayerObjective ( 6,  PlayerStatType.TrisCollected,     100,     true,  2 ),
        new PlayerObjective ( 11, PlayerStatType.MultiplierReached, 5,       false, 2 ),
        new PlayerObjective ( 11, PlayerStatType.RoundsPlayed,      10,      true,  1 ),
        new PlayerObjective ( 11, PlayerStatType.SecondsPlayed,     90,      false, 2 ),
        new PlayerObjective ( 16, PlayerStatType.Score,             30000,   false, 2 ),
        new PlayerObjective ( 16, PlayerStatType.TrisCollected,     300,     true,  2 ),
        new PlayerObjective ( 16, PlayerStatType.Distance,          20000,   true,  1 ),
        new PlayerObjective ( 21, PlayerStatType.MultiplierReached, 10,      false, 2 ),
        new PlayerObjective ( 21, PlayerStatType.SecondsPlayed,     600,     true,  1 ),
        new PlayerObjective ( 21, PlayerStatType.Score,             250000,  true,  2 ),
        new PlayerObjective ( 26, PlayerStatType.Score,             60000,   false, 3 ),
        new PlayerObjective ( 26, PlayerStatType.Distance,          10000,   false, 2 ),
        new PlayerObjective ( 26, PlayerStatType.TrisCollected,     50,      false, 2 ),
        new PlayerObjective ( 31, PlayerStatType.MultiplierReached, 15,      false, 3 ),
        new PlayerObjective ( 31, PlayerStatType.RoundsPlayed,      25,      true,  2 ),
        new PlayerObjective ( 31, PlayerStatType.SecondsPlayed,     180,     false, 2 ),
        new PlayerObjective ( 36, PlayerStatType.Score,             100000,  false, 3 ),
        new PlayerObjective ( 36, PlayerStatType.TrisCollected,     1000,    true,  2 ),
        new PlayerObjective ( 36, PlayerStatType.Distance,          100000,  true,  2 ),
        new PlayerObjective ( 41, PlayerStatType.MultiplierReached, 20,      false, 3 ),
        new PlayerObjective ( 41, PlayerStatType.TrisCollected,     100,     false, 3 ),
        new PlayerObjective ( 41, PlayerStatType.Score,             1000000, true,  2 ),
        new PlayerObjective ( 46, PlayerStatType.Score,             200000,  false, 3 ),
        new PlayerObjective ( 46, PlayerStatType.Distance,          25000,   false, 3 ),
        new PlayerObjective ( 46, PlayerStatType.SecondsPlayed,     3600,    true,  2 ),
    };

    ////////////////////////////////////////////////////////////////
    // Levels and XP
    ////////////////////////////////////////////////////////////////
    public static int GetMaxLevel()
    {
        return MAX_LEVEL;
    }

    public bool IsMaxLevel ( PlayerCurrentStats stats )
    {
        return stats.Level >= MAX_LEVEL;
    }

    public int XPRequiredForLevel ( int level )
    {
        // Integer division adds one XP every ten levels: level 2 needs 3, level 10 needs 4, level
        // 25 needs 5 and level 50 needs 8.
        return 3 + level / 10;
    }

    // index 0 is the level definition of level 2
    public PlayerLevelDefinition GetLevelDef ( PlayerCurrentStats stats, int index )
    {
        // Index 0 maps to level 2. A level missing from mLevelDefs gets a fresh definition with an
        // empty unlock list; for example, index 9 asks for level 11, which has no entry.
        int level = index + 2;
        foreach ( PlayerLevelDefinition def in mLevelDefs )
        {
            if ( def.mLevel == level )
            {
                return def;
            }
        }
        return new PlayerLevelDefinition ( level );
    }

    public bool CommitXPAndCheckLevelUp ( PlayerCurrentStats stats, int xp )
    {
        // Only XP already pending can be committed: asking for 5 with 2 pending commits 2 and
        // leaves 0 pending.
        xp = Mathf.Min ( xp, stats.mCurrentRoundPendingXP );
        stats.mCurrentRoundPendingXP -= xp;

        // At max level the pending XP is still consumed above but never added to progress.
        if ( IsMaxLevel ( stats ) )
        {
            return false;
        }

        stats.mXpTowardsNextLevel += xp;
        // Reports whether progress reaches the next level's requirement but leaves the level
        // unchanged, for DoLevelup to advance. Example: at level 9 with 3 XP, committing 1 gives
        // 4, which meets the 4 needed for level 10.
        return stats.mXpTowardsNextLevel >= XPRequiredForLevel ( stats.Level + 1 );
    }

    public void DoLevelup ( PlayerCurrentStats stats )
    {
        if ( IsMaxLevel ( stats ) )
        {
            return;
        }

        // Leftover XP carries over: level 4 with 5 XP pays the 3 needed for level 5 and keeps 2.
        // Max keeps progress from going below zero when called short.
        stats.mXpTowardsNextLevel = Mathf.Max ( 0, stats.mXpTowardsNextLevel - XPRequiredForLevel ( stats.Level + 1 ) );
        stats.Level++;
        // Runs after the level changes so newly unlocked upgrades replace what they upgrade; for
        // example, Magnet becomes Strong Magnet on reaching level 28.
        FixAbilities ( stats );

        Debug.Log ( "Level up! Now level " + stats.Level );
    }

    public void ForceLevelUp ( PlayerCurrentStats stats )
    {
        // Grants exactly the XP needed, so DoLevelup leaves progress at 0; the result is saved
        // without pushing to the platform.
        stats.mXpTowardsNextLevel = XPRequiredForLevel ( stats.Level + 1 );
        DoLevelup ( stats );
        SaveToDisk ( stats, false );
    }

    public void ForceToLevelWithObjectives ( PlayerCurrentStats stats, int level )
    {
        // The requested level is clamped into 1..50, and XP progress and pending XP restart from
        // zero.
        stats.Level                  = Mathf.Clamp ( level, 1, MAX_LEVEL );
        stats.mXpTowardsNextLevel    = 0;
        stats.mCurrentRoundPendingXP = 0;

        // Every slot is emptied before any is refilled, so AssignObjectiveForSlot doesn't skip
        // objectives still held by old slots. Each search then starts at index 0.
        for (int i=0;i<3;++i)
        {
            stats.mCurrentObjectives[i] = -1;
        }
        for (int i=0;i<3;++i)
        {
            AssignObjectiveForSlot ( i, stats );
        }

        // Decals stored as ItemID numbers are dropped when the new level doesn't unlock them.
        if ( stats.leftDecal >= 0 && !IsDecalUnlocked ( stats, (ItemID)stats.leftDecal ) )
        {
            stats.leftDecal = -1;
        }
        if ( stats.rightDecal >= 0 && !IsDecalUnlocked ( stats, (ItemID)stats.rightDecal ) )
        {
            stats.rightDecal = -1;
        }
        // Abilities are re-checked against the new level, clearing locked slots and locked
        // abilities.
        FixAbilities ( stats );

        SaveToDisk ( stats, false );
    }

    public void ResetAllStats ( PlayerCurrentStats stats )
    {
        // Wipes round and all-time stats, abilities and decals; ForceToLevelWithObjectives then
        // sets level 1, hands out fresh objectives and saves.
        Array.Clear ( stats.mTotalStats, 0, stats.mTotalStats.Length );
        Array.Clear ( stats.mRoundStats, 0, stats.mRoundStats.Length );
        for (int i=0;i<3;++i)
        {
            stats.mAssignedAbilities[i] = -1;
        }
        stats.leftDecal  = -1;
        stats.rightDecal = -1;

        ForceToLevelWithObjectives ( stats, 1 );
    }

    ////////////////////////////////////////////////////////////////
    // Objectives
    ////////////////////////////////////////////////////////////////
    public int[] GetCurrentObjectives ( PlayerCurrentStats stats )
    {
        return stats.mCurrentObjectives;
    }

    public PlayerObjective GetObjective ( int objIndex )
    {
        // Out-of-range indexes, including the -1 of an empty slot, give null.
        if ( objIndex < 0 || objIndex >= mObjectives.Length )
        {
            return null;
        }
        return mObjectives[objIndex];
    }

    public static string GetObjectiveTypeDescr ( PlayerObjective o )
    {
        // The text is the type's phrase plus a suffix telling a running total from a single run.
        // For example, the level 1 Score objective of 2000 reads "Score 2,000 points in one run"
        // with an English culture's separators.
        return string.Format ( OBJECTIVE_DESCR[(int)o.mType], o.mValue.ToString ( "n0" ) ) + ( o.mIsCounterValue ? " in total" : " in one run" );
    }

    // Counters count from the value the stat had when the objective was handed out; the others count this round.
    long ObjectiveCurrentValue ( PlayerCurrentStats stats, PlayerObjective o )
    {
        // ResetRound zeroes the start value of round objectives, so their progress equals this
        // round's stat.
        return o.mIsCounterValue ? stats.mTotalStats[(int)o.mType] : stats.mRoundStats[(int)o.mType];
    }

    public void GetObjectiveProgress ( PlayerCurrentStats stats, PlayerObjective o, int objIndex, int slot, out int progress, out bool complete )
    {
        // Progress is the growth since the start value, capped at the target and floored at zero.
        // Example: a running-total objective of 10 tris with start 50 and total 57 gives progress
        // 7, not yet complete. A slot already flagged complete also reports complete.
        long value = Math.Min ( ObjectiveCurrentValue ( stats, o ) - stats.mObjectiveStartValues[slot], o.mValue );
        progress   = (int)Math.Max ( 0, value );
        complete   = stats.mObjectiveComplete[slot] || value >= o.mValue;
    }

    public bool ObjectiveIsComplete ( PlayerCurrentStats stats, int objIndex )
    {
        // Finds which slot holds the objective; one held by no slot, or an invalid index, counts
        // as not complete.
        int slot            = Array.IndexOf ( stats.mCurrentObjectives, objIndex );
        PlayerObjective o   = GetObjective ( objIndex );
        if ( slot < 0 || o == null )
        {
            return false;
        }

        int progress;
        bool complete;
        GetObjectiveProgress ( stats, o, objIndex, slot, out progress, out complete );
        return complete;
    }

    // Hands the slot the next objective of the player's level that no other slot holds.
    public void AssignObjectiveForSlot ( int slot, PlayerCurrentStats stats )
    {
        // The slot's flag and start value are reset first, and the old index is kept so the search
        // below begins just after it and moves through the list in turn.
        int previous                        = stats.mCurrentObjectives[slot];
        stats.mCurrentObjectives[slot]      = -1;
        stats.mObjectiveComplete[slot]      = false;
        stats.mObjectiveStartValues[slot]   = 0;

        // At max level the slot is left empty.
        if ( IsMaxLevel ( stats ) )
        {
            return;
        }

        for (int n=1;n<=mObjectives.Length;++n)
        {
            // n runs from 1 to Length, so the old index is tried last and the modulo wraps around.
            // With 31 objectives, a previous index of 30 makes the first try index 0; a previous
            // index of -1 also starts at 0.
            int idx = ( previous + n ) % mObjectives.Length;
            PlayerObjective o = mObjectives[idx];

            // An objective is accepted only if the player's level lies in its ten-level window and
            // no slot already holds it; if none fits, the slot stays -1.
            if ( o.mLevel <= stats.Level && stats.Level < o.mLevel + OBJECTIVE_LEVEL_SPAN && Array.IndexOf ( stats.mCurrentObjectives, idx ) < 0 )
            {
                stats.mCurrentObjectives[slot]    = idx;
                // The stat's current value becomes the baseline, so only later gains count.
                stats.mObjectiveStartValues[slot] = ObjectiveCurrentValue ( stats, o );
                return;
            }
        }
    }

    public void EndRoundFixObjectives ( PlayerCurrentStats stats )
    {
        if ( IsMaxLevel ( stats ) )
        {
            return;
        }

        // Each slot whose objective is complete is flagged and adds its XP reward to pending XP;
        // empty slots fail ObjectiveIsComplete and add nothing.
        for (int i=0;i<3;++i)
        {
            int objIndex = stats.mCurrentObjectives[i];
            if ( ObjectiveIsComplete ( stats, objIndex ) )
            {
                stats.mObjectiveComplete[i]    = true;
                stats.mCurrentRoundPendingXP  += GetObjective ( objIndex ).mXPReward;
            }
        }
    }

    /// <summary>
    /// Flags at most one slot per call, the first holding an objective not yet complete, and adds
    /// no XP.
    /// </summary>
    public void ForceObjectiveFinish ( PlayerCurrentStats stats )
    {
        for (int i=0;i<3;++i)
        {
            if ( stats.mCurrentObjectives[i] >= 0 && !stats.mObjectiveComplete[i] )
            {
                stats.mObjectiveComplete[i] = true;
                return;
            }
        }
    }

    ////////////////////////////////////////////////////////////////
    // Items and abilities
    ////////////////////////////////////////////////////////////////
    public ItemUnlock GetItemUnlock ( ItemID item )
    {
        // Linear search; an item with no entry gives null.
        foreach ( ItemUnlock unlock in mItemUnlocks )
        {
            if ( unlock.mItemID == item )
            {
                return unlock;
            }
        }
        return null;
    }

    public bool IsItemUnlocked ( PlayerCurrentStats stats, ItemID item )
    {
        // Undefined counts as unlocked at every level.
        if ( item == ItemID.Undefined )
        {
            return true;
        }

        // An item not listed in any level definition never unlocks.
        foreach ( PlayerLevelDefinition def in mLevelDefs )
        {
            if ( def.mLevel <= stats.Level && Array.IndexOf ( def.mUnlocks, item ) >= 0 )
            {
                return true;
            }
        }
        return false;
    }

    public bool IsDecalUnlocked ( PlayerCurrentStats stats, ItemID item )
    {
        return IsItemUnlocked ( stats, item );
    }

    public int UnlockedAbilities ( PlayerCurrentStats stats )
    {
        int count = 0;
        // Counts unlocked slots: slot 0 comes with Magnet at level 5, slot 1 at level 10 and slot
        // 2 at level 20. For example, level 12 gives 2 and levels below 5 give 0.
        foreach ( ItemID item in ABILITY_SLOT_ITEMS )
        {
            if ( IsItemUnlocked ( stats, item ) )
            {
                count++;
            }
        }
        return count;
    }

    // index of the unlocked ability that upgrades this one, or -1
    public int GetReplacementAbilityIdx ( PlayerAbility ability, PlayerCurrentStats stats )
    {
        // Returns the first unlocked ability whose ReplaceItem is this ability's item; for Magnet
        // at level 28 or above, that is index 3, Strong Magnet.
        for (int i=0;i<mAbilityDefs.Length;++i)
        {
            if ( mAbilityDefs[i].ReplaceItem == ability.Item && IsItemUnlocked ( stats, mAbilityDefs[i].Item ) )
            {
                return i;
            }
        }
        return -1;
    }

    public void SetAbilityActive ( PlayerCurrentStats stats, int abilityIdx, int slot, bool active )
    {
        if ( active )
        {
            // Activating first removes the ability from every slot, so it never sits in two slots,
            // then overwrites whatever the target slot held.
            for (int i=0;i<3;++i)
            {
                if ( stats.mAssignedAbilities[i] == abilityIdx )
                {
                    stats.mAssignedAbilities[i] = -1;
                }
            }
            stats.mAssignedAbilities[slot] = abilityIdx;
        }
        else if ( stats.mAssignedAbilities[slot] == abilityIdx )
        {
            // Deactivating clears the slot only if it holds this very ability.
            stats.mAssignedAbilities[slot] = -1;
        }
    }

    // first free unlocked slot; with all of them taken, the last unlocked one
    public void AutoAssignAbility ( PlayerCurrentStats stats, int abilityIdx )
    {
        // Example: at level 12 two slots are unlocked. With slots {0, -1, -1} the ability goes to
        // slot 1, and with both slots full it replaces the ability in slot 1. With no unlocked
        // slot nothing happens.
        int unlocked = UnlockedAbilities ( stats );
        for (int i=0;i<unlocked;++i)
        {
            if ( stats.mAssignedAbilities[i] < 0 )
            {
                SetAbilityActive ( stats, abilityIdx, i, true );
                return;
            }
        }
        if ( unlocked > 0 )
        {
            SetAbilityActive ( stats, abilityIdx, unlocked - 1, true );
        }
    }

    // Empties slots that are locked or hold a locked ability, and puts unlocked upgrades in place of what they replace.
    void FixAbilities ( PlayerCurrentStats stats )
    {
        int unlocked = UnlockedAbilities ( stats );
        for (int i=0;i<3;++i)
        {
            int idx = stats.mAssignedAbilities[i];
            // A slot is emptied if its index lies past mAbilityDefs, or if it holds an ability
            // while the slot isn't unlocked yet or the ability's item is locked; empty slots (-1)
            // pass through.
            if ( idx >= mAbilityDefs.Length || ( idx >= 0 && ( i >= unlocked || !IsItemUnlocked ( stats, mAbilityDefs[idx].Item ) ) ) )
            {
                stats.mAssignedAbilities[i] = -1;
            }
            else if ( idx >= 0 && GetReplacementAbilityIdx ( mAbilityDefs[idx], stats ) >= 0 )
            {
                // Swaps in the upgrade; for example, Magnet's index 0 becomes Strong Magnet's 3
                // once level 28 is reached.
                stats.mAssignedAbilities[i] = GetReplacementAbilityIdx ( mAbilityDefs[idx], stats );
            }
        }
    }

    ////////////////////////////////////////////////////////////////
    // Stats
    ////////////////////////////////////////////////////////////////
    public void ResetRound ( PlayerCurrentStats stats )
    {
        // Round stats start again at zero. Round objectives get a start value of 0 to match, while
        // running-total objectives keep their all-time baseline.
        Array.Clear ( stats.mRoundStats, 0, stats.mRoundStats.Length );

        for (int i=0;i<3;++i)
        {
            PlayerObjective o = GetObjective ( stats.mCurrentObjectives[i] );
            if ( o != null && !o.mIsCounterValue )
            {
                stats.mObjectiveStartValues[i] = 0;
            }
        }
    }

    public void UpdateStat ( PlayerCurrentStats stats, PlayerStatType type, int amount )
    {
        int i = (int)type;
        if ( type == PlayerStatType.MultiplierReached )
        {
            // MultiplierReached stores the highest value seen in both arrays rather than a sum:
            // reaching x4 and then x3 leaves 4.
            stats.mRoundStats[i] = Math.Max ( stats.mRoundStats[i], amount );
            stats.mTotalStats[i] = Math.Max ( stats.mTotalStats[i], amount );
        }
        else
        {
            // Other stats add up; Player adds the round's score, distance and tris once, in
            // EndRound.
            stats.mRoundStats[i] += amount;
            stats.mTotalStats[i] += amount;
        }
    }

    public long GetStat ( PlayerCurrentStats stats, PlayerStatType type, bool allTime = false )
    {
        return allTime ? stats.mTotalStats[(int)type] : stats.mRoundStats[(int)type];
    }

    // pushes the saved value of a stat to the platform
    public void SetStat ( PlayerStatType type, bool unlockAchievement )
    {
        // Reads the saved all-time value under the enum name, the key SaveToDisk writes, and caps
        // it at int.MaxValue before the cast so large totals don't wrap.
        long value = SaveGame.GetLong ( type.ToString(), 0 );
        Platform.SetStat ( type.ToString(), (int)Math.Min ( value, int.MaxValue ), unlockAchievement );
    }

    ////////////////////////////////////////////////////////////////
    // Saving
    ////////////////////////////////////////////////////////////////
    public void InitializeStats ( PlayerCurrentStats stats )
    {
        Load ( stats );
    }

    public void Load ( PlayerCurrentStats stats )
    {
        // A missing level key gives 1, and any stored level is clamped into 1..50.
        stats.Level                 = Mathf.Clamp ( SaveGame.GetInt ( STATNAME_LEVEL, 1 ), 1, MAX_LEVEL );
        stats.mXpTowardsNextLevel   = SaveGame.GetInt ( STATNAME_XP_TO_NEXT_LEVEL, 0 );
        stats.leftDecal             = SaveGame.GetInt ( "LeftDecal", -1 );
        stats.rightDecal            = SaveGame.GetInt ( "RightDecal", -1 );

        foreach ( PlayerStatType type in Enum.GetValues ( typeof ( PlayerStatType ) ) )
        {
            // Only all-time totals are loaded; round stats keep whatever they held.
            stats.mTotalStats[(int)type] = SaveGame.GetLong ( type.ToString(), 0 );
        }

        for (int i=0;i<3;++i)
        {
            stats.mAssignedAbilities[i]     = SaveGame.GetInt ( "Ability" + i, -1 );
            stats.mCurrentObjectives[i]     = SaveGame.GetInt ( "Objective" + i, -1 );
            stats.mObjectiveStartValues[i]  = SaveGame.GetLong ( "ObjectiveStart" + i, 0 );
            // Completion flags aren't saved, so every slot reloads as not complete.
            stats.mObjectiveComplete[i]     = false;
        }
        // A second pass runs after all three slots are loaded, so a slot refilled here can't be
        // given an objective that another loaded slot already holds.
        for (int i=0;i<3;++i)
        {
            if ( GetObjective ( stats.mCurrentObjectives[i] ) == null )
            {
                AssignObjectiveForSlot ( i, stats );
            }
        }
        // Drops abilities the loaded level doesn't allow and applies upgrades.
        FixAbilities ( stats );

        // The platform sees the stats only after objectives and abilities are settled.
        Platform.StatsPostLoad ( stats );
    }

    // Writes the stats into the save; pushStats also hands them to the platform's stats and achievements.
    public void SaveToDisk ( PlayerCurrentStats stats, bool pushStats )
    {
        // Writes the same keys Load reads; round stats and completion flags are not written.
        SaveGame.SetInt ( STATNAME_LEVEL, stats.Level );
        SaveGame.SetInt ( STATNAME_XP_TO_NEXT_LEVEL, stats.mXpTowardsNextLevel );
        SaveGame.SetInt ( "LeftDecal", stats.leftDecal );
        SaveGame.SetInt ( "RightDecal", stats.rightDecal );

        foreach ( PlayerStatType type in Enum.GetValues ( typeof ( PlayerStatType ) ) )
        {
            SaveGame.SetLong ( type.ToString(), stats.mTotalStats[(int)type] );
        }

        for (int i=0;i<3;++i)
        {
            SaveGame.SetInt ( "Ability" + i, stats.mAssignedAbilities[i] );
            SaveGame.SetInt ( "Objective" + i, stats.mCurrentObjectives[i] );
            SaveGame.SetLong ( "ObjectiveStart" + i, stats.mObjectiveStartValues[i] );
        }

        SaveGame.Save ( false, false, false );

        // With pushStats set, the platform gets the same StatsPostLoad call that Load makes.
        if ( pushStats )
        {
            Platform.StatsPostLoad ( stats );
        }
    }
}

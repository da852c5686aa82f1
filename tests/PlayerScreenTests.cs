/*
 * Tests the ship configuration screen opened from the game-over screen: assigning abilities,
 * choosing wing decals, and moving between pages with buttons, drags and arrow keys. Both tests
 * first raise the level to 12 with the options' level-up keys, play the first world until the
 * round ends, and then click ConfigureShipBtn. The assertions read the screen's objects together
 * with the player stats and saved values that the screen writes.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerScreenTests
{
    // Level 12 through the options' level-up keys, then a round to its game-over screen and
    // the configure-ship button.
    static GameState StartAtThePlayerScreen()
    {
        GameState game = Game.Start();
        Game.Run("click optionsButton", "key L+U 0.2", "type InputBox 12", "click OkButton", "wait 0.5",
                 "click OkButton", "wait 0.5", "click BackBtn", "wait 0.5", "click worldsButton", "click buttonList/0");
        // Polls one second at a time, for at most 300 seconds, until the round has reached game
        // over. If it never does, the later clicks fail instead of hanging.
        for (int i = 0; i < 300 && game.mCurrentState != CurrentGameState.GS_GameOver; i++)
        {
            Game.Run("wait 1");
        }
        Game.Run("wait 8", "click ConfigureShipBtn", "wait 1");
        return game;
    }

    static NGUIScreen_Player Screen()
    {
        return NGUIManager.Instance().screen_Player;
    }

    [Fact]
    public void ConfigureShipAssignsAbilitiesAndWingDecals()
    {
        GameState game = StartAtThePlayerScreen();
        Assert.True(Screen().gameObject.activeSelf);
        Assert.Contains("name: Starting Shield", Game.Show());
        // The shield's ability index is looked up by item id, so the test does not depend on where
        // it sits in mAbilityDefs.
        int shield = Array.FindIndex(game.mStatsLogic.mAbilityDefs, a => a.Item == ItemID.Ability_StartShield);
        Assert.DoesNotContain(shield, game.mStats.mAssignedAbilities);

        // The second entry in the abilities list is the shield. Clicking it assigns the shield and
        // lights its overlay.
        Game.Run("click AbilitiesList/1");
        Assert.Contains(shield, game.mStats.mAssignedAbilities);
        Assert.True(Screen().abilitiesList.transform.Find("1/overlay").gameObject.activeSelf);

        // Left badge 0 is the stripes decal and right badge 1 is the star. Leaving the screen
        // saves the left decal under LeftDecal.
        Game.Run("click NextBtn", "click BadgesLeft/BadgeList/0", "click BadgesRight/BadgeList/1");
        Assert.Equal((int)ItemID.Decal_Stripes, game.mStats.leftDecal);
        Assert.Equal((int)ItemID.Decal_Star, game.mStats.rightDecal);
        Assert.True(Screen().badgesLeftScreen.availableBadgeList.transform.Find("0/overlay").gameObject.activeSelf);

        Game.Run("click BackBtn");
        Assert.False(Screen().gameObject.activeSelf);
        Assert.Equal(NGUIManager.Instance().screen_GameOver, NGUIManager.TopMostScreen());
        Assert.Equal((int)ItemID.Decal_Stripes, SaveGame.GetInt("LeftDecal", -1));
    }

    [Fact]
    public void PagesTurnByButtonsLongDragsAndTheStickAndStopAtTheEnds()
    {
        StartAtThePlayerScreen();
        // The first page has no Prev button.
        Assert.False(Screen().btn_Prev.activeSelf);

        Game.Run("click NextBtn");
        Assert.True(Screen().btn_Prev.activeSelf);
        Game.Run("drag -100", "wait 1");
        // A 100-unit drag turns to the badges page. pageParent sits at the negated page position,
        // so that page is the one in view.
        Assert.Equal(-Screen().badgesLeftScreen.transform.localPosition, Screen().pageParent.transform.localPosition);
        // A further drag and a right-arrow press reach the last page, the stats page, where Next
        // is hidden.
        Game.Run("drag -300", "key RightArrow 0.2", "wait 1");
        Assert.False(Screen().btn_Next.activeSelf);
        Assert.Equal(-Screen().statsScreen.transform.localPosition, Screen().pageParent.transform.localPosition);
        Assert.Contains("name: TrisCollected", Game.Show());

        // Extra moves past the last page are ignored, and enough moves back reach the first page,
        // where Prev is hidden and Next shows.
        Game.Run("key RightArrow 0.2", "drag 300", "key LeftArrow 0.2", "click PrevBtn", "click PrevBtn");
        Assert.False(Screen().btn_Prev.activeSelf);
        Assert.True(Screen().btn_Next.activeSelf);
    }
}

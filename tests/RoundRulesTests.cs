/*
 * Tests the round rules: the multiplier combo pips on the HUD, how user-world portals decide
 * whether to appear and unlock, VR control modes, a world whose sun does not set, stage advance at
 * the end of a region, and the starting abilities with jump and shield pickups. Portals are built
 * by hand with only the objects, trigger and settings the component reads, and then
 * OnSpawnedInWorld is called on them. The other tests drive a live round started through
 * RoundTests.Play or the worlds screen.
 */
using UnityEngine;
using Xunit;

public class RoundRulesTests
{
    [Fact]
    public void ComboPipsFillWrapAfterTheFilledSequenceAndReset()
    {
        RoundTests.Play();
        Game.Run("key RightArrow 0.4");
        NGUIScreen_GameHud hud = NGUIManager.Instance().gameHUD;
        // The count is reset first, so tris collected while flying in do not change which pips
        // light.
        hud.ResetTriComboCount();

        for (int i = 0; i < 4; i++)
        {
            hud.AddTriComboPip();
        }
        Game.Run("wait 0.1");
        // Four adds light pips 0 to 3 and leave pip 4 dark.
        Assert.True(RoundTests.PipLit(3));
        Assert.False(RoundTests.PipLit(4));

        // The fifth add fills the row and the sixth wraps. Pip 0 is still dark at 0.2 s while the
        // filled row shows, and by 1.2 s only pip 0 is lit again.
        hud.AddTriComboPip();
        hud.AddTriComboPip();
        Game.Run("wait 0.2");
        Assert.False(RoundTests.PipLit(0));
        Game.Run("wait 1");
        Assert.True(RoundTests.PipLit(0));
        Assert.False(RoundTests.PipLit(1));
        Assert.False(RoundTests.PipLit(4));

        // ResetHud clears the pips, so the next add lights pip 0 again.
        hud.ResetHud();
        Assert.False(RoundTests.PipLit(0));
        hud.AddTriComboPip();
        Game.Run("wait 0.1");
        Assert.True(RoundTests.PipLit(0));
        Assert.False(RoundTests.PipLit(1));
    }

    static UserWorldPortal Portal(int minStage, float spacing)
    {
        // The portal gets an 8-unit trigger and a spawn chance of 1, so only the stage and spacing
        // rules can hide it.
        UserWorldPortal portal = new GameObject("TestPortal").AddComponent<UserWorldPortal>();
        portal.portalObject = new GameObject("PortalObject");
        portal.portalCore = new GameObject("PortalCore");
        BoxCollider trigger = portal.gameObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(8, 8, 8);
        portal.portalCollider = trigger;
        portal.spawnChance = 1f;
        portal.mMinStage = minStage;
        portal.minDistanceBetweenPortals = spacing;
        portal.OnSpawnedInWorld();
        return portal;
    }

    [Fact]
    public void PortalsKeepTheirSpacingStageAndLock()
    {
        GameState game = RoundTests.Play();

        // A minimum stage above the round's first stage hides the portal, and so does a spacing of
        // 1000.
        Assert.False(Portal(1, 0f).portalObject.activeSelf);
        Assert.False(Portal(0, 1000f).portalObject.activeSelf);
        // At level 2 a portal with spacing 100 shows but stays locked: its collider is off and its
        // core is hidden. The next one is hidden because it is too close to this one.
        UserWorldPortal locked = Portal(0, 100f);
        Assert.True(locked.portalObject.activeSelf);
        Assert.False(locked.portalCollider.enabled);
        Assert.False(locked.portalCore.activeSelf);
        Assert.False(Portal(0, 100f).portalObject.activeSelf);

        // Level 7 unlocks portals, and 1.1 s of flight puts enough distance behind the last one
        // for a new portal to show open.
        game.mStats.Level = 7;
        Game.Run("wait 1.1");
        UserWorldPortal open = Portal(0, 100f);
        Assert.True(open.portalObject.activeSelf);
        Assert.True(open.portalCollider.enabled);
        Assert.True(open.portalCore.activeSelf);

        // Once a portal has been entered this round, no further portals show.
        game.roundStats.enteredPortal = true;
        Game.Run("wait 1.1");
        Assert.False(Portal(0, 100f).portalObject.activeSelf);

        game.roundStats.enteredPortal = false;
        // Moving the open portal 30 units along +x puts it where the craft flies through it, which
        // switches to a portal world.
        open.transform.position = game.mPlayer.transform.position + Vector3.right * 30;
        Game.Run("wait 1.5");
        Assert.True(game.inPortalWorld);
    }

    [Fact]
    public void VRControlModesCycleAndAreKept()
    {
        Game.Start();
        VRControls.ToggleControls();
        VRControls.ToggleControls();
        // Two toggles give Head look and a third wraps to Default. A stored mode of 2 loads back
        // as Head look.
        Assert.Equal("Head look", VRControls.GetControlModeDesc());
        VRControls.ToggleControls();
        Assert.Equal("Default", VRControls.GetControlModeDesc());

        SaveGame.SetInt("VRControlMode", 2);
        VRControls.LoadControlMode();
        Assert.Equal("Head look", VRControls.GetControlModeDesc());
    }

    [Fact]
    public void SunrisesSunDoesNotSet()
    {
        GameState game = Game.Start();
        // Three clicks of NextWorldBtn reach the Zen world. Its sun does not set even with the
        // sunset 0.1 s away.
        Game.Run("click worldsButton", "click NextWorldBtn", "click NextWorldBtn", "click NextWorldBtn", "click buttonList/0", "wait 0.5");
        game.sunPivot.secondsToSunset = 0.1f;
        Game.Run("wait 0.5");

        Assert.Equal("Zen", game.currentMasterWorldInfo.localFile.name);
        Assert.False(game.sunPivot.SunIsSet());
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
    }

    [Fact]
    public void ARegionClearedAdvancesTheStage()
    {
        GameState game = RoundTests.Play();
        // Shortening the region to 300 lets the craft clear it within 1.5 s, which advances the
        // stage to 1 and shows "Region 2".
        WorldSpawnManager.REGION_LENGTH = 300;
        Game.Run("wait 1.5");

        Assert.Equal(1, game.mPlayer.Stage());
        Assert.Equal("Region 2", NGUIManager.Instance().gameHUD.messageLabel.text);
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
    }

    [Fact]
    public void StartAbilitiesJumpsAndShieldsGetPastBuildingsAndTrisRaiseTheMultiplier()
    {
        GameState game = Game.Start("--android");
        game.FixedSeed = 2;
        game.mStats.Level = 16;
        // Slot 2 has no ability, so its HUD holder is hidden, while slot 0 shows the jump icon.
        game.mStats.mAssignedAbilities = new int[] { 2, 1, -1 };
        Game.Run("click worldsButton", "click buttonList/0", "wait 2");
        NGUIScreen_GameHud hud = NGUIManager.Instance().gameHUD;
        Assert.Equal("jump-ability", hud.abilitySlots[0].icon.spriteName);
        Assert.False(hud.abilitySlots[2].holder.activeSelf);
        Assert.Equal("1/3", hud.pickupSlots[1].counterLabel.text);

        Game.Run("wait 1.8");
        // Tris collected in the first 3.8 s raise the multiplier to 2, and the craft holds 2 jump
        // pickups.
        Assert.Equal(2, game.roundStats.multiplier);
        Assert.Equal(2, game.mPlayer.NumJumpPowerups);

        // A jump carries the craft past the buildings beyond x 500 and uses one jump pickup.
        Game.Run("click JumpButton", "wait 1.5");
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
        Assert.True(game.mPlayer.transform.position.x > 500);
        Assert.Equal(1, game.mPlayer.NumJumpPowerups);

        long score = game.mPlayer.Score();
        Game.Run("wait 5");
        Assert.Equal(CurrentGameState.GS_Playing, game.mCurrentState);
        Assert.Equal("0/3", hud.pickupSlots[1].counterLabel.text);
        Assert.True(game.mPlayer.Score() >= score + 2 * 480);
    }
}

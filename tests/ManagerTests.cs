/*
 * Drives the UI manager's screen stack and its selection memory through scripted clicks and direct
 * calls, starting from a fresh Game.Start each time. The tests open screens or a dialog on top of
 * the launch screen, close them again, and check which screen is topmost and what UICamera has
 * selected. Selection is checked in two ways: through dialog activation, which clears it and later
 * restores it, and through explicit push and pop calls on the selection stack.
 */
using UnityEngine;
using Xunit;

public class ManagerTests
{
    [Fact]
    public void ScreensStackAndTheSelectionComesBackWhenTheTopCloses()
    {
        Game.Start();
        NGUIManager manager = NGUIManager.Instance();
        Assert.Equal(manager.screen_Launch, NGUIManager.TopMostScreen());
        Assert.Equal(manager.screen_Launch.worldsButton, UICamera.selectedObject);

        // The options button is selected before the click, so when the options screen closes, the
        // launch screen gives focus back to this button instead of its default worldsButton.
        NGUIManager.SetSelectedObject(manager.screen_Launch.optionsButton);
        Game.Run("click optionsButton");
        Assert.Equal(manager.screen_Options, NGUIManager.TopMostScreen());
        Assert.Equal(manager.screen_Options.musicVolume.gameObject, UICamera.selectedObject);

        manager.Dialog("Title", "Message", DialogType.OK_CANCEL);
        Assert.Equal(manager.dialogScreen, NGUIManager.TopMostScreen());
        Assert.Equal(manager.dialogScreen.okButton, UICamera.selectedObject);

        // Cancel closes the dialog and gives focus back to the options screen's music slider,
        // which was selected before the dialog opened.
        Game.Run("click CancelButton");
        Assert.Equal(manager.screen_Options, NGUIManager.TopMostScreen());
        Assert.Equal(manager.screen_Options.musicVolume.gameObject, UICamera.selectedObject);

        Game.Run("wait 0.5", "click BackBtn");
        Assert.Equal(manager.screen_Launch, NGUIManager.TopMostScreen());
        Assert.Equal(manager.screen_Launch.optionsButton, UICamera.selectedObject);
    }

    [Fact]
    public void ForceGotoRootLaunchScreenClosesEveryScreenAbove()
    {
        Game.Start();
        NGUIManager manager = NGUIManager.Instance();
        Game.Run("click optionsButton");
        manager.Dialog("Title", "Message", DialogType.OK);

        manager.ForceGotoRootLaunchScreen();
        Assert.Equal(manager.screen_Launch, NGUIManager.TopMostScreen());
        Assert.False(manager.screen_Options.gameObject.activeSelf);
        Assert.False(manager.dialogScreen.gameObject.activeSelf);
        Assert.Equal(manager.screen_Launch.worldsButton, UICamera.selectedObject);
    }

    [Fact]
    public void SelectionStackSkipsClosedEntriesAndFallsBackToTheTopScreen()
    {
        Game.Start();
        NGUIManager manager = NGUIManager.Instance();
        GameObject options = manager.screen_Launch.optionsButton;

        NGUIManager.SetSelectedObject(options);
        // Activating the standard dialog clears the selection after a frame. Deactivating it
        // brings back the object that was selected before.
        NGUIManager.ActivateStandardUIDialog();
        Game.Run("wait 0.1");
        Assert.Null(UICamera.selectedObject);
        NGUIManager.DeactivateStandardUIDialog();
        Assert.Equal(options, UICamera.selectedObject);

        NGUIManager.SetSelectedObject(manager.screen_Launch.worldsButton);
        NGUIManager.PushSelectedObject();
        NGUIManager.SetSelectedObject(manager.dialogScreen.okButton);
        NGUIManager.PushSelectedObject();
        // okButton is on top of the stack, but its dialog screen is closed, so the pop passes over
        // it and restores worldsButton.
        NGUIManager.PopSelectedObject();
        Assert.Equal(manager.screen_Launch.worldsButton, UICamera.selectedObject);

        // The second pop lands on the options button that was selected at the start of the test.
        NGUIManager.PopSelectedObject();
        Assert.Equal(options, UICamera.selectedObject);
    }
}

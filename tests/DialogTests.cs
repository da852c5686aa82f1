/*
 * Checks the game's dialogs and screens end to end. Each test starts a fresh game with Game.Start,
 * opens a dialog through NGUIManager, drives it with the text commands of Game.Run (click, type,
 * key, wait) and reads the outcome in two ways: from the text dump that Game.Show gives of the
 * visible screen, and from locals that the dialog's callbacks write to. Those locals show which
 * callback ran and with what value.
 */
using UnityEngine;
using Xunit;

public class DialogTests
{
    /// <summary>
    /// Each row gives the label expected on OkButton, CancelButton and NoButton for one dialog
    /// type, and null means that button must not be shown at all.
    /// </summary>
    [Theory]
    [InlineData(DialogType.OK, "OK", null, null)]
    [InlineData(DialogType.OK_CANCEL, "OK", "CANCEL", null)]
    [InlineData(DialogType.CANCEL, null, "CANCEL", null)]
    [InlineData(DialogType.YES_NO, "YES", null, "NO")]
    [InlineData(DialogType.YES_NO_CANCEL, "YES", "CANCEL", "NO")]
    [InlineData(DialogType.YES_VIEW_CANCEL, "YES", "CANCEL", "VIEW TERMS")]
    [InlineData(DialogType.NO_BUTTONS, null, null, null)]
    public void EachDialogTypeShowsItsButtonsAndEachButtonAnswers(DialogType type, string ok, string cancel, string no)
    {
        Game.Start();
        string answer = null;
        NGUIManager manager = NGUIManager.Instance();
        // A first dialog is already up when the dialog under test is asked for. After the
        // half-second wait, only the second dialog's message is checked.
        manager.Dialog("YES?", "first", DialogType.YES_NO);
        manager.Dialog("Title", "Message", type, delegate { answer = "ok"; }, delegate { answer = "cancel"; }, delegate { answer = "no"; });
        Game.Run("wait 0.5");

        string shown = Game.Show();
        Assert.Contains("msg: Message", shown);
        foreach (string[] button in new string[][] { new string[] { "OkButton", ok, "ok" }, new string[] { "CancelButton", cancel, "cancel" }, new string[] { "NoButton", no, "no" } })
        {
            // Buttons appear in the dump as "(Name) Label". A null label makes the text
            // "(NoButton) " on its own, so for OK_CANCEL the assert requires that no NoButton line
            // exists at all.
            Assert.Equal(button[1] != null, shown.Contains("(" + button[0] + ") " + button[1]));
            if (button[1] != null)
            {
                Game.Run("click " + button[0], "wait 0.5");
                Assert.Equal(button[2], answer);
                Assert.False(manager.dialogScreen.gameObject.activeSelf);
                // The click closes the dialog, so it is opened again with the same callbacks
                // before the next button is tried. The presence checks keep using the dump taken
                // before the first click.
                manager.Dialog("Title", "Message", type, delegate { answer = "ok"; }, delegate { answer = "cancel"; }, delegate { answer = "no"; });
            }
        }
    }

    [Fact]
    public void InputDialogHandsTheTypedTextToItsValidator()
    {
        Game.Start();
        string typed = null;
        // The validator returns an error text to refuse the input, or an empty string to accept
        // it. "Al" (length 2) gets "Too short", which then stands in the prompt, and "Ada" (length
        // 3) is accepted and closes the dialog.
        NGUIManager.Instance().DialogWithInput("NAME", "Enter a name", true, false, delegate(string input) { typed = input; return input.Length < 3 ? "Too short" : string.Empty; }, null);

        string shown = Game.Show();
        Assert.Contains("inputPrompt: Enter a name", shown);
        Assert.DoesNotContain("CancelButton", shown);
        Game.Run("type InputBox Al", "click OkButton");
        Assert.Contains("inputPrompt: Too short", Game.Show());
        Game.Run("type InputBox Ada", "click OkButton");
        Assert.Equal("Ada", typed);
        Assert.False(NGUIManager.Instance().DialogIsActive());
    }

    [Fact]
    public void RatingDialogAnswersTheSnappedValue()
    {
        Game.Start();
        float rating = -1;
        bool cancelled = false;
        NGUIManager manager = NGUIManager.Instance();
        manager.RatingDialog("Rate this world", 3, 1, 5, 5, delegate(float value) { rating = value; }, delegate { cancelled = true; });

        Assert.Contains("valueLabel: 3", Game.Show());
        Assert.True(manager.DialogIsActive());
        // Typing 0.8 moves the slider to that position. The ok callback must receive the whole
        // value 4, not an in-between value, and the dialog must close.
        Game.Run("type Screen_RatingDialog/slider 0.8", "click Screen_RatingDialog/okButton");
        Assert.Equal(4f, rating);
        Assert.False(manager.DialogIsActive());

        // The ok callback is null this time, and the cancel button must still reach the cancel
        // callback.
        manager.RatingDialog("Rate this world", 3, 1, 5, 5, null, delegate { cancelled = true; });
        Game.Run("wait 0.5", "click Screen_RatingDialog/cancelButton");
        Assert.True(cancelled);
    }

    [Fact]
    public void LoginDialogRetriesAfterAFailureAndCancelsOffline()
    {
        Game.Start();
        string tried = null;
        bool cancelled = false;
        NGUIScreen_Login login = NGUIManager.Instance().loginScreen;
        // Stands in for the server: records "user/password" and succeeds only for the password
        // "secret", failing with "Wrong password" otherwise.
        NGUIScreen_Login.SignInCallback signIn = delegate(string user, string password, System.Action success, System.Action<string> fail)
        {
            tried = user + "/" + password;
            if (password == "secret") success(); else fail("Wrong password");
        };
        // Empty user and password leave the dialog waiting for input, showing its "Please Login:"
        // label.
        login.DoLoginDialog("", "", signIn, delegate { cancelled = true; });
        Assert.Contains("Label: Please Login:", Game.Show());

        Game.Run("type Login_Username ada", "type Login_Password guess", "click LoginBtn");
        Assert.Equal("ada/guess", tried);
        // The failure text from the callback replaces the label, and the screen stays open for
        // another try.
        Assert.Contains("Label: Wrong password", Game.Show());

        Game.Run("click OfflineBtn");
        Assert.True(cancelled);
        Assert.False(login.gameObject.activeSelf);

        // With a user and password already given, sign-in runs at once, without a click. The
        // screen is therefore closed right after the call returns.
        login.DoLoginDialog("cy", "secret", signIn, delegate { });
        Assert.Equal("cy/secret", tried);
        Assert.False(login.gameObject.activeSelf);

        // A user with no password still leads to a sign-in attempt. Its failure leaves the screen
        // open for the password to be typed.
        login.DoLoginDialog("bea", "", signIn, delegate { });
        Assert.StartsWith("bea/", tried);
        Game.Run("type Login_Password secret", "click LoginBtn");
        Assert.False(login.gameObject.activeSelf);
    }

    [Fact]
    public void ObjectivesHintAfterTheSecondRoundHighlightsUntilOk()
    {
        GameState game = Game.Start();
        NGUIManager manager = NGUIManager.Instance();
        // Opens the first world. The inner loop waits at most 300 simulated seconds for each round
        // to reach game over.
        Game.Run("click worldsButton", "click buttonList/0");
        for (int round = 0; round < 2; round++)
        {
            for (int i = 0; i < 300 && game.mCurrentState != CurrentGameState.GS_GameOver; i++)
            {
                Game.Run("wait 1");
            }
            Game.Run("wait 3");
            // The objectives hint must be up after the second round only. That is why the second
            // pass waits instead of clicking PlayAgainBtn, which the hint would cover.
            Assert.Equal(round == 1, NGUIManager.isShowingHighlight);
            Game.Run(round == 0 ? "click PlayAgainBtn" : "wait 0", "wait 2");
        }
        Assert.Equal(StringManager.GetString("explain_tasks", true), manager.hintHighlight_Text.text);
        // While the hint is up, its ok button holds the selection.
        Assert.Equal(manager.hintHighlight_Ok, UICamera.selectedObject);

        Game.Run("click hintHighlight_Ok");
        Assert.False(NGUIManager.isShowingHighlight);
        Assert.False(manager.hintHighlight_Parent.activeSelf);
    }

    [Fact]
    public void LockedSelectionRefusesOtherButtonsUntilUnlocked()
    {
        Game.Start();
        NGUIManager manager = NGUIManager.Instance();
        GameObject worlds = manager.screen_Launch.worldsButton;
        UIKeyNavigation nav = worlds.GetComponent<UIKeyNavigation>();
        // The down neighbour is set by hand, so the check after unlocking shows that the button's
        // own key navigation comes back.
        nav.onDown = manager.screen_Launch.optionsButton;

        manager.LockSelectionToButton(worlds);
        // While locked, neither a click on another button nor the arrow key moves the selection
        // away or opens the options screen.
        Game.Run("click optionsButton", "key DownArrow");
        Assert.False(manager.screen_Options.gameObject.activeSelf);
        Assert.Equal(worlds, UICamera.selectedObject);

        manager.UnlockButtonSelection();
        Assert.Equal(manager.screen_Launch.optionsButton, nav.onDown);
        Game.Run("click optionsButton");
        Assert.True(manager.screen_Options.gameObject.activeSelf);

        // A list row has plain key navigation, which comes back as well.
        Game.Run("click ControlsTab");
        // The first row of the controls list, whose key navigation was set up by the list itself.
        UIKeyNavigation rowNav = manager.screen_Options.inputButtonList.transform.GetChild(0).GetComponent<UIKeyNavigation>();
        GameObject below = rowNav.onDown;
        manager.LockSelectionToButton(rowNav.gameObject);
        manager.UnlockButtonSelection();
        Assert.Equal(below, rowNav.onDown);
        Game.Run("click Screen_Options/BackBtn");
        Assert.False(manager.screen_Options.gameObject.activeSelf);
    }

    [Fact]
    public void DemoSplashShowsUntilDismissed()
    {
        Game.Start();
        NGUIManager.Instance().DoDemoSplash();
        // A screen appears in the dump under its name in square brackets.
        Assert.Contains("[Screen_DemoSplash]", Game.Show());

        Game.Run("click DismissBtn");
        Assert.DoesNotContain("[Screen_DemoSplash]", Game.Show());
    }
}

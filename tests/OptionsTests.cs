/*
 * Tests the options screen end to end. It covers volumes kept across a restart, key rebinding
 * through cInput, controller profile cycling, the quality and resolution pickers, the data-privacy
 * link, the level-up key chord, progress reset and the sign-in label. Each test opens the screen
 * by clicking optionsButton from the launch screen, then acts through Game.Run scripts of clicks,
 * typed values, held keys and waits. To check persistence, Game.StartWithData starts the game
 * again on the same data path and the values are read back.
 */
using UnityEngine;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// The screen is looked up on every call instead of being cached, so after Game.StartWithData
    /// it comes from whatever Instance() returns at that point.
    /// </summary>
    static NGUIScreen_Options Options()
    {
        return NGUIManager.Instance().screen_Options;
    }

    [Fact]
    public void VolumesAreSavedOnExitAndLoadedAtTheNextLaunch()
    {
        Game.Start();
        // Escape closes the options screen. By then the music source is already at the typed 0.3.
        Game.Run("click optionsButton", "type MusicVolume 0.3", "type FxVolume 0.6", "wait 0.5", "key Escape");

        Assert.False(Options().gameObject.activeSelf);
        Assert.Equal(0.3f, GameState.Instance().mMusicGenerator.GetComponent<AudioSource>().volume);

        // A second start on the same data path must show the stored option values, the slider
        // position and the audio volume loaded from them.
        GameState game = Game.StartWithData(StandInSettings.PersistentDataPath);
        Game.Run("click optionsButton");

        Assert.Equal(0.3f, game.mOptions.mMusicVolume);
        Assert.Equal(0.6f, game.mOptions.mSfXVolume);
        Assert.Equal(0.3f, Options().musicVolume.value);
        Assert.Equal(0.3f, game.mMusicGenerator.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void RebindingShowsTheNewKeyAndMenuKeysRefuseTheMouse()
    {
        Game.Start();
        Game.Run("click optionsButton", "click ControlsTab");
        // Row 0 of the input list is the Action binding, and its first key is Space by default.
        Assert.Equal("Space", Options().inputButtonList.transform.Find("0/btn_0/button_0").GetComponent<UILabel>().text);

        Game.Run("click InputList/0/btn_0", "key X");
        Assert.Equal("X", cInput.GetText("Action", 1));
        Assert.Equal("X", Options().inputButtonList.transform.Find("0/btn_0/button_0").GetComponent<UILabel>().text);

        // Row 1 is MenuAction. Its Mouse0 press is refused and the following F is taken. After
        // leaving the screen, UICamera's submitKey0 follows the new menu key.
        Game.Run("wait 0.5", "click InputList/1/btn_0", "key Mouse0", "key F", "key Escape", "wait 0.5", "click BackBtn");
        Assert.Equal("F", cInput.GetText("MenuAction", 1));
        Assert.False(Options().gameObject.activeSelf);
        Assert.Equal(KeyCode.F, NGUIManager.Instance().GetComponent<UICamera>().submitKey0);

        // The rebound Action key must survive a restart from the same data path and show again on
        // row 0.
        Game.StartWithData(StandInSettings.PersistentDataPath);
        Game.Run("click optionsButton", "click ControlsTab");
        Assert.Equal("X", cInput.GetText("Action", 1));
        Assert.Equal("X", Options().inputButtonList.transform.Find("0/btn_0/button_0").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ProfilesCycleBothWaysAndResetReturnsToTheKeyboard()
    {
        Game.Start();
        // One Next moves from Keyboard to Gamepad. This rebinds Action to JoystickButton0, which
        // the list labels as A.
        Game.Run("click optionsButton", "click ControlsTab", "click ProfileNext");

        Assert.Equal("Gamepad", Options().controllerProfileLabel.text);
        Assert.Equal("JoystickButton0", cInput.GetText("Action", 1));
        Assert.Equal("A", Options().inputButtonList.transform.Find("0/btn_0/button_0").GetComponent<UILabel>().text);

        // The profile cycle wraps: after Gamepad, Next returns to Keyboard, and Prev from Keyboard
        // goes back to Gamepad.
        Game.Run("click ProfileNext");
        Assert.Equal("Keyboard", Options().controllerProfileLabel.text);
        Game.Run("click ProfilePrev");
        Assert.Equal("Gamepad", Options().controllerProfileLabel.text);

        // Reset goes back to the keyboard profile and its default Action key, Space.
        Game.Run("click ResetControls");
        Assert.Equal("Keyboard", Options().controllerProfileLabel.text);
        Assert.Equal("Space", cInput.GetText("Action", 1));
    }

    [Fact]
    public void QualityAndResolutionCycleAndWrap()
    {
        Game.Start();
        Game.Run("click optionsButton", "click VisualsTab");
        string[] qualities = QualitySettings.names;
        string resolution = Options().resolutionLabel.text;

        Assert.Equal(qualities[QualitySettings.GetQualityLevel()], Options().qualityLabel.text);
        Game.Run("click QualityNext");
        // The expected label adds an offset to GetQualityLevel, so the clicks move only the shown
        // choice and leave the applied level as it was. For example, with 6 names at level 5, Next
        // shows names[(5+1)%6] = names[0].
        Assert.Equal(qualities[(QualitySettings.GetQualityLevel() + 1) % qualities.Length], Options().qualityLabel.text);
        Game.Run("click QualityPrev", "click QualityPrev");
        // One Next and two Prev leave the choice one below the current level. Length is added
        // before the modulo so the index never goes negative: at level 0 with 6 names this gives
        // (0+6-1)%6 = 5.
        Assert.Equal(qualities[(QualitySettings.GetQualityLevel() + qualities.Length - 1) % qualities.Length], Options().qualityLabel.text);

        Game.Run("click ResolutionPrev");
        // Resolution is only checked to change and then return to its starting label.
        Assert.NotEqual(resolution, Options().resolutionLabel.text);
        Game.Run("click ResolutionNext");
        Assert.Equal(resolution, Options().resolutionLabel.text);
    }

    [Theory]
    [InlineData("https://privacy.example/page", "OpenURL: https://privacy.example/page")]
    [InlineData(null, "Failed to get data privacy url")]
    public void DataPrivacyOpensTheServiceUrlOrReportsTheFailure(string url, string expected)
    {
        // Without --privacy-url no address comes back, so the failure message is logged instead of
        // an OpenURL call.
        Game.Start(url == null ? new string[0] : new string[] { "--privacy-url", url });
        Game.Run("click optionsButton", "click DataPrivacyButton");

        Assert.Contains(expected, Game.Log.ToString());
    }

    [Fact]
    public void LevelUpKeysSetTheLevelAndResetProgressAsksFirst()
    {
        GameState game = Game.Start();
        // Holding L and U together for 0.2 s opens an input box, and the typed 12 becomes the
        // player level.
        Game.Run("click optionsButton", "key L+U 0.2", "type InputBox 12", "click OkButton");

        Assert.Equal(12, game.mStats.Level);
        Assert.Contains("Level set to: 12", Game.Show());

        Game.Run("wait 0.5", "click OkButton", "wait 0.5", "click ResetButton", "click CancelButton");
        Assert.Equal(12, game.mStats.Level);

        Game.Run("wait 0.5", "click ResetButton", "click OkButton");
        Assert.Equal(1, game.mStats.Level);
    }

    [Theory]
    [InlineData(false, "Sign Out")]
    [InlineData(true, "Sign In")]
    public void SignInLabelFollowsTheSignIn(bool refused, string expected)
    {
        // --refuse-signin makes sign-in fail, so the button offers Sign In. Otherwise the player
        // is signed in and the label reads Sign Out.
        Game.Start(refused ? new string[] { "--refuse-signin" } : new string[0]);
        Game.Run("click optionsButton");

        Assert.Equal(expected, Options().LogInOutLabel.text);
    }
}

/// <summary>
/// Game flow states: uninitialized, launch screen, playing, game over, edit mode.
/// </summary>
public enum CurrentGameState
{
    GS_Unititialized,
    GS_LaunchScreen,
    GS_Playing,
    GS_GameOver,
    GS_EditMode
}

/// <summary>
/// Gets a world's played save key from Platform by WorldInfo or file name; an unknown file name
/// gives null.
/// </summary>
public static class WorldBrowser
{
    public static string GetSaveKeyForLevelName(string levelName)
    {
        WorldInfo info = GameState.Instance().FindGameModeByFilename(levelName);
        return info != null ? GetSaveKeyForLevel(info) : null;
    }

    public static string GetSaveKeyForLevel(WorldInfo info)
    {
        return Platform.GetWorldPlayedSaveKey(info);
    }
}

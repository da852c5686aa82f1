/// <summary>
/// Names four ways of browsing the list of worlds.
/// </summary>
public enum WorldBrowseMode
{
    Default,
    BuiltIn,
    UserWorlds,
    LevelEditor
}

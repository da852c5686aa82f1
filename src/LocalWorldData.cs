/// <summary>
/// A WorldInfo filled from fixed constructor values, with its file name and folder wrapped in a
/// LocalFile. IsBuiltInWorld always returns true, so every instance counts as a built-in world.
/// </summary>
public class LocalWorldData : WorldInfo
{
    public LocalWorldData(string name, string description, string fileName, string folder, bool showInMainMenu, bool enabled, bool hasLeaderboards, ItemID requiredItem, bool optimizedLoad)
    {
        this.name = name;
        this.description = description;
        this.localFile = new LocalFile(fileName, folder);
        this.showInMainMenu = showInMainMenu;
        this.enabled = enabled;
        this.hasLeaderboards = hasLeaderboards;
        this.requiredItem = requiredItem;
        this.optimizedLoad = optimizedLoad;
    }

    public override bool IsBuiltInWorld()
    {
        return true;
    }
}

/*
 * Describes one playable world: its name and file, its menu and leaderboard flags, the item it
 * requires, and the data and preview image cached for it.
 */
using UnityEngine;

public class WorldInfo
{
    public enum PrecacheState
    {
        None,
        Loading,
        Precached
    }

    public string name;
    public string description;
    public LocalFile localFile;

    public bool showInMainMenu;
    public bool enabled;
    public bool hasLeaderboards;
    public ItemID requiredItem = ItemID.Undefined;
    public bool optimizedLoad;

    public WorldSaveData cachedWorldData;
    public PrecacheState precacheMetadataState = PrecacheState.None;
    public Texture2D previewTexture;

    /// <summary>
    /// Base worlds aren't built in; a subclass can override this.
    /// </summary>
    public virtual bool IsBuiltInWorld()
    {
        return false;
    }
}

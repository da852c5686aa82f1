/// <summary>
/// Pairs a world's info with a region number.
/// </summary>
public class SavedWorldState
{
    public WorldInfo worldInfo;
    public int region;
}

/// <summary>
/// Plain holder for a world file's name and path and a start stage index.
/// </summary>
public class GameEnvironmentOverride
{
    public string fileName;
    public string filePath;
    public int startStageIndex;
}

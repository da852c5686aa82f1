/// <summary>
/// Empty class with no fields; CurrentServerInfo keeps one as portalWorld.
/// </summary>
public class ModWorldData
{
}

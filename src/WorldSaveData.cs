/// <summary>
/// Wraps the world definition read from a world file.
/// </summary>
public class WorldSaveData
{
    public WorldDefinition worldDef;
}

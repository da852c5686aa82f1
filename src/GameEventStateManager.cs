using UnityEngine;

/// <summary>
/// Runs the scripted events of the world being played. World files hold no scripted events
/// (WorldDefinition has none), so an event that the world does not define does nothing.
/// </summary>
public class GameEventStateManager
{
    private static GameEventStateManager m_Singleton = null;

    private WorldDefinition worldDef = null;

    public static void Init()
    {
        m_Singleton = new GameEventStateManager();
    }

    public static GameEventStateManager Instance()
    {
        return m_Singleton;
    }

    public void Reset(WorldDefinition def)
    {
        worldDef = def;
    }

    public void Cleanup()
    {
        worldDef = null;
    }

    public void ExecuteEvent(string eventName, SpawnObjectScriptBase source)
    {
        if (Debug.isDebugBuild)
        {
            string world = (worldDef != null) ? worldDef.worldName : "no world";
            Debug.Log("Event '" + eventName + "' from " + source.name + ": not defined by " + world + ".");
        }
    }
}

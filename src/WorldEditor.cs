/*
 * Loads a world file for editing and keeps its definition.
 */
using UnityEngine;
using System;

/// <summary>
/// Edit mode: holds the world file being edited.
/// </summary>
public class WorldEditor : MonoBehaviour
{
    [NonSerialized]
    public WorldDefinition worldDef = null;

    public void Init()
    {
        Debug.Log("World editor started.");
    }

    public bool LoadWorldDef(string fileName, string filePath, GameEnvironmentOverride parms)
    {
        WorldSaveData save = null;
        // A read error is logged and reported as false instead of being thrown to the caller.
        try
        {
            save = WorldSaveLoad.LoadFromFile(fileName, false, filePath);
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't load world " + fileName + " for editing: " + e.Message);
            return false;
        }

        // A file that yields no definition also fails; in every failed case worldDef keeps its
        // previous value.
        if (save == null || save.worldDef == null)
            return false;

        // Per-class counts are built before the definition is stored.
        WorldSaveLoad.PostLoadWorldDef(save.worldDef, false);
        worldDef = save.worldDef;
        Debug.Log("Editing world " + worldDef.worldName + ": " + worldDef.spawnPatterns.Count + " spawn patterns.");
        return true;
    }
}

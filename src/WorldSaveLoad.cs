/*
 * Reads a world file as XML into WorldSaveData, then gives each spawn pattern a count of its
 * objects for each class index.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class WorldSaveLoad
{
    public static WorldSaveData LoadFromFile(string fileName, bool b, string folder)
    {
        // The name is given without an extension and ".xml" is added, so folder Worlds and name
        // Desert read Desert.xml inside Worlds.
        string path = Path.Combine(folder, fileName + ".xml");
        Debug.Log("Loading world file: " + path);
        XmlSerializer serializer = new XmlSerializer(typeof(WorldSaveData));
        using (StreamReader reader = new StreamReader(path))
        {
            return (WorldSaveData)serializer.Deserialize(reader);
        }
    }

    public static void PostLoadWorldDef(WorldDefinition def, bool b)
    {
        foreach (ChunkSpawnPattern pattern in def.spawnPatterns)
        {
            // The array is sized by the highest classIdx plus one: objects of classes 0, 0 and 2
            // give counts {2, 0, 1}.
            int classCount = 0;
            foreach (WorldObj obj in pattern.spawnObjects)
                classCount = Mathf.Max(classCount, obj.classIdx + 1);

            pattern.mClassCounts = new int[classCount];
            foreach (WorldObj obj in pattern.spawnObjects)
                pattern.mClassCounts[obj.classIdx]++;
        }
    }

    public static WorldDefinition PostLoadWorldScene(WorldDefinition def)
    {
        PostLoadWorldDef(def, false);
        return def;
    }
}

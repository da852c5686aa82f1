using System;
using System.Collections.Generic;

public class WorldDefinition
{
    public string worldName;
    public string worldAuthor;
    public bool noSunset;
    public List<ChunkSpawnPattern> spawnPatterns = new List<ChunkSpawnPattern>();

    // clears what a round marked in the patterns, so the definition can be played again
    public void Cleanup()
    {
        foreach (ChunkSpawnPattern pattern in spawnPatterns)
        {
            Array.Clear(pattern.mSpawnFootprint, 0, pattern.mSpawnFootprint.Length);
            foreach (WorldObj obj in pattern.spawnObjects)
            {
                obj.disabled = false;
            }
        }
    }
}

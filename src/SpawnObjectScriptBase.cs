using UnityEngine;

/// <summary>
/// An object the WorldSpawnManager places from a world's spawn patterns and takes back into its pool
/// once the player has passed it. Dynamic objects change while in the world, so they are told when
/// they are spawned and recycled.
/// </summary>
public class SpawnObjectScriptBase : MonoBehaviour
{
    [System.NonSerialized]
    public int classIdx;

    public virtual bool IsDynamic()
    {
        return false;
    }

    public virtual void OnSpawnedInWorld()
    {
    }

    public virtual void RecycledIntoPool()
    {
    }
}

/*
 * Counts the active GameObjects by name and logs the total, then one line per name in sorted name
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug helper: logs how many live objects there are, by name.
/// </summary>
public class GameObjTracker : MonoBehaviour
{
    public static void DumpObjects()
    {
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        SortedDictionary<string, int> counts = new SortedDictionary<string, int>();
        foreach (Object o in objects)
        {
            int count;
            // TryGetValue leaves count at 0 for a new name, so the first object of a name stores
            // 1.
            counts.TryGetValue(o.name, out count);
            counts[o.name] = count + 1;
        }

        Debug.Log("Live GameObjects: " + objects.Length);
        foreach (KeyValuePair<string, int> pair in counts)
        {
            Debug.Log("  " + pair.Key + ": " + pair.Value);
        }
    }
}

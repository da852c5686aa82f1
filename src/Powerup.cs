using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pickup in the world: tris raise the score and fill the multiplier combo, the others are
/// powerups. The player collects the ones it flies close to.
/// </summary>
public class Powerup : SpawnObjectScriptBase
{
    public enum PowerupType
    {
        PT_Tri,
        PT_Jump,
        PT_Shield,
        PT_Boost
    }

    public PowerupType type;

    private bool collected = false;

    private static List<Powerup> allPowerups = new List<Powerup>();

    public static void ResetAllPowerupsList()
    {
        allPowerups.Clear();
    }

    void Awake()
    {
        allPowerups.Add(this);
    }

    void OnDestroy()
    {
        allPowerups.Remove(this);
    }

    public override bool IsDynamic()
    {
        return true;
    }

    public override void OnSpawnedInWorld()
    {
        collected = false;
        base.OnSpawnedInWorld();
    }

    public void Collect()
    {
        collected = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hands the player every pickup in reach: tris within triRadius, powerups within radius.
    /// </summary>
    public static void TouchPowerupsNear(Player player, float radius, float triRadius)
    {
        Vector3 pos = player.transform.position;
        for (int i = allPowerups.Count - 1; i >= 0; i--)
        {
            Powerup p = allPowerups[i];
            if (!p || p.collected || !p.gameObject.activeInHierarchy)
                continue;

            float reach = (p.type == PowerupType.PT_Tri) ? triRadius : radius;
            if ((p.transform.position - pos).sqrMagnitude <= reach * reach)
            {
                player.NotifyTouchedPowerup(p.type, p);
            }
        }
    }
}

/*
 * Decides, each time this pooled object is placed in the world, whether its portal appears. It
 * shows the portal in the editor or when game state is incomplete. Otherwise it needs all of
 * these: the player is not already in the portal world, has not entered a portal this round, has
 * reached mMinStage, and has travelled at least minDistanceBetweenPortals since the last shown
 * portal, and then a random roll must pass. The static lastSpawnDistance is shared by all
 * instances and holds that last spawn position. Entry only works while the feature item is
 * unlocked, and touching the portal moves the game into the portal world.
 */
using UnityEngine;

public class UserWorldPortal : SpawnObjectScriptBase
{
    public GameObject portalObject;
    public GameObject portalCore;
    public float spawnChance;
    public float minDistanceBetweenPortals;
    public int mMinStage;
    public Collider portalCollider;

    /// <summary>
    /// Shared by every portal instance and recorded in OnSpawnedInWorld, so the gap check applies
    /// across all portals, not per object.
    /// </summary>
    private static double lastSpawnDistance = 0;

    public override bool IsDynamic()
    {
	    return true;
    }

    public static void ResetRound()
    {
	    lastSpawnDistance = 0;
    }

    public static void PlayerTeleported(float deltaX)
    {
	    // Shifts the reference by the caller's deltaX so the gap measured in ShouldSpawnPortal
	    // follows the teleport.
	    lastSpawnDistance += deltaX;
    }


    bool ShouldSpawnPortal(GameState game)
    {
	    // In the editor or on startup scene, always spawn the portal.
	    if (!game || !game.mPlayer || !game.SpawnManager() || game.editor)
	    {
		    Debug.Log("SPawning portal because of special circumstances.");
		    return true;
	    }

	    // already there, do not spawn because it makes no sense.
	    if (game.inPortalWorld)
	    {
		    return false;
	    }

	    // already entered the portal once this round, no more pls.
	    if (game.roundStats.enteredPortal)
	    {
		    return false;
	    }

	    if (game.SpawnManager().CurrentStage() < mMinStage)
	    {
		    return false;
	    }

	    // With minDistanceBetweenPortals 500 and a last spawn at 1200, a player at 1600 gives 400,
	    // which is under 500, so no portal appears.
	    if ((game.mPlayer.Distance() - lastSpawnDistance) < minDistanceBetweenPortals)
	    {
		    return false;
	    }

	    // With spawnChance 0.25, a roll of 0.2 spawns the portal and a roll of 0.3 does not.
	    return GameRandom.Range(0f,1f) <= spawnChance;
    }
	
    public override void OnSpawnedInWorld()
    {
	    GameState game = GameState.Instance();

	    bool shouldSpawn = ShouldSpawnPortal(game);

	    // With no GameState or in the editor, the unlock check is skipped and entry is allowed.
	    bool shouldEnableCollider = (game == null || game.editor || game.mStatsLogic.IsItemUnlocked(game.mStats, ItemID.Feature_UserWorldPortals)) ;

	    portalObject.SetActive(shouldSpawn);
	    // When the feature is locked, the portal shows but its collider and core stay off.
	    portalCollider.enabled = shouldSpawn && shouldEnableCollider;
	    portalCore.SetActive(shouldSpawn && shouldEnableCollider);

	    if (shouldSpawn && game != null && game.mPlayer != null)
	    {
		    lastSpawnDistance = game.mPlayer.Distance();
	    }

	    base.OnSpawnedInWorld();
    }

    public override void RecycledIntoPool()
    {
	    base.RecycledIntoPool();

	    // Hidden on recycle so a reused instance shows nothing until the next OnSpawnedInWorld
	    // decides again.
	    portalObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
	    // Only the player's own collider triggers entry, so other objects passing through are
	    // ignored.
	    if (other == GameState.Instance().mPlayer.GetComponent<Collider>())
	    {
		    GameState.Instance().mPlayer.NotifyEnteringPortal();
		    GameState.Instance().EnterPortalWorld();
	    }
    }
}

/*
 * During play, Update spawns whole chunks until the spawned front is SPAWN_AHEAD_DISTANCE past the
 * player, recycles live objects left RECYCLE_BEHIND_DISTANCE behind, moves the score markers and
 * moves on to the next region. Objects come from one pool per class index, and the pools are
 * filled with clones of the templates StaticInit makes, so StaticInit has to run before any
 * manager's Awake. Pattern and powerup choices draw on GameRandom, which StartRound seeds from the
 * date seed plus the start stage. CleanupWorld puts everything back into the pools between rounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds the world of a round ahead of the player from the world's spawn patterns and recycles what
/// the player has passed. A pattern is a chunk of SPAWNPATTERN_WIDTH x SPAWNPATTERN_WIDTH cells:
/// rows run along the flight (+x), columns across it, centred on the player when the chunk is placed.
/// The course is cut into regions of REGION_LENGTH; CurrentStage() is the region the player is in.
/// </summary>
public class WorldSpawnManager : MonoBehaviour
{
    /// <summary>
    /// Width of one grid cell in world units; a building's collider is one cell square.
    /// </summary>
    public static float CELL_SIZE = 8f;
    /// <summary>
    /// Length of one region along the flight; a round starting at stage 2 gives the player 4096 as
    /// its start.
    /// </summary>
    public static float REGION_LENGTH = 2048f;
    public static float BUILDING_HEIGHT = 10f;

    /// <summary>
    /// Chunks keep being spawned until the front is this far past the player.
    /// </summary>
    private static float SPAWN_AHEAD_DISTANCE = 1200f;
    /// <summary>
    /// Live objects more than this far behind the player on x are recycled.
    /// </summary>
    private static float RECYCLE_BEHIND_DISTANCE = 50f;
    /// <summary>
    /// Empty stretch left between the start point and the first chunk.
    /// </summary>
    private static float START_GAP = 150f;

    // classIdx of the world files' spawn objects (1 is a tri, 3 a portal)
    public const int CLASS_BUILDING = 0;
    /// <summary>
    /// Objects of this class get their powerup type redrawn each time they spawn.
    /// </summary>
    public const int CLASS_POWERUP = 2;

    /// <summary>
    /// Shared by every manager. The templates are inactive, so their clones also start inactive
    /// until Spawn activates them.
    /// </summary>
    private static GameObject[] spawnTemplates;

    public AudioClip whizbySound;

    [System.NonSerialized]
    public Player player;

    /// <summary>
    /// The region the player is in, counting from 0.
    /// </summary>
    private int currentStage = 0;
    /// <summary>
    /// Set once GameState says a cleared region shouldn't continue; after that, no more region
    /// checks run this round.
    /// </summary>
    private bool regionsFinished = false;
    /// <summary>
    /// World x up to which chunks have been spawned; each chunk moves it forward one chunk length.
    /// </summary>
    private float spawnedToX;
    /// <summary>
    /// The follower index named by the last chosen pattern; -1 or any index outside the list means
    /// a weighted pick.
    /// </summary>
    private int nextPatternIdx = -1;
    private WorldDefinition worldDef;
    private AudioSource whizSource;

    /// <summary>
    /// Objects placed this round and not yet recycled.
    /// </summary>
    private List<SpawnObjectScriptBase> liveObjects = new List<SpawnObjectScriptBase>();
    /// <summary>
    /// One list of inactive objects per class index; Recycle fills it and Spawn draws from it.
    /// </summary>
    private List<SpawnObjectScriptBase>[] pools;
    /// <summary>
    /// These are destroyed rather than pooled when the round is cleaned up.
    /// </summary>
    private List<GameObject> roundCleanupObjs = new List<GameObject>();
    /// <summary>
    /// Kept parallel with scoreMarkerObjs: entry i in each list belongs to the same marker, so both
    /// are always removed together.
    /// </summary>
    private List<FloatingScoreData> scoreMarkers = new List<FloatingScoreData>();
    private List<GameObject> scoreMarkerObjs = new List<GameObject>();

    /// <summary>
    /// Makes the inactive templates that spawned objects are cloned from, under GameState.spawnTemplateObjRoot.
    /// </summary>
    public static void StaticInit()
    {
        Transform root = GameState.Instance().spawnTemplateObjRoot;

        // The collider is raised by half its height so its base sits at the object's origin, which
        // SpawnChunk puts at y = 0.
        SpawnObjectScriptBase building = MakeTemplate<SpawnObjectScriptBase>("Building", root);
        building.gameObject.layer = GameState.LAYER_BUILDINGS;
        BoxCollider box = building.gameObject.AddComponent<BoxCollider>();
        box.size = new Vector3(CELL_SIZE, BUILDING_HEIGHT, CELL_SIZE);
        box.center = new Vector3(0f, BUILDING_HEIGHT * 0.5f, 0f);

        Powerup tri = MakeTemplate<Powerup>("Tri", root);
        tri.type = Powerup.PowerupType.PT_Tri;

        // Starts as Jump; SpawnChunk redraws the type on each spawned copy.
        Powerup powerup = MakeTemplate<Powerup>("Powerup", root);
        powerup.type = Powerup.PowerupType.PT_Jump;

        UserWorldPortal portal = MakeTemplate<UserWorldPortal>("Portal", root);
        portal.portalObject = new GameObject("PortalObject");
        portal.portalObject.transform.parent = portal.transform;
        portal.portalCore = new GameObject("PortalCore");
        portal.portalCore.transform.parent = portal.portalObject.transform;
        // The trigger is one cell along the flight and two cells across it.
        BoxCollider trigger = portal.gameObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(CELL_SIZE, CELL_SIZE, CELL_SIZE * 2f);
        portal.portalCollider = trigger;
        portal.spawnChance = 0.5f;
        portal.minDistanceBetweenPortals = REGION_LENGTH;
        portal.mMinStage = 1;

        // The order here defines the class indices: 0 building, 1 tri, 2 powerup, 3 portal.
        spawnTemplates = new GameObject[] { building.gameObject, tri.gameObject, powerup.gameObject, portal.gameObject };
    }

    private static T MakeTemplate<T>(string name, Transform root) where T : SpawnObjectScriptBase
    {
        GameObject go = new GameObject(name);
        // Made inactive before the component is added, so the template never runs Awake; otherwise
        // Powerup's Awake would put the template in its list.
        go.SetActive(false);
        go.transform.parent = root;
        return go.AddComponent<T>();
    }

    void Awake()
    {
        // One pool for each template. This needs spawnTemplates already built by StaticInit.
        pools = new List<SpawnObjectScriptBase>[spawnTemplates.Length];
        for (int i = 0; i < pools.Length; i++)
        {
            pools[i] = new List<SpawnObjectScriptBase>();
        }

        // A single child source is moved to each whizby's position so the sound plays from there.
        GameObject whiz = new GameObject("WhizbySource");
        whiz.transform.parent = transform;
        whizSource = whiz.AddComponent<AudioSource>();
    }

    public void StartRound(WorldDefinition def)
    {
        // Clears any earlier round, including its player and live objects; the pools are kept for
        // reuse.
        CleanupWorld(false);

        GameState game = GameState.Instance();
        worldDef = def;
        // An override can start the round in a later region; the stage then feeds the seed and the
        // player's starting distance.
        currentStage = (game.overrideParms != null) ? game.overrideParms.startStageIndex : 0;
        regionsFinished = false;
        nextPatternIdx = -1;
        GameRandom.Seed(game.GetDateSeed() + currentStage);
        UserWorldPortal.ResetRound();

        // The saved ShipIndex picks the ship prefab, with 0 when none is saved.
        int shipIndex = SaveGame.GetInt("ShipIndex", 0);
        Vector3 startPos = game.mPlayerStartPoint.position;
        // A 90-degree turn about y points the ship's forward along +x, the flight direction.
        GameObject playerObj = (GameObject)Instantiate(game.mPlayerPrefab[shipIndex].gameObject, startPos, Quaternion.Euler(0f, 90f, 0f));
        player = playerObj.GetComponent<Player>();
        player.InitRound(currentStage * REGION_LENGTH);

        // the world is spawned from Update, once GameState holds the new player
        spawnedToX = startPos.x + START_GAP;

        // CleanupWorld's StopAllCoroutines stops this fetch if the round ends first.
        StartCoroutine(game.GetInWorldPlayerHighscores(OnInWorldHighscores));
    }

    public int CurrentStage()
    {
        return currentStage;
    }

    public void AddRoundCleanupObj(GameObject obj)
    {
        roundCleanupObjs.Add(obj);
    }

    public void NotifyAbilitiesChanged()
    {
        if (player)
        {
            player.hudObj.UpdateAbilities();
        }
    }

    public void PlayWhizby(Vector3 pos, float delay)
    {
        StartCoroutine(DoWhizby(pos, delay));
    }

    IEnumerator DoWhizby(Vector3 pos, float delay)
    {
        // With no delay, the sound plays inside the StartCoroutine call itself.
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        whizSource.transform.position = pos;
        GameState.Instance().mMusicGenerator.PlayOneShotFX(whizbySound, whizSource, 1f);
    }

    /// <summary>
    /// Ends the round's world: the player goes, spawned objects return to the pools (destroyPools
    /// destroys them too, before this manager is destroyed).
    /// </summary>
    public void CleanupWorld(bool destroyPools)
    {
        // Stops pending whizbys and the ending round's highscore fetch.
        StopAllCoroutines();
        GameState game = GameState.Instance();

        if (player)
        {
            // the camera rides on the player during the round
            Transform cameraRoot = game.primaryCameraRoot;
            // Only while the camera is still a child of the player is it moved back to the
            // persistent root and the start view, so it isn't destroyed along with the player.
            if (cameraRoot.parent == player.transform)
            {
                Vector3 pos;
                Quaternion rot;
                game.GetCameraStartCoords(out pos, out rot);
                cameraRoot.parent = game.persistentObjectRoot;
                cameraRoot.position = pos;
                cameraRoot.rotation = rot;
            }
            Destroy(player.gameObject);
        }
        // Set to null even if the player was already gone, so Update returns at once.
        player = null;

        foreach (SpawnObjectScriptBase obj in liveObjects)
        {
            // Recycle doesn't remove objects from liveObjects, so the list is cleared after the
            // loop.
            Recycle(obj);
        }
        liveObjects.Clear();

        foreach (GameObject obj in roundCleanupObjs)
        {
            Destroy(obj);
        }
        roundCleanupObjs.Clear();

        foreach (GameObject obj in scoreMarkerObjs)
        {
            // A marker destroyed elsewhere tests false and is skipped.
            if (obj)
                Destroy(obj);
        }
        scoreMarkerObjs.Clear();
        scoreMarkers.Clear();

        if (destroyPools)
        {
            // Every pooled object, including those just recycled, is destroyed; the pool lists
            // themselves remain.
            foreach (List<SpawnObjectScriptBase> pool in pools)
            {
                foreach (SpawnObjectScriptBase obj in pool)
                {
                    Destroy(obj.gameObject);
                }
                pool.Clear();
            }
        }
    }

    void Update()
    {
        if (!player || GameState.Instance().mCurrentState != CurrentGameState.GS_Playing)
            return;

        float playerX = player.transform.position.x;

        // A big move forward in one frame spawns several chunks in turn.
        while (spawnedToX < playerX + SPAWN_AHEAD_DISTANCE)
        {
            SpawnChunk(playerX);
        }

        // Runs backward so RemoveAt doesn't skip the next object.
        for (int i = liveObjects.Count - 1; i >= 0; i--)
        {
            if (liveObjects[i].transform.position.x < playerX - RECYCLE_BEHIND_DISTANCE)
            {
                Recycle(liveObjects[i]);
                liveObjects.RemoveAt(i);
            }
        }

        UpdateScoreMarkers();

        // Region n ends at distance (n+1)*REGION_LENGTH: stage 0 ends at 2048 and stage 1 at 4096.
        if (!regionsFinished && player.Distance() >= (currentStage + 1) * REGION_LENGTH)
        {
            if (GameState.Instance().RegionClearedShouldContinue())
            {
                currentStage++;
                // Shown as currentStage + 1, so the second region reads "Region 2".
                player.SetPlayerMessage("Region " + (currentStage + 1), 2f, 0, true);
            }
            else
            {
                // leaving a portal world: GameState takes the player back
                regionsFinished = true;
            }
        }
    }

    void SpawnChunk(float playerX)
    {
        int width = ChunkSpawnPattern.SPAWNPATTERN_WIDTH;
        float chunkX = spawnedToX;
        // Moved forward before a pattern is chosen, so a chunk with no pattern leaves a gap
        // instead of stalling Update's loop.
        spawnedToX += width * CELL_SIZE;

        // The chunk's stage is the distance the player will have when reaching it. With Distance
        // 1900 and the chunk 300 ahead, (1900+300)/2048 is about 1.07, which truncates to stage 1.
        int stage = (int)((player.Distance() + chunkX - playerX) / REGION_LENGTH);
        ChunkSpawnPattern pattern = ChoosePattern(stage);
        if (pattern == null)
            return;

        // Saved before placement, so the next chunk uses the follower this pattern names.
        nextPatternIdx = pattern.nextPatternIdx;

        // Columns centre on the player's z rounded to a whole cell, so every chunk sits on the
        // same grid across the flight.
        float chunkZ = Mathf.Round(player.transform.position.z / CELL_SIZE) * CELL_SIZE;
        // Pickups and portals sit at the start point's height, buildings at 0.
        float flightY = GameState.Instance().mPlayerStartPoint.position.y;

        foreach (WorldObj o in pattern.spawnObjects)
        {
            // Disabled objects and class indices with no template are skipped.
            if (o.disabled || o.classIdx < 0 || o.classIdx >= spawnTemplates.Length)
                continue;

            // gridIdx is row-major. With a width of 16, gridIdx 35 is row 2, column 3, placed 2.5
            // cells past chunkX and (3 - 8) cells from chunkZ.
            int row = o.gridIdx / width;
            int col = o.gridIdx % width;
            Vector3 pos = new Vector3(chunkX + (row + 0.5f) * CELL_SIZE,
                                      (o.classIdx == CLASS_BUILDING) ? 0f : flightY,
                                      chunkZ + (col - width / 2) * CELL_SIZE);

            SpawnObjectScriptBase obj = Spawn(o.classIdx, pos);
            // Redrawn on every spawn, because a pooled copy keeps its last type.
            if (o.classIdx == CLASS_POWERUP)
            {
                ((Powerup)obj).type = (Powerup.PowerupType)GameRandom.Range((int)Powerup.PowerupType.PT_Jump, (int)Powerup.PowerupType.PT_Boost + 1);
            }

            // Counts spawns per cell and stops at 255 so the byte can't wrap to 0;
            // WorldDefinition.Cleanup clears these counts.
            if (pattern.mSpawnFootprint[o.gridIdx] < byte.MaxValue)
                pattern.mSpawnFootprint[o.gridIdx]++;
        }
    }

    ChunkSpawnPattern ChoosePattern(int stage)
    {
        List<ChunkSpawnPattern> patterns = worldDef.spawnPatterns;

        // A follower named by the last pattern is used even if it doesn't fit the stage.
        if (nextPatternIdx >= 0 && nextPatternIdx < patterns.Count)
            return patterns[nextPatternIdx];

        // Otherwise a weighted pick among the fitting patterns. With weights 1 and 3 and a pick of
        // 2.5: 2.5-1 gives 1.5, then 1.5-3 gives -1.5, which is <= 0, so the second pattern is
        // chosen.
        float total = 0f;
        foreach (ChunkSpawnPattern p in patterns)
        {
            if (PatternFitsStage(p, stage))
                total += p.mStageFrequency;
        }

        float pick = GameRandom.Range(0f, total);
        foreach (ChunkSpawnPattern p in patterns)
        {
            if (PatternFitsStage(p, stage))
            {
                pick -= p.mStageFrequency;
                if (pick <= 0f)
                    return p;
            }
        }
        // Reached when no pattern fits; the chunk then stays empty.
        return null;
    }

    bool PatternFitsStage(ChunkSpawnPattern p, int stage)
    {
        // A negative mMaxStage means no upper limit; a frequency of zero or less never fits.
        return p.mStageFrequency > 0f && stage >= p.mMinStage && (p.mMaxStage < 0 || stage <= p.mMaxStage);
    }

    SpawnObjectScriptBase Spawn(int classIdx, Vector3 pos)
    {
        List<SpawnObjectScriptBase> pool = pools[classIdx];
        SpawnObjectScriptBase obj;
        // Takes the last pooled object, so removing it shifts nothing.
        if (pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            // A clone is made only when the pool is empty; it gets its class index so Recycle
            // returns it to the right pool.
            GameObject go = (GameObject)Instantiate(spawnTemplates[classIdx]);
            go.transform.parent = transform;
            obj = go.GetComponent<SpawnObjectScriptBase>();
            obj.classIdx = classIdx;
        }

        obj.transform.position = pos;
        // Activated after it is moved. Dynamic objects are then told they spawned, and a Powerup
        // becomes collectable again.
        obj.gameObject.SetActive(true);
        if (obj.IsDynamic())
        {
            obj.OnSpawnedInWorld();
        }
        liveObjects.Add(obj);
        return obj;
    }

    void Recycle(SpawnObjectScriptBase obj)
    {
        if (obj.IsDynamic())
        {
            obj.RecycledIntoPool();
        }
        obj.gameObject.SetActive(false);
        // Goes back to the pool named by the classIdx that Spawn set; the caller removes it from
        // liveObjects.
        pools[obj.classIdx].Add(obj);
    }

    void OnInWorldHighscores(List<FloatingScoreData> scores)
    {
        GameObject prefab = GameState.Instance().floatingTextPrefab;
        foreach (FloatingScoreData data in scores)
        {
            GameObject marker = (GameObject)Instantiate(prefab);
            marker.transform.parent = transform;
            // The label is the display text followed by the score with group separators, such as
            // 12,345 under an English culture.
            marker.GetComponentInChildren<TextMesh>().text = data.displayText + data.score.ToString("n0");
            scoreMarkers.Add(data);
            scoreMarkerObjs.Add(marker);
        }
    }

    /// <summary>
    /// Keeps each score marker where the player will reach its score at the current multiplier, and
    /// calls its onPass once the player's score goes past it.
    /// </summary>
    void UpdateScoreMarkers()
    {
        long score = player.Score();
        // Kept at least 1 so the marker distance never divides by zero or flips sign.
        int multiplier = Mathf.Max(1, GameState.Instance().roundStats.multiplier);

        for (int i = scoreMarkers.Count - 1; i >= 0; i--)
        {
            FloatingScoreData data = scoreMarkers[i];
            // A marker counts as passed only once the score is strictly above it.
            if (score > data.score)
            {
                if (data.onPass != null)
                    data.onPass();
                Destroy(scoreMarkerObjs[i]);
                scoreMarkers.RemoveAt(i);
                scoreMarkerObjs.RemoveAt(i);
            }
            else
            {
                // Placed ahead on x by the points still needed divided by the multiplier: 5,000 to
                // go at x4 puts it 1,250 units ahead.
                scoreMarkerObjs[i].transform.position = player.transform.position + Vector3.right * ((data.score - score) / (float)multiplier);
            }
        }
    }
}

/*
 * Runs the game's top-level flow as a scene singleton. A startup coroutine sets up input, GUI,
 * save data (local, merged with cloud data when allowed), platform services, world objects and the
 * preloaded world definitions, then shows the launch screen. Entering a world loads its definition
 * from cache, file or an additive scene, and StartRound then spawns the world and player, resets
 * the stats and sets the state that the HUD, music and GUI are told about. A portal trip saves the
 * current world and stage and starts another world mid-round; leaving it reloads the saved world
 * at the next stage, or restarts that world after a death. Pause, VR camera swapping, server day
 * info, leaderboard sync and debug keys are also handled here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;







using UnityStandardAssets.ImageEffects;
using System;
using System.IO;


using System.Collections;
using System.Collections.Generic;

public class GameState : MonoBehaviour { 

    public const string IOS_APP_STORE_LINK = "http://studio.example/racethesun/";

    /// <summary>
    /// Demo lives given back once the stored count is at or below zero and five minutes have passed
    /// since the last round started.
    /// </summary>
    public static int LIVES = 3;
    /// <summary>
    /// Default demo lives when the save has no DemoLives entry yet, so a fresh save starts with
    /// more lives than a refill gives.
    /// </summary>
    public static int START_LIVES = 10;

    public static int LAYER_BUILDINGS = 10;
    public static int LAYER_GROUND = 12;
    public static int LAYER_CLOUDS = 14;
    public static int LAYER_GUISHIP = 17;
    public static int LAYER_NO_COLLISION = 18;

	public static string VersionString = "1.03";

    /// <summary>
    /// Day code from the server, or -1 until one arrives; GetDateSeed falls back to the local day
    /// of year and caches it here.
    /// </summary>
    private static long DateCode = -1;

    public static string BUILTIN_WORLD_DIR = "./Assets/Resources/Worlds/";
	public static string STEAM_CLOUD_DIR = "STEAMCLOUD";
	/// <summary>
	/// Filled in by InitDirectories during loading, and empty before that.
	/// </summary>
	public static string USER_DEFAULT_WORLD_DIR = string.Empty;

    public static string CACHED_WORLD_DIR;

    public static string USER_WORLD_DIR;
    
	public static string ENDGAME_SCREENSHOT_PATH {
		get { return Application.persistentDataPath + "/endgame.png"; }
	}

	public static string LEVELUP_SCREENSHOT_PATH {
		get {  return Application.persistentDataPath + "/levelup.png"; }
	}

    public Transform mPlayerStartPoint;

    [System.NonSerialized]
    public Player mPlayer; // placed dynamically from players prefab
    [System.NonSerialized]
    public CurrentRoundStats roundStats;

    [System.NonSerialized]
    public CameraMode currentCameraMode = CameraMode.ThirdPerson;

    [System.NonSerialized]
    public IOSTouchMode currentIOSTouchMode = IOSTouchMode.TouchArea;

    [System.NonSerialized]
    public AppleTVControlsToggle currentAppleTVControlsToggle = AppleTVControlsToggle.TiltToSteer;

    /// <summary>
    /// Remaining demo lives: loaded from save during startup, then decremented and saved at every
    /// round start.
    /// </summary>
    public int mDemoLives = LIVES;
    /// <summary>
    /// A value of 0 or more makes GetDateSeed return it instead of the day code, which pins the
    /// date-based choices.
    /// </summary>
    public int FixedSeed = -1;

    public GameObject primaryCamera;
    public Transform primaryCameraRoot;
    public GameObject VRUICamera;
    public GameObject vrRearViewBlock;

    public List<LocalWorldData> mAllGameTypes;
    public List<WorldInfo> mLocalPortalWorlds;

	public GameObject GoogleAnalyticsObjPrefab = null;
	GameObject GoogleAnalyticsObj;

    public PlayerStats mStatsLogic;
    [System.NonSerialized]
    public PlayerCurrentStats mStats;

    /// <summary>
    /// The sun rotation range that GetRotationPct uses to turn the sun's angle into a fraction.
    /// </summary>
    public float mMaxSunAngle = 0f; //set in the level
    public float mMinSunAngle = 0f; //set in the level

    bool bPlayingApocalypseMode = false;

    GameEnvironmentOverride gameOverrideParms = null;

    
    public AudioClip mAudio_GameOver;

    [System.NonSerialized]
    public GameObject introBuilding;
    public TextMesh introTitleText;

    public GameObject OculusObjPrefab;
    public GameObject floatingTextPrefab;
    [System.NonSerialized]
    public GameObject OculusLeftCam;


    public delegate void OnFinishLoading();


    public Diffusion DiffusionObj;

    [System.NonSerialized]
    public WorldInfo currentMasterWorldInfo = null;

    [System.NonSerialized]
    private ModWorldData portalWorldData = null;

    [System.NonSerialized]
    private SavedWorldState portalSaveWorldState = null;

    [System.NonSerialized]
    public CurrentServerInfo serverInfo = null;

    bool disableLightFX = false; //for debug performance testing

    bool gotLeaderboardScores = false;
    /// <summary>
    /// Time.time after which CheckDailyServerInfoUpdate may check again; each check pushes it 30
    /// seconds ahead.
    /// </summary>
    float mNextServerTimeUpdate;
    
    /// <summary>
    /// Set while a server info request from the daily check is in flight, so only one runs at a
    /// time; both callbacks clear it.
    /// </summary>
    bool waitingForServerInfo = false;
    /// <summary>
    /// Milliseconds left in the server's current day as of timeLeftFetchedTime; -1 means no server
    /// info has arrived yet.
    /// </summary>
    long todaysWorldTimeLeftMS = -1;
    
	/// <summary>
	/// Index of the next expected key in levelUpCheat.
	/// </summary>
	int levelupCheatProgress = 0;

    /// <summary>
    /// While this or returningFromPortalWorld is set, StartRound keeps the existing round stats, so
    /// scores and stats carry across the portal trip.
    /// </summary>
    [System.NonSerialized]
    public bool inPortalWorld = false;

    [System.NonSerialized]
    public bool returningFromPortalWorld = false;

    public CurrentGameState mCurrentState;
    
    public WorldSpawnManager mSpawnManagerPrefab;
    public GameObject groundPrefab;
    public SunPivot SunPivotPrefab;
    SunPivot mSunPivot = null;
    
    public GameObject mHorizonRoot;
    public GameObject mHorizon;

    public GameObject mGroundObject;

    public Player[] mPlayerPrefab;

    public GameObject spawnErrorPrefab;

    [System.NonSerialized]
    bool bPaused = false;

    GameObject NGUICam;

    public GameObject objectPreviewPrefab;

    public WorldEditor editorPrefab;
    public WorldEditor editor = null;

    [System.NonSerialized]
    public Transform persistentObjectRoot;

    public Transform spawnTemplateObjRoot;

    WorldSpawnManager mSpawnManager = null;


    public MusicGenerator mMusicGeneratorPrefab;
    public MusicGenerator mMusicGenerator = null;

    public float timeLeftFetchedTime = 0;

	GameObject ParseInitializer;

    [System.NonSerialized]
    public WorldDefinition worldDef = null;

    /// <summary>
    /// Name of the additively loaded scene for an optimized world, or null; the cleanup coroutine
    /// unloads it when the world is left.
    /// </summary>
    string loadedWorldSceneName = null;

    public RaceTheSunHUD mHudTemplate;
    private NGUIManager guiManager;

    /// <summary>
    /// World definitions for optimized worlds, loaded once at startup and keyed by the world's
    /// plain file name.
    /// </summary>
    private Dictionary<string, WorldDefinition> preloadedWorldDefs = new Dictionary<string, WorldDefinition>();

    public GameOptions mOptions = new GameOptions();

    [System.NonSerialized]
    private Dictionary<string, object> gameVars = new Dictionary<string, object>();

    public bool bNewVersionAvailable = false;
    public bool bFinishedVersionCheck = false;

    public GameEventAssetLibrary mAssetLibrary;

    private Vector3 mCameraStartPos;
    private Quaternion mCameraStartRot;

    /// <summary>
    /// Set once at the end of DoLoadSequence and never cleared in this class.
    /// </summary>
    public static bool loadSequenceDone = false;

    public Transform cameraStartTransform;

    private float shadowDistanceDefault;

    /// <summary>
    /// Cached result of Instance(); OnDestroy clears it so that a later call searches the scene
    /// again.
    /// </summary>
    private static GameState m_Singleton = null;

	KeyCode[] levelUpCheat = new KeyCode[] { KeyCode.L, KeyCode.O, KeyCode.V, KeyCode.E};

    int mRoundsPlayedThisSession = 0;

	private const string emailDontAskKey ="email_dontask";

    private int RoundsPlayedThisSession
    {
        get { return mRoundsPlayedThisSession; }
        set { mRoundsPlayedThisSession = value; }
    }

    

    //for modding

    public SunPivot sunPivot
    {
        get { return mSunPivot; }
        set { mSunPivot = value; }
    }
    
    public WorldSpawnManager spawnManager
    {
        get { return mSpawnManager; }
        set { mSpawnManager = value; }
    }

    private float ShadowDistanceDefault
    {
        get { return shadowDistanceDefault; }
    }

    public GameEnvironmentOverride overrideParms
    {
        get { return gameOverrideParms; }
        set { gameOverrideParms = value; }
    }
    
    // Use this for initialization
    void Start()
    {
        Debug.Log("GameState.Start() called. Time: " + Time.realtimeSinceStartup);
		// A windowed Windows player re-applies its current size in windowed mode at startup.
		if(!Screen.fullScreen && Application.platform == RuntimePlatform.WindowsPlayer)
		{
			Screen.SetResolution(Screen.width, Screen.height, false);	
		}
		
        // The platform object, the music generator and the analytics object are parented later
        // under this object's parent.
        persistentObjectRoot = transform.parent;
        // All further setup runs over several frames in DoLoadSequence, and loadSequenceDone shows
        // when it has finished.
        StartCoroutine(DoLoadSequence());
        // Points the share component's event target at this object, which holds the OnCompleted
        // and OnCancelled handlers.
        DiffusionObj.eventReceiver = gameObject;
    }

    void OnCompleted(DiffusionPlatform platform)
    {
        // Logs the platform of a finished share in debug builds only.
        if (Debug.isDebugBuild)
            Debug.Log("Share complete on " + platform.ToString());
    }

    void OnCancelled()
    {
    }

    public static string GetiPhoneDocumentsPath()
    {
        // Your game has read+write access to /var/mobile/Applications/XXXXXXXXXXXXXXXXXXX/Documents
        // Application.dataPath returns
        // /var/mobile/Applications/XXXXXXXXXXXXXXXXXXXXXX/myappname.app/Data
        // Strip "/Data" from path
        string path = Application.dataPath.Substring (0, Application.dataPath.Length - 5);
        // Strip application name
        path = path.Substring(0, path.LastIndexOf('/'));
        // Example: a data path ending in /MyGame.app/Data loses the five characters of /Data, then
        // the app folder, and gains /Documents. A path shorter than five characters makes
        // Substring throw.
        return path + "/Documents";
    }

    public WorldInfo FindGameModeByFilename(string filename)
    {
        // Linear search on localFile.name that returns the first match or null, so it only finds
        // anything after InitializeGameModeList has built the list.
        for(int i = 0; i < mAllGameTypes.Count; i++)
        {
            if(mAllGameTypes[i].localFile.name == filename)
                return mAllGameTypes[i];   
        }

        return null;
    }

    public void InitializeGameModeList()
    {
        // Rebuilds both lists from scratch. The 7 and the 6 are only starting capacities: the
        // lists end up with eleven entries and five entries.
        mAllGameTypes = new List<LocalWorldData>(7);
        mAllGameTypes.Add(new LocalWorldData("Race The Sun", "Steer your solar craft towards the sunset. Avoid shadows and darkness, and maximize points!", "Basic", BUILTIN_WORLD_DIR, true, true, true, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Apocalypse", "A mode that will truly test your skill!", "Apocalypse", BUILTIN_WORLD_DIR, true, true, true, ItemID.Feature_ApocalypseMode, true));

        mAllGameTypes.Add(new LocalWorldData("Labyrinth", "Navigate a complex world of tunnels, obstacles, and puzzles, in this slow but intense mode.", "Labyrinth", BUILTIN_WORLD_DIR, true, true, true, ItemID.Feature_LabyrinthMode, true));

        mAllGameTypes.Add(new LocalWorldData("Sunrise", "Zone out in this special mode. No setting sun, no leaderboard - Just endless, relaxing flight.", "Zen", BUILTIN_WORLD_DIR, true, true, false, ItemID.Undefined, true));

        bool isDebug = Debug.isDebugBuild;
        mAllGameTypes.Add(new LocalWorldData("Shared Events", string.Empty, "SharedEvents", BUILTIN_WORLD_DIR, false, true, true, ItemID.Undefined, false));

        bool isPortalActive = isDebug;
        mAllGameTypes.Add(new LocalWorldData("The Void", "The default portal world.", "Void", BUILTIN_WORLD_DIR, isPortalActive, Application.isEditor, false, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Sky City", "Portal world", "skycity", BUILTIN_WORLD_DIR, isPortalActive, Application.isEditor, false, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Undersea", "Portal world", "fish", BUILTIN_WORLD_DIR, isPortalActive, Application.isEditor, false, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Mysterious Forest", "Portal world", "trees", BUILTIN_WORLD_DIR, isPortalActive, Application.isEditor, false, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Sunrise", "Portal world", "SunrisePortal", BUILTIN_WORLD_DIR, isPortalActive, Application.isEditor, false, ItemID.Undefined, true));

        mAllGameTypes.Add(new LocalWorldData("Credits", "Playable Race The Sun credits", "Credits", BUILTIN_WORLD_DIR, true, true, false, ItemID.Undefined, true));

        // Fallback portal worlds. PortalWorldFailed picks one by date seed modulo this list's
        // count, so the order of entries decides which world a given day gets.
        mLocalPortalWorlds = new List<WorldInfo>(6);
        mLocalPortalWorlds.Add(new LocalWorldData("The Void", string.Empty, "Void", BUILTIN_WORLD_DIR, false, false, false, ItemID.Undefined, true));
        mLocalPortalWorlds.Add(new LocalWorldData("Sky City", string.Empty, "skycity", BUILTIN_WORLD_DIR, false, false, false, ItemID.Undefined, true));
        mLocalPortalWorlds.Add(new LocalWorldData("Undersea", string.Empty, "fish", BUILTIN_WORLD_DIR, false, false, false, ItemID.Undefined, true));
        mLocalPortalWorlds.Add(new LocalWorldData("Mysterious Forest", string.Empty, "trees", BUILTIN_WORLD_DIR, false, false, false, ItemID.Undefined, true));
        mLocalPortalWorlds.Add(new LocalWorldData("Sunrise", string.Empty, "SunrisePortal", BUILTIN_WORLD_DIR, false, false, false, ItemID.Undefined, true));
    }

    public void SetAnalyticsEnabled(bool enabled)
    {
        // The tracking object is created only on a change from off to on and destroyed only on a
        // change from on to off, and the flag is recorded after that, so repeated calls with the
        // same value do nothing.
        if (enabled && !Analytics.isEnabled)
        {
			GoogleAnalyticsObj = (GameObject)UnityEngine.Object.Instantiate(GoogleAnalyticsObjPrefab);
			GoogleAnalyticsObj.transform.parent = persistentObjectRoot;
            Debug.Log("Anonymous statistics enabled.");
        }

        if (!enabled && Analytics.isEnabled)
        {
			Destroy (GoogleAnalyticsObj);
            Debug.Log("Anonymous statistics disabled.");
        }


        Analytics.isEnabled = enabled;
    }

    public void SettingsLoaded()
    {
    }

    public void SettingsSaved()
    {
        // Stats sending is on only when the saved send_stats value is exactly 1; a missing key
        // reads as 0.
        SetAnalyticsEnabled(SaveGame.GetInt("send_stats", 0) == 1);
    }

    public void Update()
    {
        if (vrRearViewBlock)
        {               
            // Keeps the VR rear-view blocker at the main camera's position every frame.
            vrRearViewBlock.transform.position = Camera.main.transform.position;
        }
       
        // Controller hot-plug is polled on every 30th frame, about twice a second at 60 fps.
        if (Time.frameCount % 30 == 0)
        {
            RTSInput.TestHotPlug();
        }

        bool useDebugKeys = false;
        // Debug keys work only in debug builds and never while a UI text input has focus.
        if (Debug.isDebugBuild || useDebugKeys)
        {
            if (!UICamera.inputHasFocus)
            {
                if(Input.GetKey(KeyCode.LeftShift) &&  Input.GetKeyDown(KeyCode.M))
                {
                    Instance().GotoLaunchScreen(true, true);
                }

                if (!UICamera.inputHasFocus && (Input.GetKeyDown(KeyCode.R)))
                {
                    // Wipes all save data.
                    SaveGame.DebugResetAll();
                }

                if (mPlayer && mCurrentState == CurrentGameState.GS_Playing && Input.GetKeyDown(KeyCode.P))
                {
                    // Forces a portal transition during play, notifying the player before the
                    // portal sequence starts.
                    mPlayer.NotifyEnteringPortal();
                    EnterPortalWorld();
                }

                if (Input.GetKeyDown(KeyCode.H))
                {
                    Debug.Log("toggling HUD");
                    Camera cam = NGUIManager.Instance().gameObject.GetComponent<Camera>();
                    if (cam)
                        cam.enabled = !cam.enabled;
                }


            }
        }

        // The cheat key sequence is read in debug builds only.
        bool autoAdvanceLevel = Debug.isDebugBuild;
        if (autoAdvanceLevel)
        {
            CheckCheatCodeInput();
        }
    }
    

    public void GetCameraStartCoords(out Vector3 position, out Quaternion rotation)
    {
        position = mCameraStartPos;
        rotation = mCameraStartRot;
    }

    private void InitLanguage()
    {
		StringManager.LoadStrings( SystemLanguage.English );
    }

    private void InitGrowHeap()
    {
        // Grow the heap by 20Mb, should allow us to computer intensive late-game 
        // and music generation to occur without the GC firing

        int mb = 20;
        // Allocates 20 × 1024 arrays of 1 KB each, 20 MB in all, and then drops every reference so
        // that all of it becomes garbage.
        object[] o = new object[1024 * mb];
        for(int n = 0; n < o.Length; n++) {
            o[n] = new byte[1024];
        }
        o = null;
    }

    private void InitDirectories()
    {
        // Uses the user's Documents folder when it exists and the app's persistent data path
        // otherwise. The world folder paths are only computed here; no folder is created.
        string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

        if (!Directory.Exists(documentsPath))
        {

            Debug.Log("Couldn't find Documents directory for creating user levels, falling back to: " + Application.persistentDataPath);
            documentsPath = Application.persistentDataPath;
        }

        USER_DEFAULT_WORLD_DIR = System.IO.Path.Combine(documentsPath, "RaceTheSunWorlds");

        // Downloaded community worlds go in a subfolder of the user world folder.
        CACHED_WORLD_DIR = System.IO.Path.Combine(USER_DEFAULT_WORLD_DIR, "CachedCommunityWorlds");

        USER_WORLD_DIR = USER_DEFAULT_WORLD_DIR;
        Debug.Log("User World Directory: " + USER_WORLD_DIR);
    }

    private void InitWorldObjects()
    {
        // Stores the project's shadow distance so that StartRound can restore it at every round.
        shadowDistanceDefault = QualitySettings.shadowDistance;


        Debug.Log("version: " + VersionString);
        
        //find intro building
        introBuilding = GameObject.Find("introbuilding");

        Instantiate(mHudTemplate);
        RaceTheSunHUD.Instance().Init();


        // The camera start pose is captured once here and handed out by GetCameraStartCoords.
        mCameraStartRot = cameraStartTransform.rotation;
        mCameraStartPos = cameraStartTransform.position;
        
        InitBloom();
        
        mSunPivot = ((GameObject)Instantiate(SunPivotPrefab.gameObject, Vector3.zero, SunPivotPrefab.transform.rotation)).GetComponent<SunPivot>();

        mSunPivot.Init();
        // The game mode list must exist before PreLoadWorldDefs and the leaderboard sync run,
        // because both read it.
        InitializeGameModeList();
    }

    private void InitBloom()
    {

        Bloom bloomComponent = (Bloom)primaryCamera.GetComponent("Bloom");
        BloomOptimized bloomOptimized = (BloomOptimized)primaryCamera.GetComponent("BloomOptimized");
		Antialiasing aaComponent = primaryCamera.GetComponent<Antialiasing>();

        // With useFastBloom false, the full Bloom runs, the optimized bloom is off, and
        // antialiasing is on at every quality level except the lowest (index 0).
        bool useFastBloom = false;

        if (bloomComponent)
            bloomComponent.enabled = !useFastBloom;

        if (bloomOptimized)
            bloomOptimized.enabled = useFastBloom;

		//if quality level is set higher than “Fastest”, enable AA, otherwise disable.
		bool isFastestQuality = QualitySettings.GetQualityLevel() == 0;
		if (aaComponent)
			aaComponent.enabled =  !useFastBloom && !isFastestQuality;
    }

    private void InitAudioSettings()
    {
        Debug.Log("Speaker mode: " + AudioSettings.speakerMode);
    }

    IEnumerator DoLoadSequence()
    {
        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Loading Race the Sun version: " + VersionString);

        // Makes sure the game clock runs; SetPaused sets the time scale to 0 while the game is
        // paused.
        Time.timeScale = 1f;
        // The scene camera's field of view is stored as the player's default before any mode
        // changes it.
        Player.mCameraDefaultFOV = Camera.main.fieldOfView;
        
        RTSInput.InitializeInput();        
        
        InitAudioSettings();

        NGUICam = GameObject.Find("NGUICamera");
        if (NGUICam)
        {
            guiManager = NGUICam.GetComponent<NGUIManager>();
            Destroy(guiManager.gameObject.GetComponent<AudioListener>());
            guiManager.Init();
        }

		// Two frames pass so that the GUI set up above is ready before the launch screen is used.
		yield return null;
		yield return null;

        SetVRViewBlockEnabled(false);
        NGUIManager.Instance().screen_Launch.DoStartupInit();        

		// SaveGame is initialized here, but the stored values are only loaded further down.
		SaveGame.Init();

		InitDirectories();

		InitParse();

		Debug.Log("Init Platform");
		InitPlatform();

		InitLanguage();

		InitGrowHeap();

		// Waits until sign-in has a result; IsSignedIn returns null while that is still unknown.
		while(Platform.IsSignedIn() == null)
			yield return null;

		NGUIManager.Instance().screen_Launch.LoginFinished();

		Dictionary<string, object> localData = null;

		// on UWP & Steam, the cloud save board needs to load before loading the save
		//  data, as it does not automatically run a callback function
		// all other platforms can still just merge data when the board loads

		while(!Platform.IsInitialized())
			yield return null;

		// The local save keys are read first and turned into a dictionary that both branches below
		// can load from.
		yield return StartCoroutine(Platform.DoLoadLocal((keys) => {
			localData = SaveGame.KeyListToDictionary(keys);
		}));

		// Cloud data is fetched only when the platform supports it and disable_cloud_save is not
		// set; otherwise the local data alone is loaded.
		if (Platform.SupportsSaveToCloud() && SaveGame.GetInt("disable_cloud_save", 0) == 0) {
			Dictionary<string, object> onlineData = null;

			// On success the local and online sets are merged and the merged set is loaded; on
			// failure the local set is loaded instead.
			yield return StartCoroutine(Platform.DoLoadOnline((keys) => {
				onlineData = SaveGame.KeyListToDictionary(keys);

				// merge local and online data
				Dictionary<string, object> saveData = SaveGame.MergeSaveDataDictionary(
					localData,
					onlineData
				);
				object rounds = null;
				if (saveData.TryGetValue(PlayerStatType.RoundsPlayed.ToString(), out rounds)) {
					Debug.Log(rounds);   
				}


				SaveGame.Load(saveData);
				Debug.Log("Loaded and merged online save file.");
			}, (failReason) => {
				Debug.Log("Didn't load cloud save. Reason: " + failReason);
				SaveGame.Load(localData);
			}));


		} else {
			SaveGame.Load(localData);
		}

		Platform.InitIAP();
    
        //grab demo lives count, if over 5 minutes has passed. replinish lives!
		mDemoLives = SaveGame.GetInt("DemoLives", GameState.START_LIVES);

		long lastLifeSave = SaveGame.GetLong("lifeSaveTime", 0);
        // lifeSaveTime holds DateTime ticks that StartRound writes.
        DateTime lastTime = new DateTime(lastLifeSave).AddMinutes(5);

        // Example: with a stored count of 0 and a lifeSaveTime 6 minutes ago, the count refills to
        // LIVES (3); at 4 minutes it stays 0. A missing lifeSaveTime reads as 0 ticks, so an empty
        // count is always refilled in that case.
        if (mDemoLives <= 0 && DateTime.Now > lastTime)
        {
            mDemoLives = GameState.LIVES;
        }


        // Vsync is turned off only when disable_vsync is 1; otherwise the quality settings are
        // left as they are.
        if (SaveGame.GetInt("disable_vsync", 0) == 1)
        {
            QualitySettings.vSyncCount = 0;
        }

        //force instantiate CylelinUser
        CylelinUser.Instance();

        

        // World objects are set up after the save load and before the DLC query, the world
        // preloading and the leaderboard sync, which need the game mode list.
        InitWorldObjects();


		yield return StartCoroutine(Platform.QueryDLCInfo());

		MovementManager.init();
		GameEventStateManager.Init();

		PreLoadWorldDefs();

        //force black screen and give it a second to load.
        GotoLaunchScreen(false);
        
        // Player stats are created and initialized only after the save has loaded.
        mStats = new PlayerCurrentStats();
        
        mStatsLogic.InitializeStats(mStats);

        if (mStats == null)
            Debug.LogError("GameState.mStats was null after initialization!");

		// The leaderboard sync is awaited, but the server info request runs on its own and reports
		// back through OnServerInfoReceived or OnServerInfoFailed.
		yield return StartCoroutine(SyncLocalHighscoresWithLeaderboard(false));

        StartCoroutine(Platform.GetServerInfo(OnServerInfoReceived, OnServerInfoFailed));
        
        Debug.Log("Loading options...");
        // false means load: the volumes are read from save into mOptions.
        SerializeOptions(false);



        // The music generator is created once, kept under the persistent root and told the
        // launch-screen state.
        SpawnMusicGenerator();
        mMusicGenerator.SetGameState(CurrentGameState.GS_LaunchScreen);

        string buildType = VersionString + "_" + GetSkuCode();
        Analytics.Init(buildType);
        Analytics.TrackPageView("GameLaunch");

        WorldSpawnManager.StaticInit();

		RTSInput.UpdateUIControllerStrings();

        if (mStats == null)
            Debug.LogError("GameState.mStats was null at the end of DoLoadSequence()");


        //check min game load time
        float timeDiff = Time.realtimeSinceStartup - startTime;
        // Keeps the splash up for at least 4 seconds. A 1.5-second load waits 2.5 seconds more; a
        // load longer than 4 seconds does not wait at all.
        float logoTimeLeft = 4f - timeDiff;
        if (logoTimeLeft > 0)
        {
            yield return new WaitForSeconds(logoTimeLeft);
        }         

        NGUIManager.Instance().screen_Launch.FadeOutSplashScreen();

        GameObject loadingViewBlock = GameObject.Find("LoadingCameraViewBlock");
        if (loadingViewBlock)
        {
            Destroy(loadingViewBlock);
        }


        Console.WriteLine("Load sequence done.");
        loadSequenceDone = true;

        bool autoTest = false;
        if (autoTest)
        {
            GameObject t = new GameObject("AutoTester");
            t.AddComponent<AutomatedTester>();
        }
        Debug.Log("Load Sequence Done. Time: " + Time.realtimeSinceStartup + "load sequence time: " + timeDiff);
    }

	public void OnUpdateUser() {
		// at this point, all load data should be merged together and initialized,
		//  and user authenticated to cloud if signed in (for Steam & UWP)
	}

    public IEnumerator SyncLocalHighscoresWithLeaderboard(bool force)
    {
        // The three leaderboard modes are synced one after another, each waiting for the one
        // before.
        yield return StartCoroutine(UpdateLocalKeysAndScoresFromLeaderboard("Basic", force));
        yield return StartCoroutine(UpdateLocalKeysAndScoresFromLeaderboard("Apocalypse", force));
        yield return StartCoroutine(UpdateLocalKeysAndScoresFromLeaderboard("Labyrinth", force));
    }

    private IEnumerator UpdateLocalKeysAndScoresFromLeaderboard(string worldName, bool force)
    {
        long dailyScore = 0;
        long alltimeScore = 0;

        // Reads the saved daily and all-time scores; when that lookup fails, no leaderboard query
        // is made.
        bool check = SaveGame.GetLocalScoresForLevel(worldName, out dailyScore, out alltimeScore);

        if (check)
        {
            // The leaderboard is asked only when there is no local all-time score or the sync is
            // forced. Example: a local 0 and a leaderboard rank 12 with score 5400 make the local
            // all-time 5400; a leaderboard score lower than the local one changes nothing.
            if (alltimeScore == 0 || force)
            {
                WorldInfo worldInfo = mAllGameTypes.Find(info => (info.localFile.name == worldName));
                yield return StartCoroutine(Platform.GetRank(worldInfo,LeaderboardType.AllTime, (rank, score)=>
                    {
                        if (rank > 0)
                        {
                            if (alltimeScore < score)
                            {
                                alltimeScore = score;

								string alltimeSaveKey = string.Empty;
                                string dailySaveKey = string.Empty;

								// The score is written only for modes that GetSaveKeysForLevel
								// knows; for any other mode the raised value is used only for the
								// check below.
								if (GetSaveKeysForLevel(worldInfo, out alltimeSaveKey, out dailySaveKey))
								{
									SaveGame.SetLong(alltimeSaveKey, alltimeScore);
								}
                            }
                        }
                    }));
            }
        }


		string saveKey = WorldBrowser.GetSaveKeyForLevelName(worldName);
        // Any positive all-time score, whether local or raised inside the callback above, sets the
        // level's save key to 1; an empty key is skipped.
        if (alltimeScore > 0 && !string.IsNullOrEmpty(saveKey))
        {
            SaveGame.SetInt(saveKey, 1);
        }
    }

    private void PreLoadWorldDefs()
    {
        for(int i = 0; i < mAllGameTypes.Count; i++)
        {
            WorldInfo worldInfo = mAllGameTypes[i];
            // Only worlds flagged optimizedLoad are preloaded. Each one loads the definition saved
            // as its name plus _optimized and stores it under the plain name, which
            // EnterGameModeDelayed looks up later. Dictionary.Add throws if two worlds share a
            // file name.
            if (worldInfo.optimizedLoad)
            {
                string sceneName = worldInfo.optimizedLoad ? worldInfo.localFile.name + "_optimized" : worldInfo.localFile.name;
                WorldDefinition def = WorldSaveLoad.LoadFromFile(sceneName, false, GameState.BUILTIN_WORLD_DIR).worldDef;

                preloadedWorldDefs.Add(worldInfo.localFile.name,def);
            }
        }
    }

    private static bool isVRModeOn = false;

    public static GameState Instance()
    {
        // The scene is searched only while no instance is cached; the result is null if the scene
        // has no GameState.
        if (m_Singleton == null)
        {
            m_Singleton = (GameState)GameObject.FindObjectOfType(typeof(GameState));
        }
        return m_Singleton;
    }

    public void SerializeOptions(bool save)
    {
        // Volumes are stored as whole percents, with 100 passed as the default. Example: 0.756
        // truncates to 75 on save and loads back as 0.75.
        int musicVolInt = (int)(mOptions.mMusicVolume * 100.0f);
        int sfxVolInt = (int)(mOptions.mSfXVolume * 100.0f);

        SaveGame.SerializeItem(ref musicVolInt, "opt_music_volume", save, 100);
        SaveGame.SerializeItem(ref sfxVolInt, "opt_sfx_volume", save, 100);

        // In load mode the ints now hold the stored values and are converted back; in save mode
        // they came from mOptions and the save is flushed below.
        if (!save)
        {
            mOptions.mMusicVolume = (float)musicVolInt / 100.0f;
            mOptions.mSfXVolume = (float)sfxVolInt / 100.0f;
        }

        if (save)
        {
            SaveGame.Save(false, false, false);
        }
            
    }

    public float GetRotationPct()
    {
        if (!sunPivot)
            return 0;

        float gameAngle = sunPivot.transform.rotation.eulerAngles.z;

        // Example: a minimum of 10, a maximum of 50 and a sun z angle of 30 give 0.5. Euler angles
        // read back between 0 and 360, so the range must be given in that form; with no sun pivot
        // the result is 0.
        return (gameAngle - mMinSunAngle) / (mMaxSunAngle - mMinSunAngle);
    }

    public WorldSpawnManager SpawnManager()
    {
        return mSpawnManager;
    }

    IEnumerator DoRoundProgressionSequence()
    {

        // Waits frame by frame until the sun has set or the sun pivot is gone, then one frame
        // more; RoundEnd and NotifyPlayerDied stop it by name.
        while (sunPivot && !sunPivot.SunIsSet())
        {
            yield return null;
        }


        yield return null;
    }

    void SetGameState(CurrentGameState state)
    {
        // Within this class the state changes only here. The HUD is always told, and the music
        // generator and GUI only when they exist.
        mCurrentState = state;

        RaceTheSunHUD.Instance().SetState(state);

        if (mMusicGenerator)
            mMusicGenerator.SetGameState(state);

        if (guiManager)
            guiManager.NotifyStateChange(state);
    }

    public void SetPaused(bool paused)
    {
        // Acts only on a real change, so repeated calls are harmless. A time scale of 0 also
        // stalls WaitForSeconds coroutines such as the round timer, and all audio is paused with
        // it.
        if (paused != bPaused)
        {
            bPaused = paused;
            if (mPlayer != null)
                mPlayer.SetPaused(paused);

            if (paused)
            {
                Time.timeScale = 0f;
                if (mCurrentState == CurrentGameState.GS_Playing)
                {
                    NGUIManager.Instance().gameHUD.ActivatePause();
                }
                // Refreshes the objectives screen's ability list for the current player whenever
                // the game pauses with a player present.
                if (mPlayer != null)
                    NGUIManager.Instance().screen_Objectives.UpdateSelectedAbilities(mPlayer);
                //note: using timescale to stop any non-realtime-based activity
            }
            else
            {
                Time.timeScale = 1f;
                if (mCurrentState == CurrentGameState.GS_Playing)
                {
                    NGUIManager.ActivateCodeEvent("Pause_Deactivate");
                }
            }

			AudioListener.pause = paused;
        }
    }

    public void TogglePause()
    {
        SetPaused(!bPaused);
    }

    public void SetSystemOverlayActive(bool active)
    {
        Debug.Log("SetSystemOverlayActive: " + active);
        // Opening an overlay always pauses. Closing it unpauses only when no in-game dialog is up,
        // so a dialog shown during play keeps the game paused.
        bool activeDialog = (mCurrentState == CurrentGameState.GS_Playing && NGUIManager.DrawingDialog());      
        if (active || (!active && !activeDialog))
        {
            Instance().SetPaused(active);
        }

        if (!active)
        {
            NGUIManager.DeactivateStandardUIDialog();
        }
        else
        {
            NGUIManager.ActivateStandardUIDialog();
        }
    }

    public bool Paused()
    {
        return bPaused;
    }

    bool StartEditMode()
    {
        Debug.Log("starting edit mode.");
        bool success = true;

        // Each call creates a new editor. When override parameters name a file, that world is
        // loaded into the editor, and the edit-mode state is set only if the load succeeds; the
        // result is returned.
        editor = ((GameObject)Instantiate(editorPrefab.gameObject)).GetComponent<WorldEditor>();

        editor.Init();

        if (overrideParms != null && overrideParms.fileName != null)
        {
            success = editor.LoadWorldDef(overrideParms.fileName, overrideParms.filePath, overrideParms);
        }
        
        if (success)
            SetGameState(CurrentGameState.GS_EditMode);
        return success;
    }
    
    public void EndEditMode(bool gotoLaunchScreen = true)
    {
        if (editor!=null)
        {
            Destroy(editor.gameObject);
        }

        // With gotoLaunchScreen, the game returns to the menu and opens the world browser in
        // level-editor mode.
        if(gotoLaunchScreen)
        {
            GotoLaunchScreen(false);
            NGUIManager.Instance().screen_Worlds.EnableScreenWithMode(WorldBrowseMode.LevelEditor);
        }
    }

    public void ExitWorldCleanup()
    {
        // Tears the current world down in order: the optimized scene object, then the spawn
        // manager after it has cleaned up its world, then event state and the world definition.
        // The destroys are immediate, so those objects are gone before this returns; scene unload,
        // asset unload and the GC run afterwards in a coroutine.
        OptimizedScene optimizedScene = UnityEngine.Object.FindObjectOfType(typeof(OptimizedScene)) as OptimizedScene;
        if(optimizedScene)
        {
            GameObject.DestroyImmediate(optimizedScene.gameObject);
        }

        if (mSpawnManager)
        {
            mSpawnManager.CleanupWorld(true);
            GameObject.DestroyImmediate(mSpawnManager.gameObject);
        }

        GameEventStateManager.Instance().Cleanup();
        

        if (worldDef != null)
        {
            worldDef.Cleanup();
            worldDef = null;
        }
        StartCoroutine(ReturedToMenuCleanup(loadedWorldSceneName));

    }

    IEnumerator ReturedToMenuCleanup(string unloadSceneName)
    {
        if(unloadSceneName != null)
        {
            // Waits for the additive scene to unload, then for unused assets to unload, before
            // forcing a collection.
            yield return SceneManager.UnloadSceneAsync(loadedWorldSceneName);
        }
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();        
    }

    public void GotoLaunchScreen_Async(bool doTransitionFlash, bool forceRootScreen = false)
    {
        StartCoroutine(GotoLaunchScreen_Async_Internal(doTransitionFlash, forceRootScreen));        
    }

    IEnumerator GotoLaunchScreen_Async_Internal(bool doTransitionFlash, bool forceRootScreen)
    {
        // Shows the VR view block, lets two frames render with it, then switches screens and
        // removes the block.
        SetVRViewBlockEnabled(true);

        yield return null;
        yield return null;

        GotoLaunchScreen(doTransitionFlash, forceRootScreen);

        SetVRViewBlockEnabled(false);
    }

    public void GotoLaunchScreen(bool doTransitionFlash, bool forceRootScreen=false)
    {
        // All portal state is cleared first, so leaving a portal world for the menu never returns
        // the player to the master world.
        portalSaveWorldState = null;
        inPortalWorld = false;
        returningFromPortalWorld = false;

        ExitWorldCleanup();

        if (mMusicGenerator)
            mMusicGenerator.StopAll();
        

        // When override parameters name a file, that file is reopened in the editor instead of the
        // menu, and the overrides are cleared so that this happens only once.
        if (overrideParms != null && overrideParms.fileName != null)
        {
            StartEditMode();
            overrideParms = null;
        }
        else
        {
            // Forcing the root screen clears the remembered menu screen before the state change,
            // so the GUI cannot bring it back.
            if (forceRootScreen)
            {
                NGUIManager.returnToMenuActiveScreen = null;
            }


            SetGameState(CurrentGameState.GS_LaunchScreen);
            if (forceRootScreen)
            {
                NGUIManager.Instance().ForceGotoRootLaunchScreen();
            }


            if (doTransitionFlash)
            {
                RaceTheSunHUD.Instance().DoIntroFade(); // this is the little flash        
            }
        }

        if (Platform.SupportsRichPresence()) {
			StartCoroutine (Platform.SetPresence ("Menu"));
		}
    }

    public void NotifyReturnedToMainMenu()
    {
        
    }

    

    public void BetweenRoundRelayCheck()
    {
        //Nothing to do in RTS
    }

    public static long MsPerDay()
    {
        // 1000 × 60 × 60 × 24 = 86,400,000, which fits in an int and is returned widened to long.
        int msPerMinute = 1000 * 60;
        int msPerHour = msPerMinute * 60;
        int msPerDay = msPerHour * 24;
        return msPerDay;
    }

    public void OnServerInfoReceived(CurrentServerInfo info)
    {
        // The waiting flag is cleared first, so a null result still lets
        // CheckDailyServerInfoUpdate try again.
        waitingForServerInfo = false;
        serverInfo = info;

        if (info == null)
        {
            Debug.LogError("ServerInfo was null!");
            return;
        }

        // The portal world is replaced only when the server sends one; otherwise the previous one
        // stays.
        if (serverInfo.portalWorld != null)
        {
            portalWorldData = serverInfo.portalWorld;
        }

        // The time left and the moment it was fetched are stored together so that
        // GetWorldTimeLeftMS can count down without asking the server.
        todaysWorldTimeLeftMS = serverInfo.dateTimeLeft;

        timeLeftFetchedTime = Time.time;
        // The server's day code replaces any local fallback and so changes what GetDateSeed
        // returns.
        DateCode = serverInfo.dateCode;
        // the date changed
        NGUIManager.Instance().gameObject.BroadcastMessage("OnServerDateUpdated", SendMessageOptions.DontRequireReceiver);
        Platform.SetLeaderboardDailyIndex(serverInfo.leaderboardIndex);

        StartCoroutine(Platform.DownloadPortalLevel());
    }

    public long GetWorldTimeLeftMS()
    {
        // Example: 60,000 ms left, fetched at Time.time 10 and asked for at 25, gives 45,000. The
        // result is -1 before any server info and goes negative once the day has passed. Time.time
        // is scaled game time, so the countdown stops while the game is paused.
        long timeSinceLastFetch = (long)((Time.time - timeLeftFetchedTime) * 1000);       
        if (todaysWorldTimeLeftMS == -1)
        {
            return -1;
        }
        
        return (todaysWorldTimeLeftMS - timeSinceLastFetch);
    }

    void CheckDailyServerInfoUpdate()
    {
        // Checks at most every 30 seconds and never while a request is pending, and asks the
        // server again only once the known time left has run out.
        if (Time.time > mNextServerTimeUpdate && !waitingForServerInfo)
        {
            mNextServerTimeUpdate = Time.time + 30;
            long timeLeft = GetWorldTimeLeftMS();
            if (timeLeft != -1 && timeLeft < 0)
            {
                waitingForServerInfo = true;
                StartCoroutine(Platform.GetServerInfo(OnServerInfoReceived, OnServerInfoFailed));
            }
        }
    }

    public void OnServerInfoFailed(string message)
    {
        waitingForServerInfo = false;
        Debug.LogWarning("Couldnt' get server Info! Error: " + message);
    }

    void RoundEnd()
    {
        // The game-over check makes a second call do nothing, so the player, the sun and the FPS
        // measurement each end only once per round.
        if (mCurrentState != CurrentGameState.GS_GameOver)
        {
            SetGameState(CurrentGameState.GS_GameOver);

            mPlayer.EndRound();
            sunPivot.EndRound();

            FPSCounter fpsCounter = FPSCounter.Instance();
            fpsCounter.ReportFPSMeasurement(fpsCounter.EndFPSMeasurement());

            StopCoroutine("DoRoundProgressionSequence");
        }
    }

    public void NotifyPlayerDied()
    {
        // Stops the progression wait by name; this only works because StartRound starts it by
        // name.
        StopCoroutine("DoRoundProgressionSequence");
        RoundEnd();
    }

    public void StartRound(bool isRoundRestart = false)
    {
    	introTitleText.text = worldDef.worldName;

        // Every round start spends a demo life, including restarts and portal entries and returns,
        // and stamps the time used by the refill check at startup.
        mDemoLives--;
        SaveGame.SetInt("DemoLives", Instance().mDemoLives);
		SaveGame.SetLong("lifeSaveTime", DateTime.Now.Ticks);
		SaveGame.Save( false, false, false );

        // Game vars last for a single round.
        gameVars.Clear();

        QualitySettings.shadowDistance = shadowDistanceDefault;

        // Entering and leaving a portal continue the same round, so the stats are reset only when
        // neither flag is set.
        bool newRoundStats = !inPortalWorld && !returningFromPortalWorld;
        if (newRoundStats)
        {
            roundStats = new CurrentRoundStats();

            if (Debug.isDebugBuild)
                Debug.Log("GameState.StartRound - Reset Round Stats!");

            roundStats.roundStartTime = Time.time;
        }

        // ExitWorldCleanup destroys the spawn manager, so each new world gets a fresh one, while a
        // restart reuses the existing one.
        if (!mSpawnManager)
        {
            mSpawnManager = ((GameObject)Instantiate(mSpawnManagerPrefab.gameObject, Vector3.zero, Quaternion.identity)).GetComponent<WorldSpawnManager>();
        }


        GameEventStateManager.Instance().Reset(worldDef);

        mSpawnManager.StartRound(worldDef);
        // The player exists only after the spawn manager's StartRound, so everything that uses
        // mPlayer comes after it.
        mPlayer = mSpawnManager.player;

        sunPivot.SetPlayer(mPlayer);
        
        if (newRoundStats)
        {
            mStatsLogic.ResetRound(mStats);
            // The ship's start multiplier seeds both the round's multiplier and its maximum.
            int startMultiplier = mPlayer.GetStartMultiplier();
            roundStats.multiplier = startMultiplier;
            mStatsLogic.UpdateStat(mStats, PlayerStatType.MultiplierReached, startMultiplier);
            roundStats.currentRoundMaxMultiplier = startMultiplier;

        }
                        
        sunPivot.ResetRound(worldDef);
        
        mPlayer.ResetHud();

        mStatsLogic.UpdateStat(mStats, PlayerStatType.RoundsPlayed, 1);

        RaceTheSunHUD.Instance().DoIntroFade();

		if (!isRoundRestart)
		{
			// A full collection runs on fresh starts only, not on restarts.
			System.GC.Collect();
		}

		primaryCamera.GetComponent<AudioSource>().Stop();
		
        mPlayer.MusicGenerator().StartRound();

        // The GameStart event gets a throwaway source object, which the spawn manager removes at
        // round cleanup.
        SpawnObjectScriptBase gameStartObj = new GameObject("GameStartEvent").AddComponent<SpawnObjectScriptBase>();
        mSpawnManager.AddRoundCleanupObj(gameStartObj.gameObject);

        GameEventStateManager.Instance().ExecuteEvent("GameStart", gameStartObj);


        // The state must be Playing before CountRoundTimePlayed starts, because that loop ends as
        // soon as the state is anything else.
        SetGameState(CurrentGameState.GS_Playing);
        if (newRoundStats)
            mRoundsPlayedThisSession++;

		sunPivot.BeginRound();
		// The intro title shows only when the round begins at stage 0.
		introTitleText.gameObject.SetActive(mSpawnManager.CurrentStage() == 0);
		Analytics.TrackEvent("Gameplay", "Started_Round");
        FPSCounter.Instance().StartFPSMeasurement();

        // Both coroutines are started by name so that StopCoroutine with the same name can stop
        // them.
        StartCoroutine("CountRoundTimePlayed");
        StartCoroutine("DoRoundProgressionSequence");

    }

    IEnumerator CountRoundTimePlayed()
    {
        // Adds one SecondsPlayed for each scaled second of play. The state is checked before the
        // wait, so a second that began during play is still counted after the round has ended.
        while (Instance().mCurrentState == CurrentGameState.GS_Playing)
        {
            yield return new WaitForSeconds(1);
            mStatsLogic.UpdateStat(mStats, PlayerStatType.SecondsPlayed, 1);
        }
    }

    public void NotifyPlayerRestart()
    {
        // Restarts only from the game-over state. Dying in a portal world restarts the saved
        // master world rather than the portal world.
        if (mCurrentState == CurrentGameState.GS_GameOver)
        {

            if(overrideParms != null && Debug.isDebugBuild)
            {
                Debug.Log("Restarting with override parms: " + overrideParms.startStageIndex);
            }

            if (portalSaveWorldState != null)
            {
                if(Debug.isDebugBuild)
                    Debug.Log("Returning to world from portal: " + portalSaveWorldState.worldInfo.name);

                inPortalWorld = false;
                ExitWorldCleanup();
                overrideParms = null;

                WorldInfo master = portalSaveWorldState.worldInfo;
                portalSaveWorldState = null;
                // With no override, the master world loads at its default start.
                EnterGameMode(master, null, null);
            }
            else
            {
                StartRound(true);
            }

            
        }
    }

    public void EnterGameMode(WorldInfo worldInfo, GameEnvironmentOverride OverrideParms, OnFinishLoading onSuccesss, OnFinishLoading onFailed = null)
	{
		// Loading is spread over frames in EnterGameModeDelayed. onSuccess runs after the round
		// has started, and onFailed runs only when no world definition was produced.
		StartCoroutine (EnterGameModeDelayed(worldInfo, OverrideParms, onSuccesss, onFailed));
	}

    public void SetVRViewBlockEnabled(bool enabled)
    {
        //loading block, to stop player from looking around while world is being created
        ColorOverlay colorOvr = VRUICamera.GetComponent<ColorOverlay>();
        // Needs a ColorOverlay component on the VR UI camera.
        colorOvr.enabled = enabled;
    }

	IEnumerator EnterGameModeDelayed(WorldInfo worldInfo, GameEnvironmentOverride OverrideParms, OnFinishLoading onSuccess, OnFinishLoading onFailed = null)
	{
        float startTime = Time.realtimeSinceStartup;

        // Loading dialogs are skipped in VR and whenever override parameters start past stage 0.
        bool showDialogs = !IsVRMode() && (OverrideParms == null || OverrideParms.startStageIndex == 0);
        if(showDialogs)
            NGUIManager.Instance().Dialog("LOADING", "Please wait...\n\nLoading world file...", DialogType.NO_BUTTONS, null, null, null);

        loadedWorldSceneName = null;

        if (IsVRMode())
        {
            SetVRViewBlockEnabled(true);
        }

        // Two frames let the dialog or the VR view block appear before the blocking load.
        yield return null;
		yield return null;

        if (mStats == null)
            Debug.LogWarning("GameState.mStats was null in EnterGameModeDelayed!");

        overrideParms = OverrideParms;
        Powerup.ResetAllPowerupsList();
        if (OverrideParms != null && Debug.isDebugBuild)
        {
            Debug.Log("Entering game mode with overrideParms. Region: " + OverrideParms.startStageIndex);
        }

        string saveKey = WorldBrowser.GetSaveKeyForLevel(worldInfo);
        
        // The first entry into a world sets its save key to 1 and marks the world browser dirty.
        if(SaveGame.GetInt(saveKey,0) == 0)
        {
            //just huge hack to force this to reload the scores for the vine scrool! since its used way down the line.
            NGUIManager.Instance().screen_Worlds.SetDirty(false,true);
            SaveGame.SetInt(saveKey,1);
        }

        // Apocalypse rules apply to built-in worlds whose file name contains Apocalypse.
        bPlayingApocalypseMode = (worldInfo.IsBuiltInWorld() && worldInfo.localFile.name.Contains("Apocalypse"));

        bool useOptimization = worldInfo.optimizedLoad;
        if(!useOptimization)
        {

			WorldSaveData save = null;

            // A world with cached data skips the file read.
            if(worldInfo.cachedWorldData != null)
            {
               save = worldInfo.cachedWorldData;
            }
            else
            {
                save = WorldSaveLoad.LoadFromFile(worldInfo.localFile.name, false, worldInfo.localFile.folder);
            }

            if (showDialogs)
                NGUIManager.Instance().Dialog("LOADING", "Please wait...\n\nInitializing world...", DialogType.NO_BUTTONS, null, null, null);

            yield return null;
            yield return null;

            WorldSaveLoad.PostLoadWorldDef(save.worldDef, false);
            worldDef = save.worldDef;
            
        }
        else
        {            
            // Optimized worlds use the definition preloaded at startup and load their scene
            // additively, waiting frame by frame and then one frame more before the scene is
            // post-processed into the definition.
            worldDef = preloadedWorldDefs[worldInfo.localFile.name];

            if (worldDef == null)
            {
                Debug.LogError("Couldn't find precached worldDef for :" + worldInfo.localFile.name);
                yield break;
            }
            Debug.Log("Load optimized level");
            AsyncOperation loader = SceneManager.LoadSceneAsync(worldInfo.localFile.name, LoadSceneMode.Additive);

            while (!loader.isDone)
            {
                yield return null;
            }

            yield return null;

             worldDef = WorldSaveLoad.PostLoadWorldScene(worldDef);
             // Recording the scene name lets the cleanup coroutine unload it later.
             loadedWorldSceneName = worldInfo.localFile.name;
        }


        SetVRViewBlockEnabled(false);
        NGUIManager.Instance().DialogClose();

        if (worldDef != null)
        {
            // Portal worlds do not replace the master world, so the return and restart paths still
            // know where to go.
            if(!inPortalWorld)
            {
                currentMasterWorldInfo = worldInfo;
            }
            
            // GotoModeStart starts the round before onSuccess runs.
            GotoModeStart();

            float loadTime = Time.realtimeSinceStartup - startTime;
            if(onSuccess != null)
            {
                onSuccess();
            }

            if (!inPortalWorld && Platform.SupportsRichPresence())
            {
				yield return StartCoroutine (Platform.SetPresence (worldInfo.localFile.name));
            }
        }
        else
        {
            if (onFailed != null)
            {
                onFailed();
            }
        }
        
    }

	public bool GetSaveKeysForLevel(WorldInfo worldInfo, out string alltime, out string daily)
	{
		// Only the three built-in leaderboard modes have keys; any other world, or null, returns
		// false with both keys empty.
		bool result = true;
		alltime = string.Empty;
		daily = string.Empty;

		if (worldInfo != null && worldInfo.IsBuiltInWorld() )
		{
			switch(worldInfo.localFile.name)
			{
			case "Basic":
				alltime = "BasicHighscore";
					daily = "BasicDailyHighscore";
				break;
			case "Apocalypse":
					alltime = "ApocalypseHighscore";
					daily = "ApocalypseDailyHighscore";
				break;
			case "Labyrinth":
					alltime = "LabyrinthHighscore";
					daily = "LabyrinthDailyHighscore";
				break;
			default:
				result = false;
				break;
			}
		}
		else
        {
			result = false;
		}

		return result;
	}

	public bool RegionClearedShouldContinue()
    {
        // While a portal trip is active, finishing a region starts the return and tells the caller
        // not to go on; otherwise the caller continues.
        if(portalSaveWorldState != null)
        {
            StartCoroutine(ReturnFromPortalSequence());
            return false;
        }
        else
        {
            return true;
        }
    }

    IEnumerator ReturnFromPortalSequence()
    {
        returningFromPortalWorld = true;
        // A one-second white fade covers the teardown of the portal world.
        RaceTheSunHUD.Instance().DoScreenFade(Color.white, 1.0f, 2f, 1f);
        yield return new WaitForSeconds(1.0f);

        ExitWorldCleanup();

        // This local hides the overrideParms property, which is why the success callback writes
        // this.overrideParms.
        GameEnvironmentOverride overrideParms = new GameEnvironmentOverride();
        // Resumes one stage past the stage where the portal was entered: a portal taken in stage 2
        // returns into stage 3.
        overrideParms.startStageIndex = portalSaveWorldState.region + 1;
        // Cleared before loading so that EnterGameModeDelayed treats the world as the master world
        // again.
        inPortalWorld = false;
        mPlayer.hudObj.portalIndicatorObj.SetActive(false);
        EnterGameMode(portalSaveWorldState.worldInfo, overrideParms, () =>
        {
            //enter stage at previous position+1            
            portalSaveWorldState = null;
            // The override and the return flag are cleared only once the return load has
            // succeeded.
            this.overrideParms = null;
            returningFromPortalWorld = false;
            if (Debug.isDebugBuild)
                Debug.Log("Returned from portal complete");
        },
        () =>
        {
            Debug.LogError("Couldn't return from portal world!!");
        });
    }

    public void GotoModeStart()
    {
        StartRound(false);
    }

    public void NotifyPlayerEditMode()
    {
        if (mCurrentState != CurrentGameState.GS_EditMode)
        {
           StartEditMode();

        }
    }

    public void EnterPortalWorld()
    {
        StartCoroutine(DoPortalWorldSequence());
    }

    IEnumerator DoPortalWorldSequence()
    {

        // Records the stage and the master world to come back to before anything is torn down.
        portalSaveWorldState = new SavedWorldState();
        portalSaveWorldState.region = mPlayer.Stage();
        portalSaveWorldState.worldInfo = currentMasterWorldInfo;

        // This tagged fade is cancelled by name in EnteredPortalWorld once the portal world is
        // running.
        RaceTheSunHUD.Instance().DoScreenFade(Color.white, 1f, 20f, 0f, "worldtransition");

        primaryCameraRoot.transform.parent = null;

        yield return new WaitForSeconds(1f);

        overrideParms = new GameEnvironmentOverride();
        // The portal world starts at the same stage index the player was in.
        overrideParms.startStageIndex = portalSaveWorldState.region;
        ExitWorldCleanup();

        // Set after cleanup and before loading, so that EnterGameModeDelayed leaves
        // currentMasterWorldInfo alone and StartRound keeps the round stats.
        inPortalWorld = true;

        if(Debug.isDebugBuild)
            Debug.Log("Entering portal world");

        // A downloaded portal world is tried first. If there is none, or its load fails,
        // PortalWorldFailed falls back to a built-in one.
        WorldInfo portalWorldInfo = Platform.GetPortalLevelInfo();

        if (portalWorldInfo != null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Entering portal world: " + portalWorldInfo.name);
            }

            Instance().EnterGameMode(portalWorldInfo, overrideParms,
             () =>
             {
                 PortalWorldSucceeded();
             },
             () =>
             {
                 PortalWorldFailed("Portal world launch failed.");
             });
        }
        else
        {
            PortalWorldFailed("No workshop portal world info available");
        }
    }

    public void PortalWorldSucceeded()
    {
        StartCoroutine(EnteredPortalWorld());
    }

    public void PortalWorldFailed(string failMessage)
    {
        Debug.Log("Couldn't load mod world: " + failMessage);
        overrideParms = new GameEnvironmentOverride();
        overrideParms.startStageIndex = portalSaveWorldState.region;

        // Example: a date seed of 123 with five local portal worlds gives index 3, the fourth
        // entry, so the same day always picks the same world.
        int portalSeed = GetDateSeed() % mLocalPortalWorlds.Count;
        WorldInfo wi = mLocalPortalWorlds[portalSeed];

        EnterGameMode(wi, overrideParms, () =>
        {
            StartCoroutine(EnteredPortalWorld());
        },
        () =>
        {
            Debug.LogWarning("Couldn't load local portal world!");
        });
    }

    IEnumerator EnteredPortalWorld() 
    {
    	Debug.Log("Entered portal world.");
    	roundStats.enteredPortal = true;
    	// Outside VR the transition fade is cancelled at once; in VR it stays until the end of
    	// this sequence.
    	if (!IsVRMode())
        	RaceTheSunHUD.Instance().CancelScreenFade("worldtransition");
        string worldName = (worldDef.worldName != null)? worldDef.worldName : "Unnamed World";
        string author = (worldDef.worldAuthor != null)? worldDef.worldAuthor : "Unknown Author";
        author = null;
        NGUIManager.Instance().UserWorldMsg_Activate(worldName, author);
        // The world name shows for 3 seconds, and then a quarter-second white fade covers hiding
        // the message and showing the portal indicator.
        yield return new WaitForSeconds(3f);
        RaceTheSunHUD.Instance().DoScreenFade(Color.white, 0.25f, 0.25f, 0.5f);
        yield return new WaitForSeconds(0.25f);
        NGUIManager.Instance().UserWorldMsg_Deactivate();
        mPlayer.hudObj.portalIndicatorObj.SetActive(true);
        if (IsVRMode())
        {
            RaceTheSunHUD.Instance().CancelScreenFade("worldtransition");
        }
    }

    public int GetDateSeed()
    {
        // The order is FixedSeed when it is 0 or more, then the server day code, then the local
        // day of year (1 to 366), which is cached as the day code on first use.
        if (FixedSeed >= 0)
            return FixedSeed;

        if (DateCode == -1)
        {
            DateCode = DateTime.Now.DayOfYear;
            Debug.Log("Initialized DateCode from local clock:" + DateCode);
        }
        return (int)DateCode;
    }

	public static string GetSkuCode()
	{
		// Appended to the version string to form the build type reported to analytics.
		return "android";
	}

    public IEnumerator CheckForGameUpdate()
    {     

        yield return null; 

        // Finishes after one frame without any check and marks the version check as done.
        bFinishedVersionCheck = true;
    }

    void SpawnMusicGenerator()
    {
        // The generator is created only when a prefab is set and none exists yet.
        if (mMusicGeneratorPrefab && !mMusicGenerator)
        {
            
            GameObject musicGenObj = Instantiate(mMusicGeneratorPrefab.gameObject,
                Vector3.zero, Quaternion.identity) as GameObject;
            mMusicGenerator = musicGenObj.GetComponent<MusicGenerator>();
            mMusicGenerator.Init();
            musicGenObj.transform.parent = persistentObjectRoot;
        }
    }

    public void ActivateLeaderboard(WorldInfo worldInfo) {
		bool isSignedIn = Social.localUser.authenticated;
		// While the platform leaderboard UI is open, UI input is disabled; without a signed-in
		// user a dialog is shown instead.
		if (isSignedIn) {
            GooglePlayPlatform.ShowLeaderboardUI(worldInfo);
			UICamera.disableInput = true;
		}else{
            string msg = "Not signed in to Google Play Services";
            NGUIManager.Instance().Dialog("Google Play", msg, DialogType.OK, null, null, null);                
        }

    }

    public object GetGameVar(string varName)
    {
        object outObj = null;
        // Returns null for an unknown name, the same as for a stored null.
        gameVars.TryGetValue(varName, out outObj);
        return outObj;
    }

    public void SetGameVar(string varName, object value)
    {
        // Adds or overwrites; values last until the next StartRound clears them.
        gameVars[varName] = value;
    }

    public bool ShouldSubmitHighscore()
    {
        // Submission depends on the master world, so a round that went through a portal still
        // submits to the world it started in.
        return (currentMasterWorldInfo != null && currentMasterWorldInfo.hasLeaderboards);
    }

    public bool IsBuiltInMode()
    {
        return (currentMasterWorldInfo != null && currentMasterWorldInfo.IsBuiltInWorld());
    }

    public bool IsApocalypseMode()
    {
        return (bPlayingApocalypseMode);
    }

    public static bool IsVRMode()
    {
        return isVRModeOn;
    }

    public void TryStartVR()
    {
    }

    public void SetVREnabled(bool enabled)
    {
        // Turning VR on moves the GUI to the VR camera, shows the rear-view block and forces
        // first-person view. Turning it off swaps back and resets the player's FOV but leaves the
        // camera mode as it is.
        if (enabled)
        {
            VRControls.LoadControlMode();           
            isVRModeOn = true;

            //NGUICamera
            NGUICam.GetComponent<Camera>().enabled = false;

            //NGUIVRCamera
            VRUICamera.SetActive(true);

            vrRearViewBlock.SetActive(true);
            
            currentCameraMode = CameraMode.FirstPerson;
        }
        else
        {          
            isVRModeOn = false;

            //NGUICamera
            NGUICam.GetComponent<Camera>().enabled = true;

            //NGUIVRCamera
            VRUICamera.SetActive(false);

            vrRearViewBlock.SetActive(false);
          
            if(mPlayer)
                mPlayer.ResetFOV();
        }
    }

    public void OnApplicationQuit()
    {
        Debug.Log("Quitting Race The Sun...");

		Platform.Shutdown();

        
        //this forcibly kills an android process that wont't stop executing due to apps downloading from dropbox.
		if(!Application.isEditor)
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }

    public IEnumerator GetInWorldPlayerHighscores(Action<List<FloatingScoreData> > OnComplete)
    {
        // Builds the score markers shown in the world: the local all-time best, the friends' daily
        // scores, and then the local daily best when it differs. OnComplete always runs, with an
        // empty list when the world has no leaderboards.
        WorldInfo worldInfo = currentMasterWorldInfo;

        List<FloatingScoreData> scoreData = new List<FloatingScoreData>();
        if (!worldInfo.hasLeaderboards)
        {
            OnComplete(scoreData);
            yield break;
        }




        string alltime = StringManager.GetString("menuLeaderboard_AllTime");
        string today = StringManager.GetString("menuLeaderboard_Today");
        string personalBest = StringManager.GetString("score_PersonalBest");

        string lvlName = worldInfo.localFile.name; 

        long dailyScoreFromSaveFile = 0;
        long allTimeScoreFromSaveFile = 0;
        long dailyScore = 0;

        SaveGame.GetLocalScoresForLevel(lvlName, out dailyScoreFromSaveFile, out allTimeScoreFromSaveFile);

        if (allTimeScoreFromSaveFile > 0)
        {
            FloatingScoreData data = new FloatingScoreData();
            data.displayText = personalBest+"("+alltime+"): ";
            data.score = allTimeScoreFromSaveFile;
            data.isLocalUser = true;
            data.daily = false;
            data.onPass = () =>
            {
                Instance().mPlayer.SetPlayerMessage("New all-time highscore!", 3.0f, 10, true);
            };

            scoreData.Add(data);
        }

        bool getLeaderboardScores = Platform.HasFriendsList();
        // This local hides the field of the same name.
        bool gotLeaderboardScores = false;
        if (getLeaderboardScores)
        {
            // Up to 25 friends' daily scores are requested. Both callbacks set the flag, so the
            // wait below ends on success or failure.
            Platform.DownloadScores(worldInfo,LeaderboardType.Daily, 0, 25, LeaderboardFilter.Friends, (scores) =>
            {
                for (int i = 0; i < scores.Count; ++i)
                {
                    Hashtable t = scores[i];
                    string userName = (string)t["username"];

                    long returnScore;
                    // Parsed with the invariant culture; a score that cannot be parsed leaves 0.
                    long.TryParse((string)t["score"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out returnScore);

                    // The local user's own row becomes dailyScore instead of a marker.
                    if (userName == Platform.GetUsername())
                    {
                        dailyScore = returnScore;
                    }
                    else
                    {                        
                        FloatingScoreData data = new FloatingScoreData();
                        data.displayText = userName + ": ";
                        data.score = returnScore;
                        data.isLocalUser = false;
                        data.daily = true;
                        scoreData.Add(data);
                    }

                }

                gotLeaderboardScores = true;
            },
            (failString) =>
            {
                Debug.LogWarning("Failed to download scores for in world display: " + failString);
                gotLeaderboardScores = true;
            });

            while (!gotLeaderboardScores)
            {
                yield return null;
            }
        }        

        // Example: an all-time 9000 and a daily 4000 add a daily marker, while a daily 9000 equals
        // the all-time score and adds none.
        if(allTimeScoreFromSaveFile != dailyScore && dailyScore > 0)
        {
            FloatingScoreData data = new FloatingScoreData();
            data.displayText = personalBest + "(" + today + "): ";
            data.score = dailyScore;
            data.isLocalUser = true;
            data.daily = true;
            data.onPass = () =>
            {
                Instance().mPlayer.SetPlayerMessage("New Daily highscore!", 3.0f, 10, true);
            };

            scoreData.Add(data);
        }
        
        OnComplete(scoreData);
    }


    static bool useTestParseApp = false;
    static bool initializedParse = false;
    
    void InitPlatform()
    {
        // Creates the platform object under the persistent root and calls its Init by message.
        GameObject g = new GameObject("Platform");
        g.transform.parent = persistentObjectRoot;

        Debug.Log("Creating Android Platform.");
        g.AddComponent<GooglePlayPlatform>();
        g.SendMessage("Init");
    }

    private void CheckCheatCodeInput()
    {
        if (Input.anyKeyDown)
        {
            // Example: L, O, V, E in order completes the sequence, while L, O, X resets it to 0. A
            // key that breaks the sequence is not counted as its first key.
            if (Input.GetKeyDown(levelUpCheat[levelupCheatProgress]))
            {
                levelupCheatProgress++;
            }
            else
            {
                levelupCheatProgress = 0;
            }

            if (levelupCheatProgress == levelUpCheat.Length)
            {
                LevelUpCheat();
                levelupCheatProgress = 0;
            }
        }
    }

    private void LevelUpCheat()
    {
        Debug.Log("Level up cheat!");
        bool passed = false;
        // During play the cheat finishes an objective, and on the options screen it forces a
        // level-up; the ship's level-up sound plays only when one of these happened.
        if (mCurrentState == CurrentGameState.GS_Playing)
        {
            Debug.Log("finishing an objective!");
            mStatsLogic.ForceObjectiveFinish(mStats);
            passed = true;
        }
        else if (NGUIManager.Instance().screen_Options.gameObject.activeInHierarchy)
        {
            Debug.Log("Force levelup!");
            mStatsLogic.ForceLevelUp(mStats);
            passed = true;
        }

        if (passed)
        {
            int shipIndex = SaveGame.GetInt("ShipIndex", 0);
            // ShipIndex chooses the ship prefab whose sound is played, so the stored index must
            // lie within mPlayerPrefab.
            mMusicGenerator.PlayOneShotFX(mPlayerPrefab[shipIndex].mTriLevelupSound, Camera.main.GetComponent<AudioSource>(), 1);
        }
    }


    public void InitParse()
    {
    }
    
    public void NotifyDLCUpdated()
    {
        NGUIManager.Instance().NotifyDLCUpdated();
    }

    public void ToggleIOSTouchControls()
    {
        // Flips between the two touch modes; any other value is left as it is but is still saved.
        switch (currentIOSTouchMode)
        {
            case IOSTouchMode.ForceTouch:
                {
                    currentIOSTouchMode = IOSTouchMode.TouchArea;
                }
                break;

            case IOSTouchMode.TouchArea:
                {
                    currentIOSTouchMode = IOSTouchMode.ForceTouch;
                }
                break;
        }

        SaveGame.SetInt("IOSTouchMode", (int)currentIOSTouchMode);
        SaveGame.Save(false, false, false);
    }

    void OnDestroy()
    {
        Debug.Log("nulling GameState");
        // Clearing the cache lets Instance() find a replacement GameState later.
        m_Singleton = null;
    }
    
}

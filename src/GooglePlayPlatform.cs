using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;

using GooglePlayGames;
using UnityEngine.SocialPlatforms;

using UnityEngine.Purchasing;

using UnityEngine.Purchasing.Security;

/// <summary>
/// Google play platform.
/// Handles Google Play Achievements, SavesLoads, Leaderboards, and Purchasing
/// </summary>
public class GooglePlayPlatform : MonoBehaviour, IPlatform, IStoreListener
{

    #region initialization things
    string saveFileLocation;

    private class GooglePlayAchievement
    {
        public string id;
        public string name;
        public int maxValue;

        public GooglePlayAchievement(string achievementName, int max, string achievementID)
        {
            name = achievementName;
            id = achievementID;
            maxValue = max;
        }
    }

    const string SAVE_FILE_NAME = "rts_save_local.xml";
    const string SAVE_FILE_NAME_CLOUD = "rts_save.xml";

    /// <summary>
    /// has the Platform finished initializing
    /// </summary>
    bool initialized = false;

    int currentDailyLeaderboardIndex = 0;

    /// <summary>
    /// screenshot
    /// </summary>
    Texture2D ScreenImage;

    public void Init()
    {
        Platform.SetPlatform(this);

        Application.targetFrameRate = 60;

        saveFileLocation = Application.persistentDataPath + "/" + SAVE_FILE_NAME;

        GameState.Instance().DiffusionObj.onCompleted += new Diffusion.OnCompleted((DiffusionPlatform platform) =>
        {
            UICamera.disableInput = false;
        });

        GameState.Instance().DiffusionObj.onCancelled += new Diffusion.OnCancelled(() =>
        {
            UICamera.disableInput = false;
        });

        StartCoroutine(SignIn());
    }
    #endregion

    #region GooglePlayLibrary
    #region Signin stuff
    static bool? signedIn = null;
    public bool?IsSignedIn()
    {
        return signedIn;
    }

    static bool? LoggedOn()
    {
        return signedIn;
    }

    public bool IsSignedInAndConnected()
    {
        return Social.localUser.authenticated;
    }

    static bool LoggedInToGPlay()
    {
        return (LoggedOn() == true && GameState.Instance().serverInfo != null);
    }

    /// <summary>
    /// tries to sign into google play
    /// </summary>
    /// <returns>The in.</returns>
    public IEnumerator SignIn()
    {
        //if user is already signed in, then don't go to google sign in
        if (Social.localUser.authenticated)
        {
            signedIn = true;
            yield break;
        }

        bool signInSuccess = false;
        bool proceed = false;

        //Configure initialization and activate Play Games Platform.
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                string authCode = PlayGamesPlatform.Instance.GetIdToken();
            }
            else
            {
                Debug.Log("Authentication Failed: " + Social.localUser.id);
            }
            signInSuccess = success;
            proceed = true;
        });

        while (!proceed)
        {
            yield return null;
        }
        signedIn = signInSuccess;
        InitializeAchievementRefs();

        initialized = true;
    }

    /// <summary>
    /// Signs out of google play
    /// </summary>
    public void SignOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }
    #endregion

    /// <summary>
    /// Returns if the Platform has been initialized
    /// </summary>
    /// <returns></returns>
    public bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// Called at quit
    /// </summary>
    public void Shutdown()
    {
    }

    public bool SupportsWorkshop()
    {
        return false;
    }

    public bool SupportsLatestNews()
    {
        return false;
    }

    public bool SupportsRichPresence() {
        return false;
    }

    public IEnumerator SetPresence(string presence) {
        yield break;
    }

    public bool TestedLocalImport()
    {
        return true;
    }

    /// <summary>
    /// Sets the current daily index
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetLeaderboardDailyIndex(int index)
    {
        //Not Sure we support this yet
        return;
    }
    #region Leaderboards
    public void DownloadScores(WorldInfo info, LeaderboardType type, int startIndex, int endIndex, LeaderboardFilter filter,  Action<List<Hashtable>> OnComplete, Action<string> OnFail)
    {
        if (!IsSignedInAndConnected())
        {
            OnFail("Not signed in");
            return;
        }
        ILeaderboard leaderboard = Social.CreateLeaderboard();
        leaderboard.id = leaderboardToGPlayIDs[info.localFile.name];
        leaderboard.timeScope = type == LeaderboardType.Daily ? TimeScope.Today : TimeScope.AllTime;
        leaderboard.userScope = filter == LeaderboardFilter.Friends ? UserScope.FriendsOnly : UserScope.Global;
        leaderboard.range = new UnityEngine.SocialPlatforms.Range(Mathf.Max(startIndex, 1), endIndex - Mathf.Max(startIndex, 1) + 1);
        leaderboard.LoadScores((bool success) =>
        {
            if (!success)
            {
                OnFail("Error calling leaderboard.LoadScores");
                return;
            }
            List<Hashtable> rows = new List<Hashtable>();
            foreach (IScore score in leaderboard.scores)
            {
                Hashtable row = new Hashtable();
                row["username"] = score.userID == Social.localUser.id ? Social.localUser.userName : score.userID;
                row["score"] = score.value.ToString();
                row["ranklabel"] = score.rank.ToString();
                rows.Add(row);
            }
            OnComplete(rows);
        });
    }
    
    public void CancelScoreAndAvatarDownload()
    {
    }

    /// <summary>
    /// Gets the number of days of daily leaderboards we track.
    /// </summary>
    /// <returns>The daily leaderboard history count.</returns>
    public int GetDailyLeaderboardHistoryCount()
    {
        return 7;
    }
    #endregion

    /// <summary>
    /// Checks for resyncing for those players that had disabled cloud saves previously.
    /// Called at end of rounds, or at opening WorldSelect
    /// </summary>
    void CheckCloudSaveResync()
    {
        if (GameState.loadSequenceDone && SaveGame.GetInt("disable_cloud_save", 0) == 0)
        {
            StopCoroutine("resyncCloudSave");
            StartCoroutine("resyncCloudSave");
        }
    }

    Coroutine resyncDownload;
    IEnumerator resyncCloudSave()
    {
        if (resyncDownload != null)
        {
            StopCoroutine(resyncDownload);
        }

        bool canceled = false;
        NGUIManager.Instance().Dialog("Please Wait...", "Syncronizing cross save", DialogType.CANCEL, null, () => { canceled = true; }, null);

        resyncDownload = StartCoroutine(DoSaveOnline(SaveGame.LocalSaveData(), false,
            () =>
            {
                if (!canceled)
                {
                    NGUIManager.Instance().DialogClose();
                }
            },
            (string failreason) =>
            {
                NGUIManager.Instance().DialogClose();
            }));

        yield return resyncDownload;
    }

    /// <summary>
    /// Called when the app authority has been damaged. Aka: app got paused or something that prevented it from running at some point
    /// We handle much of the input blocking ourselves so we can catch the focus coming back and finish blocking.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (GameState.loadSequenceDone && focus)
        {
            //we reallow input here because we don't want it hanging around unless
            //we need it around.
            UICamera.disableInput = false;
        }
    }

    void OnApplicationPause(bool pause)
    {

    }

    /// <summary>
    /// Workshop stuff...
    /// </summary>
    /// <returns><c>true</c>, if UGC level item homepage was visited, <c>false</c> otherwise.</returns>
    /// <param name="info">Info.</param>
    public bool VisitUGCItemHomepage(WorldInfo info)
    {
        return false;
    }

    public string GetLeaderboardName(WorldInfo info, LeaderboardType type)
    {
        return string.Empty;
    }
    
    public IEnumerator GetRank(WorldInfo info, LeaderboardType type, Action<int, long> OnComplete)
    {
        if (IsSignedInAndConnected())
        {
            string leaderboardName = leaderboardToGPlayIDs[info.localFile.name];

            ILeaderboard leaderboard = Social.CreateLeaderboard();
            leaderboard.id = leaderboardName;
            leaderboard.SetUserFilter(new string[] { Social.localUser.id });

            int rank = 0;
            long score = 0;

            bool? proceed = null;
            leaderboard.LoadScores((bool success) =>
            {
                proceed = success;
            });

            while (proceed == null)
            {
                yield return null;
            }


            if (proceed == true)
            {
                if (leaderboard.scores != null && leaderboard.scores.Length > 0)
                {

                    IScore myScore = leaderboard.scores[0];
                    rank = myScore.rank;
                    score = myScore.value;
                }
            }
            else
            {
                Debug.LogWarning("Error calling leaderboard.LoadScores");
            }

            OnComplete(rank, score);
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(5);
        }

        OnComplete(-1, -1);
    }

    /// <summary>
    /// Submit the score. Lower scores are better.
    /// </summary>
    /// <param name="forWorld">The world the score belongs to</param>
    /// <param name="theScore">The score</param>
    /// <param name="OnCompleteSubmit">Action for completing, regardless of success.</param>
    /// <param name="OnCalculatedRank">Contains the calculated rank from the score submission</param>
    public IEnumerator SubmitScore(WorldInfo forWorld, long theScore, Action OnCompleteSubmit, Action<int> OnCalculatedRank, Action<string> OnFail)
    {
        string gPlayID = leaderboardToGPlayIDs[forWorld.localFile.name];

        bool proceed = false;

        Social.ReportScore(theScore, gPlayID, (bool success) =>
        {
            proceed = true;
        });

        while (!proceed)
        {
            yield return null;
        }
        OnCompleteSubmit();

        ILeaderboard board = Social.CreateLeaderboard();
        board.id = gPlayID;
        board.timeScope = TimeScope.Today;
        board.SetUserFilter(new string[] { Social.localUser.id });

        board.LoadScores((bool result) =>
            {
                if (result)
                {
                    OnCalculatedRank(board.localUserScore.rank);
                }
                else
                {
                    Debug.Log("ERROR LOADING USER SCORE");
                    OnCalculatedRank(-1);
                }
            }
        );
    }

    /// <summary>
    /// Gets the daily suffix string for the current index
    /// </summary>
    /// <returns>The daily suffix.</returns>
    public string GetDailySuffix()
    {
        return "_daily" + currentDailyLeaderboardIndex;
    }

    /// <summary>
    /// Gets the all-time ranking suffix string
    /// </summary>
    /// <returns>The all time suffix.</returns>
    public string GetAllTimeSuffix()
    {
        return "_alltime";
    }

    /// <summary>
    /// Google Play supports friends list
    /// </summary>
    /// <returns><c>true</c>, if friends list was supported, <c>false</c> otherwise.</returns>
    public bool HasFriendsList()
    {
        return true;
    }

    public IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed)
    {
        //create server info
        DateTime now = System.DateTime.UtcNow;

        int utcnow = (now - new DateTime(1970, 1, 1)).Days;

        TimeSpan currentTimeLeft = System.DateTime.UtcNow.Date.AddDays(1) - now;

        long timeleft = (long)currentTimeLeft.TotalMilliseconds;

        CurrentServerInfo info = new CurrentServerInfo
        {
            dateCode = utcnow,
            currentLeaderboardDate = now,
            leaderboardIndex = (utcnow - 3) % GetDailyLeaderboardHistoryCount(),
            leaderboardDailyCount = GetDailyLeaderboardHistoryCount(),
            dateTimeLeft = timeleft,
        };

        infoFetched(info);
        yield break;
    }

    #region ACHIEVEMENTS AND STATS
    Dictionary<string, List<GooglePlayAchievement>> GP_Achievements = new Dictionary<string, List<GooglePlayAchievement>>();

    /// <summary>
    /// This is a temporary measure to handle both achievements, and stats on GPG.
    /// Normally, achievement names are different from stat names.
    /// In this, the stat name is the same as a achievement name, and each achievement is < the stat name in value
    /// This way when the stat is updated and overtakes an achievement value, we can tell which one should be called.
    /// </summary>
    void InitializeAchievementRefs()
    {
        GooglePlayAchievement[] achievs = new GooglePlayAchievement[]
        {
            //sky stat areas
            new GooglePlayAchievement("SPARROW", 10, "CgkI0u3lg7kQEAIQAA"),
            new GooglePlayAchievement("SWALLOW", 20, "CgkI0u3lg7kQEAIQAQ"),
            new GooglePlayAchievement("NIGHTHAWK", 30, "CgkI0u3lg7kQEAIQAg"),
            new GooglePlayAchievement("FALCON", 40, "CgkI0u3lg7kQEAIQAw"),
            new GooglePlayAchievement("EAGLE", 50, "CgkI0u3lg7kQEAIQBA"),
            //Points stat areas
            new GooglePlayAchievement("BISHOP", 100000, "CgkI0u3lg7kQEAIQBQ"),
            new GooglePlayAchievement("ROOK", 500000, "CgkI0u3lg7kQEAIQBg"),
            new GooglePlayAchievement("KNIGHT", 1000000, "CgkI0u3lg7kQEAIQBw"),
            new GooglePlayAchievement("KING", 5000000, "CgkI0u3lg7kQEAIQCA"),
            new GooglePlayAchievement("QUEEN", 10000000, "CgkI0u3lg7kQEAIQCQ"),
            //Cloudrun stats areas
            new GooglePlayAchievement("CIRRUS", 1, "CgkI0u3lg7kQEAIQCg"),
            new GooglePlayAchievement("CUMULUS", 2, "CgkI0u3lg7kQEAIQCw"),
            new GooglePlayAchievement("CUMULONIMBUS", 3, "CgkI0u3lg7kQEAIQDA"),
            //Apocalypse
            new GooglePlayAchievement("METEOROID", 4, "CgkI0u3lg7kQEAIQDQ"),
            new GooglePlayAchievement("METEOR", 5, "CgkI0u3lg7kQEAIQDg"),
            new GooglePlayAchievement("METEORITE", 6, "CgkI0u3lg7kQEAIQDw"),
            //Portals
            new GooglePlayAchievement("MAGELLAN", 1, "CgkI0u3lg7kQEAIQEA"),
            new GooglePlayAchievement("ARMSTRONG", 4, "CgkI0u3lg7kQEAIQEQ"),
            new GooglePlayAchievement("ALDRIN", 8, "CgkI0u3lg7kQEAIQEg"),

            new GooglePlayAchievement("MONTGOLFIER", 25, "CgkI0u3lg7kQEAIQEw"),
            new GooglePlayAchievement("WRIGHT", 50, "CgkI0u3lg7kQEAIQFA"),
            new GooglePlayAchievement("GODDARD", 100, "CgkI0u3lg7kQEAIQFQ"),

            new GooglePlayAchievement("LINDBERGH", 3, "CgkI0u3lg7kQEAIQFg"),
            new GooglePlayAchievement("YEAGER", 6, "CgkI0u3lg7kQEAIQFw"),
            new GooglePlayAchievement("GAGARIN", 9, "CgkI0u3lg7kQEAIQGA"),
        };

        if(achievs != null && achievs.Length > 0)
        {
            GP_Achievements.Clear();
            for(int i = 0; i < achievs.Length; i++)
            {
                string stat = string.Empty;

                GooglePlayAchievement achiev = achievs[i];

                switch (achiev.name)
                {
                    case "SPARROW":
                    case "SWALLOW":
                    case "NIGHTHAWK":
                    case "FALCON":
                    case "EAGLE":
                        stat = "FURTHEST";
                        break;
                    case "BISHOP":
                    case "ROOK":
                    case "KNIGHT":
                    case "KING":
                    case "QUEEN":
                        stat = "POINTS_RUN";
                        break;
                    case "CIRRUS":
                    case "CUMULUS":
                    case "CUMULONIMBUS":
                        stat = "CLOUDS_RUN";
                        break;
                    case "METEOROID":
                    case "METEOR":
                    case "METEORITE":
                        stat = "APOCALYPSE";
                        break;
                    case "MAGELLAN":
                    case "ARMSTRONG":
                    case "ALDRIN":
                        stat = "PORTALS";
                        break;
                    case "MONTGOLFIER":
                    case "WRIGHT":
                    case "GODDARD":
                        stat = "TRIS_AIR_RUN";
                        break;
                    case "LINDBERGH":
                    case "YEAGER":
                    case "GAGARIN":
                        stat = "PERFECT_RUN";
                        break;
                }
                if (string.IsNullOrEmpty(stat))
                {
                    Debug.Log("NO API NAME FOR ACHIEVEMENT ID: " + achiev.id);
                }
                else
                {
                    if (!GP_Achievements.ContainsKey(stat))
                        GP_Achievements.Add(stat, new List<GooglePlayAchievement>());

                    GP_Achievements[stat].Add(achiev);
                }
            }
        }
    }

    /// <summary>
    /// Gets a stat with the specified statName.
    /// </summary>
    /// <returns>The stat.</returns>
    /// <param name="statName">Stat name.</param>
    /// <param name="stat">Stat.</param>
    public bool GetStat(string statName, out int stat)
    {
        stat = 0;

        return false;
    }

    /// <summary>
    /// Sets a stat with the specified statName and stat value.
    /// Also takes a boolean that will trigger achievements if desired. Doesn't actually stat anything for online here
    /// </summary>
    /// <returns><c>true</c>, if stat was set, <c>false</c> otherwise.</returns>
    /// <param name="statName">Stat name.</param>
    /// <param name="stat">Stat.</param>
    /// <param name="unlockAchievement">If set to <c>true</c> unlock achievement.</param>
    public bool SetStat(string statName, int stat, bool unlockAchievement)
    {
        if (IsSignedInAndConnected())
        {
            if (unlockAchievement)
            {
                if (GP_Achievements.ContainsKey(statName))
                {
                    foreach (GooglePlayAchievement achiev in GP_Achievements[statName])
                    {
                        float percent = (float)stat / (float)achiev.maxValue * 100.0f;

                        percent = Mathf.Clamp(percent, 0, 100);
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(achiev.id + " progress: " + percent);
                        }
                        Social.ReportProgress(achiev.id, percent, (bool success) =>
                        {
                        });
                    }
                }
                else
                {
                    Debug.Log("Achievement Map does NOT contain key for " + statName);
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// fires off all the stats we need internally after our earned stats are loaded from our internal load-system
    /// </summary>
    /// <param name="stats">Stats.</param>
    public void StatsPostLoad(PlayerCurrentStats stats)
    {
        if (!initialized)
        {
            return;
        }

        //so we can loop through the enum values
        Array types = Enum.GetValues(typeof(PlayerStatType));

        //for each of the statistic types this player has...
        foreach (PlayerStatType statType in types)
        {
            //update that stat with the value we saved locally / remotely 
            GameState.Instance().mStatsLogic.SetStat(statType, true);
        }

        Platform.SetStat("FURTHEST", stats.Level, true);

        long _score = SaveGame.GetLong("BasicHighscore", 0);
        int intScore = (int)System.Math.Min(int.MaxValue, _score);

        Platform.SetStat("POINTS_RUN", intScore, true);
    }

    /// <summary>
    /// Stats are stored internally already; nothing is stored here.
    /// </summary>
    /// <returns><c>true</c>, if stats was stored, <c>false</c> otherwise.</returns>
    public bool StoreStats()
    {
        return false;
    }
    #endregion
    #endregion
   
    #region gamer picture
    /// <summary>
    /// Determine if we have a Gamer Picture of the active user or not.
    /// </summary>
    /// <returns><c>true</c>, we have a gamer picture, <c>false</c> otherwise.</returns>
    public bool ShowGamerPic()
    {
        return false;
    }

    /// <summary>
    /// Gets the gamer pic in "small" size, AKA 64x64
    /// </summary>
    /// <returns>The gamer pic.</returns>
    public Texture2D GetGamerPic()
    {
        return null;
    }

    /// <summary>
    /// Called when the gamer profile portion of the UI is clicked.
    /// </summary>
    /// <param name="gobj">The GameObject we were called from</param>
    public void OnProfileClicked(GameObject gobj)
    {
    }
    #endregion

    #region SaveGame interfacing
    /// <summary>
    /// Does the playerprefs save equivalent of saving online. We use this for the "Not in google play mode" option
    /// mostly a testing scenario.
    /// </summary>
    /// <returns>The save local.</returns>
    /// <param name="data">Data.</param>
    /// <param name="onComplete">On complete.</param>
    public IEnumerator DoSaveLocal(Dictionary<string, object> data, Action onComplete)
    {
        try {
            StringWriter xmlstr = new StringWriter();
            //convert dictionary into useful list, as the serializer can't handle the dictionary class
            List<SaveGame.SaveKeyValue> li = new List<SaveGame.SaveKeyValue>();
            foreach (KeyValuePair<string, object> kvp in data)
            {
                li.Add(new SaveGame.SaveKeyValue()
                {
                    Key = kvp.Key,
                    Value = kvp.Value
                });
            }

            //serialize the list
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<SaveGame.SaveKeyValue>));
            
            serializer.Serialize(xmlstr, li);
            string str = xmlstr.ToString();

            if (str != null || str != string.Empty)
            {
                PlayerPrefs.SetString("XmlSerializedGameData", str);
                onComplete();
            } else
            {
                Debug.LogError("local save buffer was empty!");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("DoSaveLocal Exception: " + ex.Message);
        }
        yield break;
    }

    public void OnConflict(GooglePlayGames.BasicApi.SavedGame.IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        SaveGame.SaveKeyValue[] originalLoadedSaveData = SaveGame.ParseLoadedBytes(originalData);
        SaveGame.SaveKeyValue[] unMergedLoadedSaveData = SaveGame.ParseLoadedBytes(unmergedData);

        Dictionary<string, object> originalDict = SaveGame.KeyListToDictionary(originalLoadedSaveData);
        Dictionary<string, object> unMergedDict = SaveGame.KeyListToDictionary(unMergedLoadedSaveData);

        Dictionary<string, object> mergedData = SaveGame.MergeSaveDataDictionary(originalDict, unMergedDict);

        byte[] finalData = SaveGame.ConvertKeysToBytes(mergedData);


    }

    /// <summary>
    /// Saves the game to google cloud
    /// </summary>
    /// <returns>The save online.</returns>
    /// <param name="data">key -> value in a dictonary of save data</param>
    /// <param name="onComplete">called when complete</param>
    /// <param name="onFailed">called when failed. contains a string of the fail reason</param>
    public IEnumerator DoSaveOnline(Dictionary<string, object> data, bool forceLocalVersion, Action onComplete, Action<string> onFailed)
    {
        if (IsSignedInAndConnected())
        {
            long localRoundsPlayed = (long)data[PlayerStatType.RoundsPlayed.ToString()];
            int localPlayerLevel = (int)data[PlayerStats.STATNAME_LEVEL];
            int localXP = (int)data[PlayerStats.STATNAME_XP_TO_NEXT_LEVEL];

            Dictionary<string, object> mergedKeys = null;

            yield return StartCoroutine(DoLoadOnline(

                (SaveGame.SaveKeyValue[] cloudData) => {

                    if (!forceLocalVersion)
                    {
                        //we need to be sure we don't accidentally clear data if something weird happens to cloud data.
                        Dictionary<string, object> onlineKeys = SaveGame.KeyListToDictionary(cloudData);
                        mergedKeys = SaveGame.MergeSaveDataDictionary(data, onlineKeys);

                        if (mergedKeys.Count >= SaveGame.ReadOnlySaveKeys.Count)
                        {
                            long onlineRoundsPlayed = (long)onlineKeys[PlayerStatType.RoundsPlayed.ToString()];
                            int onlinePlayerLevel = (int)onlineKeys[PlayerStats.STATNAME_LEVEL];
                            int onlineXP = (int)onlineKeys[PlayerStats.STATNAME_XP_TO_NEXT_LEVEL];

                            if (onlineRoundsPlayed > localRoundsPlayed || onlinePlayerLevel > localPlayerLevel || (onlinePlayerLevel == localPlayerLevel && onlineXP > localXP))
                            {
                                StartCoroutine(ForceLoadFromMergedKeys(mergedKeys));
                            }
                        }
                    }
                    //granted, they may have entered a level and lost xp possibly, but we don't care about being 100% bulletproof, just trying to nullify shenanigans
                    else
                    {
                        mergedKeys = data;
                    }
                }, 

                (string failReason) => {
                    Debug.Log("DoLoadOnline failed: " + failReason);
                    //don't care if fail and we're forceloading
                    if (forceLocalVersion)
                        mergedKeys = data;
                })
            );

            if (mergedKeys != null)
            {
                save_data = SaveGame.ConvertKeysToBytes(mergedKeys);
                ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseUnmerged,
                SavedGameOpenedForWrite);

                onOnlineSaveComplete = onComplete;
                onOnlineSaveFailed = onFailed;
            } else
            {
                //should'nt ever happen
                onFailed("Merged keys null");
            }
            yield break;
        }
        onFailed("Failed to save game online.");
    }

    System.Action onOnlineSaveComplete;
    System.Action<string> onOnlineSaveFailed;

    System.Action<SaveGame.SaveKeyValue[]> onOnlineLoadComplete;
    System.Action<string> onOnlineLoadFailed;

    DateTime AppResumeSaveTimeStamp;

    byte[] save_data;

    //Google play saves have a "name" that they are referenced by. This is our "name" for our game progress save.
    const string SAVE_NAME = "RaceTheSunProgress";

    public void SavedGameOpenedForWrite(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {

            if(ScreenImage == null)
            {
                CaptureScreenshot();
            }

            byte[] png = ScreenImage != null ? ScreenImage.EncodeToPNG() : null;
            byte[] data = save_data;

            //describe our game save
            PlayerStats stats = GameState.Instance().mStatsLogic;
            PlayerCurrentStats current = GameState.Instance().mStats;
            long secondsPlayed = stats.GetStat(current, PlayerStatType.SecondsPlayed);

            int minutes = (int)(secondsPlayed / 60);
            int seconds = (int)(secondsPlayed % 60);
            TimeSpan playedLength = new TimeSpan(0, minutes, seconds);

            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

            builder = builder.WithUpdatedDescription("Saved Game at " + System.DateTime.Now);

            if (png != null)
                builder = builder.WithUpdatedPngCoverImage(png);
            else
                Debug.Log("No image avail");

            SavedGameMetadataUpdate updatedMetadata = builder.Build();

            ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, data, SavedGameWritten);

        }
        else
        {
            onOnlineSaveFailed("Error opening save game: " + status);
            Debug.LogWarning("Error opening game: " + status);
        }
    }

    /// <summary>
    /// called when a save game has been successfully written
    /// </summary>
    public void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            //saved, call savecomplete
            onOnlineSaveComplete();

        }
        else
        {
            onOnlineSaveFailed("Online save failed: " + status);
            Debug.LogWarning("Error saving game: " + status);
        }
    }

    IEnumerator ForceLoadFromMergedKeys(Dictionary<string, object> keys)
    {
        NGUIScreen_ObjectivesPanel objs = NGUIManager.Instance().screen_Objectives;

        while (NGUIScreen_ObjectivesPanel.doingEndGameLevelUp)
        {
            yield return null;
        }

        SaveGame.Load(keys);
        GameState.Instance().mStatsLogic.Load(GameState.Instance().mStats);

        if(objs && objs.gameObject.activeInHierarchy)
        {
            objs.ForceUpdatePanel();
        }
    }

    /// <summary>
    /// Load a save game from local player prefs
    /// </summary>
    /// <returns>The load local.</returns>
    /// <param name="onComplete">callback with loaded serialized rule data</param>
    public IEnumerator DoLoadLocal(Action<SaveGame.SaveKeyValue[]> onComplete)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("DoLoadLocal");
        }

        if (!IsInitialized())
        {
            Debug.LogError("Can't load before the platform is initialized");
            yield break;
        }

        SaveGame.SaveKeyValue[] loadedData = null;
        if (PlayerPrefs.HasKey("XmlSerializedGameData"))
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SaveGame.SaveKeyValue[]));
            using (TextReader reader = new StringReader(PlayerPrefs.GetString("XmlSerializedGameData")))
            {
                loadedData = (SaveGame.SaveKeyValue[])serializer.Deserialize(reader);
            }
        } else
        {
            Debug.Log("No save file found locally, returning fresh save data");
            loadedData = SaveGame.GetFreshSaveData();
        }

        onComplete(loadedData);
    }

    /// <summary>
    /// Load a save game from google play saves
    /// </summary>
    /// <returns>The load local.</returns>
    /// <param name="onComplete">callback with loaded serialized rule data</param>
    public IEnumerator DoLoadOnline(Action<SaveGame.SaveKeyValue[]> onComplete, Action<string> onFailed)
    {
        bool finished = false;

        if (Debug.isDebugBuild)
        {
            Debug.Log("DoLoadOnline");
        }

        if (!IsInitialized())
        {
            Debug.LogError("Can't load before the platform is initialized");
            onFailed("Platform is not initialized");
            yield break;
        }
        //saved game has been read, lets use it
        Action<SavedGameRequestStatus, byte[]> onSaveRead = (SavedGameRequestStatus status, byte[] data) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                SaveGame.SaveKeyValue[] loadedData = SaveGame.ParseLoadedBytes(data);

                onComplete(loadedData);
                finished = true;
            }
            else
            {
                Debug.LogWarning("Error getting online game: " + status);
                onFailed("Failed to retrieve online save game: " + status);
                finished = true;
            }
        };
        //we've opened the game, let's read it
        Action<SavedGameRequestStatus, ISavedGameMetadata> onSaveOpen = (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            //successfully opened.
            if (status == SavedGameRequestStatus.Success)
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, onSaveRead);
            }
            else
            {
                onFailed("Failed to load game from online: " + status);
                finished = true;
            }
        };
        if (IsSignedInAndConnected())
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseUnmerged,
                onSaveOpen);
        }
        else
        {
            onFailed("User not logged into Google Play Games.");
            finished = true;
            yield return null;
        }

        while (!finished)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Checks to see if a file exists in the current active user's online save directory 
    /// </summary>
    /// <returns><c>true</c>, if file exists, <c>false</c> otherwise.</returns>
    /// <param name="fileName">File name.</param>
    public bool CloudFileExists(string fileName)
    {
        return false;
    }

    /// <summary>
    /// Downloads the file from the current active user's online save directory
    /// </summary>
    /// <returns><c>true</c>, if succeeded, <c>false</c> otherwise.</returns>
    /// <param name="fileName">File name.</param>
    /// <param name="data">Data.</param>
    public bool DownloadFromCloud(string fileName, out object data)
    {
        data = null;
        return false;
    }

    public bool SupportsSaveToCloud()
    {
        return false;
    }

    public bool SaveToCloud(string fileName, object data)
    {
        return false;
    }

    public bool SaveBytesToCloud(string fileName, byte[] bytes)
    {
        return false;
    }

    public int GetLocalFilesNotOnCloudCount()
    {
        return 0;
    }

    public void SaveLocalFilesNotOnCloud()
    {
    }

    public IEnumerator PublishCloudFile(string fileName, params object[] details)
    {
        yield break;
    }
    
    public bool DeleteCloudFile(string fileName)
    {
        return false;
    }

    public string GetCloudDirectory()
    {
        return string.Empty;
    }

    #endregion

    /// <summary>
    /// Called when the player "upvotes" a level in the browser
    /// </summary>
    /// <param name="vote">If set to <c>true</c> vote.</param>
    public IEnumerator SubmitUserVote(bool vote)
    {
        yield break;
    }

    /// <summary>
    /// Submits the rating to the online file browser
    /// </summary>
    /// <returns>The user rating.</returns>
    /// <param name="info">Info.</param>
    /// <param name="rating">Rating.</param>
    public IEnumerator SubmitUserRating(WorldInfo info, float rating)
    {
        yield break;
    }

    public string[] GetTags()
    {
        return null;
    }

    public List<WorldInfo> GetLocalUserUGCLevelInfo()
    {
        return null;
    }

    /// <summary>
    /// Unsubscribes from a level. Not supported on this platform.
    /// </summary>
    /// <returns>The from level.</returns>
    /// <param name="info">Info.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="onFail">On fail.</param>
    public IEnumerator UnsubscribeFromLevel(WorldInfo info, Action<WorldInfo> onComplete, Action onFail)
    {
        yield break;
    }

    /// <summary>
    /// DEPRECATED WITH BLOB DATA QUERIES
    /// Downloads the level then plays it
    /// </summary>
    /// <returns>The level then play.</returns>
    /// <param name="info">Info.</param>
    /// <param name="onSuccess">On success.</param>
    /// <param name="onFail">On fail.</param>
    public IEnumerator DownloadAndPlayUGCLevel(WorldInfo info, Action onSuccess, Action onFail)
    {
        yield break;
    }

    #region PlatformChange
    public IEnumerator DuplicateUGCLevel(WorldInfo world, string targetFileName, Action OnComplete, Action OnFail)
    {
        yield break;
    }
    #endregion

    #region world info
    /// <summary>
    /// Downloads and contructs WorldInfos based on the given parameters
    /// 
    /// Basically just iterates through the default worldinfo class, in this case.
    /// </summary>
    /// <param name="mode">World query mode</param>
    /// <param name="onWorldInfoFetched">On world info fetched.</param>
    public void DownloadUGCWorldInfos(WorldBrowseMode mode, Action<WorldInfo> onWorldInfoFetched)
    {
        
        switch (mode)
        {
            case WorldBrowseMode.BuiltIn:
                foreach (WorldInfo world in GameState.Instance().mAllGameTypes)
                {
                    if(world.showInMainMenu)
                    {
                        onWorldInfoFetched(world);
                    }
                }

                //removed user worlds and level editors
                break;
            case WorldBrowseMode.LevelEditor:
                Debug.LogError("Android Platform does not support Custom Worlds!");
                break;
            case WorldBrowseMode.UserWorlds:
                Debug.LogError("Android Platform does not support Custom Worlds!");
                break;
            default:
                Debug.LogError("Android Platform does not support Custom Worlds!");
                break;

        }

    }

    /// <summary>
    /// Downloads more detailed descriptions / previews for the given worldinfo
    /// This is to reduce the amount of size per query, as with the amount of setup we
    /// have to do, we may have to send down 20 worldinfos rpc style. It would be ridiculous
    /// to send a 186 KB preview image for each one.
    /// </summary>
    /// 
    /// <returns>The world info details.</returns>
    /// <param name="info">Info.</param>
    /// <param name="onComplete">On complete.</param>
    public IEnumerator PrecacheWorldInfoDetails(WorldInfo info, Action<WorldInfo> onComplete = null)
    {
        if(info == null)
        {
            Debug.LogError("PrecacheWorldInfoDetails passed null WorldInfo!");
            yield break;
        }
        info.precacheMetadataState = WorldInfo.PrecacheState.Loading;

        if(info.previewTexture == null && info.IsBuiltInWorld())
        {
            info.previewTexture = (Texture2D)Resources.Load("Worlds/" + info.localFile.name + "_preview", typeof(Texture2D));
        }

        yield return null;

        info.precacheMetadataState = WorldInfo.PrecacheState.Precached;

        if(onComplete != null)
        {
            onComplete(info);
        }
    }

    public void UnloadWorldInfoDetails(WorldInfo info)
    {
        info.previewTexture = null;
    }

    /// <summary>
    /// Gets the preview image for the given world, if available
    /// </summary>
    /// <returns>The preview image for world.</returns>
    /// <param name="info">Info.</param>
    public Texture2D GetPreviewImageForWorld(WorldInfo info)
    {
        return info.previewTexture;
    }
    #endregion


    /// <summary>
    /// Gets the item status for platform content
    /// </summary>
    /// <returns>The item ownership status.</returns>
    /// <param name="itemCommonID">Item common I.</param>
    public ItemOwnershipState GetItemOwnershipStatus(string itemCommonID)
    {
        return ItemOwnershipState.Included;
    }

    public void InitiateIAPPurchase(string itemID)
    {
    }

    /// <summary>
    /// Portal levels are not supported on this platform
    /// </summary>
    /// <returns>The portal level.</returns>
    public IEnumerator DownloadPortalLevel()
    {
        yield break;
    }

    /// <summary>
    /// gets the currently cached portal level
    /// </summary>
    public WorldInfo GetPortalLevelInfo()
    {
        //not supported on stores, as it's serverside
        return null;
    }

    //Return the message that would be implicidly displayed on error
    public string GetStatusMessage() {
        return "";
    }

    public List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode)
    {
         NGUIScreen_Worlds worldScreen = NGUIManager.Instance().screen_Worlds;

        List<Hashtable> retlist = new List<Hashtable>(6);
         switch (screenMode)
         {
             case WorldBrowseMode.BuiltIn:
                 if(GameState.Instance().mDemoLives <= 0 && IsLimitedDemo()){  
                    retlist.Add(new Hashtable
                    {
                        {"Size", 45},
                        {"label", "Watch ad to Play"},
                        {"OnClick", new UIEventListener.VoidDelegate (worldScreen.OnClick_WatchAd)}
                    });
                 } else {
                    retlist.Add(new Hashtable
                    {
                        {"Size", 45},
                        {"label", StringManager.GetString("menuPlay_play")},
                        {"OnClick", new UIEventListener.VoidDelegate (worldScreen.OnClick_Play)}
                    });
                 }

                 if (selectedWorld.hasLeaderboards)
                 {
                     retlist.Add(new Hashtable
                     {
                         {"label", StringManager.GetString("menuPlay_leaderboard")},
                         {"OnClick", new UIEventListener.VoidDelegate (worldScreen.OnClick_Leaderboard)}
                     });
                 }
                 break;
             case WorldBrowseMode.LevelEditor:
             case WorldBrowseMode.UserWorlds:
             default:
                //removed this functionality, boohiss
                Debug.LogError("Android Platform does not support Custom Worlds!");
                 break;
         }
 
         return retlist;
    }

    public int GetActiveControllerIndex()
    {
        //android platform is 100% touch controlled
        return 1;
    }

    public string GetUsername()
    {
        return Social.localUser.userName;
    }

    public string GetWorldPlayedSaveKey(WorldInfo info)
    {
        return info.localFile.name;
    }

    /// <summary>
    /// Gets the DLC hint for a given file.... legacy stuff....
    /// </summary>
    /// <returns>The DLC hint from file.</returns>
    /// <param name="fileName">File name.</param>
    public string GetDLCHintFromFile(string fileName)
    {
        return string.Empty;
    }

    /// <summary>
    /// Queries the currently owned DLC online items
    /// </summary>
    public IEnumerator QueryDLCInfo()
    {
        yield break;
    }

    /// <summary>
    /// Opens the store overlay for DLC to let the player buy new ones.
    /// </summary>
    void OpenStoreOverlayForDLC(IDLCItem item)
    {

    }

    /// <summary>
    /// Takes a screenshot. Saves the image internally for use later
    /// </summary>
    public void CaptureScreenshot()
    {
        ScreenImage = new Texture2D(Screen.width, Screen.height);
        ScreenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ScreenImage.Apply();
    }

    /// <summary>
    /// Shows the leaderboard UI.
    /// </summary>
    public static void ShowLeaderboardUI(WorldInfo info)
    {
        if (LoggedInToGPlay()) //Hide the UI if not logged in
        {
            ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI(leaderboardToGPlayIDs[info.localFile.name]);
            Social.ShowLeaderboardUI();
        }
    }

    private static Dictionary<string, string> leaderboardToGPlayIDs = new Dictionary<string, string>()
    {
        {"Basic", "CgkI0u3lg7kQEAIQGw" },
        {"Apocalypse", "CgkI0u3lg7kQEAIQHA" },
        {"Labyrinth", "CgkI0u3lg7kQEAIQHQ" }
    };

    private static string FULLVERSION_PRODUCTID = "racethesun_full_game";
    private static string TESTING_ID = "testing_full_unlock";

    #region IAP

    Action<bool, string> mFullGamePurchaseCompleteCallback;
        
    string m_LastTransactionID;
    bool m_PurchaseInProgress;
    IStoreController mStoreController;

    CrossPlatformValidator validator;

    /// <summary>
    /// Returns the platform specific transaction identifier.
    /// </summary>
    /// <returns>The last transaction identifier.</returns>
    public string GetLastTransactionID()
    {
        return m_LastTransactionID;
    }

    /// <summary>
    /// Determines if a purchase is in progress.
    /// </summary>
    /// <returns><c>true</c>, if in progress <c>false</c> otherwise.</returns>
    public bool IsInProgress()
    {
        return m_PurchaseInProgress;
    }

    /// <summary>
    /// Aborts the purchase in progress.
    /// </summary>
    public void AbortPurchaseInProgress()
    {
        m_PurchaseInProgress = false;
    }

    #region Store
    //Consumables can be bought as many times as you wish.
    //Nonconsumables can be bought only once, and the single purchase provides ongoing benefits.
    //Subscriptions can be bought only once, and the single purchase provides ongoing benefits until the user cancels.


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mStoreController = controller;

        validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(GooglePlayTangle.Data(), null, Application.identifier);

        Debug.Log("Available items:");
        foreach (Product p in controller.products.all)
        {
            if (p.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                    new[]
                    {
                        p.metadata.localizedTitle,
                        p.metadata.localizedDescription,
                        p.metadata.isoCurrencyCode,
                        p.metadata.localizedPrice.ToString(),
                        p.metadata.localizedPriceString,
                        p.transactionID,
                        p.receipt
                    }));

                //do a validation check if we have a receipt and have already bought something that's locally saved on device
                if (p.receipt != null && p.definition.type == ProductType.NonConsumable)
                {
                    ValidateReceiptAndUnlock(p);
                }

                //or we don't have a validation reciept and we've never bought the full game, ensure the demo state is set
                if (p.receipt == null && p.definition.id == FULLVERSION_PRODUCTID)
                {
                    SaveGame.SetInt(p.definition.id, 0);
                    mIsDemoMode = true;
                }
            }
        }
    }

    public void InitIAP()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(FULLVERSION_PRODUCTID, ProductType.NonConsumable);

        builder.AddProduct(TESTING_ID, ProductType.Consumable);

        int val = SaveGame.GetInt(FULLVERSION_PRODUCTID, 0);

        mIsDemoMode = true;
        //this way, even if a bogus value gets set, we only count it as bought if it has a 1 in it
        if (val == 1)
        {
            mIsDemoMode = false;
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public string GetFullVersionPriceString()
    {
        Product p = mStoreController.products.WithID(FULLVERSION_PRODUCTID);
        return p.metadata.localizedPriceString;
    }

 public void InitiateFullVersionPurchase(Action<bool, string> onComplete)
 {
     mFullGamePurchaseCompleteCallback = onComplete;

     Product p = mStoreController.products.WithID(FULLVERSION_PRODUCTID);

     if (p != null && p.availableToPurchase)
     {
         Debug.Log(string.Format("Purchasing product asychronously: '{0}'", p.definition.id));
         // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
         mStoreController.InitiatePurchase(p);
     }
     // Otherwise ...
     else
     {
         Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

          //this is already handled onscreen, with the message below
         onComplete(false, "Full game purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
     }

 }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
        initialized = true;
    }

    public bool ValidateReceiptAndUnlock(Product item)
    {
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(item.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                if (null != google)
                {
                    Debug.Log(google.purchaseState);
                    Debug.Log(google.purchaseToken);
                }
            }
        }
        catch (IAPSecurityException ex)
        {
            Debug.Log("Invalid receipt, not unlocking content. " + ex);

            return false;
        }

        // Unlock the appropriate content here.
        if(item.definition.type == ProductType.NonConsumable)
        {
            //check if this one is the full game or not

            SaveGame.SetInt(item.definition.id, 1);

            if (item.definition.id == FULLVERSION_PRODUCTID)
            {
                Debug.Log("UNLOCKING FULL GAME!!");
                mIsDemoMode = false;
                return true;
            }
        }

        if(item.definition.type == ProductType.Consumable)
        {
            if (item.definition.id == TESTING_ID)
            {
                mIsDemoMode = false;
                return true;
            }
        }

        return false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("********************Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        m_LastTransactionID = e.purchasedProduct.transactionID;
        m_PurchaseInProgress = false;

        bool success = ValidateReceiptAndUnlock(e.purchasedProduct);

        string failMsg = string.Empty;

        if (!success)
            failMsg = "Could not validate purchase recipt";

        if (mFullGamePurchaseCompleteCallback != null)
            mFullGamePurchaseCompleteCallback(success, failMsg);

        // Indicate we have handled this purchase, we will not be informed of it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        mFullGamePurchaseCompleteCallback(false, p.ToString());
    }

    bool mIsDemoMode = true;

    public bool IsLimitedDemo()
    {
        return mIsDemoMode;
    }

    public void BackupPurchases()
    {
        if (mIsDemoMode == true)
        {
            SaveGame.SetInt(FULLVERSION_PRODUCTID, 0);
        } else
        {
            SaveGame.SetInt(FULLVERSION_PRODUCTID, 1);
        }
    }
    #endregion
    #endregion
}

/*
 * Forwards every call, unchanged, to one IPlatform implementation held in a static field, so game
 * code can reach sign-in, presence, leaderboards, stats, saves, world downloads and purchases
 * without knowing which platform is running. SetPlatform has to be called before any other member:
 * until then the field is null and each call throws a NullReferenceException. Members that return
 * IEnumerator only hand back the implementation's enumerator. Nothing runs until the caller
 * iterates it, for example as a Unity coroutine, and results come back through the callbacks
 * passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class Platform
{
    /// <summary>
    /// The one implementation behind every member; calling SetPlatform again redirects all calls
    /// made afterwards.
    /// </summary>
    static IPlatform instance;

    public static void SetPlatform(IPlatform platform)
    {
        instance = platform;
    }

    /// <summary>
    /// The nullable result is passed straight through; what null means is left to the
    /// implementation.
    /// </summary>
    public static bool? IsSignedIn()
    {
        return instance.IsSignedIn();
    }

    public static bool IsSignedInAndConnected()
    {
        return instance.IsSignedInAndConnected();
    }

    public static IEnumerator SignIn()
    {
        return instance.SignIn();
    }

    public static void SignOut()
    {
        instance.SignOut();
    }

    public static bool IsInitialized()
    {
        return instance.IsInitialized();
    }

    public static void Shutdown()
    {
        instance.Shutdown();
    }

    public static bool SupportsRichPresence()
    {
        return instance.SupportsRichPresence();
    }

    public static IEnumerator SetPresence(string presence)
    {
        return instance.SetPresence(presence);
    }

    public static void SetLeaderboardDailyIndex(int index)
    {
        instance.SetLeaderboardDailyIndex(index);
    }

    /// <summary>
    /// Returns nothing; scores or failure text arrive only when the implementation calls OnComplete
    /// or OnFail.
    /// </summary>
    public static void DownloadScores(WorldInfo info, LeaderboardType type, int startIndex, int endIndex, LeaderboardFilter filter, Action<List<Hashtable>> OnComplete, Action<string> OnFail)
    {
        instance.DownloadScores(info, type, startIndex, endIndex, filter, OnComplete, OnFail);
    }

    public static void CancelScoreAndAvatarDownload()
    {
        instance.CancelScoreAndAvatarDownload();
    }

    public static int GetDailyLeaderboardHistoryCount()
    {
        return instance.GetDailyLeaderboardHistoryCount();
    }

    public static IEnumerator GetRank(WorldInfo info, LeaderboardType type, Action<int, long> OnComplete)
    {
        return instance.GetRank(info, type, OnComplete);
    }

    /// <summary>
    /// The three callbacks are passed on in order: completion, calculated rank, and failure text.
    /// </summary>
    public static IEnumerator SubmitScore(WorldInfo forWorld, long theScore, Action OnCompleteSubmit, Action<int> OnCalculatedRank, Action<string> OnFail)
    {
        return instance.SubmitScore(forWorld, theScore, OnCompleteSubmit, OnCalculatedRank, OnFail);
    }

    public static bool HasFriendsList()
    {
        return instance.HasFriendsList();
    }

    public static IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed)
    {
        return instance.GetServerInfo(infoFetched, failed);
    }

    /// <summary>
    /// The returned bool comes from the implementation and is passed through untouched.
    /// </summary>
    public static bool SetStat(string statName, int stat, bool unlockAchievement)
    {
        return instance.SetStat(statName, stat, unlockAchievement);
    }

    public static void StatsPostLoad(PlayerCurrentStats stats)
    {
        instance.StatsPostLoad(stats);
    }

    public static IEnumerator DoSaveLocal(Dictionary<string, object> data, Action onComplete)
    {
        return instance.DoSaveLocal(data, onComplete);
    }

    public static IEnumerator DoLoadLocal(Action<SaveGame.SaveKeyValue[]> onComplete)
    {
        return instance.DoLoadLocal(onComplete);
    }

    public static IEnumerator DoLoadOnline(Action<SaveGame.SaveKeyValue[]> onComplete, Action<string> onFailed)
    {
        return instance.DoLoadOnline(onComplete, onFailed);
    }

    public static bool SupportsSaveToCloud()
    {
        return instance.SupportsSaveToCloud();
    }

    public static void DownloadUGCWorldInfos(WorldBrowseMode mode, Action<WorldInfo> onWorldInfoFetched)
    {
        instance.DownloadUGCWorldInfos(mode, onWorldInfoFetched);
    }

    public static IEnumerator DownloadPortalLevel()
    {
        return instance.DownloadPortalLevel();
    }

    public static WorldInfo GetPortalLevelInfo()
    {
        return instance.GetPortalLevelInfo();
    }

    /// <summary>
    /// onComplete defaults to null and is passed on as is, so the implementation receives null when
    /// no callback is given.
    /// </summary>
    public static IEnumerator PrecacheWorldInfoDetails(WorldInfo info, Action<WorldInfo> onComplete = null)
    {
        return instance.PrecacheWorldInfoDetails(info, onComplete);
    }

    public static List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode)
    {
        return instance.GetButtonDataForWorldInfo(selectedWorld, screenMode);
    }

    public static string GetUsername()
    {
        return instance.GetUsername();
    }

    public static string GetWorldPlayedSaveKey(WorldInfo info)
    {
        return instance.GetWorldPlayedSaveKey(info);
    }

    public static IEnumerator QueryDLCInfo()
    {
        return instance.QueryDLCInfo();
    }

    public static void InitIAP()
    {
        instance.InitIAP();
    }

    public static string GetFullVersionPriceString()
    {
        return instance.GetFullVersionPriceString();
    }

    /// <summary>
    /// The purchase outcome comes back through onComplete as a bool and a string.
    /// </summary>
    public static void InitiateFullVersionPurchase(Action<bool, string> onComplete)
    {
        instance.InitiateFullVersionPurchase(onComplete);
    }

    public static bool IsLimitedDemo()
    {
        return instance.IsLimitedDemo();
    }
}

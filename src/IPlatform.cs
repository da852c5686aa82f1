/*
 * Contract each platform backend fills: sign-in, presence, leaderboards, stats, local and online
 * saves, world browsing and downloads, and in-app purchase. Long-running calls return IEnumerator
 * so callers run them as coroutines, as NGUIScreen_Worlds does with PrecacheWorldInfoDetails;
 * others report through Action callbacks, such as DownloadUGCWorldInfos handing over one WorldInfo
 * per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public interface IPlatform
{
    /// <summary>
    /// Nullable result; the launch screen counts only true as signed in, so null reads as not
    /// signed in.
    /// </summary>
    bool? IsSignedIn();
    bool IsSignedInAndConnected();
    IEnumerator SignIn();
    void SignOut();
    bool IsInitialized();
    void Shutdown();

    bool SupportsRichPresence();
    IEnumerator SetPresence(string presence);

    void SetLeaderboardDailyIndex(int index);
    void DownloadScores(WorldInfo info, LeaderboardType type, int startIndex, int endIndex, LeaderboardFilter filter, Action<List<Hashtable>> OnComplete, Action<string> OnFail);
    void CancelScoreAndAvatarDownload();
    int GetDailyLeaderboardHistoryCount();
    IEnumerator GetRank(WorldInfo info, LeaderboardType type, Action<int, long> OnComplete);
    IEnumerator SubmitScore(WorldInfo forWorld, long theScore, Action OnCompleteSubmit, Action<int> OnCalculatedRank, Action<string> OnFail);
    bool HasFriendsList();
    IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed);

    bool SetStat(string statName, int stat, bool unlockAchievement);
    void StatsPostLoad(PlayerCurrentStats stats);

    IEnumerator DoSaveLocal(Dictionary<string, object> data, Action onComplete);
    IEnumerator DoLoadLocal(Action<SaveGame.SaveKeyValue[]> onComplete);
    IEnumerator DoLoadOnline(Action<SaveGame.SaveKeyValue[]> onComplete, Action<string> onFailed);
    bool SupportsSaveToCloud();

    void DownloadUGCWorldInfos(WorldBrowseMode mode, Action<WorldInfo> onWorldInfoFetched);
    IEnumerator DownloadPortalLevel();
    WorldInfo GetPortalLevelInfo();
    /// <summary>
    /// onComplete is optional; the worlds screen passes one to refresh the shown preview.
    /// </summary>
    IEnumerator PrecacheWorldInfoDetails(WorldInfo info, Action<WorldInfo> onComplete = null);
    List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode);
    string GetUsername();
    string GetWorldPlayedSaveKey(WorldInfo info);
    IEnumerator QueryDLCInfo();

    void InitIAP();
    string GetFullVersionPriceString();
    void InitiateFullVersionPurchase(Action<bool, string> onComplete);
    bool IsLimitedDemo();
}

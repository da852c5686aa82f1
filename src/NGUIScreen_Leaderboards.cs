/*
 * Shows a paged leaderboard for one world. The player can switch between daily and all-time
 * boards, worldwide or friends-only, and step back through earlier daily boards. TryInitWithWorld
 * is the entry coroutine: it shows a cancellable loading dialog, signs in and fetches server info
 * if needed, and builds the mode list. It then runs RefreshLeaderboardSequence and polls the
 * shared refreshingLeaderboard flag until a download callback clears it. Later day, page and mode
 * changes move rankIndex or the daily index and restart the same sequence through
 * RefreshLeaderboard. Results arrive as Hashtable rows for the list populator, with extra BACK and
 * NEXT rows added for paging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Platforms;

public class NGUIScreen_Leaderboards : NGUIScreen_Base
{
	/// <summary>
	/// One entry of the mode carousel: the score filter and board type to request, and the heading
	/// shown for it.
	/// </summary>
	public class LeaderboardMasterFilter
	{
		public LeaderboardFilter filter;
		public LeaderboardType type;
		public string title = string.Empty;
	}

	/// <summary>
	/// Options for one refresh run. Both callbacks may be null, and jumpToPlayer makes the sequence
	/// look up the player's rank first and open the page that contains it.
	/// </summary>
	public class RefreshParms
	{
		public OnGotScores success;
		public OnScoresFailed failed;
		public bool jumpToPlayer;
	}

	public delegate void OnGotScores();
	public delegate void OnScoresFailed(string reason);

	/// <summary>
	/// Page size: each download asks for this many ranks, and a page that comes back this full gets
	/// a NEXT row.
	/// </summary>
	public static int HIGHSCORE_LIMIT = 50;

	/// <summary>
	/// Makes OnEnable wire the day buttons only once; without it every re-enable would add another
	/// handler, and one click would move several days.
	/// </summary>
	private bool initialized = false;
	public GameObject screenRoot;
	public GameObject scoresPage;
	public UILabel timeLeftLabel;

	public GameObject nextDayButton;
	public GameObject prevDayButton;
	public UILabel dayLabel;
	public GameObject daySelectorRoot;

	public GameObject dailyTab;
	public GameObject allTimeTab;
	public GameObject friendsFilter;
	public NGUI_ListPopulator list_Board;
	Dictionary<string, int> leaderboardRankMap = new Dictionary<string, int>();
	public UILabel leaderboardStatusLabel;
	public UILabel modeLabel;

	public UILabel leaderboardTitleLabel;
	public GameObject nextModeBtn;
	public GameObject prevModeBtn;

	WorldInfo currentWorld = null;

	/// <summary>
	/// Absolute daily board index handed to the platform, kept within 0..history-1.
	/// dailyBoardDaysOffset is the same position relative to the server's current board: 0 is today
	/// and negative values are past days.
	/// </summary>
	private int dailyBoardGlobalIndex = 0;
	public int dailyBoardDaysOffset = 0;
	/// <summary>
	/// First rank (1-based) of the page on screen; with the default limit, pages start at 1, 51,
	/// 101 and so on.
	/// </summary>
	private int rankIndex = 1;

	List<LeaderboardMasterFilter> allMasterFilterTypes = new List<LeaderboardMasterFilter>();
	/// <summary>
	/// Index into allMasterFilterTypes for the mode on screen; the list is rebuilt by
	/// TryInitWithWorld, so this is reset to 0 there.
	/// </summary>
	private int currentMasterFilterIndex = 0;

	public override void OnEnable()
	{
		if (!initialized)
		{
			initialized = true;
			UIEventListener.Get(nextDayButton).onClick += OnNextDay;
			UIEventListener.Get(prevDayButton).onClick += OnPrevDay;
		}
	}

	/// <summary>
	/// Calls the base OnEnable explicitly because this class's OnEnable override only wires buttons
	/// and does not chain to the base.
	/// </summary>
	public override void EnableScreen()
	{
		base.OnEnable();

		base.EnableScreen();
	}

	#region helper

	/// <summary>
	/// Returns 0 when no rank is cached under the given name.
	/// </summary>
	int GetCachedLeaderboardRank(string leaderboardName)
	{
		int rank = 0;
		if (leaderboardRankMap.ContainsKey(leaderboardName))
		{
			rank = leaderboardRankMap[leaderboardName];
		}
		return rank;
	}

	#endregion

	#region API
	/* 
	 * 
	 * API
	 * 
	 */
	public IEnumerator TryInitWithWorld(WorldInfo world)
	{
		// The object is activated so coroutines can run on it, while the visible root stays hidden
		// until the first download finishes.
		gameObject.SetActive(true);
		screenRoot.SetActive(false);

		bool cancel = false;
		// Cancel only sets a local flag; the wait loop below checks it each frame and stops the
		// refresh.
		NGUIManager.Instance().Dialog("LOADING",
			"Please Wait...",
			DialogType.CANCEL,
			null,
			delegate { cancel = true; },
			null);

		currentMasterFilterIndex = 0;
		if (Platform.IsInitialized())
		{

			if (!Platform.IsSignedInAndConnected())
			{
				Debug.Log("Leaderboard Screen: IsSignedInAndConnected() returned false, initiating sign-in sequence...");
				yield return StartCoroutine(Platform.SignIn());
			}
			else
			{
				Debug.Log("Leaderboard Screen: IsSignedInAndConnected() returned true");
			}
		}

		// Server info supplies the current daily board index and date, so it is fetched before the
		// reset below reads it.
		if (Game().serverInfo == null)
		{
			yield return StartCoroutine(Platform.GetServerInfo(Game().OnServerInfoReceived, Game().OnServerInfoFailed));
		}

		// Error if the signin was cancelled
		if (Game().serverInfo != null && Platform.IsSignedInAndConnected())
		{
			currentWorld = world;
			modeLabel.text = world.name;

			dailyBoardDaysOffset = 0;
			ResetLeaderboardParameters();

			// Friends modes are added only when the platform has a friends list, so the list holds
			// two or four entries in the order daily world, daily friends, all-time world,
			// all-time friends.
			bool platformHasFriends = Platform.HasFriendsList();

			allMasterFilterTypes.Clear();
			allMasterFilterTypes.Add(new LeaderboardMasterFilter { filter = LeaderboardFilter.World, type = LeaderboardType.Daily, title = "Daily (Worldwide)" });
			if (platformHasFriends)
				allMasterFilterTypes.Add(new LeaderboardMasterFilter { filter = LeaderboardFilter.Friends, type = LeaderboardType.Daily, title = "Daily (Friends)" });
			allMasterFilterTypes.Add(new LeaderboardMasterFilter { filter = LeaderboardFilter.World, type = LeaderboardType.AllTime, title = "All Time (Worldwide)" });
			if (platformHasFriends)
				allMasterFilterTypes.Add(new LeaderboardMasterFilter { filter = LeaderboardFilter.Friends, type = LeaderboardType.AllTime, title = "All Time (Friends)" });

			bool succeeded = false;
			string failReason = string.Empty;

			RefreshParms parms = new RefreshParms
			{
				success = delegate
				{
					succeeded = true;
					Debug.Log("Great success!");
				},
				failed = delegate(string reason) { failReason = reason; },
				jumpToPlayer = true,
			};

			// Started by name so that StopCoroutine with the same string can halt it. The sequence
			// sets refreshingLeaderboard to true before its first yield, so the flag is already
			// set when this loop reads it.
			StartCoroutine("RefreshLeaderboardSequence", parms);
			while (refreshingLeaderboard)
			{
				if (cancel)
				{
					StopCoroutine("RefreshLeaderboardSequence");
					// Cleared here because the stopped sequence never reaches the callback that
					// would clear it.
					refreshingLeaderboard = false;
					gameObject.SetActive(false);
					yield break;
				}
				yield return null;
			}

			// Only the success callback sets succeeded; a failure leaves it false and puts the
			// message in failReason.
			if (succeeded)
			{
				Debug.Log("Refresh leaderboard succeeded.");

				NGUIManager.Instance().DialogClose();
				screenRoot.SetActive(true);
				EnableScreen();
				UpdateNavButtonStates();
			}
			else
			{
				gameObject.SetActive(false);
				NGUIManager.Instance().DialogClose();
				NGUIManager.Instance().Dialog("Error", "Sorry, there was an error accessing the leaderboard:\n\n" + failReason, DialogType.OK, null, null, null);
			}
		}
		else
		{
			NGUIManager.Instance().Dialog("ERROR", "Couldn't connect to server.", DialogType.OK, null, null, null);
			gameObject.SetActive(false);
		}
	}

	void ResetRankIndex()
	{
		rankIndex = 1;
	}

	#endregion

	#region buttons

	public void OnNextDay(GameObject obj)
	{
		ResetRankIndex();
		MoveDailyIndex(1);
		RefreshLeaderboard();
		UpdateNavButtonStates();
	}

	public void OnPrevDay(GameObject obj)
	{
		ResetRankIndex();
		MoveDailyIndex(-1);
		RefreshLeaderboard();
		UpdateNavButtonStates();
	}

	/// <summary>
	/// The day selector appears only on a daily board with more than one day of history. Offsets
	/// run from 0 down to -(history-1); with 7 days, next hides at 0 and prev hides at -6.
	/// </summary>
	public void UpdateNavButtonStates()
	{
		int daysHistory = Platform.GetDailyLeaderboardHistoryCount();

		if (CurrentLeaderboardType() == LeaderboardType.Daily && daysHistory > 1)
		{
			daySelectorRoot.SetActive(true);

			nextDayButton.SetActive(dailyBoardDaysOffset < 0);
			prevDayButton.SetActive(dailyBoardDaysOffset > -(daysHistory - 1));

			if (dailyBoardDaysOffset == 0)
			{
				dayLabel.text = "TODAY";
			}
			else
			{
				// Ack! We're making up a time in here...
				DateTime usersTimeMinusSomeHours = DateTime.UtcNow.AddDays(dailyBoardDaysOffset).AddHours(-5);

				// Get the server's date if we can, since that's what matters here
				if (Game().serverInfo != null)
				{
					// The label uses the server's current board date moved by the offset, so
					// offset -2 from a server date of the 10th shows the 8th.
					usersTimeMinusSomeHours = Game().serverInfo.currentLeaderboardDate.AddDays(dailyBoardDaysOffset);
				}

				// Printed as month/day without zero padding, e.g. 3/8.
				dayLabel.text = usersTimeMinusSomeHours.Month + "/" + usersTimeMinusSomeHours.Day;
			}
		}
		else
		{
			daySelectorRoot.SetActive(false);
		}
	}

	#endregion

	/// <summary>
	/// Returns to today's board by taking the server's leaderboardIndex as the global index and
	/// going back to rank 1. Without server info, nothing changes apart from a warning.
	/// </summary>
	public void ResetLeaderboardParameters()
	{
		if (Game() && Game().serverInfo != null)
		{
			dailyBoardDaysOffset = 0;
			dailyBoardGlobalIndex = Game().serverInfo.leaderboardIndex;
			Platform.SetLeaderboardDailyIndex(dailyBoardGlobalIndex);
			ResetRankIndex();
		}
		else
		{
			Debug.LogWarning("Couldn't find server info needed for leaderboards!");
		}
	}

	void ResetListPos(GameObject list)
	{
		// Expects the list's parent to carry a UIScrollView; resetting it makes a new page start
		// at the top.
		list.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	}

	void ClearLeaderboard()
	{
		List<Hashtable> data = new List<Hashtable>();
		list_Board.SetListData(data);

		// IsSignedIn returns a nullable bool, and an unknown value counts as not signed in.
		if (Platform.IsSignedIn().HasValue && Platform.IsSignedIn().Value)
		{
			SetStatusMessage("Retrieving Scores...");
		}
		else
		{
			SetStatusMessage("Not signed in..");
		}
	}

	void UpdateLeaderboard(List<Hashtable> data)
	{
		if (data.Count == 0)
		{
			SetStatusMessage("No Scores Found");
		}
		else
		{
			// An empty string keeps the status label visible but blank; only null hides it.
			SetStatusMessage(string.Empty);
		}

		// A full page suggests that more ranks follow, so a NEXT row is appended; a shorter page
		// is treated as the last one.
		if (data.Count >= HIGHSCORE_LIMIT)
		{
			AddNextButton(data, OnNextHighscores);
		}

		// BACK is inserted at the front only when the page starts after rank 1.
		if (rankIndex > 1)
		{
			AddBackButton(data, OnPrevHighscores);
		}

		list_Board.SetListData(data);

		ResetListPos(list_Board.gameObject);

		if (data.Count > 0)
		{
			// Selects the first row for controller navigation; this is the BACK row when one was
			// inserted.
			NGUIManager.SetSelectedObject(list_Board.gameObject.transform.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Paging rows use the same keys as score rows, with their caption in the score field and the
	/// click handler under OnClick.
	/// </summary>
	void AddBackButton(List<Hashtable> data, UIEventListener.VoidDelegate callback)
	{
		Hashtable h = new Hashtable();
		h.Add("username", string.Empty);
		h.Add("score", "(BACK)");
		h.Add("ranklabel", string.Empty);
		h.Add("OnClick", callback);
		data.Insert(0, h);

	}
	void AddNextButton(List<Hashtable> data, UIEventListener.VoidDelegate callback)
	{
		Hashtable h = new Hashtable();
		h.Add("username", string.Empty);
		h.Add("score", "(NEXT)");
		h.Add("ranklabel", string.Empty);
		h.Add("OnClick", callback);
		data.Add(h);
	}

	void OnNextHighscores(GameObject obj)
	{
		rankIndex += HIGHSCORE_LIMIT;
		RefreshLeaderboard();
	}

	void OnPrevHighscores(GameObject obj)
	{
		// Clamped so paging back from the first page stays at rank 1.
		rankIndex = Mathf.Clamp(rankIndex - HIGHSCORE_LIMIT, 1, int.MaxValue);
		RefreshLeaderboard();
	}

	/// <summary>
	/// Moves the offset and recomputes the absolute board index, wrapping it into 0..history-1.
	/// Example: with 7 days and server index 1, offset -3 gives -2, plus 7 gives 5. Adding history
	/// once only covers offsets down to -history, and UpdateNavButtonStates keeps the offset within
	/// that by hiding prev at -(history-1).
	/// </summary>
	void MoveDailyIndex(int offset)
	{
		dailyBoardDaysOffset += offset;

		int daysHistory = Platform.GetDailyLeaderboardHistoryCount();
		dailyBoardGlobalIndex = Game().serverInfo.leaderboardIndex + dailyBoardDaysOffset;
		if (dailyBoardGlobalIndex < 0)
		{
			dailyBoardGlobalIndex += daysHistory;
		}
		dailyBoardGlobalIndex = dailyBoardGlobalIndex % daysHistory;

		Platform.SetLeaderboardDailyIndex(dailyBoardGlobalIndex);
	}

	/// <summary>
	/// Stops any running refresh before starting a new one. The new parms carry no callbacks and
	/// leave jumpToPlayer false, so the page at the current rankIndex is loaded.
	/// </summary>
	void RefreshLeaderboard()
	{
		StopCoroutine("RefreshLeaderboardSequence");
		RefreshParms parms = new RefreshParms();
		StartCoroutine("RefreshLeaderboardSequence", parms);
	}

	/// <summary>
	/// Indexes the list directly, so currentMasterFilterIndex must already be within
	/// allMasterFilterTypes.
	/// </summary>
	LeaderboardFilter CurrentFilterType()
	{
		return allMasterFilterTypes[currentMasterFilterIndex].filter;
	}

	/// <summary>
	/// An out-of-range index is logged and reset to 0, and an empty list falls back to Daily, so
	/// the nav code can call this before the list is built.
	/// </summary>
	LeaderboardType CurrentLeaderboardType()
	{
		if (currentMasterFilterIndex < 0 || currentMasterFilterIndex >= allMasterFilterTypes.Count)
		{
			Debug.LogError("Filter type index out of range: " + currentMasterFilterIndex);
			currentMasterFilterIndex = 0;
		}
		if (allMasterFilterTypes.Count == 0)
		{
			Debug.LogError("Filter types array was empty!");
			return LeaderboardType.Daily;
		}
		else
		{
			currentMasterFilterIndex = Mathf.Clamp(currentMasterFilterIndex, 0, allMasterFilterTypes.Count - 1);
			return allMasterFilterTypes[currentMasterFilterIndex].type;
		}
	}

	string LeaderboardTitle()
	{
		return allMasterFilterTypes[currentMasterFilterIndex].title;
	}

	/// <summary>
	/// Shared busy flag. The sequence sets it at the start, and only the download callbacks or the
	/// cancel path clear it; TryInitWithWorld and OnServerDateUpdated read it.
	/// </summary>
	bool refreshingLeaderboard = false;
	IEnumerator RefreshLeaderboardSequence(RefreshParms parms)
	{
		refreshingLeaderboard = true;

		OnGotScores success = parms.success;
		OnScoresFailed failed = parms.failed;

		// Yielding the sign-in enumerator makes Unity run it as a nested step before the sequence
		// continues.
		if (!Platform.IsSignedInAndConnected())
		{
			yield return Platform.SignIn();
		}

		ClearLeaderboard();
		UpdateNavButtonStates();

		// The mode arrows hide at the ends of the list, matching the clamp in TryUpdateMode.
		nextModeBtn.SetActive(currentMasterFilterIndex < (allMasterFilterTypes.Count - 1));
		prevModeBtn.SetActive(currentMasterFilterIndex > 0);

		leaderboardTitleLabel.text = LeaderboardTitle();

		if (parms.jumpToPlayer)
		{
			// Choose the "pagenumber" based on where the user ranks.
			int foundRank = 0;
			yield return StartCoroutine(Platform.GetRank(currentWorld, CurrentLeaderboardType(), delegate(int rank, long score)
			{	
				foundRank = rank;
			}));

			// Maps the player's rank to the start of its page: rank 73 with a limit of 50 gives
			// floor(72/50) = 1, so rankIndex is 51. A rank of 0 (none reported) or 1 gives 1.
			rankIndex = 1 + (HIGHSCORE_LIMIT * Mathf.FloorToInt((float)Mathf.Max(foundRank - 1, 0) / (float)HIGHSCORE_LIMIT));
		}

		// Inclusive last rank, e.g. 51..100.
		int range = rankIndex + HIGHSCORE_LIMIT - 1;
		Platform.DownloadScores(currentWorld, CurrentLeaderboardType(), rankIndex, range, CurrentFilterType(),
			delegate(List<Hashtable> obj)
			{
				// Shows the object and its root before filling the list.
				gameObject.SetActive(true);
				screenRoot.SetActive(true);
				UpdateLeaderboard(obj);
				if (success != null)
					success();

				refreshingLeaderboard = false;
			},
			delegate(string failReason)
			{
				SetStatusMessage("Couldn't get scores:\n" + failReason);

				if (failed != null)
					failed(failReason);

				refreshingLeaderboard = false;
			});

		// Keeps the coroutine alive until a callback fires, so anything waiting on it or stopping
		// it covers the whole download.
		while (refreshingLeaderboard)
			yield return null;
	}

	/// <summary>
	/// Null hides the label; any other string, the empty string included, shows it with that text.
	/// </summary>
	public void SetStatusMessage(string message)
	{
		if (message == null)
		{
			leaderboardStatusLabel.gameObject.SetActive(false);
		}
		else
		{
			leaderboardStatusLabel.gameObject.SetActive(true);
			leaderboardStatusLabel.text = message;
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		Platform.CancelScoreAndAvatarDownload();

		// Drops the avatar texture on rows whose username label text equals this object's name,
		// before the forced collection below.
		foreach (Transform child in list_Board.transform)
		{
			UILabel usernameLabel = child.Find("username").GetComponent<UILabel>();
			if (usernameLabel != null && usernameLabel.text == name)
			{
				Transform t = child.Find("Avatar BG/steamavatar");
				if (t != null)
				{
					UITexture tex = t.GetComponent<UITexture>();
					tex.mainTexture = null;
				}
			}

		}

		Debug.Log("Doing GC");
		GC.Collect();
	}

	#region countdown

	/// <summary>
	/// Returns false when there is no game state or the time left is -1; otherwise it formats the
	/// remaining time as HH:MM:SS. Milliseconds are scaled to 100 ns DateTime ticks, so 3,723,000
	/// ms becomes 01:02:03, and negative values show 00:00:00. Only the hour of the day is read, so
	/// a duration of 24 hours or more wraps back to 00.
	/// </summary>
	public static bool GetCountdownText(out string outVal)
	{
		outVal = string.Empty;

		if (GameState.Instance())
		{
			long msTimeLeft = GameState.Instance().GetWorldTimeLeftMS();
			if (msTimeLeft == -1)
				return false;
			long hnsTimeLeft = msTimeLeft * 10000;
			if (hnsTimeLeft < 0)
				hnsTimeLeft = 0;

			DateTime newTime = new DateTime(hnsTimeLeft);
			outVal = string.Empty + newTime.Hour.ToString("00") + ":" + newTime.Minute.ToString("00") + ":" + newTime.Second.ToString("00");

			return true;
		}
		return false;
	}

	#endregion

	#region update

	/// <summary>
	/// Rewrites the countdown every frame, falling back to &lt;Unknown&gt; when no time is
	/// available.
	/// </summary>
	public void Update()
	{
		string countDownString;
		if (GetCountdownText(out countDownString))
		{
			timeLeftLabel.text = countDownString;
		}
		else
		{
			timeLeftLabel.text = "<Unknown>";
		}
	}
	#endregion

	#region navigation
	public override void BrowseLeft()
	{
		TryUpdateMode(-1);
	}

	public override void BrowseRight()
	{
		TryUpdateMode(+1);
	}

	/// <summary>
	/// The new index is clamped to the list bounds, so browsing past either end does nothing. An
	/// actual change restarts the new mode at rank 1.
	/// </summary>
	private void TryUpdateMode(int delta)
	{
		int newFilter = Mathf.Clamp(currentMasterFilterIndex + delta, 0, allMasterFilterTypes.Count - 1);
		if (newFilter != currentMasterFilterIndex)
		{
			currentMasterFilterIndex = newFilter;

			ResetRankIndex();
			RefreshLeaderboard();
		}
	}

	#endregion

	#region gamestate delegate stuff

	void OnServerDateUpdated()
	{
		// Jumps back to today's board after a server date change, but only while the screen is
		// visible and no refresh is running, so a download in progress is not cut off.
		if (gameObject.activeInHierarchy && !refreshingLeaderboard)
		{
			dailyBoardDaysOffset = 0;
			ResetLeaderboardParameters();
			UpdateNavButtonStates();
			RefreshLeaderboard();
		}
	}

	#endregion

	public override GameObject GetDefaultSelectedButton()
	{
		// Returns the first list row, or null while the list is empty.
		if (list_Board.gameObject.transform.childCount > 0)
			return list_Board.gameObject.transform.GetChild(0).gameObject;

		return null;
	}

	#region delegates

	public void OnLeaderboardScreenClosed()
	{
		gameObject.SetActive(false);
	}

	#endregion
}

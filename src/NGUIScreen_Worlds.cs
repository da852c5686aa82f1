/*
 * Shows one world at a time from a list the platform fills for the current browse mode.
 * RefreshWorldList clears the list, requests the worlds and redraws; UpdateSelectedWorld clamps
 * the index, sets the arrows, shows the world and starts a detail precache when needed. Locked
 * worlds show a lock and no buttons, and OnClick_Play refuses them too. Playing hands the world to
 * GameState and leaves this screen for the manager to reopen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// world browser: one world at a time, with its buttons from the platform
public class NGUIScreen_Worlds : NGUIScreen_Base
{
	public UILabel worldName;
	public UILabel worldDescription;
	public UITexture worldPreview;
	public GameObject lockedIndicator;
	public NGUI_ListPopulator buttonList;
	public GameObject btn_Next;
	public GameObject btn_Prev;

	WorldBrowseMode browseMode = WorldBrowseMode.BuiltIn;
	List<WorldInfo> worlds = new List<WorldInfo>();
	int currentIndex = 0;

	// Default keeps the mode the screen was last opened with.
	public void EnableScreenWithMode(WorldBrowseMode mode)
	{
		if (mode != WorldBrowseMode.Default)
		{
			browseMode = mode;
		}

		EnableScreen();
		RefreshWorldList();
		// Runs after the refresh, once the button rows that GetDefaultSelectedButton looks at
		// exist.
		DoAutoSelectObject();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		UIEventListener.Get(btn_Next).onClick = onClickNext;
		UIEventListener.Get(btn_Prev).onClick = onClickPrev;
	}

	public override GameObject GetDefaultSelectedButton()
	{
		// The first button row, or null when the world has no buttons, as for a locked world.
		if (buttonList.transform.childCount > 0)
			return buttonList.transform.GetChild(0).gameObject;

		return null;
	}

	void RefreshWorldList()
	{
		worlds.Clear();
		// UpdateSelectedWorld runs right after the request, so it shows only the worlds the
		// callback has added by then.
		Platform.DownloadUGCWorldInfos(browseMode, OnWorldInfoFetched);
		UpdateSelectedWorld();
	}

	void OnWorldInfoFetched(WorldInfo info)
	{
		worlds.Add(info);
	}

	WorldInfo SelectedWorld()
	{
		if (currentIndex >= 0 && currentIndex < worlds.Count)
			return worlds[currentIndex];

		return null;
	}

	bool IsWorldLocked(WorldInfo world)
	{
		GameState game = Game();
		// With no GameState, no world counts as locked.
		return game != null && !game.mStatsLogic.IsItemUnlocked(game.mStats, world.requiredItem);
	}

	void UpdateSelectedWorld()
	{
		// Clamps both ends after browsing; e.g. with 3 worlds index 3 becomes 2, and an empty list
		// gives 0.
		currentIndex = Mathf.Clamp(currentIndex, 0, Mathf.Max(worlds.Count - 1, 0));
		// With 3 worlds at index 2, Next hides and Prev shows; an empty list hides both.
		btn_Next.SetActive(currentIndex < worlds.Count - 1);
		btn_Prev.SetActive(currentIndex > 0);

		WorldInfo world = SelectedWorld();
		if (world == null)
		{
			worldName.text = string.Empty;
			worldDescription.text = string.Empty;
			worldPreview.mainTexture = null;
			lockedIndicator.SetActive(false);
			buttonList.SetListData(new List<Hashtable>());
			return;
		}

		worldName.text = world.name;
		worldDescription.text = world.description;
		worldPreview.mainTexture = world.previewTexture;
		// A precache starts only when none is done or running, so browsing back and forth does not
		// repeat it.
		if (world.precacheMetadataState != WorldInfo.PrecacheState.Precached && world.precacheMetadataState != WorldInfo.PrecacheState.Loading)
		{
			StartCoroutine(Platform.PrecacheWorldInfoDetails(world, OnWorldDetailsCached));
		}

		// a locked world gets no buttons, so it can't be played
		bool locked = IsWorldLocked(world);
		lockedIndicator.SetActive(locked);
		buttonList.SetListData(locked ? new List<Hashtable>() : Platform.GetButtonDataForWorldInfo(world, browseMode));
		buttonList.SetupKeys();
	}

	void OnWorldDetailsCached(WorldInfo info)
	{
		// A precache can finish after the player has browsed on; only the world still shown gets
		// its new preview.
		if (info == SelectedWorld())
		{
			worldPreview.mainTexture = info.previewTexture;
		}
	}

	public override void BrowseRight()
	{
		currentIndex++;
		UpdateSelectedWorld();
	}

	public override void BrowseLeft()
	{
		currentIndex--;
		UpdateSelectedWorld();
	}

	void onClickNext(GameObject obj)
	{
		BrowseRight();
	}

	void onClickPrev(GameObject obj)
	{
		BrowseLeft();
	}

	public void SetDirty(bool worldsDirty, bool scoresDirty)
	{
		if (gameObject.activeInHierarchy)
		{
			RefreshWorldList();
		}
	}

	public void DLCUpdated()
	{
		RefreshWorldList();
	}

	public void OnClick_Play(GameObject go)
	{
		WorldInfo world = SelectedWorld();
		if (world == null || IsWorldLocked(world))
		{
			Debug.Log("World can't be played: locked");
			return;
		}

		Debug.Log("Playing world: " + world.name);

		// the manager reopens this screen when the round returns to the menu
		NGUIManager.returnToMenuActiveScreen = gameObject;
		OnScreenExit();
		gameObject.SetActive(false);

		Game().EnterGameMode(world, null, null);
	}

	public void OnClick_WatchAd(GameObject go)
	{
		AdManager.ShowAd("rewardedVideo", AdFinished);
	}

	void AdFinished(bool success, string error)
	{
		if (success)
		{
			// A finished ad refills the demo lives to GameState.LIVES, saves them with the current
			// time in ticks, then redraws if the screen is still open.
			Game().mDemoLives = GameState.LIVES;
			SaveGame.SetInt("DemoLives", Game().mDemoLives);
			SaveGame.SetLong("lifeSaveTime", System.DateTime.Now.Ticks);
			SaveGame.Save(false, false, false);

			if (gameObject.activeInHierarchy)
			{
				UpdateSelectedWorld();
			}
		}
		else
		{
			Debug.Log("Ad not finished: " + error);
		}
	}

	public void OnClick_Leaderboard(GameObject go)
	{
		WorldInfo world = SelectedWorld();
		// With no world selected, as on an empty list, nothing happens.
		if (world != null)
		{
			Game().ActivateLeaderboard(world);
		}
	}
}

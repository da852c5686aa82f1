/*
 * Runs the options screen: volume sliders, resolution and quality pickers, vsync and cloud-save
 * toggles, sign-in state, progress reset and controller rebinding. EnableScreen reads the current
 * engine, platform and SaveGame state into the index fields and labels. OnScreenExit writes the
 * toggles back, redefines the Horiz and Vert axes and serializes options through Game(). Rebinding
 * starts in InitializeInputList, which builds one row per defined action; a row click starts
 * cInput scanning, and DoInputBinding waits for the scan while the back button is held off. The
 * picker fields hold indices into arrays filled in EnableScreen, so those arrays must exist before
 * any picker click.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Analytics;

public class NGUIScreen_Options : NGUIScreen_Base
{
	public UISlider musicVolume;
	public UISlider fxVolume;
	public UIButton LogInOutButton;
	public UILabel LogInOutLabel;
	public UIButton ResetButton;
	public UIButton	DataPrivacyButton;
	public UIToggle disableCloudSaves;
	public UILabel disableCloudSavesLabel;
	public UIButton backBtn;

	/// <summary>
	/// Action names in a fixed order: InitializeInputList walks them in this order and prefixes
	/// each with "InputName_" for its label string, and the assign handlers turn a row object's
	/// name into an index into this array.
	/// </summary>
	static string[] ButtonNames = {
		"Action",
		"MenuAction",
		"MenuBack",
		"Left",
		"Right",
		"Up",
		"Down",
		"Pause",
		"MenuPageLeft",
		"MenuPageRight",
		"Screenshot",
		"CameraToggle"
	};

	// controller support
	public UILabel controllerNameLabel;
	public UILabel controllerProfileLabel;
	
	public UIGrid generalButtonGrid;

	public UIScrollView masterScrollView;
	public GameObject scrollBar;
	public GameObject	page_General;
	public GameObject	page_Visuals;
	public GameObject	page_Controls;

	/// <summary>
	/// Filled from Screen.resolutions in EnableScreen; currentResolution indexes it.
	/// </summary>
	Resolution[] allValidResolutions;
	string[] allValidQualitySettings;
	/// <summary>
	/// Parallel arrays from ControllerProfiles: the same index gives a profile's display name and
	/// its ID.
	/// </summary>
	string[] allValidProfileNames;
	string[] allValidProfileIDs;
	/// <summary>
	/// Set by any picker click and cleared on each EnableScreen.
	/// </summary>
	bool resolutionChanged;
	bool qualityChanged;
	public UILabel resolutionLabel;
	public UILabel qualityLabel;
	public UIToggle fullscreenCheck;
	public UIToggle disableVSyncCheck;
	
	int currentResolution;
	int currentQualitySetting;
	int currentControllerProfile;
	
	public NGUI_ListPopulator inputButtonList;

	/// <summary>
	/// Set by OpenUrl and consumed by OnApplicationFocus, so the opt-out status is re-fetched only
	/// after the privacy page was opened.
	/// </summary>
	bool urlOpened = false;
	
	/// <summary>
	/// Matches on width and height only, taking the first hit, so when several refresh rates share
	/// a size the earliest entry wins; e.g. a 1920x1080 screen with entries [1280x720, 1920x1080]
	/// gives index 1 and the label "1920x1080".
	/// </summary>
	void FindCurrentResolution()
	{
		currentResolution = -1;
		int curWidth = Screen.width;
		int curHeight = Screen.height;

		for (int i = 0; i < allValidResolutions.Length; ++i) {
			if (allValidResolutions[i].width == curWidth && allValidResolutions[i].height == curHeight) {
				currentResolution = i;
				break;
			}
		}
		
		if (currentResolution == -1) {
			Debug.LogWarning("Error: Couldn't determine current resolution in settings. Resolution: " + curWidth + "x" + curHeight);
			// With no match the index falls back to 0, but the label is not rewritten in this
			// branch.
			currentResolution = 0;
    }
    else
    {
			resolutionLabel.text = string.Empty + allValidResolutions[currentResolution].width + "x" + allValidResolutions[currentResolution].height;
      UpdateCurrentResolution(currentResolution);
    }
	}
	
	/// <summary>
	/// Stores the index and rebuilds the "WxH" label from it; the caller must pass an index within
	/// allValidResolutions.
	/// </summary>
	void UpdateCurrentResolution(int index)
	{
		currentResolution = index;
		resolutionLabel.text = string.Empty + allValidResolutions[currentResolution].width + "x" + allValidResolutions[currentResolution].height;
	}

	// called just after the class becomes the active screen (use like unity's OnEnable)
	public override void EnableScreen()
	{
		base.EnableScreen();

		// disable all pages
		page_Visuals.SetActive(false);
		page_Controls.SetActive(false);

		// disable master scrolling until user select a tab
		masterScrollView.enabled = false;
		scrollBar.SetActive(false);

		// fill in input control names
		InitializeInputList();

		// Assigning onClick with = replaces any handler left from an earlier visit instead of
		// adding a second one.
		UIEventListener.Get(ResetButton.gameObject).onClick = OnClickReset;

		UIEventListener.Get(DataPrivacyButton.gameObject).onClick = OpenDataPrivacyUrl;
		
		resolutionChanged= false;
		qualityChanged = false;

		// Sliders take the stored volumes before the change handlers below are attached.
		GameOptions options = Game().mOptions;
		musicVolume.value = options.mMusicVolume;
		fxVolume.value = options.mSfXVolume;

		UIEventListener.Get(LogInOutButton.gameObject).onClick = onClickLogInOut;
		UpdateLogInOutBtn();

		// The handlers push each slider change into the music generator and into the stored
		// options.
		EventDelegate.Add(musicVolume.onChange, MusicVolumeChanged);
		EventDelegate.Add(fxVolume.onChange, SFXVolumeChanged);

		// The toggle is only shown where the platform supports cloud saves, but its value is still
		// loaded and saved either way.
		disableCloudSaves.gameObject.SetActive(Platform.SupportsSaveToCloud());

		// force update of general buttons, since they might be turned on/off
		generalButtonGrid.Reposition();

		// The loop sets the index to the active quality level when it lies within the names list,
		// e.g. level 2 of six names gives 2; otherwise it stays 0.
		allValidQualitySettings = QualitySettings.names;
		// find out what is activated at the moment
		currentQualitySetting = 0;

		for (int i = 0; i < allValidQualitySettings.Length; ++i) {
			if (QualitySettings.GetQualityLevel() == i) {
				currentQualitySetting = i;
				break;
			}
		}
		UpdateCurrentQuality(currentQualitySetting);

		// Resolutions must be loaded here before FindCurrentResolution searches them.
		allValidResolutions = Screen.resolutions;
		
		FindCurrentResolution();

		fullscreenCheck.value = Screen.fullScreen;

		// Flags are stored as ints, 1 meaning on; a missing key reads as 0, so the box starts
		// unchecked.
		disableVSyncCheck.value = SaveGame.GetInt("disable_vsync", 0) == 1;

		disableCloudSaves.value = SaveGame.GetInt("disable_cloud_save", 0) == 1;

		// Must run before UpdateControllerProfileAndLabel, which indexes the profile arrays filled
		// here.
		SetupControllerProfiles();
		
		UpdateControllerProfileAndLabel();
	}

	private void OnFailure(string reason) {
		Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
	}

	/// <summary>
	/// The flag is raised before the browser opens, so the focus regained on return triggers the
	/// opt-out re-fetch.
	/// </summary>
	private void OpenUrl(string url)
	{
		urlOpened = true;
		Application.OpenURL (url);
	}

	// Fetches the data privacy URL from the SDK and
	// opens it with the platforms browser.
	private void OpenDataPrivacyUrl(GameObject obj) {
		// Asynchronous: OpenUrl runs with the fetched address on success, OnFailure with a reason
		// otherwise.
		DataPrivacy.FetchPrivacyUrl(OpenUrl, OnFailure);
	}

	/// OnApplicationFocus is sent when the game is resumed (gains focus)
 	/// and is used to fetch the opt out status to see if the user
 	/// has opted out from data collection.
	private void OnApplicationFocus(bool hasFocus)
	{
		// fetch the optout status when URL was opened since optout status
		// may have changed. Otherwise ignore it.
		if (hasFocus && urlOpened) {
			// Cleared first, so only the first focus gain after opening the page triggers one
			// fetch.
			urlOpened = false;
			DataPrivacy.FetchOptOutStatus(null);
		}
	}
	
	//any initialization that needs to happen when we enter the controls tab.
	void ControlTabActivated()
	{
		InitializeInputList();
	}
	
	void SetupControllerProfiles()
	{
		// The index is reset here and corrected afterwards by UpdateControllerProfileAndLabel from
		// the active profile ID.
		allValidProfileNames = ControllerProfiles.GetAllProfileHumanReadableNames();
		allValidProfileIDs = ControllerProfiles.GetAllProfileIDs();

		currentControllerProfile = 0;
	}

	void UpdateCurrentQuality(int idx)
	{
		currentQualitySetting = idx;
		// The index must lie within allValidQualitySettings.
		qualityLabel.text = allValidQualitySettings[idx];
	}

	// called to refresh the state of the sign in/out button
	public void UpdateLogInOutBtn()
	{
		// don't steal focus if the currently focused button is n/a
		bool bDisabledBtnHasFocus = NGUIManager.SelectedObject() == LogInOutButton.gameObject;
		// With the flag false the button is deactivated, and if it held focus, focus moves to
		// ResetButton; the label text still follows the sign-in state.
		bool bBtnEnabled = false;

		LogInOutButton.gameObject.SetActive ( bBtnEnabled );

		string logInOutLabelText = "Sign In";
		if ( Platform.IsSignedIn() == true )
		{
			logInOutLabelText = "Sign Out";
		}

		if ( bBtnEnabled == false && bDisabledBtnHasFocus == true )
		{
			// focus the next most appropriate button
			NGUIManager.SetSelectedObject( ResetButton.gameObject );
		}

		LogInOutLabel.text = logInOutLabelText;
	}

	// called just before the class stops being the active screen (use like unity's OnDisable)
	public override void OnScreenExit()
	{
		// Toggle values are written with the same keys and 1/0 encoding that EnableScreen reads.
		base.OnScreenExit ();

		SaveGame.SetInt("disable_cloud_save", disableCloudSaves.value?1:0);

		SaveGame.SetInt("disable_vsync", disableVSyncCheck.value?1:0);

		//cleanUp
		cInput.SetAxis("Horiz", "Left", "Right");
		// Horiz and Vert are redefined from the Left/Right and Down/Up actions, so bindings
		// changed on this screen reach the axes.
		cInput.SetAxis("Vert", "Down", "Up");

		RTSInput.UpdateUIControllerStrings();

		// Options and settings are only saved when a game instance exists; the key input refresh
		// below runs regardless.
		if(Game())
		{
			Game().SerializeOptions(true);
			Game().SettingsSaved();
		}

		NGUIManager nmgr = NGUIManager.Instance();
		nmgr.SetNGUIKeyInputs();
	}

	void OnClickReset(GameObject obj)
	{
		// maxLvl is fixed at 1, so the level offer appears only for a player below level 1; OK
		// moves them to level 1, cancel falls through to the full reset prompt. At level 1 or
		// above the reset prompt shows directly.
		int maxLvl = 1;

		if (maxLvl > GameState.Instance().mStats.Level)
		{
			NGUIManager.Instance().Dialog( StringManager.GetString("promptHdr_Question", true),
										   string.Format(StringManager.GetString("promptMsg_ReturnToLevel", true), maxLvl),
										   DialogType.OK_CANCEL,
											delegate {
													ResetToLevel(maxLvl);
												},
										   delegate { OnValidateReset(); },
										   null
										 );
		}
		else
		{
			OnValidateReset();
		}
	}

	void OnValidateReset()
	{
		// Only OK leads to ResetDialogYES; cancel has no handler, so nothing changes.
		NGUIManager.Instance().Dialog( StringManager.GetString("promptHdr_ResetProgress", true),
									   StringManager.GetString("promptMsg_ResetWarning", true),
									   DialogType.OK_CANCEL,
									   ResetDialogYES, null, null);
	}

	void ResetToLevel(int level)
	{
		//GAME STATE character progression
		GameState.Instance().mStatsLogic.ForceToLevelWithObjectives(GameState.Instance().mStats, level );
	}

	void ResetDialogYES()
	{
		//lets reset every stat
		if(Game())
		{
			// The highscore sync coroutine is started on the Game object rather than this screen,
			// so it keeps running if this screen is deactivated.
			Game().mStatsLogic.ResetAllStats(Game().mStats);
			Game().StartCoroutine(Game().SyncLocalHighscoresWithLeaderboard(true));
		}
	}

	void onClickLogInOut(GameObject obj)
	{
		// Sign-out refreshes the button itself after a short delay; sign-in runs as a coroutine
		// and does not refresh it here.
		bool isSignedIn = Platform.IsSignedIn () == true;
		if ( isSignedIn == true )
		{
			Platform.SignOut();
			StartCoroutine( UpdateLogInOutBtn_Deferred() );
		}
		else
		{
			StartCoroutine(Platform.SignIn());
		}
	}
	
	IEnumerator UpdateLogInOutBtn_Deferred()
	{
		// Two frames pass before the refresh, giving the platform time to report the signed-out
		// state.
		yield return null;
		yield return null;
		UpdateLogInOutBtn();
	}
	
	public void NotifyLoginChange()
	{
		UpdateLogInOutBtn();
	}

	void MusicVolumeChanged()
	{
		// UIProgressBar.current is the slider raising onChange, so these handlers only work when
		// called from that event.
		float value = UIProgressBar.current.value;
		Game().mMusicGenerator.SetMusicVolume(value);
		Game ().mOptions.mMusicVolume = value;
	}
	void SFXVolumeChanged()
	{
		float value = UIProgressBar.current.value;
		Game().mMusicGenerator.SetSfxVolume(value);
		Game ().mOptions.mSfXVolume = value;
	}

	void onClickResolution_Next()
	{
		// Wraps forward: with 5 resolutions, index 4 goes to 0.
		currentResolution = (currentResolution+1) % allValidResolutions.Length;
		UpdateCurrentResolution(currentResolution);

		resolutionChanged = true;
	}

	void onClickResolution_Prev()
	{
		// Wraps backward: index 0 goes to the last entry.
		currentResolution--;
		if(currentResolution < 0)
		{
			currentResolution = allValidResolutions.Length - 1;
		}

		UpdateCurrentResolution(currentResolution);

		resolutionChanged = true;
	}

	void onClickQuality_Next()
	{
		// Wraps the same way as the resolution picker, over the quality names.
		currentQualitySetting = (currentQualitySetting+1) % allValidQualitySettings.Length;
		UpdateCurrentQuality(currentQualitySetting);

		qualityChanged = true;
	}
	
	void onClickQuality_Prev()
	{
		currentQualitySetting--;
		if(currentQualitySetting < 0)
		{
			currentQualitySetting = allValidQualitySettings.Length - 1;
		}
		
		UpdateCurrentQuality(currentQualitySetting);

		qualityChanged = true;
	}
	
	public override GameObject GetDefaultSelectedButton()
	{
		return musicVolume.gameObject;
	}

	public void InitializeInputList()
	{
		// The active controller profile decides which icons stand for each bound input.
		ControllerProfile currProfile = RTSInput.CurrentProfile();

		List< Hashtable > buttonList = new List< Hashtable >();

		for ( int i = 0; i < ButtonNames.Length; ++i )
		{
			// Actions without a defined key get no row, so the list can be shorter than
			// ButtonNames.
			if ( !cInput.IsKeyDefined ( ButtonNames[i] ) )
			{
				continue;
			}

			Hashtable currItem = new Hashtable();
			currItem["action"] = StringManager.GetString( "InputName_" + ButtonNames[i], true );
			// Slot 1 is the primary binding and slot 2 the secondary; the last argument below is
			// false for the primary and true for the secondary, the same rule DoInputBinding
			// applies with buttonIndex != 1.
			string button0 = cInput.GetText(ButtonNames[i], 1);
			string button1 = cInput.GetText(ButtonNames[i], 2);
			currItem["button_0"] = ControllerProfiles.GetUIImageForProfile( currProfile, button0, false );
			currItem["button_1"] = ControllerProfiles.GetUIImageForProfile( currProfile, button1, true );

			buttonList.Add( currItem );
		}
		
		// SetupKeys must follow, since it wires navigation between the rows this call builds.
		inputButtonList.SetListData( buttonList );
		
		SetupKeys();
	}

	public void SetupKeys()
	{
		// The list's own UIKeyNavigation serves as the template: its onUp is the element above the
		// first row and its onDown the element below the last row. Without it no links are made.
		UIKeyNavigation startingKeyNav = inputButtonList.gameObject.GetComponent<UIKeyNavigation>();
		if ( !startingKeyNav )
		{
			return;
		}

		// Setup the buttons, now that they are built.
		Transform inputBtnWrapper = inputButtonList.transform;
		int numInputBtns = inputBtnWrapper.childCount;

		// Both columns start from the same element above the list.
		GameObject previousBtn0 = startingKeyNav.onUp;
		GameObject previousBtn1 = startingKeyNav.onUp;
		UIKeyNavigation previousKeyNav0 = previousBtn0 ? previousBtn0.GetComponent<UIKeyNavigation>() : null;
    	UIKeyNavigation previousKeyNav1 = previousKeyNav0;
		for ( int i = 0; i < numInputBtns; ++i )
		{
			Transform curBtn = inputBtnWrapper.GetChild(i);
			// Each row is expected to have children named btn_0 and btn_1.
			GameObject binding0 = curBtn.Find("btn_0").gameObject;
			GameObject binding1 = curBtn.Find("btn_1").gameObject;

			UIKeyNavigation currKeyNav0 = binding0.GetComponent<UIKeyNavigation>();
			UIKeyNavigation currKeyNav1 = binding1.GetComponent<UIKeyNavigation>();
			if ( currKeyNav0 && currKeyNav1 )
			{
				// Each column links up to the same column of the previous row; the first row links
				// up to the element above the list.
				currKeyNav0.onUp = previousBtn0;
				currKeyNav1.onUp = previousBtn1;

				// Auto assign down if not already explicitly assigned.
				if ( previousKeyNav0 && previousKeyNav0.onDown == null )
				{
					previousKeyNav0.onDown = binding0;
				}
				// Both trackers start as the same component, so for the first row the element
				// above gets onDown set to btn_0, and the second check then finds it already set.
				if ( previousKeyNav1 && previousKeyNav1.onDown == null )
				{
					previousKeyNav1.onDown = binding1;
				}

				// The last row's two columns both lead down to the element below the list.
				if ( i == numInputBtns - 1 )
				{
					currKeyNav0.onDown = startingKeyNav.onDown;
					currKeyNav1.onDown = startingKeyNav.onDown;
				}
			}

			// The trackers move on for every row, including rows whose links were skipped for
			// lacking a navigation component.
			previousKeyNav0 = currKeyNav0;
			previousBtn0 = currKeyNav0 ? currKeyNav0.gameObject : null;

			previousKeyNav1 = currKeyNav1;
			previousBtn1 = currKeyNav1 ? currKeyNav1.gameObject : null;
		}
	}

	public void SetupForbiddenKeys(string action)
	{
		//not allowed to bind this control
		if( action == "MenuAction" || action == "MenuBack" )
		{
			// The left mouse button can't be bound to MenuAction or MenuBack, and is allowed again
			// for every other action.
			cInput.ForbidKey(KeyCode.Mouse0);
		}
		else
		{
			cInput.UnforbidKey(KeyCode.Mouse0);
		}
	}

	public void ClickAssignButton0( GameObject source )
	{
		// The row's object name must be an integer index into ButtonNames.
		GameObject rowRoot = source.transform.parent.gameObject;
		int actionIndex = int.Parse(rowRoot.name);

		SetupForbiddenKeys( ButtonNames[actionIndex]);

		// Starts cInput scanning for the primary slot; DoInputBinding waits for the scan to
		// finish.
		cInput.ChangeKey(ButtonNames[actionIndex],1);
		UILabel btnLabel = source.transform.Find("button_0").gameObject.GetComponent<UILabel>();
		StartCoroutine( DoInputBinding( source, actionIndex, 1, btnLabel ) );
	}
	
	public void ClickAssignButton1( GameObject source )
	{
		GameObject rowRoot = source.transform.parent.gameObject;
		int actionIndex = int.Parse(rowRoot.name);

		SetupForbiddenKeys( ButtonNames[actionIndex]);
		
		// Same flow as ClickAssignButton0, but for the secondary slot and its button_1 label.
		cInput.ChangeKey(ButtonNames[actionIndex],2);
		UILabel btnLabel = source.transform.Find("button_1").gameObject.GetComponent<UILabel>();
		StartCoroutine( DoInputBinding( source, actionIndex, 2, btnLabel ) );
	}

	IEnumerator DoInputBinding( GameObject sourceButton, int actionIndex, int buttonIndex, UILabel label )
	{
		// The back button is held off so a key pressed as the new binding doesn't also leave the
		// screen; backBtnDisabled lets Update restore it when Escape or MenuBack is released.
		SetBackBtnEnabled( false );
		backBtnDisabled = true;

		NGUIManager.ActivateCodeEvent("ActivateStandardDialog");
		label.text = "[Press Key...]";
		
		// The collider stays off during the scan so the row button can't be clicked again, and its
		// OnEnable handlers, if any, are re-run after the change.
		sourceButton.GetComponent<Collider>().enabled = false;
		sourceButton.SendMessage( "OnEnable", SendMessageOptions.DontRequireReceiver );
		NGUIManager.SetSelectedObject(null);

		// Yields once per frame until cInput stops scanning.
		while(cInput.scanning)
		{
			yield return null;
		}
		
		// Reads back whatever was bound to this slot and redraws the label with the profile's
		// icon.
		string button = cInput.GetText(ButtonNames[actionIndex], buttonIndex);
		label.text = ControllerProfiles.GetUIImageForProfile(RTSInput.CurrentProfile(), button, buttonIndex != 1);
		
		// The back button comes back after two frames through the coroutine, while the row button
		// is restored and refocused at once.
		StartCoroutine( ReEnableBackButton() );
		sourceButton.GetComponent<Collider>().enabled = true;
		sourceButton.SendMessage( "OnEnable", SendMessageOptions.DontRequireReceiver );
		NGUIManager.SetSelectedObject( sourceButton );
		NGUIManager.ActivateCodeEvent("DeactivateStandardDialog");
	}

	void SetBackBtnEnabled( bool enable )
	{
		backBtn.enabled = enable;
		backBtn.gameObject.GetComponent<NGUI_SpecialKeyBinding>().enabled = enable;
	}

	IEnumerator ReEnableBackButton()
	{
		Debug.Log("Re-enabling back button...");
		// The flag is cleared at once, but the button itself only returns two frames later.
		backBtnDisabled = false;
		// wait a frame so input can register first
		yield return null;
		yield return null;
		SetBackBtnEnabled(true);
	}

	bool backBtnDisabled;
	void Update()
	{
		// Both keys are tested with GetKey, so the check runs on every frame they are held; no
		// dialog may be open at the time.
		if( Input.GetKey(KeyCode.L) && Input.GetKey(KeyCode.U) && !NGUIManager.Instance().DialogIsActive() )
		{
			OnClickLevelup(null);
		}

		// Only one re-enable coroutine starts per frame, because of the else.
		if ( Input.GetKeyUp(KeyCode.Escape) && backBtnDisabled )
		{
			StartCoroutine( ReEnableBackButton() );
		}
		else if ( cInput.GetKeyUp("MenuBack") && backBtnDisabled )
		{
			StartCoroutine( ReEnableBackButton() );
		}
	}
	
	void OnClickLevelup(GameObject source)
	{
		GameState game = GameState.Instance();
		NGUIManager.Instance().DialogWithInput( "LEVEL UP",
												 "Please enter your desired player level. Use responsibly :)",
												 true,
												 true,
												 delegate(string input) {
													// Non-numeric input leaves the level unchanged; a
													// number forces the level, saves, and reports
													// game.mStats.Level as it stands after the call. The
													// callback always returns an empty string.
													int levelToGoTo = 0;
													if(int.TryParse(input, out levelToGoTo))
													{
														game.mStatsLogic.ForceToLevelWithObjectives(game.mStats, levelToGoTo);
														// save and reset every thing
														SaveGame.Save(false, false, false );
														NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_Finished", true), "Level set to: " + game.mStats.Level, DialogType.OK, null, null, null );
													}
													return string.Empty;
												 },
												 null );
	}

	public void UpdateControllerName()
	{
		string joystickName = ControllerProfiles.GetPlayerJoystickName();
		controllerNameLabel.text = "Controller Detected: " + joystickName;
	}

	/// <summary>
	/// The search has no break, so if an ID appears twice the last match wins; with no match the
	/// index stays 0 and the first profile name is shown.
	/// </summary>
	public void UpdateControllerProfileAndLabel()
	{
		// reset to the top of the list
		currentControllerProfile = 0;

		// find the current profile
		string profileID = RTSInput.CurrentProfileID();
		
		for ( int i = 0; i < allValidProfileIDs.Length; ++i )
		{
			if ( profileID == allValidProfileIDs[i] )
			{
				currentControllerProfile = i;
			}
		}

		controllerProfileLabel.text = allValidProfileNames[currentControllerProfile];
	}

	/// <summary>
	/// After the profile is applied, the index is recomputed from the ID RTSInput reports; strings
	/// and rows are then rebuilt because the icons depend on the profile.
	/// </summary>
	void SetControllerProfile( int newIdx )
	{
		currentControllerProfile = newIdx;

		string newProfileID = allValidProfileIDs[currentControllerProfile];

		// set the controller input to match our new profile
		RTSInput.SetControllerProfile( newProfileID, true );
		UpdateControllerProfileAndLabel();

		RTSInput.UpdateUIControllerStrings();

		InitializeInputList();
	}

	public void onClickProfile_Next()
	{
		// Wraps over the names array, which is assumed to be as long as the IDs array.
		currentControllerProfile = (currentControllerProfile+1) % allValidProfileNames.Length;
		SetControllerProfile( currentControllerProfile );
	}
	
	public void onClickProfile_Prev()
	{
		currentControllerProfile--;
		if( currentControllerProfile < 0 )
		{
			currentControllerProfile = allValidProfileNames.Length - 1;
		}
		SetControllerProfile( currentControllerProfile );
	}

	public void OnClick_ResetController()
	{
		// player has messed with input bindings. They may have accidentally created a scenario where the player can't quit.
		// Bring him back to default settings so they can always quit out of the level.
		RTSInput.ResetAllInputs(true);
		
		// After the reset, the profile label, controller strings and binding rows are refreshed.
		UpdateControllerProfileAndLabel();

		RTSInput.UpdateUIControllerStrings();
		
		InitializeInputList();
	}
}

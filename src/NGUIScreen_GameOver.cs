/*
 * Runs the end-of-round screen. Each time the screen is enabled while the game is in GS_GameOver,
 * it does several things: it hooks up click handlers once, shows or hides the full-version and
 * leaderboard buttons, and starts the end-game coroutine only if the state has changed since the
 * last disable. That coroutine fills and cycles the round stats and completes objectives with
 * optional hints. It then activates the play-again, home, camera and controls buttons. Score
 * submission is separate: NotifyRoundFinished starts it, and its callbacks update the rank label
 * through SetRankLabelText. In limited demo builds, play-again needs lives, which come from a
 * rewarded ad or a 30-second wait when offline.
 */
using UnityEngine;
using System.Collections;

public class NGUIScreen_GameOver : NGUIScreen_Base
{
	/// <summary>
	/// Incremented once per end-game sequence and written to the save under death_tip_index.
	/// </summary>
	int nDeathTipIndex = 0;

	public NGUIScreen_ObjectivesPanel objectivesPanel;

	public UILabel scoreLabel;
	/// <summary>
	/// Guards the += subscriptions in OnEnable so each handler is added only once; without it every
	/// re-enable would add another delegate and fire the handler repeatedly.
	/// </summary>
	bool initialized = false;

	/// <summary>
	/// Compared in OnEnable to spot a fresh game over. OnDisable records the state at disable time,
	/// so re-enabling while still in GS_GameOver does not restart the end-game sequence.
	/// </summary>
	CurrentGameState lastGameState = CurrentGameState.GS_Unititialized;

	/// <summary>
	/// Set by NotifyRoundFinished; read by UpdateRoundStatsScreen for the banner and by the share
	/// handler to pick the message.
	/// </summary>
	bool gotNewHighScore = false;
	/// <summary>
	/// While true, ActivatePlayAgainBtn leaves the current selection alone.
	/// </summary>
	bool showingPlayerScreen = false;
	/// <summary>
	/// Per-instance flag so the objectives highlight appears at most once while this screen exists.
	/// </summary>
	bool showedObjectivesHint = false; 

	/// <summary>
	/// Cleared in NotifyRoundFinished and set again by ScoreSubmitted or NotifySubmittedScore.
	/// </summary>
	public bool submittedScore = false;
	public bool  shouldCalculateRank = false;

	public GameObject runInfoParent;
	public GameObject configureShipBtn;
	public GameObject playAgainBtn;
	public GameObject leaderboardBtn;
	public GameObject shareBtn;
	public UILabel rankLabel;
	public UILabel countdownLabel;
	public UILabel endGameRunStatsLabel;
	public UILabel endGameEpitaph;
	public UILabel highscoreBanner;

	public GameObject controlsToggleButton;
	public UILabel controlsToggleLabel;

	public GameObject cameraToggleButton;
	public UILabel cameraModeLabel;

	public UILabel resetBtnLabel;
	public GameObject resetImage;

    public GameObject fullVersionBtn;
    public UILabel fullVersionLabel;

    /// <summary>
    /// Set when the play-again button is found and wired, cleared in OnDisable;
    /// GetDefaultSelectedButton returns playAgainBtn only while it is true.
    /// </summary>
    bool showPlayAgain = false;
	
	// Functions.
	
	// Called when the window is opened.
	public override void OnEnable()
	{		
		base.OnEnable ();

		GameState state = GameState.Instance ();
		// Falls back to NGUIManager's state when no GameState instance exists, so state may be
		// null further down.
		CurrentGameState gameState = state ? state.mCurrentState : NGUIManager.Instance ().mCurrentState;
		if (gameState != CurrentGameState.GS_GameOver)
			return;
		
		StopCoroutine ("CalculateRankDelayed");
		// Camera and controls buttons stay hidden until ActivatePlayAgainBtn shows them at the end
		// of the sequence.
		shareBtn.SetActive (false);
		cameraToggleButton.SetActive (false);
		controlsToggleButton.SetActive (false);
		
		if (initialized == false)
		{
			initialized = true;
			
			UIEventListener.Get(leaderboardBtn).onClick += onClickGameOver_GotoLeaderboards;	
		    UIEventListener.Get(shareBtn).onClick += onClickGameOver_Share;
            UIEventListener.Get(fullVersionBtn).onClick += onClickFullVersion;

		}

		if (!Platform.IsLimitedDemo())
		{
			fullVersionBtn.SetActive(false);
		}
		else
		{
			// Keeps only the first line of the existing label and appends the price, so repeated
			// enables never stack extra price lines, e.g. "BUY\nold" becomes "BUY\n" plus the
			// current price string.
			fullVersionLabel.text = fullVersionLabel.text.Split('\n')[0] + "\n" + Platform.GetFullVersionPriceString();
			fullVersionBtn.SetActive(true);
		}

		UpdateLeaderboardBTN ();
		
		// True only on a transition into game over, which is what starts the end-game sequence
		// below.
		bool stateChanged = lastGameState != gameState;
		
		// End game sequence.
		if (stateChanged && gameState == CurrentGameState.GS_GameOver) 
		{
			lastGameState = gameState;
			
			StartCoroutine ("DoEndGameSequence");

			// Checked because gameState may have come from NGUIManager with no GameState instance.
			if (state)
				state.BetweenRoundRelayCheck ();
		}
	}

	void onCancel()
	{
		AdManager.ShowAd("rewardedVideo", AdFinished);
		// Lives are restored in memory at once, whatever the ad result; only AdFinished persists
		// them.
		GameState.Instance().mDemoLives = GameState.LIVES;
	}

	/// <summary>
	/// On success refills demo lives, stores them with the current local time in ticks, saves and
	/// relabels the retry button; a failed ad changes nothing.
	/// </summary>
	void AdFinished(bool success, string error)
	{
		if (success)
		{
			GameState.Instance().mDemoLives = GameState.LIVES;
			SaveGame.SetInt("DemoLives", GameState.Instance().mDemoLives);
			SaveGame.SetLong("lifeSaveTime", System.DateTime.Now.Ticks);
			SaveGame.Save(false, false, false);

			resetBtnLabel.text = "Lives " + GameState.Instance().mDemoLives;
		}
	}

    void onClickFullVersion(GameObject obj)
    {
		Platform.InitiateFullVersionPurchase (PurchaseComplete);
    }

	/// <summary>
	/// Only a successful purchase relabels the retry button and hides the buy button; failures are
	/// ignored.
	/// </summary>
	void PurchaseComplete(bool success, string error)
	{
		if (success)
		{
			resetBtnLabel.text = "RETRY";
			fullVersionBtn.SetActive(false);
		}
	}

	void UpdateLeaderboardBTN ()
	{
		// Always false here, so the button shows exactly when the current world info exists and
		// has leaderboards.
		bool localLeaderboards = false;

		GameState state = GameState.Instance ();
		// With no GameState the button keeps whatever active state it already had.
		if (state == null)
			return;

		leaderboardBtn.SetActive (!localLeaderboards && state.currentMasterWorldInfo != null && state.currentMasterWorldInfo.hasLeaderboards);
	}
	
	void Update()
	{
		string countDownString = string.Empty;
		// Polled every frame; the label is blanked whenever no countdown text is available.
		if (NGUIScreen_Leaderboards.GetCountdownText(out countDownString))
			countdownLabel.text = "World Reset: " + countDownString;
		else
			countdownLabel.text = string.Empty;
	}
	
	void OnPlayerPanelDismissed() 
	{
		showingPlayerScreen = false;

	}
	
	// Called when the window is closing.
	public override void OnDisable()
	{
		base.OnDisable();

		GameState game = GameState.Instance();
		if (game)
			lastGameState = game.mCurrentState;

		// Stops the endless stats cycling, which would otherwise keep running against this
		// screen's labels.
		StopCoroutine ("DoStatsLabelUpdates");
		showPlayAgain = false;
	}
	
	// Launch the game!!!!
	void onClickGameOver_PlayAgain(GameObject obj)
	{

		// Full versions, and demos with lives left, restart directly; no life is deducted here.
		if (!Platform.IsLimitedDemo() || GameState.Instance().mDemoLives > 0)
		{
			if (Game())
				Game().NotifyPlayerRestart();

			return;
		}

		// A demo player out of lives must watch a rewarded ad when online; AdFinished grants the
		// lives.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
				AdManager.ShowAd("rewardedVideo", (success, error) => AdFinished (success, error));

			return;
		}
		else // No internet, wait 30 seconds and give lives.
		{
			// NO_BUTTONS leaves the player no way to dismiss the dialog; WaitForFakeAd closes it.
			NGUIManager.Instance().Dialog("Error", 
				"Internet is not available. Please wait 30 seconds...", DialogType.NO_BUTTONS, null, null, null);
			StartCoroutine(WaitForFakeAd());
		}

		
	}


	/// <summary>
	/// After 30 seconds, closes the dialog and calls AdFinished with success, granting lives as a
	/// watched ad would.
	/// </summary>
	IEnumerator WaitForFakeAd()
	{
		yield return new WaitForSeconds(30.0f);

		NGUIManager.Instance().DialogClose();
		AdFinished(true, string.Empty);
	}
	
	// Launch the main menu!!!!!
	void onClick_Main (GameObject obj)
	{	
		GameState state = Game();
		if (state)
			state.GotoLaunchScreen_Async(true, false);
	}
	
	/// <summary>
	/// Sets the text directly when asked or when the object is inactive, since Unity cannot start a
	/// coroutine on an inactive GameObject; otherwise the change is animated.
	/// </summary>
	public void SetRankLabelText(string text, bool instant = false)
	{
		if (instant || gameObject.activeInHierarchy == false)
			rankLabel.text = text;
		else
			StartCoroutine(DoSetRankLableText(text));
	}

	IEnumerator DoSetRankLableText(string text)
	{
		// Sends OnClick so components on the label that react to it play, then swaps the text 0.25
		// seconds later.
		rankLabel.gameObject.SendMessage("OnClick");
		yield return new WaitForSeconds(0.25f);
		
		rankLabel.text = text;
	}

	void ScoreSubmitted()
	{
		submittedScore = true;
		if (Debug.isDebugBuild)
			Debug.Log("Score submitted successfully. Calulating rank next...");
	}

	void ScoreFailed(string reason)
	{
		SetRankLabelText("Score submission error!", false);
		shouldCalculateRank = false;
		Debug.Log("Score submission error: " + reason);
	}

	void OnScoreUpload()
	{
		string text = "Submitted Score. Calculating Rank...";
		SetRankLabelText(text);
	}

	/// <summary>
	/// Any rank of zero or below counts as failure; rank 1234 shows "Daily Rank: 1,234" with the
	/// culture's group separator.
	/// </summary>
	void OnRankCalculated(int rank)
	{
		if (rank > 0)
		{
			string rankText = "Daily Rank: ";
			string text = rankText + rank.ToString("n0");
			SetRankLabelText(text);
		}
		else
		{
			SetRankLabelText("Couldn't Calculate Rank...");
		}
	}

	void OnScoreUploadFailed(string reason)
	{
		SetRankLabelText("Failed to submit score:\n" + reason);
	}

	
	/// <summary>
	/// Resets the submission flags and stores the high-score flag and epitaph for this round before
	/// any upload begins.
	/// </summary>
	public void NotifyRoundFinished(string deathMessage, bool newHighScore)
	{
		
		submittedScore = false;
		shouldCalculateRank = false;
		gotNewHighScore = newHighScore;
		endGameEpitaph.text = deathMessage;
		
		GameState game = Game ();

		
		// Submits only when the platform is initialized and GameState says this round qualifies;
		// otherwise the rank label is cleared.
		bool actuallySubmittedScore = (Platform.IsInitialized() && game.ShouldSubmitHighscore ());
		if (actuallySubmittedScore)
		{
			string text = "Submitting Score...";
			SetRankLabelText(text, true);

			// The coroutine runs on the GameState object, so it continues if this screen is
			// disabled; callbacks then take SetRankLabelText's direct path.
			Game().StartCoroutine(Platform.SubmitScore(
				game.currentMasterWorldInfo,
				game.mPlayer.Score(),
				OnScoreUpload,
				OnRankCalculated,
				OnScoreUploadFailed
				));
		}
		else
		{
			SetRankLabelText(string.Empty, true);
		}
	}
	
	public void NotifySubmittedScore()
	{
		submittedScore = true;
	}
	
	public void CalulateRankFailed(string message)
	{
		SetRankLabelText(message);
	}
	
	/// <summary>
	/// Shows only for players at level 1 or below with at least two rounds played, once per
	/// instance. After a 0.5 second delay it yields until the highlight is dismissed, which holds
	/// the caller's sequence.
	/// </summary>
	public IEnumerator DoObjectivesHint()
	{
		Player p = ThePlayer ();
		int roundsPlayed = (int)p.StatsLogic().GetStat(p.Stats(), PlayerStatType.RoundsPlayed, true);

		if (p.Stats().Level <= 1 && !showedObjectivesHint && roundsPlayed >= 2)
		{
			yield return new WaitForSeconds (0.5f);
			
			NGUIManager.Instance().DoScreenHighlight(objectivesPanel.objectivesCenterObj, StringManager.GetString("explain_tasks", true), true, 0.6f);
			showedObjectivesHint = true;

			while (NGUIManager.isShowingHighlight)
				yield return null;
		}
	}
	
	/// <summary>
	/// Hides the configure button for 0.75 seconds, then shows it, highlights it and locks
	/// selection to it, yielding until the highlight ends. OnClickGameOver_PlayerScreen releases
	/// the lock.
	/// </summary>
	IEnumerator DoAssignAbilitiesHint()
	{
		configureShipBtn.SetActive(false);

		yield return new WaitForSeconds(0.75f);

		configureShipBtn.SetActive(true);

		NGUIManager.Instance().DoScreenHighlight(configureShipBtn, 
		                                         "Select the \"Configure Ship\" button to assign the Magnet ability.", 
		                                         false, 0.5f);
		NGUIManager.Instance().LockSelectionToButton(configureShipBtn);

		while (NGUIManager.isShowingHighlight)
			yield return null;
	}
	
	/// <summary>
	/// Marks the player screen as open so play-again activation won't steal selection, ends the
	/// highlight when a HUD instance exists, and unlocks selection.
	/// </summary>
	void OnClickGameOver_PlayerScreen()
	{
		showingPlayerScreen = true;

		if (RaceTheSunHUD.Instance ())
			NGUIManager.Instance().EndScreenHighlight(); 

		NGUIManager.Instance().UnlockButtonSelection();
	}
	
	public override void ResetDefaultSelection()
	{
		showingPlayerScreen = false; // reset so that the OK button wont pop up Player Screen again
	}
	
	
	// Goto Leaderboard from game over screen
	void onClickGameOver_GotoLeaderboards(GameObject obj)
	{
		Game().ActivateLeaderboard (Game().currentMasterWorldInfo);
		
	}
	
	void onClickGameOver_Share(GameObject obj)
	{

		Player player = GameState.Instance ().mPlayer;
		string message = string.Empty;
		// A new high score uses the high-score template; otherwise one of three stat templates is
		// chosen at random.
		if (gotNewHighScore)
		{
			string s = StringManager.GetString("social_HighScore", true);
			message = string.Format(s, player.Score());
		}
		else
		{
			// Integer Random.Range excludes the maximum, so which is 0, 1 or 2.
			int which = Random.Range(0, 3);
			string s = string.Empty;
			string statString = string.Empty;
			string deathInfo = string.Empty;
			
			if (!string.IsNullOrEmpty(player.DeathMethod))
			{
				deathInfo = string.Format(StringManager.GetString("social_MethodofDeath", true), player.DeathMethod);	
			}
			
			switch (which)
			{
				
			default:
			case 0:
				s = StringManager.GetString("social_TimeBased", true);
				statString = player.LatestRoundTime().ToString() + " " + StringManager.GetString("social_Seconds", true);
				break;
			case 1:
				s = StringManager.GetString("social_RegionBased", true);
				statString = player.Stage().ToString();
				break;
			case 2:
				s = StringManager.GetString("social_ScoreBased", true);
				statString = player.Score().ToString();
				break;
			}

			// The chosen template receives the stat as {0} and the death text as {1}, which is
			// empty when no death method is set.
			message = string.Format(s, statString, deathInfo);
		}
	}
	

	
	public void onClickGameOver_CameraToggle(GameObject source)
	{
		if (Game().mPlayer)
		{
			Game().mPlayer.ToggleCameraMode();
			UpdateCameraModeLabel();
		}
	}
	
	void UpdateCameraModeLabel()
	{
		// Camera modes other than the two listed leave the label text unchanged.
		if (cameraModeLabel)
		{
			switch (Game().currentCameraMode)
			{
			case CameraMode.Default:
				cameraModeLabel.text = "Default";
				break;					
			case CameraMode.FirstPerson:
				cameraModeLabel.text = "First Person";
				break;					
			}
		}
	}
	
	public void onClickGameOver_ControlsToggle(GameObject source)
	{
		// Controls toggle only in VR mode, but the label is refreshed either way.
		if (GameState.IsVRMode())
		{
			VRControls.ToggleControls();
		}

		UpdateControlsToggleLabel();
	}
	
	void UpdateControlsToggleLabel()
	{
		NGUIScreen_GameHud.UpdateControlsToggleLabel(controlsToggleLabel);
	}

	public void UpdateRoundStatsScreen(GameState game)
	{
		Player player = game ? game.mPlayer : null;

		// Without a player a fixed number is shown.
		long scoreText = player ? player.Score() : 12121212;
		NGUIManager.UpdateLabel("ScoreLabel", string.Empty + scoreText.ToString("n0"));

		// The count-up starts from 0 and overwrites the final value just written.
		StartCoroutine (DoScoreCountUp (0.0f, 2.0f, scoreText));
		if (player)
		{
			// Five entries are cycled by DoStatsLabelUpdates; regions come from the spawn
			// manager's current stage.
			endGameStats = new string[5];
			endGameStats[0] = "Regions Cleared: " + GameState.Instance().spawnManager.CurrentStage().ToString ("n0");
			endGameStats[1] = "Tris Collected: " + player.LastRoundCoinsCollected().ToString("n0");
			endGameStats[2] = "Tri Points:" + player.ExtraPoints().ToString ("n0");
			endGameStats[3] = "Max Multiplier: " + player.LastRoundMaxMultiplier().ToString("n0");
			endGameStats[4] = "Distance Traveled: " + ((int)player.Distance()).ToString ("n0");

			string highScoreBannerText = string.Empty;
			if (gotNewHighScore)
			{
				highScoreBannerText = "NEW HIGHSCORE";
				NGUIManager.ActivateCodeEvent ("DoHighscoreAnim");
			}
			
			highscoreBanner.text = highScoreBannerText;
		}
		else
		{
			// Without a player, four fixed lines are cycled instead.
			endGameStats = new string[4];
			endGameStats[0] = "Tris Collected: 15454";
			endGameStats[1] = "Tri Points: 115,151,515";
			endGameStats[2] = "Max Multiplier: 15";
			endGameStats[3] = "Distance Traveled: 151,351,884";
		}

	}

	/// <summary>
	/// Clamps t outside 0..1 to the endpoints; from 0 to 1000 at t 0.25 gives 250.
	/// </summary>
	double lerpDouble(double from,double to, double t)
	{
		if (t < 0.0)
			return from;
		
		if (t > 1.0)
			return to;
		
		return(to-from)*t+from;
	}
	
	IEnumerator DoScoreCountUp(float delay, float duration, long score)
	{
		yield return new WaitForSeconds(delay);
		
		// GetComponent on a UILabel returns the UILabel on the same object.
		UILabel label = scoreLabel.GetComponent<UILabel> ();
		label.text = "0";
		float timeLeft = duration;
		
		while (timeLeft > 0.0f)
		{
			timeLeft -= Time.deltaTime;
			
			// With duration 2 and timeLeft 1.5, t is 0.25, so a score of 1000 shows 250; on the
			// last frame timeLeft can go negative, and lerpDouble clamps that to the full score.
			long scoreVal = (long)lerpDouble(0.0, (float)score, (duration - timeLeft) / duration);
			
			label.text = scoreVal.ToString("n0");
			yield return null;
		}
		
		// Writes the exact score after the loop, since the lerped value went through float and
		// double conversion.
		label.text = score.ToString ("n0");
	}

	string[] endGameStats = null;
	int endGameStatsIndex = 0;
	/// <summary>
	/// Cycles while endGameStats is non-null, which never ends on its own; OnDisable stops it by
	/// name. The index advances before the first display, so with five entries the order is 1, 2,
	/// 3, 4, 0. Each step plays OnClick, waits 0.25 seconds, sets text, then holds for 3 seconds.
	/// </summary>
	IEnumerator DoStatsLabelUpdates()
	{
		endGameStatsIndex = 0;

		if (endGameRunStatsLabel == null)
		{
			Debug.Log("Couldn't find end game stats label!");
			yield break;
		}

		while (endGameStats != null)
		{
			endGameStatsIndex = (endGameStatsIndex + 1) % endGameStats.Length;
			endGameRunStatsLabel.gameObject.SendMessage("OnClick");
			yield return new WaitForSeconds(0.25f);
			
			endGameRunStatsLabel.text = endGameStats[endGameStatsIndex];
			yield return new WaitForSeconds(3.0f);
		}
	}

	/// <summary>
	/// Steps run in order: stats and left relays first, a one-second pause, right relays, then the
	/// objectives hint. Objective completion and the optional abilities hint follow, and play-again
	/// is enabled last, so it waits for every hint.
	/// </summary>
	IEnumerator DoEndGameSequence()
	{	
		configureShipBtn.SetActive(false);
		
		// Left relays need to be trigger here because playerdata from previous round needs to be used.
		NGUIManager.ActivateCodeEvent ("DeathScreen_Left_Activate");
		UpdateRoundStatsScreen (Game());

		// start the stats label scrolling
		StartCoroutine ("DoStatsLabelUpdates");


		yield return new WaitForSeconds (1.0f);

		Player p = ThePlayer ();

		// Right relays need to be trigger here because playerdata from previous round needs to be used.
		NGUIManager.ActivateCodeEvent ("DeathScreen_Right_Activate");

		// increment which death tip is shown
		nDeathTipIndex++;
		SaveGame.SetInt("death_tip_index",nDeathTipIndex);

		// The objectives hint runs only when a HUD instance exists; the yield waits until it is
		// dismissed.
		if (RaceTheSunHUD.Instance ())
			yield return StartCoroutine (DoObjectivesHint ());

		if (p)
		{
			// Level is captured before objectives complete so crossing level 5 can be detected.
			int startLevel = p.Stats().Level;
			p.StatsLogic().EndRoundFixObjectives(p.Stats());
			yield return StartCoroutine (objectivesPanel.DoCompleteObjectives());
			objectivesPanel.DoSwapObjectives ();
			int newLevel = p.Stats().Level;
			
			// Really save stats
			p.StatsLogic ().SaveToDisk (p.Stats(), true);


			objectivesPanel.UpdateConfigureShipBtnVis();
			
			// Fires only when this round crossed level 5: going from 4 to 5 shows the hint, going
			// from 5 to 6 does not.
			if (newLevel >= 5 && startLevel < 5)
				yield return StartCoroutine(DoAssignAbilitiesHint());
			
			objectivesPanel.UpdateSelectedAbilities(p);
		}
		else
		{
			// Without a player, the configure button is shown and the rank label gets a fixed
			// text.
			configureShipBtn.SetActive(true);
						
			SetRankLabelText ("Current Rank: #9");
			
		}
		
		ActivatePlayAgainBtn ();
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so the play-again button is found only if it is
	/// active after the restart-button code event. Assigning onClick with = replaces earlier
	/// handlers, so repeated calls don't stack.
	/// </summary>
	public void ActivatePlayAgainBtn()
	{
		NGUIManager.ActivateCodeEvent ("DeathScreen_RestartBtn_Activate");

		GameObject PlayAgainBtn = GameObject.Find("PlayAgainBtn");
		if (PlayAgainBtn)
		{
			UIEventListener.Get(PlayAgainBtn).onClick = onClickGameOver_PlayAgain;
			
			showPlayAgain = true;
			// Selection moves to play-again only when neither the player screen nor a highlight is
			// showing.
			if (!showingPlayerScreen && !NGUIManager.isShowingHighlight)
				NGUIManager.SetSelectedObject(PlayAgainBtn);
		}

		GameState game = Game();
		if (game)
			UpdateLeaderboardBTN();

		GameObject menuBtn = GameObject.Find ("HomeBtn");
		UIEventListener.Get (menuBtn).onClick = onClick_Main;
		
		UIEventListener.Get(cameraToggleButton).onClick = onClickGameOver_CameraToggle;
		UpdateCameraModeLabel();
		
		cameraToggleButton.SetActive(true);
		
		UIEventListener.Get(controlsToggleButton).onClick = onClickGameOver_ControlsToggle;
		UpdateControlsToggleLabel();
		
		if (GameState.IsVRMode())
		{
			controlsToggleButton.SetActive(true);
		}

		// Demo builds label the retry button "Watch ad" at zero lives or fewer, otherwise "Lives
		// N".
		if (Platform.IsLimitedDemo ()) {
			
			if (GameState.Instance().mDemoLives <= 0)
			{
				resetBtnLabel.text = "Watch ad"; 
			}
			else
			{
				resetBtnLabel.text = "Lives " + GameState.Instance().mDemoLives.ToString ();
			}
		} 
	}

	/// <summary>
	/// Returns null until ActivatePlayAgainBtn has wired the play-again button.
	/// </summary>
	public override GameObject GetDefaultSelectedButton()
	{
		if (showPlayAgain)
			return playAgainBtn;
		else
			return null;
	}
}

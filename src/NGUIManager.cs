/*
 * Central controller for the NGUI menu layer, found through Instance() on the "NGUICamera" object.
 * It keeps a static stack of open screens, which NotifyScreenActivated pushes and pops and
 * TopMostScreen reads, and a static stack of selections saved around standard dialogs. Controller
 * selection is tracked through NGUI's selection-changed hook, which Init installs; Start calls
 * Init itself only when no GameState exists. State changes switch panels by sending OnClick to
 * named scene objects through ActivateCodeEvent. Each frame Update watches resolution, dialog
 * state and the input axes, and switches into controller mode when the axes move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUIManager : MonoBehaviour
{
	/// <summary>
	/// Kept out of serialization so it always starts uninitialized; NotifyStateChange is its only
	/// writer here.
	/// </summary>
	[System.NonSerialized]
	public CurrentGameState mCurrentState = CurrentGameState.GS_Unititialized;
	
	/// <summary>
	/// Inspector-set state applied through Init and Update when the scene runs without a GameState.
	/// </summary>
	public CurrentGameState TestState = CurrentGameState.GS_Unititialized;

	//Screens
	public NGUIScreen_ObjectivesPanel screen_Objectives;
	public NGUIScreen_GameOver screen_GameOver;
	public NGUIScreen_Worlds screen_Worlds;
	public NGUIScreen_RelayInvite screen_Invite;
	public NGUIScreen_Options screen_Options;
	public NGUIScreen_Launch screen_Launch;
	public NGUIScreen_Leaderboards screen_Leaderboards;
	public NGUIScreen_DemoSplash screen_DemoSplash;
	public NGUIScreen_Levelup screen_Levelup;

	//Modals
	public NGUIScreen_GenericDialog dialogScreen;
	public NGUIScreen_RatingDialog ratingDialogScreen;
    public NGUIScreen_ShareDialogSteam shareDialogScreen;
	public NGUIScreen_Login loginScreen;
	public NGUIScreen_GameHud gameHUD;

	public GameObject fpsCounter;

	private GameObject gameOverPanelAnimRoot;
	
	public NGUIScreen_Player screen_Player;
	
	/// <summary>
	/// Panel hidden on every state change; Init points it at the game-over screen, and
	/// NotifyStateChange reassigns it only for GS_GameOver.
	/// </summary>
	private GameObject activePanelRoot;
	
	private UICamera sceneUICamera;
	
	public GameObject relayInfoPrefab;
	/// <summary>
	/// Guards the one-time detach in GetRunInfoPrefab.
	/// </summary>
	private bool relayInfoInitialized;
	public GameObject runInfoPrefab;
	
	public UILabel userWorldMsg_WorldName;
	public UILabel userWorldMsg_Author;
	
	/// <summary>
	/// Set and cleared only by ActivateStandardUIDialog and DeactivateStandardUIDialog; while true,
	/// Update clears any selection.
	/// </summary>
	static private bool standardDialogActive = false;
	
	[System.NonSerialized]
	static public bool isShowingHighlight = false;
		
	/// <summary>
	/// Last seen screen size; starting at 0 means the first Update broadcasts
	/// NotifyResolutionChange for any nonzero screen.
	/// </summary>
	int mLastScreenWidth = 0;
	int mLastScreenHeight = 0;
	
	public GameObject hintHighlight_Parent;
	public GameObject hintHighlight_Scale;
	public GameObject hintHighlight_CircleParent;
	public GameObject hintHighlight_Ok;
	public UILabel hintHighlight_Text;
	public UITexture circleTex;
	
	/// <summary>
	/// Screen to reopen the next time the state becomes GS_LaunchScreen; cleared once used.
	/// </summary>
	public static GameObject returnToMenuActiveScreen;
	
	private Vector3 lastRecordedMousePos;
	/// <summary>
	/// Previous axis readings; any change seen in Update switches to controller mode.
	/// </summary>
	private float lastRecordedXAxis;
	private float lastRecordedYAxis;
	/// <summary>
	/// Saved by LockSelectionToButton and restored by UnlockButtonSelection: the colliders it
	/// disabled, the button's navigation targets in left, right, up, down order, and the locked
	/// button itself.
	/// </summary>
	private List<Collider> lockedButtonTempDisabledColliders = new List<Collider>();
	private GameObject[] lockedButtonKeyDirections = new GameObject[4];
	private GameObject lockedButtonSelection = null;
	
	//Functions to simply wrap around anything that uses button inputs and need to support controller input.
	public float GetAxis(string axisName)
	{
		// Init installs this as NGUI's axis source, so menu navigation reads the same RTSInput
		// axes as gameplay.
		return RTSInput.GetAxis( axisName );
	}
	
	/// <summary>
	/// Written only by NotifyNGUIChangedSelection; read through SelectedObject().
	/// </summary>
	private static GameObject controllerSelectedObject = null;
	/// <summary>
	/// Update keeps this at the most recent non-null selection, so focus can be restored after it
	/// has been cleared.
	/// </summary>
	public static GameObject lastKeyboardSelectedObject = null;
	
	/// <summary>
	/// Saved selections; PushSelectedObject adds entries and PopSelectedObject restores the first
	/// usable one.
	/// </summary>
	private static Stack<GameObject> selectionStack = new Stack<GameObject>();
	/// <summary>
	/// Open screens with the topmost on top; the objectives panel is never pushed.
	/// </summary>
	private static Stack<NGUIScreen_Base> screenStack = new Stack<NGUIScreen_Base>();
	
	private GameState mGame;
	bool initialized = false;
	private bool appLostFocus;
		
	public static int NGUILayerIndex;
	
	public Texture2D defaultLevelTexture;
	
	public GameObject LeaderboardScreen;
	
	public static bool IsStandardDialogActive{
		get{
			return standardDialogActive;
		}
	}	
	
	//---Singleton.
	private static NGUIManager m_Singleton;	
	/// <summary>
	/// Finds the manager lazily and caches it; OnDestroy clears the cache so a later scene looks it
	/// up again. If the camera object has no NGUIManager, it logs an error and returns null.
	/// </summary>
	public static NGUIManager Instance(){
		if(m_Singleton == null){
			GameObject uiCameraObj = GameObject.Find("NGUICamera");
			m_Singleton = uiCameraObj.GetComponent(typeof(NGUIManager)) as NGUIManager;
			if(!m_Singleton){
				Debug.LogError("There needs to be one active NGUIManager script on a GameObject in your scene.");
			}
		}
		return m_Singleton;
	}
	
	void OnDestroy(){
		m_Singleton = null;
	}
	
	void Start(){
		if(GameState.Instance() == null){
			Init();
			//---Debug: Just default to English.  We really want this set a much better way.
			Debug.LogWarning("Couldn't find game instance, so loading strings.");
			StringManager.LoadStrings(SystemLanguage.English);
		}
		lastRecordedMousePos = Input.mousePosition;
	}
	
	void Update(){
		// Without a GameState, the shown state is kept equal to TestState, so editing it in the
		// inspector takes effect during play.
		if(!mGame){
			//Double-check the state is set correctly in HUD just so we will always see the Test State.
			if(mCurrentState != TestState){
				NotifyStateChange(TestState);
			}			
		}
		
		if(Screen.width != mLastScreenWidth || Screen.height != mLastScreenHeight){
			BroadcastMessage("NotifyResolutionChange", SendMessageOptions.DontRequireReceiver);
			mLastScreenWidth = Screen.width;
			mLastScreenHeight = Screen.height;
		}
		
		// While a standard dialog is up, any controller selection is saved into
		// lastKeyboardSelectedObject and then cleared.
		if(standardDialogActive && SelectedObject()){
			Debug.LogWarning("Standard dialog activated. This should be handled better.");
			lastKeyboardSelectedObject = SelectedObject();
			SetSelectedObject(null);
		}
		
		// Debug-only test: H shows a hint highlight on the objectives panel when no GameState
		// exists.
		if(Debug.isDebugBuild && !GameState.Instance() && Input.GetKeyUp(KeyCode.H)){
			DoScreenHighlight(screen_Objectives.objectivesCenterObj, "Test Hint!", true, .6f);
		}
		
		GameObject selected = SelectedObject();
		if(selected != null){
			lastKeyboardSelectedObject = selected;
		}
		
		float xAxis = RTSInput.GetAxis("Horiz");
		float yAxis = RTSInput.GetAxis("Vert");
		// Any change in either axis, even a return to zero, requests controller mode.
		if(xAxis != lastRecordedXAxis || yAxis != lastRecordedYAxis){
			lastRecordedYAxis = yAxis;
			lastRecordedXAxis = xAxis;
			SetControllerModeEnabled(true);
		}
	}
	
	public void OnLeaderboards_Dismissed()
	{
		LeaderboardScreen.SetActive(false);	
	}
	
	/// <summary>
	/// The first call hides the prefab and unparents it; later calls return it untouched.
	/// </summary>
	public GameObject GetRunInfoPrefab()
	{
		if(!relayInfoInitialized){
			runInfoPrefab.SetActive(false);
			runInfoPrefab.transform.parent = null;
			relayInfoInitialized = true;
		}
		return runInfoPrefab;
	}
	
	/// <summary>
	/// True only while the generic dialog is active; unlike DialogIsActive, it ignores the rating
	/// dialog.
	/// </summary>
	public static bool DrawingDialog(){
		if(!NGUIManager.Instance()){
			Debug.LogError("Couldn't find NGUI Instance!");
			return false;
		}
		
		if(NGUIManager.Instance().dialogScreen.gameObject.activeInHierarchy){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs at most once. It hides every active child of RootAnchor, picks up the game state, finds
	/// the nearest UICamera up the parent chain, and hooks NGUI's selection and axis callbacks.
	/// </summary>
	public void Init(){
		if(initialized){
			return;
		}
		
		SetNGUIKeyInputs();
		NGUILayerIndex = gameObject.layer ; 
		//Deselect everything in our anchor, which is probably in an initial editor state.
		Transform anchor = GameObject.Find("RootAnchor").transform;
	
		if(!screen_GameOver){
			screen_GameOver = GameObject.Find("Screen_GameOver").GetComponent(typeof(NGUIScreen_GameOver)) as NGUIScreen_GameOver;
		}
		
		// Gives the first NotifyStateChange a panel to hide.
		activePanelRoot = screen_GameOver.gameObject;
		
		for(int i = 0; i < anchor.childCount; ++i){
			Transform child = anchor.GetChild(i);
			if(child.gameObject.activeSelf){
				child.gameObject.SetActive(false);
			}
		}
		
		mGame = GameState.Instance();
		// With no GameState, the manager drives the menus itself: it applies TestState and starts
		// the launch screen.
		if(!mGame){
			NotifyStateChange(TestState);
			//Launching main menu outside of init just to "reset" when we return to main menu, and 
			//work around the editor.
			Instance().screen_Launch.DoStartupInit();
		}
		
		//Find objects we need.
		Transform t = gameObject.transform;
		// Walks from this object up through its parents until one carries a UICamera.
		while(!sceneUICamera && t){
			sceneUICamera = t.gameObject.GetComponent(typeof(UICamera)) as UICamera;
			t = t.transform.parent;
		}
		
		// Without this hook controllerSelectedObject would never change, and SelectedObject()
		// would stay null.
		UICamera.onSelectionChanged = NotifyNGUIChangedSelection;
		
		initialized = true;
		
		//Keyboard legacy input.
		UICamera.GetAxis = GetAxis;
	}
	
	public void SetNGUIKeyInputs(){
		StartCoroutine(SetNGUIInputs());
	}
	
	/// <summary>
	/// Waits one frame, then maps the first and second MenuAction bindings to this object's
	/// UICamera submit keys.
	/// </summary>
	IEnumerator SetNGUIInputs(){
		yield return null;
		UICamera cam = (UICamera)gameObject.GetComponent(typeof(UICamera));
		cam.submitKey0 = cInput.String2Key(cInput.GetText("MenuAction",1));
		
		cam.submitKey1 = cInput.String2Key(cInput.GetText("MenuAction",2));
	}
	
	/// <summary>
	/// Returns null when there is no GameState.
	/// </summary>
	public Player Player(){
		if(mGame){
			return mGame.mPlayer;
		}else{
			return null;
		}
	}
	
	/// <summary>
	/// Hides the current panel root, sends the deactivate event for the old state, then the
	/// activate event for the new one. Only the states listed below produce events. Example:
	/// LaunchScreen to Playing sends DeactivateLaunchScreen, and GameHud_Activate only when no
	/// GameState exists.
	/// </summary>
	public void NotifyStateChange(CurrentGameState newState){
		CurrentGameState oldState = mCurrentState;
		mCurrentState = newState;
		
		if(activePanelRoot){
			activePanelRoot.SetActive(false);
		}
		
		if(newState == CurrentGameState.GS_GameOver){
			activePanelRoot = screen_GameOver.gameObject;
			if(!mGame){
				ActivateCodeEvent("DeathScreen_Activate");
			}
		}
		
		switch(oldState){
			case CurrentGameState.GS_LaunchScreen:
				ActivateCodeEvent("DeactivateLaunchScreen");
				break;
			case CurrentGameState.GS_GameOver:
				ActivateCodeEvent("DeathScreen_Deactivate");
				break;			
			case CurrentGameState.GS_Playing:
				ActivateCodeEvent("GameHud_Deactivate");
				break;	
		}
		
		switch(newState){
			case CurrentGameState.GS_LaunchScreen:
				ActivateCodeEvent("ActivateLaunchScreen");
				
				if(returnToMenuActiveScreen){
					// The worlds screen is reopened through its own entry in default mode; any
					// other saved screen is simply activated.
					if(returnToMenuActiveScreen == screen_Worlds.gameObject){
						screen_Worlds.EnableScreenWithMode( WorldBrowseMode.Default );
					}else{
						returnToMenuActiveScreen.SetActive(true);
					}
					returnToMenuActiveScreen = null;
				}
				break;
			
			case CurrentGameState.GS_Playing:
				if(!GameState.Instance()){
					ActivateCodeEvent("GameHud_Activate");
				}
				break;
		}
	}
	
	/// <summary>
	/// Deactivates screens from the top of the stack down to the launch screen. If deactivating a
	/// screen already removed it from the stack, it is not popped a second time. If the launch
	/// screen is not in the stack, the stack is emptied.
	/// </summary>
	public void ForceGotoRootLaunchScreen(){
		while(screenStack.Count > 0 && screenStack.Peek() != screen_Launch){
			NGUIScreen_Base popped = screenStack.Peek();
			popped.gameObject.SetActive(false);
			if(screenStack.Count > 0 && screenStack.Peek() == popped){
				//The screen didn't remove itself from the stack, so pop it here.
				screenStack.Pop();
			}
		}
		screen_Launch.NotifyBecameTopmost();
		
		// Each main menu screen is then closed and reset to its default selection before the
		// launch screen's default button is selected.
		screen_Player.gameObject.SetActive(false);
		screen_Player.ResetDefaultSelection();
		
		screen_Options.gameObject.SetActive(false);
		screen_Options.ResetDefaultSelection();
		
		screen_Leaderboards.gameObject.SetActive(false);
		screen_Leaderboards.ResetDefaultSelection();
		
		screen_Worlds.gameObject.SetActive(false);
		screen_Worlds.ResetDefaultSelection();
		
		screen_GameOver.gameObject.SetActive(false);
		screen_GameOver.ResetDefaultSelection();
		
		GameObject launchScreenResume = screen_Launch.GetDefaultSelectedButton();
		SetSelectedObject(launchScreenResume);
		Debug.Log(launchScreenResume.name);
	}
	
	/// <summary>
	/// Clears the HUD's pending action press, saves the current selection and fires the dialog
	/// event. DeactivateStandardUIDialog is its counterpart and restores that selection.
	/// </summary>
	public static void ActivateStandardUIDialog(){
		if(RaceTheSunHUD.Instance()){
			RaceTheSunHUD.Instance().bPendingActionPress = false;
		}
		PushSelectedObject();		
		ActivateCodeEvent("ActivateStandardDialog");
		standardDialogActive = true;
	}
	
	public static void DeactivateStandardUIDialog(){
		PopSelectedObject();
		ActivateCodeEvent("DeactivateStandardDialog");
		standardDialogActive = false;
	}	
	
	/// <summary>
	/// Sets the first UILabel on or under the named active object, and logs a warning when no such
	/// object is found.
	/// </summary>
	public static void UpdateLabel(string widgetName, string labelVal){
		GameObject labelWidget = GameObject.Find(widgetName);
		if(labelWidget){
			labelWidget.GetComponentInChildren<UILabel>().text = labelVal;
		}
		else{
			Debug.LogWarning("NGUIManager.UpdateLabel couldn't find: " + widgetName);
		}
	}
	
	/// <summary>
	/// Destroys children from last to first so the remaining indices stay valid during removal.
	/// </summary>
	public static void DeleteAllChildren(GameObject o){
		int numChildren = o.transform.childCount;
		for(int i = (numChildren - 1); i >= 0; --i){
			GameObject.DestroyImmediate(o.transform.GetChild(i).gameObject);
		}
		o.transform.DetachChildren();
	}
	
	/// <summary>
	/// Drives UI transitions by sending OnClick to the active scene object with this name, as if
	/// that button were clicked. It does nothing when none is found.
	/// </summary>
	public static void ActivateCodeEvent(string objName){
		GameObject obj = GameObject.Find(objName);
		if(obj){
			obj.SendMessage("OnClick");
		}
	}
	
	/// <summary>
	/// Pins controller focus to one button. It saves and clears the button's four navigation links,
	/// selects it, and disables the enabled colliders of every other active button under this
	/// manager. A button without UIKeyNavigation is left alone.
	/// </summary>
	public void LockSelectionToButton(GameObject button){
		UIKeyNavigation buttonKeyNav = button.GetComponent<UIKeyNavigation>();
		if(buttonKeyNav){
			lockedButtonKeyDirections[0] = buttonKeyNav.onLeft;
			lockedButtonKeyDirections[1] = buttonKeyNav.onRight;
			lockedButtonKeyDirections[2] = buttonKeyNav.onUp;
			lockedButtonKeyDirections[3] = buttonKeyNav.onDown;
			
			buttonKeyNav.onLeft = null;
			buttonKeyNav.onRight = null;
			buttonKeyNav.onUp = null;
			buttonKeyNav.onDown = null;
			lockedButtonSelection = button;
			SetSelectedObject(button);
			
			UIButton[] buttons = GetComponentsInChildren<UIButton>(false);
			foreach(UIButton otherButton in buttons){
				if(otherButton.gameObject != button){
					Collider col = otherButton.GetComponent<Collider>();
					if(col && col.enabled){
						col.enabled = false;
						lockedButtonTempDisabledColliders.Add(col);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reverses LockSelectionToButton and re-enables only the colliders it disabled. It has no
	/// effect when nothing is locked.
	/// </summary>
	public void UnlockButtonSelection(){
		if(lockedButtonSelection){
			UIKeyNavigation buttonKeyNav = lockedButtonSelection.GetComponent<UIKeyNavigation>();
			buttonKeyNav.onLeft = lockedButtonKeyDirections[0];
			buttonKeyNav.onRight = lockedButtonKeyDirections[1];
			buttonKeyNav.onUp = lockedButtonKeyDirections[2];
			buttonKeyNav.onDown = lockedButtonKeyDirections[3];
			lockedButtonSelection = null;
			foreach(Collider col in lockedButtonTempDisabledColliders){
					col.enabled = true;
			}
			lockedButtonTempDisabledColliders.Clear();
		}
	}
	
	IEnumerator MonitorSelectionLock(){
		GameObject selected = controllerSelectedObject;
		while(lockedButtonSelection != null){
			if(selected != lockedButtonSelection){
				SetSelectedObject(lockedButtonSelection);
			}
			yield return null;
		}
	}
	
	public bool DialogIsActive(){
		// Counts both the generic dialog and the rating dialog.
		return dialogScreen.gameObject.activeInHierarchy || ratingDialogScreen.gameObject.activeInHierarchy;
	}
	
	public void Dialog(string title, string message, DialogType type, GenericDialogMessage onOK = null, GenericDialogMessage onCancel = null,
			GenericDialogMessage onNo = null){
		dialogScreen.DoDialog(title, message, type, onOK, onCancel, onNo);
	}
	
	public void DialogWithInput(string title, string message, bool showOK, bool showCancel, StringDialogMessageValidate onOK, GenericDialogMessage onCancel){ 
		dialogScreen.DoDialogWithInput(title, message, showOK, showCancel, onOK, onCancel);
	}
	
	/// <summary>
	/// Hides the generic, rating and login dialogs and the options screen in one call.
	/// </summary>
	public void DialogClose(){
		dialogScreen.gameObject.SetActive(false);
		ratingDialogScreen.gameObject.SetActive(false);
		loginScreen.gameObject.SetActive(false);
		screen_Options.gameObject.SetActive(false);
	}
	
	public void RatingDialog(string title, float startValue, float minValue, float maxValue, int steps = 0, GenericRatingDialogMessage onOK = null, GenericDialogMessage onCancel = null){
		ratingDialogScreen.DoDialog(title, startValue, minValue, maxValue, steps, onOK, onCancel);
	}
	
    public void ShareDialog(string title, string inputText, Texture2D texture, GenericDialogMessage onShare = null, GenericDialogMessage onCancel = null)
	{
	}
	
	public void OnPlayerPanelExit(){
		gameObject.BroadcastMessage("OnPlayerPanelDismissed", SendMessageOptions.DontRequireReceiver);
	}
	
	public void UserWorldMsg_Activate(string worldName, string authorName){
		if(userWorldMsg_WorldName){
			userWorldMsg_WorldName.text = worldName;
		}
		// A null authorName hides the author label; the world name is set whenever its label is
		// assigned.
		if(userWorldMsg_Author && authorName != null){
			userWorldMsg_Author.text = authorName;
			userWorldMsg_Author.gameObject.SetActive(true);
		}else if(userWorldMsg_Author){
			userWorldMsg_Author.gameObject.SetActive(false);
		}
		
		ActivateCodeEvent("UserWorldMsg_Activate");
	}	
	
	public void UserWorldMsg_Deactivate(){
		ActivateCodeEvent("UserWorldMsg_Deactivate");
	}
	
	/// <summary>
	/// Positions a highlight circle over targetObj's position, projected onto the parent's plane,
	/// shows hint text, and can offer an OK button. EndScreenHighlight closes it again.
	/// </summary>
	public void DoScreenHighlight(GameObject targetObj, string hintText, bool showOKButton, float circleSize){
		hintHighlight_Parent.SetActive(true);

		//Reset the scaling on this screen object in the event something has resized it, like a hud object changing size.
		hintHighlight_Parent.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
		UIEventListener.Get(hintHighlight_Ok).onClick = OnClickHintOK;

		Vector3 worldPos = targetObj.transform.position;
		//Convert world pos to local pos of the parent.
		Vector3 localPos = hintHighlight_Parent.transform.InverseTransformPoint(worldPos);
		//We don't want to move this in the Z dir so the highlight can still be clicked within the window.
		localPos.z = 0;
		
		hintHighlight_CircleParent.transform.localPosition = localPos;
		isShowingHighlight = true;
		
		// The sprite is stretched 4x and the UV rect is widened to match, so the circle keeps a
		// size of circleSize. Example: 0.6 / 4 = 0.15, uvScale ≈ 6.67, rect ≈ (-2.83, -2.83, 6.67,
		// 6.67) centred on 0.5. The circle covers 0.15 of a 4x widget, which is 0.6 of the
		// original size.
		float winScale = 4;
		float highlightCircleSize = circleSize;
		highlightCircleSize /= winScale;
		float uvScale = (1/highlightCircleSize );
		
		circleTex.uvRect = new Rect(-uvScale/2+.5f, -uvScale/2 + .5f, uvScale, uvScale);	

		//Stretch the sprite instead of actually scaling it.
		hintHighlight_Scale.transform.localScale = new Vector3(winScale, winScale, 1);
		
		hintHighlight_Ok.SetActive(showOKButton);
		hintHighlight_Text.text = hintText;
		
		// OK gets the selection so controller users can dismiss the hint.
		if(showOKButton){
			SetSelectedObject(hintHighlight_Ok);
		}
	}
	
	/// <summary>
	/// Hides the highlight, clears isShowingHighlight and fires the DeactivateStandardDialog event.
	/// </summary>
	public void EndScreenHighlight(){
		hintHighlight_Parent.SetActive(false);
		isShowingHighlight = false;
		ActivateCodeEvent("DeactivateStandardDialog");
	}
	
	public void OnClickHintOK(GameObject obj){
		EndScreenHighlight();
	}
	
	public IEnumerator DelayedRefreshWidgets(){
		//Without the sorting the widgets will contain the previous states
		yield return null;

		// Marks each child panel dirty and re-sorts its widgets.
		UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
		for(int i = 0, imax = panels.Length; i < imax; ++i){
			panels[i].SetDirty();
			panels[i].SortWidgets();
		}
	}
	
	//Controller stuff.
	public void SetControllerModeEnabled(bool enabled){
		bool isControllerEnabled = UICamera.currentScheme == UICamera.ControlScheme.Controller;
		// Acts only when the mode actually changes, or when controller mode is requested with
		// nothing selected.
		if(enabled != isControllerEnabled || (enabled && SelectedObject() == null)){
			//Hide the cursor.
			if(!Debug.isDebugBuild){
				// The cursor is hidden in controller mode only outside debug builds.
				Cursor.visible = !enabled;
			}
			//Also deselect any selected objects. We need to do this so NGUI knows to look for new ones.
			if(!enabled){
				SetSelectedObject(null);
				return;
			}
			
			//Try to reselect the last keyboard object?
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			
			bool showRecentObj = false;
			if(lastKeyboardSelectedObject){
				// The last keyboard selection is reused only if it is active and inside the
				// topmost screen.
				if(lastKeyboardSelectedObject.activeInHierarchy && lastKeyboardSelectedObject.transform.IsChildOf(TopMostScreen().transform)){
					showRecentObj = true;
				}
				//Hack!
				if(lastKeyboardSelectedObject == screen_Objectives.configureShipBtn && TopMostScreen() == screen_GameOver){
					showRecentObj = true;
				}
			}
			if(showRecentObj){
				SetSelectedObject(lastKeyboardSelectedObject);
			}else{
				//else try to find something to select.
				DoAutoSelect();
			}
		}
	}
	
	/// <summary>
	/// Does nothing when no screen is open.
	/// </summary>
	public void DoAutoSelect(){
		if(screenStack.Count > 0){
			TopMostScreen().DoAutoSelectObject();
		}
	}
	
	/// <summary>
	/// Falls back to lastKeyboardSelectedObject when nothing is selected, so the pushed entry may
	/// still be null; PopSelectedObject skips such entries.
	/// </summary>
	public static void PushSelectedObject(){
		GameObject selected = SelectedObject();
Debug.Log("Push selected object", selected);
		if(selected == null){
			selected = lastKeyboardSelectedObject;
		}
		selectionStack.Push(selected);
	}
	
	public static GameObject SelectedObject(){
		return controllerSelectedObject;
	}
	
	/// <summary>
	/// Under touch control only clearing is allowed; non-null selections are ignored.
	/// </summary>
	public static void SetSelectedObject(GameObject selected){
		if(UICamera.currentScheme == UICamera.ControlScheme.Touch && selected != null){
			return;
		}
		UICamera.selectedObject = selected;
	}
	
	/// <summary>
	/// Keeps only selections that carry UIKeyNavigation; any other object records null.
	/// </summary>
	public static void NotifyNGUIChangedSelection(GameObject selection){
		//if we have selected an object that doesn't have UIKeyButton, then NGUI events have changed their focus now.
		if(!selection || selection.GetComponent(typeof(UIKeyNavigation)) != null){
			controllerSelectedObject = selection;
		}else{
			controllerSelectedObject = null;
		}
	} 
	
	/// <summary>
	/// Pops until it finds an existing, active object and discards stale entries on the way. If
	/// none remains, the topmost screen auto-selects. If the manager is missing or inactive, it
	/// returns early and the stack is left untouched.
	/// </summary>
	public static void PopSelectedObject(){
		if(!NGUIManager.Instance() || !NGUIManager.Instance().gameObject.activeInHierarchy){
			return;
		}
		bool didSelect = false;
		while(selectionStack.Count > 0){
			GameObject selectObj = selectionStack.Pop();
			if(selectObj && selectObj.activeInHierarchy){
				SetSelectedObject(selectObj);
				didSelect = true;
				break;
			}
		}
		if(!didSelect){
			NGUIManager.Instance().DoAutoSelect();
		}
	}
	
	/// <summary>
	/// Activation records the current selection on the previous top screen, pushes the new screen
	/// and notifies it. Deactivation pops the given screen along with any destroyed or inactive
	/// screens above it, notifying each newly exposed active screen. Example: stack Launch, Worlds,
	/// Options with Options already closed; closing Worlds pops both, and Launch becomes topmost.
	/// If an active screen sits above the given one, the loop stops and the screen stays in the
	/// stack.
	/// </summary>
	public static void NotifyScreenActivated(NGUIScreen_Base screen, bool activated){
		//Ignore the objectives panel. No need to keep track of the screen for back buttons.
		if(screen == Instance().screen_Objectives){
			return;
		}
		
		if(activated){
			if(screenStack.Count > 0){
				screenStack.Peek().RecordSelectedObject( SelectedObject() );
			}
			screenStack.Push(screen);
			screen.NotifyBecameTopmost();
		}else{
			//Pop this screen and any closed screens from the top of the stack.
			while(screenStack.Count > 0){
				NGUIScreen_Base popped = screenStack.Peek();
				if(popped == screen || popped == null || !popped.gameObject.activeInHierarchy){
					screenStack.Pop();
					if(screenStack.Count > 0 && screenStack.Peek().gameObject.activeInHierarchy){
						screenStack.Peek().NotifyBecameTopmost();
					}
				}else{
					break;
				}
			}
		}
		//Delayed to next frame so the screen booleans are all disabled (activeInHierarchy)			
		Instance().StartCoroutine(Instance().DelayedRefreshWidgets());
	}
	
	public static NGUIScreen_Base TopMostScreen(){
		if(screenStack.Count > 0){
			return screenStack.Peek();
		}else{
			return null;
		}
	}
	
	/// <summary>
	/// Stopping first means a new call replaces any running timer instead of stacking a second one.
	/// </summary>
	public void DisableInputForTime(float forTime) {
		StopCoroutine("DebounceInput");
		StartCoroutine("DebounceInput", forTime);
	}
	
	IEnumerator DebounceInput(float time) {
		UICamera.disableInput = true;
		
		// Real time is used so the block lasts the same even when the time scale is changed or
		// zero.
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < time) {
			yield return null;
		}
		
		UICamera.disableInput = false;
	}
	
	public void NotifyDLCUpdated(){
		// The update is forwarded only while the worlds screen is active.
		if(screen_Worlds.gameObject.activeSelf){
			screen_Worlds.DLCUpdated();
		}
		
	}
	
	public void DoDemoSplash(){
		screen_DemoSplash.gameObject.SetActive(true);
	}
}

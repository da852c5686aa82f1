/*
 * Drives the objectives panel. It clones one template objective row into three slots and fills
 * each with the player's current objective text and unlit XP reward pips. It also draws the XP
 * tally toward the next level and shows which ability slots are unlocked. At the end of a game,
 * DoCompleteObjectives lights each completed objective's pips in turn, and each pip commits one
 * pending XP point through DoLevelupSequence, which may open the level-up dialog. While that
 * dialog is up, showingLevelupDialog holds both the sequence and the slide-in of new objectives
 * until LevelUpToNextItem runs out of unlocks. The methods find each other's objects by scene
 * names such as "Objective_" + i and "LevelXPTally" + i, so those names must stay in step.
 */
using System.Collections;
using UnityEngine;


public class NGUIScreen_ObjectivesPanel : NGUIScreen_Base
{
    public GameObject  configureShipBtn;
    public GameObject  PipPrefab;

    public UITable  objectivesTable;
    public GameObject  objective_0;
    public AudioClip  finishedObjectiveSound;
    public AudioClip  levelupSound;
    public GameObject  maxLevelMsg;
    public GameObject  xpTallyContainer;

    /// <summary>
    /// Index into levelupInfo.mUnlocks of the next item to show. It is reset to 0 on each level up
    /// and advanced by every call to LevelUpToNextItem.
    /// </summary>
    private int LevelupItemIndex;
    /// <summary>
    /// Set when a level up is detected and cleared only when LevelUpToNextItem passes the last
    /// unlock. DoLevelupSequence and DoObjectiveAnimateIn poll it every frame.
    /// </summary>
    private bool  showingLevelupDialog = false;
    /// <summary>
    /// Counts slide-outs started in DoSwapObjectives minus those finished in
    /// ObjectiveLerpOutComplete.
    /// </summary>
    private int   numAnimatingObjectives = 0;
    private PlayerLevelDefinition levelupInfo = null;

    private bool  initialized = false;

    public GameObject objectivesCenterObj = null;

    /// <summary>
    /// Filled once in OnEnable with the rows named Objective_0 to Objective_2. Later methods index
    /// slots 0 to 2 of it directly.
    /// </summary>
    private GameObject[] objectiveRootObjects = new GameObject[3];
    /// <summary>
    /// Found by scene-wide name, so an entry can be null; UpdateObjectiveVisual logs a warning for
    /// null entries instead of failing.
    /// </summary>
    private GameObject[] abilityIconRoots = new GameObject[3];

    /// <summary>
    /// True while DoCompleteObjectives runs. OnDisable also clears it, because deactivating the
    /// object stops the coroutine before its own reset at the end can run.
    /// </summary>
    public static bool doingEndGameLevelUp = false;

    ////////////////////////////////////////////////////////////////
    // Public Methods
    ////////////////////////////////////////////////////////////////
    public int  ItemDisplayIndex
    {
        get { return LevelupItemIndex; }
    }

    ////////////////////////////////////////////////////////////////
    // NGUIScreen_Base Overrides
    ////////////////////////////////////////////////////////////////
    public override GameObject GetDefaultSelectedButton()
    {
        // No button is selected by default on this panel.
        return null;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        doingEndGameLevelUp = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();   

        // OnEnable runs on every activation. Without this guard the click handler would be added
        // again and more rows cloned each time.
        if ( !initialized ) 
        {
            initialized = true;
            UIEventListener.Get ( configureShipBtn ).onClick += onClickGameOver_PlayerScreen;

            if ( objective_0 )
            {
                // Clones the template as Objective_1 and Objective_2. The template itself must be
                // named Objective_0 under the table, or the lookup below throws on a null
                // Transform.
                for (int i=1;i<3;++i)
                {
                    NGUITools.AddChild ( objectivesTable.gameObject, objective_0).name = "Objective_" + i;
                }

                objectivesTable.Reposition ();

                for (int i=0;i<3;++i)
                {
                    objectiveRootObjects[i] = objectivesTable.transform.Find ( "Objective_" + i ).gameObject;
                }
            }

            for (int i=0;i<3;++i)
            {
                // GameObject.Find only returns active objects, so the slot roots must be active on
                // the first enable.
                abilityIconRoots[i] = GameObject.Find ( "GameOver_ability_slot_" + i );
            }
        }

        

        UpdateSelectedAbilities ( ThePlayer () );

        // Runs the same two steps as ForceUpdatePanel, but one frame later because of the yield in
        // UpdateObjectives.
        StartCoroutine ( UpdateObjectives() );
        


        // Hide the config ship btn if we're in game.
        if ( Game () && Game ().mCurrentState == CurrentGameState.GS_Playing )
        {
            // This only hides the button; showing it again is left to UpdateConfigureShipBtnVis.
            configureShipBtn.SetActive(false);
        }
    }

    public void ForceUpdatePanel()
    {
        UpdateObjectivesPanel ( Game () );
        UpdateObjectiveVisuals();
    }

    private IEnumerator UpdateObjectives()
    {
        yield return null;

        UpdateObjectivesPanel ( Game () );
        UpdateObjectiveVisuals();
    }

    void OnPlayerPanelDismissed()
    {
        // Refreshes the ability icons only while the panel is active in the hierarchy and a player
        // exists.
        if ( gameObject.activeInHierarchy && ThePlayer () )
        {
            UpdateSelectedAbilities ( ThePlayer () );
        }
    }

    ////////////////////////////////////////////////////////////////
    // Member Methods
    ////////////////////////////////////////////////////////////////
    bool  PlatformSupportsItem ( ItemID itemId )
    {
        // Future / potential monetization hook...not currently used.
        return true;
    }
    /// <summary>
    /// Each call shows levelupInfo.mUnlocks[LevelupItemIndex] in the LevelupItemInfoParent widgets,
    /// fires the slide-in event, then advances the index. levelupInfo must already be set. With two
    /// unlocks, the first call (from DoLevelupSequence) shows item 0, the Next button shows item 1,
    /// and the third call fades out the dialog.
    /// </summary>
    public void LevelUpToNextItem()
    {
        Debug.Log ( "LevelUpItemIndex: " + LevelupItemIndex + "levelupInfo.mUnlocks.Length : " + levelupInfo.mUnlocks.Length );
        // Because this is an if, not a loop, at most one unsupported item is skipped per call.
        if ( LevelupItemIndex < levelupInfo.mUnlocks.Length && (!PlatformSupportsItem(levelupInfo.mUnlocks[LevelupItemIndex])) )
        {
            Debug.Log ( "Skipping item unlock: " + levelupInfo.mUnlocks[LevelupItemIndex] );
            LevelupItemIndex++;
        }

		if ( LevelupItemIndex >= levelupInfo.mUnlocks.Length ) 
        {
			Debug.Log ( "deactivate levelup screen." );

            NGUIManager.Instance().screen_Levelup.FadeOutPanels();

            // Releases the waits in DoLevelupSequence and DoObjectiveAnimateIn.
            showingLevelupDialog = false;

            UpdateObjectivesPanel ( Game() );
		} 
		else 
		{
            Player p = ThePlayer();
			if ( p )
			{
                ItemUnlock itemInfo = p.StatsLogic().GetItemUnlock ( levelupInfo.mUnlocks[LevelupItemIndex] );
                GameObject levelupItemInfoParent = GameObject.Find ( "LevelupItemInfoParent" );
                if ( levelupItemInfoParent == null )
                {
                    Debug.LogWarning ( "Couldn't find LevelupItemInfoParent" );
                }
                else
                {
                    // The child lookups assume texture, ItemInfoHeader and ItemInfoDesc exist
                    // under the parent.
                    GameObject itemTextureObj   = levelupItemInfoParent.transform.Find ( "texture" ).gameObject;
                    GameObject itemInfoHeader   = levelupItemInfoParent.transform.Find ( "ItemInfoHeader" ).gameObject;
                    GameObject itemInfoDesc     = levelupItemInfoParent.transform.Find ( "ItemInfoDesc" ).gameObject;
    

				    if ( itemInfo != null )
				    {
					    itemTextureObj.GetComponent<UITexture>().mainTexture = itemInfo.mItemTexture;
                        itemInfoHeader.GetComponent<UILabel>().text          = itemInfo.mItemName;
					    itemInfoDesc.GetComponent<UILabel>().text            = itemInfo.mItemDesc;
				    }
                    else
                    {
                        Debug.LogError ( "Couldn't find unlock for levelup info!" );
                    }
                }

                // The slide-in event fires even when the item widgets could not be filled.
                NGUIManager.ActivateCodeEvent ( "Levelup_ItemSlideIn" );
			}
		}
        // The index advances on every path, including the call that closes the dialog.
        LevelupItemIndex++;
    }

    void LevelUpNextButton ( UnityEngine.Object o )
    {
        LevelUpToNextItem();
    }

    GameObject GetXPRewardPipInstance ( Transform parent, bool pipOn )
    {
        if ( PipPrefab )
        {
            // Returns null when PipPrefab is unset. Setting transform.parent keeps the world
            // scale, so the prefab's local scale is restored and z is zeroed to keep the pip in
            // the parent's plane.
            GameObject go = GameObject.Instantiate ( PipPrefab) as GameObject;
            go.transform.parent = parent;
            go.transform.localScale = PipPrefab.transform.localScale;

            SetPipState ( go, pipOn );

            Vector3 currPos = go.transform.localPosition;
            currPos.z = 0.0f;
            go.transform.localPosition = currPos;

            return go;
        }
        return null;
    }

    /// <summary>
    /// A pip is turned on by sending OnClick to its Activate child, so the lit look depends on that
    /// child's click handler. Off pips are left as instantiated.
    /// </summary>
    void SetPipState ( GameObject pip, bool on )
    {
        UISprite sprite = pip.GetComponentInChildren<UISprite>();
        sprite.enabled  = true;

        if ( on )
        {
            pip.transform.Find ( "Activate" ).SendMessage ( "OnClick" );
        }
    }

    /// <summary>
    /// Commits exactly one pending XP point per call and runs once per animated reward pip. If that
    /// point causes a level up, it waits 1.5 s, applies the level, shows the dialog and pauses
    /// until the dialog closes. For example, after reaching level 5, GetLevelDef is asked for index
    /// 3.
    /// </summary>
    IEnumerator DoLevelupSequence()
    {
        if ( Debug.isDebugBuild )
        {
            Debug.Log ( "NGUIScreen_ObjectivesPanel.DoLevelUpSequence" );
        }
        Player p = ThePlayer();
        if ( !p )
        {
            yield break;
        }
        


        // With no pending XP, nothing is committed and no dialog opens.
        if ( p.Stats().mCurrentRoundPendingXP > 0 )
        {
            if ( Debug.isDebugBuild )
            {
                Debug.Log ( "Committing 1 XP point." );
            }
            bool levelUp = p.StatsLogic().CommitXPAndCheckLevelUp ( p.Stats (), 1 );

            if ( Debug.isDebugBuild )
            {
                Debug.Log ( "DoLevelupSequence - level up: " + levelUp + " new XP amount" + p.Stats().mXpTowardsNextLevel );
            }

            if ( levelUp )
            {
                showingLevelupDialog = true;

                yield return new WaitForSeconds (1.5f);


				p.StatsLogic().DoLevelup ( p.Stats() );

                if ( Debug.isDebugBuild )
                {
                    Debug.Log ( "LevelUp Reset!" );
                }
                LevelupItemIndex = 0;

                
                if ( levelupSound )
                {
                    ThePlayer().MusicGenerator().PlayOneShotFX (levelupSound, Camera.main.GetComponent<AudioSource>(), 1.0f);
                }

				
                NGUIManager.Instance().screen_Levelup.FadeInPanels();
                NGUIManager.UpdateLabel ( "LevelUpHeader",       "UNLOCKED LEVEL " + p.Stats().Level ); 
				
				
				levelupInfo = p.StatsLogic().GetLevelDef ( p.Stats(), ( p.Stats().Level-2 ) );

                GameObject lvlInfoParent = GameObject.Find ( "LevelupItemInfoParent" );
                // Parks the info parent at world x 1000 before the first item's slide-in event.
                lvlInfoParent.transform.position = new Vector3(1000,0,0);

                LevelUpToNextItem();


                // Through the nested yield return StartCoroutine calls, this keeps
                // DoObjectiveCompleteAnim and DoCompleteObjectives paused until the last unlock is
                // passed.
                while ( showingLevelupDialog )
                {
                    yield return null;
                }

                UpdateObjectivesPanel ( Game() );

                yield return new WaitForSeconds ( 1.0f );
            }
        }
    }

    public void UpdateConfigureShipBtnVis()
    {
        // Hide the config ship btn if we're in game OR no abilities have been unlocked.
        if ( Game () )
        {
            // The button is visible only when the game is not in play and Ability_Magnet is
            // unlocked.
            configureShipBtn.SetActive ( Game ().mCurrentState != CurrentGameState.GS_Playing && Game().mStatsLogic.IsItemUnlocked ( Game().mStats, ItemID.Ability_Magnet ) );
        }
    }

    void onClickGameOver_PlayerScreen( GameObject obj )
    {
        NGUIManager.Instance().BroadcastMessage ( "OnClickGameOver_PlayerScreen" );
    }

    void onClickGameOver_GotoLeaderboards ( GameObject obj )
    {
    }

    void onClickGameOver_Share ( GameObject obj )
    {
        NGUIManager.ActivateCodeEvent ( "ActivateShareScreen" );
    }

    /// <summary>
    /// Hides all three rows unless the game is in built-in mode and the world has leaderboards.
    /// Otherwise it draws each current objective, hiding them at max level. With no GameState, it
    /// fills three rows with placeholder text.
    /// </summary>
    private void UpdateObjectiveVisuals()
    {
        GameState game = GameState.Instance();
        if ( game )
        {
            PlayerStats            stats      = game.mStatsLogic;
            PlayerCurrentStats     player     = game.mStats;

            if ( !game.IsBuiltInMode() || !(game.currentMasterWorldInfo.hasLeaderboards) )
            {
                for (int i=0;i<3;++i)
                {
                    GameObject go = objectiveRootObjects[i];
                    go.SetActive ( false );
                }

                return;
            }

            bool maxLevel   = stats.IsMaxLevel ( player );
            int[] objIndices = stats.GetCurrentObjectives ( player );

            // objIndices.Length must not exceed the three rows in objectiveRootObjects.
            for (int i=0;i<objIndices.Length;++i )
            {
                // Empty default text; UpdateObjectiveVisual replaces it whenever the slot has an
                // objective.
                UpdateObjectiveVisual ( i, "", !maxLevel );
            }
        }
        else
        {
        	for (int i=0;i<3;++i)
        	{
				UpdateObjectiveVisual ( i, "This is an objective. Do something cool!", true );
			}
        }
    }

    /// <summary>
    /// Sets the level label, switches between the max-level message and the XP tally, and rebuilds
    /// the tally pips. The placeholders (Level 2, five pips with two lit) apply when there is no
    /// game or player. For example, at level 4 of 10 with XPRequiredForLevel(5) = 6 and 2 XP, the
    /// label reads "Level: 4/10" and pips LevelXPTally0 to 5 are built with 0 and 1 lit.
    /// </summary>
    public void UpdateObjectivesPanel ( GameState game )
    {
        string lvlStr = "Level: 2";

        if ( game )
        {
            PlayerCurrentStats     player     = game.mStats;
            PlayerStats            stats      = game.mStatsLogic;

            bool maxLevel                       = ( stats.IsMaxLevel ( player ) );

            if ( maxLevel )
            {
                lvlStr              = "Level: " + player.Level;
                maxLevelMsg.SetActive ( true );
                xpTallyContainer.SetActive ( false );

            }
            else
            {
                lvlStr              = "Level: " + player.Level  + "/" + PlayerStats.GetMaxLevel();                
                maxLevelMsg.SetActive ( false );
                xpTallyContainer.SetActive ( true );
            }
        }

        NGUIManager.UpdateLabel ( "NextLevelLabel", lvlStr ); 

        int   nextLevel   = 3;
        int   xpReq       = 5;
        int   xpAmt       = 2;

        Player p = ThePlayer();
        if ( p ) 
        {
            nextLevel   = p.Stats().Level+1;

			if ( !(p.StatsLogic().IsMaxLevel ( p.Stats() )) )
			{
                xpReq           = p.StatsLogic().XPRequiredForLevel ( nextLevel );
                xpAmt           = p.Stats().mXpTowardsNextLevel;
			}
        }

        // At max level the container was just deactivated, so the rebuild is skipped and the
        // warning is logged.
        if (  PipPrefab && xpTallyContainer.activeInHierarchy )
        {
            NGUIManager.DeleteAllChildren ( xpTallyContainer ); 
            
            for (int i=0;i<xpReq;++i)
            {       
                bool pipOn      = i < xpAmt;
                GameObject go   = GetXPRewardPipInstance ( xpTallyContainer.transform, pipOn );
                // DoObjectiveCompleteAnim finds these pips by the player's current XP count, so
                // the names must match.
                go.name         = "LevelXPTally" + i;
            }
            xpTallyContainer.GetComponent<UIGrid>().Reposition();
        }
        else
        {
            Debug.LogWarning ( "Couldn't update XP Tally container! PipPrefab: " + PipPrefab + " active in hierarchy: " + xpTallyContainer.activeInHierarchy );
        }
    }

    /// <summary>
    /// Slot i is shown only when abilities[i] is unlocked. Its icon comes from mAbilityDefs via the
    /// assigned ability id, and a negative id hides the icon and leaves an empty slot.
    /// </summary>
    public void UpdateSelectedAbilities ( Player p )
    {
        ItemID[]  abilities = { ItemID.Ability_Magnet, ItemID.Item_AbilitySlot2, ItemID.Item_AbilitySlot3 };

        for (int i=0;i<3;++i)
        {
            GameObject slotParent = abilityIconRoots[i];
            if ( slotParent && p && p.StatsLogic().IsItemUnlocked(p.Stats(),abilities[i]) )
            {
                slotParent.SetActive(true);            
                GameObject iconRoot = slotParent.transform.Find( "icon").gameObject;
                int abilityID       = p.Stats().mAssignedAbilities[i];

                if ( abilityID >= 0 )
                {
                    string spriteName                       = p.StatsLogic().mAbilityDefs[abilityID].SpriteName;
                    iconRoot.GetComponent<UISprite>().spriteName      = spriteName;
                    iconRoot.SetActive ( true );
                }
                else
                {
                    iconRoot.SetActive ( false );
                }
            }
            else if ( slotParent )
            {
                slotParent.SetActive ( false );
            }
            else 
            {
                Debug.LogWarning ( "slotParent is NULL, not sure if this is an issue?" );
            }
        }
    }

    /// <summary>
    /// Waits 1 s once, before the first completed objective, then runs each completion animation to
    /// its end before starting the next, so XP commits and level ups happen one at a time.
    /// </summary>
    public IEnumerator DoCompleteObjectives()
    {
        doingEndGameLevelUp = true;
        Player p = ThePlayer ();
        if ( p )
        {
            bool didDelay = false;
            int[] objIndices = p.StatsLogic().GetCurrentObjectives ( p.Stats () );

            for (int i=0;i<objIndices.Length;++i)
            {
                if ( p.StatsLogic().ObjectiveIsComplete ( p.Stats(), objIndices[i] ) )
                {
                    if ( !didDelay )
                    {
                        yield return new WaitForSeconds ( 1.0f );
                        didDelay = true;
                    }

                    // objective is complete, do the animation...
                    PlayerObjective objImpl   = p.StatsLogic().GetObjective ( objIndices[i] );
                    int   xpReward      = objImpl.mXPReward;
                    yield return StartCoroutine ( DoObjectiveCompleteAnim ( i, xpReward ) );
                }
            }
        }
        doingEndGameLevelUp = false;
    }

    /// <summary>
    /// At max level every slot is replaced; otherwise only completed ones are. New objective data
    /// is assigned before each slide-out, so ObjectiveLerpOutComplete draws the replacement.
    /// </summary>
    public void DoSwapObjectives()
    {
        // First animate the out...
        Player p = ThePlayer ();
        if ( p )
        {
            int[] objIndices = p.StatsLogic().GetCurrentObjectives ( p.Stats () );
            bool maxLevel    = p.StatsLogic().IsMaxLevel(p.Stats());

            for (int i=0;i<objIndices.Length;++i)
            {
                if ( maxLevel || p.StatsLogic().ObjectiveIsComplete ( p.Stats(), objIndices[i] ) )
                {
                    p.StatsLogic().AssignObjectiveForSlot( i, p.Stats () );
                    DoObjectiveSwapAnim ( i );
                    numAnimatingObjectives++;
                }
            }
        }
    }

    /// <summary>
    /// Expects exactly XPReward pips under the row's rewardgrid, as UpdateObjectiveVisual builds
    /// them from mXPReward; any mismatch aborts. For each pip, it lights the tally pip at the
    /// current XP, lights the reward pip, plays the sound, waits 0.5 s and commits one XP. With XP
    /// 3 and a reward of 2, tally pips 3 and 4 light up.
    /// </summary>
    private IEnumerator DoObjectiveCompleteAnim ( int objSlotIndex, int XPReward )
    {
        Player p      = ThePlayer();
        if ( !p )
        {
            yield break;
        }

        GameObject rewardGridObj = GameObject.Find ( "Objective_" + objSlotIndex + "/Animroot/Button/rewardgrid" );
        if ( !rewardGridObj )
        {
            Debug.LogError ("Couldn't find objective pips during level up!");
            yield break;   
        }
        int children = rewardGridObj.transform.childCount;
        if ( children != XPReward ) 
        {
            Debug.LogError ( "Mismatched number of pips for objective!"); 
            yield break;
        }


        for (int i=0;i<XPReward;++i)
        {
            int currentXP = p.Stats().mXpTowardsNextLevel;
            // The XP read here is the value before this pip's point is committed, so it is the
            // index of the next unlit tally pip.
            GameObject tallyObj = GameObject.Find ("LevelXPTally" + currentXP + "/Activate" );
            if ( tallyObj )
            {
                tallyObj.SendMessage ( "OnClick" );
            }

            Transform childT = rewardGridObj.transform.GetChild ( i );
            childT.Find( "Activate" ).gameObject.SendMessage ( "OnClick" );

            if ( finishedObjectiveSound )
            {
                p.MusicGenerator().PlayOneShotFX (finishedObjectiveSound, Camera.main.GetComponent<AudioSource>(), 1.0f);
            }
           
            yield return new WaitForSeconds ( 0.5f );
            yield return StartCoroutine ( DoLevelupSequence() );
        }
    }

    private void DoObjectiveSwapAnim ( int objSlotIndex )
    {
        // Does nothing if the row has no event_slideOut child, but DoSwapObjectives still counts
        // the slide-out.
        GameObject obj = GameObject.Find ( "Objective_" + objSlotIndex + "/event_slideOut" );
        if ( obj )
        {
            obj.SendMessage ( "OnClick" );
        }
    }

    private void ObjectiveLerpOutComplete ()
    {
        // UITweener.current identifies the tween that finished. The row is found by testing which
        // root the tween's transform belongs to, then redrawn with fallback text and slid back in.
        // At max level the rows stay out.
        UITweener tween = UITweener.current;
        numAnimatingObjectives--;

        bool maxLevel = false;
        Player p      = ThePlayer();
        if ( p )
        {
            maxLevel      = p.StatsLogic().IsMaxLevel(p.Stats());
        }

        if ( !maxLevel )
        {

            for (int i=0;i<objectiveRootObjects.Length;++i)
            {
                if ( objectiveRootObjects[i] && 
                     tween.transform.IsChildOf ( objectiveRootObjects[i].transform ) )
                {
                    UpdateObjectiveVisual ( i, "New Objective!" );
                    StartCoroutine ( DoObjectiveAnimateIn ( i ) );
                    break;
                }
            }
        }
    }

    private IEnumerator DoObjectiveAnimateIn ( int index )
    {
        // Don't animate until the levelup dialog is closed
        while ( showingLevelupDialog )
        {
            yield return null;
        }

        GameObject objectiveReturner = GameObject.Find ( "Objective_" + index + "/event_slideIn" );
        if ( objectiveReturner )
        {
            objectiveReturner.SendMessage ( "OnClick" );
        }
    }

    /// <summary>
    /// Shows progress in the form " (1,500/2,000)": "n0" adds group separators with no decimals in
    /// the current culture. A completed objective shows " (COMPLETE)" instead.
    /// </summary>
    private void UpdateObjectiveVisual ( int slot, string defaultString = "", bool visible = true )
    {
        Player p = ThePlayer ();
        string displayStr = defaultString;
        // Two pips are the placeholder when there is no player.
        int   amtPips     = 2;
        
        int     progressValue = 0;
		bool    isComplete    = false;

        if ( p )
        {            
            int[]   objSlots   = p.StatsLogic().GetCurrentObjectives ( p.Stats() );
            PlayerObjective o = p.StatsLogic().GetObjective ( objSlots[slot] );
            
            if ( o != null )
            {
                amtPips   = o.mXPReward;

                p.StatsLogic().GetObjectiveProgress ( p.Stats(), o, objSlots[slot], slot, out progressValue, out isComplete );

                string completeStr = string.Empty;
                if ( isComplete )
                {
                    completeStr = " (COMPLETE)";
                }
                else if ( o.mIsCounterValue || GameState.Instance().mCurrentState == CurrentGameState.GS_Playing )
                {
                    completeStr = " (" + progressValue.ToString ( "n0" ) + "/" + o.mValue.ToString ( "n0" ) + ")";
                }

                displayStr = PlayerStats.GetObjectiveTypeDescr ( o ) + completeStr;
                
            }
            else
            {
                // A slot with no objective is hidden even if the caller passed visible as true.
                visible = false;
            }
        }

        GameObject go = objectiveRootObjects[slot];
        go.SetActive ( visible );
        if ( visible )
        {
            Transform labelT = go.transform.Find ( "Animroot/Button/Label" );
            if ( labelT )
            {
                GameObject textLabel = labelT.gameObject;
    
                

                GameObject rewardObj = go.transform.Find ( "Animroot/Button/rewardgrid" ).gameObject;
                textLabel.GetComponent<UILabel>().text = displayStr;
                // Pips are rebuilt unlit on every call, one per XP reward point, named "0", "1"
                // and so on. This keeps the count that DoObjectiveCompleteAnim checks.
                NGUIManager.DeleteAllChildren ( rewardObj ); 
                for (int i=0;i<amtPips;++i)
                {
                    GameObject pip = GetXPRewardPipInstance ( rewardObj.transform, false );
                    pip.name = string.Empty + i;
                }

                rewardObj.GetComponent<UIGrid>().Reposition();
            }
            else
            {
                Debug.LogError ( "Couldn't find Objectives/Animroot/Button/Label..." );
            }
        }
    }
}

/*
 * Runs the in-round HUD. OnEnable wires the pause, resume, camera, controls, quit and jump buttons
 * and shows the multiplier area when that feature is unlocked. Other game code pushes score pops,
 * pickup counts and ability icons in through the public methods. The tri-combo row is a grid of
 * pips cloned from a prefab that is detached from the scene on first use. AddTriComboPip lights
 * pips in order, and at Player.TRI_COMBO_COUNT_MAX a fill sequence plays whose
 * doingTriLevelupSequence flag holds back further pip lighting until it ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NGUIScreen_GameHud : NGUIScreen_Base
{
    [Serializable]
    public class PickupHudObject
    {
        public GameObject model;
        public UILabel counterLabel;
        public GameObject holder;
    }

    [Serializable]
    public class AbilityHudObject
    {
        public UISprite icon;
        public GameObject holder;
    }

    public GameObject hudMsgObj;
    public Transform hudMsgAnim;

    public GameObject multiplierPipPrefab;
    public GameObject[] multiplierPips;
    public UIGrid multiplierPipGrid;
    public UISprite multiplierBG;
  
    public UILabel scoreLabel;
    public UILabel multiplierLabel;
    public UILabel messageLabel;
    public GameObject multiplierRoot;
    
    public GameObject pauseButton;
    public GameObject resumeButton;
    public GameObject cameraToggleButton;
    public GameObject mainMenuButton;
  public GameObject portalIndicatorObj;
  public UILabel cameraModeLabel;
  public GameObject controlsToggleButton;
  public UILabel controlsToggleLabel;

    public UILabel extraScoreTemplate;

    public Transform scoreBGParent;
    public float scoreBGShiftPerDigit;
    public int scoreBGMinDigits; //when it becomes more than this many digits, we start shifting the BG to the left

    public PickupHudObject[] pickupSlots = new PickupHudObject[3];
    public AbilityHudObject[] abilitySlots = new AbilityHudObject[3];

  public UIButton jumpButton;

    /// <summary>
    /// Index of the next pip to light; wraps to 0 once the row fills.
    /// </summary>
    int comboCountCurrent = 0;
    bool doingTriLevelupSequence = false;

    public override GameObject GetDefaultSelectedButton()
    {
        // While paused the resume button gets focus; during play nothing is auto-selected.
        if (Game().Paused())
        {
            return resumeButton;
        }
        return null;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        InitMultiplierComboPrefab();
        if(Game() != null)
        {
            PlayerStats stats = Game().mStatsLogic;
            PlayerCurrentStats currentStats = Game().mStats;
          
            // The multiplier area is shown only once Feature_Multiplier is unlocked for the
            // current stats.
            bool enable = stats.IsItemUnlocked(currentStats, ItemID.Feature_Multiplier);
            
            multiplierRoot.SetActive(enable);
        }
        else // these were moved into OnEnable, otherwise it was getting "reset" every time we entered the demo splash screen (so abilities/tricombos were reset any time we went to the launch menu)
        {
            UpdateAbilities();
            ResetTriComboCount();
        }

        bool showPauseButton = true;
        pauseButton.SetActive(showPauseButton);
        // Handlers are assigned with = rather than +=, so enabling the screen again replaces them
        // instead of adding a second call per click.
        UIEventListener.Get(pauseButton).onClick = OnClickPause;
        UIEventListener.Get(resumeButton).onClick = OnClickResume;
        UIEventListener.Get(cameraToggleButton).onClick = onClickCameraToggle;
        UIEventListener.Get(mainMenuButton).onClick = OnClickMain;
        UIEventListener.Get(jumpButton.gameObject).onPress = OnPressJump;
        UIEventListener.Get(controlsToggleButton).onClick = OnClickControlsToggle;

        if (extraScoreTemplate.gameObject.activeSelf)
        {
            extraScoreTemplate.gameObject.SetActive(false);
        }

      // The controls toggle is only switched on here in VR mode; outside VR it keeps whatever
      // active state it already has.
      if(GameState.IsVRMode())
      {
        controlsToggleButton.SetActive(true);
      }
    }

    public void ActivatePause()
    {
        NGUIManager.ActivateCodeEvent("Pause_Activate");
        NGUIManager.SetSelectedObject(resumeButton);
      UpdateCameraModeLabel();
      UpdateControlsLabel();
    }

    public bool ShowJumpButton()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; // needed for either amazon or android, since they're both reported as "android" here
    }

    public void OnUpdateJumpVisibility()
    {
        Player player = ThePlayer();
        // Only on Android or iPhone, the jump button shows while the player holds at least one
        // jump powerup and hides at zero; on other platforms it is left as it is.
        if (player != null && ShowJumpButton())
        {
            int count = player.NumJumpPowerups;
            jumpButton.gameObject.SetActive(count > 0);
        }
    }
    
    public void OnClickPause(GameObject source)
    {
        Game().SetPaused(true);
    }

    public void OnClickResume(GameObject source)
    {
        Game().SetPaused(false);
    }

    public void onClickCameraToggle(GameObject source)
    {
        if (Game().mPlayer)
        {
            Game().mPlayer.ToggleCameraMode();
            UpdateCameraModeLabel();
        }
    }

    void UpdateCameraModeLabel()
    {
        if(cameraModeLabel)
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

  public void OnClickControlsToggle(GameObject source)
  {
    if (GameState.IsVRMode())
    {
      VRControls.ToggleControls();
    }

    UpdateControlsLabel();
  }

  private void UpdateControlsLabel()
  {
    UpdateControlsToggleLabel(controlsToggleLabel);
  }

  /// <summary>
  /// Static and given the label, so any screen holding such a label can refresh it; outside VR mode
  /// the label isn't touched.
  /// </summary>
  public static void UpdateControlsToggleLabel(UILabel label)
  {
    if (GameState.IsVRMode())
    {
      label.text = VRControls.GetControlModeDesc();
    }
  }

    public void OnPressJump(GameObject source, bool state)
    {
        Player player = ThePlayer();

        // onPress fires on both press and release; only the press (state true) jumps, so one tap
        // gives one jump.
        if (player != null && state == true)
        {
            player.DoJump();
        }
    }
    
    public void OnClickMain(GameObject source)
    {
        // OK unpauses before loading the launch screen; cancel passes an empty callback and leaves
        // the game paused.
        NGUIManager.Instance().Dialog(StringManager.GetString("promptHdr_QuitRound"), StringManager.GetString("promptMsg_QuitRound"), DialogType.OK_CANCEL, delegate()
        {
            Game().SetPaused(false);
            GameState.Instance().GotoLaunchScreen_Async(true);  // quit to menu
        },
        delegate() { });
    }

    public void InitMultiplierComboPrefab()
    {
        // The prefab starts as a child in the scene; having a parent marks that this hasn't run
        // yet, so once the first call detaches it the method does nothing.
        if (multiplierPipPrefab.transform.parent)
        {
            Vector3 prefabScale = multiplierPipPrefab.transform.localScale;
            multiplierPipPrefab.transform.parent = null;
            // Scale is saved and restored around the reparent so clones made from the prefab keep
            // the scene size.
            multiplierPipPrefab.transform.localScale = prefabScale; // reparenting is causing this to be re-scaled: pip's will be huge!
            multiplierPipPrefab.SetActive(false);

            SetupTriComboGrid();
        }
    }

    public void SetupTriComboGrid()
    {
        // charge pips are created via the grid and static ones will also work if you made them
        int max = Player.TRI_COMBO_COUNT_MAX;
        // Starts from the grid's current child count, so only missing pips are added; if the
        // maximum were 5 and the grid already held 2 pips, 3 clones would be made.
        for (int i = multiplierPipGrid.transform.childCount; i < max; i++)
        {
            GameObject pip = NGUITools.AddChild(multiplierPipGrid.gameObject, multiplierPipPrefab);
            pip.SetActive(true);
        }
        multiplierPipGrid.Reposition();
    }

    public void ResetTriComboCount()
    {
        InitMultiplierComboPrefab();
        
        // reset all pips to inactive
        StopCoroutine("ComboFilledSequenced");

        int max = Player.TRI_COMBO_COUNT_MAX;
        Transform pipPool = multiplierPipGrid.transform;
        for (int i = 0; i < max; i++)
        {
            GameObject pip = pipPool.GetChild(i).gameObject;
            pip.transform.Find("ActiveVisual").gameObject.SetActive(false);

            UISprite unactiveVisual = pip.transform.Find("UnactiveVisual").gameObject.GetComponent<UISprite>();
            if (unactiveVisual)
            {
                unactiveVisual.color = Color.black;
                unactiveVisual.gameObject.SetActive(true);
            }
            pip.transform.localScale = multiplierPipPrefab.transform.localScale;
        }

        comboCountCurrent = 0;
    }
    
    public void AddTriComboPip()
    {
        // The current index is passed before the increment, so with comboCountCurrent at 0, pip 0
        // lights and the count becomes 1.
        StartCoroutine(AddTriPipInternal(comboCountCurrent));

        comboCountCurrent += 1;

        int max = Player.TRI_COMBO_COUNT_MAX;
      // When the last pip is counted the fill sequence starts and the count wraps to 0.
      // StartCoroutine runs ComboFilledSequenced up to its first yield at once, so the flag is
      // already set and the next pip call waits in AddTriPipInternal until the sequence ends.
      if (comboCountCurrent == max)
      {
        StartCoroutine("ComboFilledSequenced");
        comboCountCurrent = 0;
      }
    }

    IEnumerator AddTriPipInternal(int index)
    {
        while (doingTriLevelupSequence == true)
        {
            yield return null;
        }

        // The pip's "Activate" child gets an OnClick message, which triggers whatever responds to
        // clicks on it.
        Transform pipT = multiplierPipGrid.transform.GetChild(index);
        GameObject activator = pipT.Find("Activate").gameObject;
        activator.SendMessage("OnClick");
 
        yield break;
    }

  public void AddPoints(int points)
  {
    GameObject tempExtraScore = (GameObject)Instantiate(extraScoreTemplate.gameObject, extraScoreTemplate.transform.position, extraScoreTemplate.transform.rotation);
    tempExtraScore.transform.parent = extraScoreTemplate.transform.parent;
    tempExtraScore.SetActive(true);
    // "n0" formats with group separators and no decimals, so 12345 shows as "12,345" in a culture
    // using commas; the clone is destroyed one second later.
    tempExtraScore.GetComponent<UILabel>().text = "" + points.ToString("n0");
    tempExtraScore.SendMessage("OnClick");
    Destroy(tempExtraScore, 1);
  }

    IEnumerator ComboFilledSequenced()
    {
        doingTriLevelupSequence = true;

        float delay = 0.15f;
        // Each pip's "Filled" child is triggered 0.15 seconds after the previous one, with a wait
        // after the last; with 3 pips the flag stays set for about 0.45 seconds.
        for (int i = 0; i < multiplierPipGrid.transform.childCount; i++)
        {
            Transform pipT = multiplierPipGrid.transform.GetChild(i);
            GameObject deactivator = pipT.Find("Filled").gameObject;
            deactivator.SendMessage("OnClick");
            
            yield return new WaitForSeconds(delay);
        }

        doingTriLevelupSequence = false;

        yield break;
    }

    public void UpdatePickupCount(int index, int amount, int max)
    {
        if (pickupSlots[index].counterLabel == null || pickupSlots[index].model == null)
        {
            Debug.LogError("tried to update hud counter for slot "+index+" but that slot wasn't setup!");
            return;
        }

        // A zero amount hides the model and counter but keeps the holder, a zero max hides the
        // holder, and 2 of 5 shows as "2/5".
        pickupSlots[index].model.SetActive(amount > 0);
        pickupSlots[index].counterLabel.gameObject.SetActive(amount > 0);
        pickupSlots[index].counterLabel.text = "" + amount + "/" + max;
        pickupSlots[index].holder.SetActive(max > 0);
    }
    
    public void UpdateAbilities()
    {
        Player player = ThePlayer();
        // Without a player, all three slots count as unlocked and show the "mag-ability" sprite.
        int unlocked = 3;
        for(int i = 0; i < 3; i++)
        {
            string spriteName = null;
            if(player)
            {
                unlocked = player.StatsLogic().UnlockedAbilities(player.Stats());

                int abilityId = player.Stats().mAssignedAbilities[i];
                // A negative assigned id means an empty slot, so its icon is hidden.
                if(abilityId >= 0)
                {
                    PlayerAbility ability = player.StatsLogic().mAbilityDefs[abilityId];
                    spriteName = ability.SpriteName;
                }
            }
            else
            {
                spriteName = "mag-ability";
            }

            if(spriteName != null)
            {
                abilitySlots[i].icon.spriteName = spriteName;
                abilitySlots[i].icon.gameObject.SetActive(true);
            }
            else
            {
                abilitySlots[i].icon.gameObject.SetActive(false);
            }
            // Slot i shows only when more than i abilities are unlocked; with 2 unlocked, slots 0
            // and 1 show and slot 2 hides.
            abilitySlots[i].holder.SetActive(unlocked > i);
        }
    }

    public void ResetHud()
    {
        UITweener[] FX = multiplierBG.GetComponents<UITweener>();
        foreach (UITweener t in FX)
        {
            t.StopAllCoroutines();
            t.enabled = false;
        }

        multiplierBG.color = Color.white;

        NGUIManager.ActivateCodeEvent("GameHud_Reset");

        hudMsgAnim.localPosition = new Vector3(0, -300, hudMsgAnim.localPosition.z);
        ResetTriComboCount();

        // Cleared here because ResetTriComboCount stops the fill coroutine before it can clear the
        // flag itself; left set, pending pip coroutines would keep waiting.
        doingTriLevelupSequence = false;
    }

    public void Update()
    {
        int cachedScoreDigits = scoreLabel.text.ToString().Length; // strange - appears this can be an integer at times... who knows - make sure to convert before casting, or if ing this

        // The background moves only once the text is longer than scoreBGMinDigits; with a minimum
        // of 4, a 6-character score and 10 per digit, x becomes 20, y is kept and z is set to 0.
        if (cachedScoreDigits > scoreBGMinDigits)
        {
            float shift = (cachedScoreDigits - scoreBGMinDigits) * scoreBGShiftPerDigit;
            scoreBGParent.localPosition = new Vector3(shift, scoreBGParent.localPosition.y);
        }
    }

    public void HudMessageDeactivated()
    {
        hudMsgObj.SetActive(false);
    }
}

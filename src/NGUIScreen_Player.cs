/*
 * Drives the player menu: a row of pages (abilities, badges, stats) that slide horizontally, an
 * ability list whose rows toggle abilities into three slots, and a ship label and display.
 * OnEnable builds the page array and shows page zero. SetPage and UpdateOffset set target offsets
 * that Update eases the page parent toward each frame. UpdateAbilitiesList rebuilds the rows and
 * abilityListLookup, and onClickAssignAbility reads that lookup to map a clicked row back to an
 * ability definition before rebuilding again. OnScreenExit saves the ship index and stats and
 * notifies the spawn manager when one exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// player menu
public class NGUIScreen_Player : NGUIScreen_Base, IHorizontalDraggable
{
	GameObject abilityTemplateObj;

	/// <summary>
	/// One object per ability slot, each with an "icon" child; the array index matches the position
	/// in stats.mAssignedAbilities.
	/// </summary>
	public GameObject[] abilitySlots = new GameObject[3];
	
	public Transform shipRightAnchor;
	public Transform shipLeftAnchor;

	public Transform shipScalar;
	
	public float shipAnchorDistanceDefault;
	
	/// <summary>
	/// Maps a list row index to an index in mAbilityDefs; rows and definitions differ when
	/// abilities are hidden or replaced, e.g. if definition 1 is hidden, row 1 maps to definition
	/// 2.
	/// </summary>
	public Dictionary<int, int> abilityListLookup = new Dictionary<int, int>();
	
	public NGUI_ListPopulator abilitiesList;
	public GameObject abilitiesPage;
	public NGUIScreen_Badge badgesLeftScreen;
	public NGUIScreen_Badge badgesRightScreen;
	public NGUIScreen_Stats statsScreen;
	/// <summary>
	/// Starts at -1 so the first SetPage(0) counts as a change and sets the page up.
	/// </summary>
	int currentPage = -1;

	int shipIndex;

	public override UnityEngine.GameObject GetDefaultSelectedButton()
	{
		return abilitiesList.gameObject;
	}

	public UILabel shipLabel;
	
	public Transform shipSelectionRoot;

	public GameObject changeShipInstructions;
	
	GameObject[] pages;

	void Start()
	{
	}
	
	public void Update()
	{
		// shipIndex is set to 0 every frame, so the label, ship offset and the value saved on exit
		// all use index 0 once Update has run.
		shipIndex = 0;
		shipLabel.gameObject.SetActive(false);
		shipLabel.text = GameState.Instance().mPlayerPrefab[shipIndex].shipName;
		
		// Each ship index shifts the row 300 units left, e.g. index 0 gives x = 0 and index 1
		// gives x = -300; the lerp covers about a sixth of the remaining distance per frame at 60
		// fps.
		Vector3 dest = Vector3.right * (float)(shipIndex * -300);
		shipSelectionRoot.localPosition = Vector3.Lerp(shipSelectionRoot.localPosition, dest, Time.deltaTime * 10.0f);

		if (currentPageOffset != pageParent.transform.localPosition)
		{
			Vector3 newPos = Vector3.Lerp(pageParent.transform.localPosition, currentPageOffset, Time.deltaTime * 10.0f);
			// Snaps once within 1 unit, so the offsets become equal and the easing stops.
			if ((currentPageOffset - newPos).magnitude < 1.0f)
			{
				newPos = currentPageOffset;
			}

			pageParent.transform.localPosition = newPos;
		}

		// The layer is moved only when the root differs, so children are walked once; only the
		// root and objects carrying renderers or projectors get the GUI ship layer.
		if(shipSelectionRoot.gameObject.layer != GameState.LAYER_GUISHIP)
		{
			shipSelectionRoot.gameObject.layer = GameState.LAYER_GUISHIP;
			
			Renderer[] rendChildren = shipSelectionRoot.gameObject.GetComponentsInChildren<Renderer>();
			foreach( Renderer c in rendChildren )
			{
				c.gameObject.layer = GameState.LAYER_GUISHIP;
			}
			
			Projector[] projChildren = shipSelectionRoot.gameObject.GetComponentsInChildren<Projector>();
			foreach( Projector c in projChildren )
			{
				c.gameObject.layer = GameState.LAYER_GUISHIP;
			}			
		}
	}
	
	public override void OnEnable()
	{
		// The page parent returns to its origin on each visit before the page set is rebuilt.
		pageParent.transform.localPosition = Vector3.zero;
		UpdateAbilitiesList();
		changeShipInstructions.SetActive( false );
		shipLabel.gameObject.SetActive(false);

		badgesLeftScreen.Init();
		badgesRightScreen.Init();
		statsScreen.Init();
		// The right badge screen's active state decides between four and three pages; stats is
		// last either way.
		if (badgesRightScreen.gameObject.activeSelf)
		{
			pages = new GameObject[] { abilitiesPage, badgesLeftScreen.gameObject, badgesRightScreen.gameObject, statsScreen.gameObject };
		}
		else
		{
			pages = new GameObject[] { abilitiesPage, badgesLeftScreen.gameObject, statsScreen.gameObject };
		}
		// The grid is laid out before SetPage, which reads each page's local position to compute
		// the offset.
		pageParent.GetComponent<UIGrid>().Reposition();
		base.OnEnable();
		SetPage(0);

		// The stored ship index, default 0, selects the entry in mPlayerPrefab.
		shipIndex = SaveGame.GetInt("ShipIndex", 0);
		shipLabel.text = GameState.Instance().mPlayerPrefab[shipIndex].shipName;
	}

	public override void BrowseRight()
	{
		// Browsing past either end does nothing, because SetPage clamps.
		SetPage(currentPage + 1);
	}

	public override void BrowseLeft()
	{
		SetPage(currentPage - 1);
	}

	public void SetPage(int page)
	{
		// Clamps into range, e.g. with 3 pages a request for 5 becomes 2; a repeated page is
		// ignored.
		page = Mathf.Clamp(page, 0, pages.Length - 1);
		if (page != currentPage)
		{
			// Pages are only activated here; earlier pages stay active.
			pages[page].SetActive(true);
			UIPanel newPanel = pages[page].GetComponentInChildren<UIPanel>();
			if (newPanel)
				newPanel.RebuildAllDrawCalls();
			currentPage = page;
			// The negated page position brings that page to the parent's origin; desiredOffset
			// keeps it as the base for drag offsets.
			currentPageOffset = -pages[page].transform.localPosition;
			desiredOffset = currentPageOffset;
			btn_Next.SetActive(page < pages.Length - 1);
			btn_Prev.SetActive(page > 0);
			if (page == 0)
			{
				NGUIManager.SetSelectedObject(abilitiesList.gameObject);
			}
			else
			{
				// SendMessage uses its default options here, so a page without a SelectListObject
				// receiver logs an error.
				pages[page].SendMessage("SelectListObject");
			}
		}
	}

	IEnumerator UpdateAbilities_Deferred()
	{
		yield return null;
		UpdateAbilitiesList();
	}

	public GameObject pageParent;
	public GameObject btn_Next;
	public GameObject btn_Prev;
	Vector3 currentPageOffset;
	Vector3 desiredOffset;

	/// <summary>
	/// Adds a drag offset to the settled page offset, e.g. (-400,0,0) plus (50,0,0) gives
	/// (-350,0,0); Update then eases toward it.
	/// </summary>
	public void UpdateOffset(Vector3 offset)
	{
		currentPageOffset = desiredOffset + offset;
	}

	void UpdateAbilitiesList()
	{
		// The selected row's index is remembered so the same index can be reselected after the
		// list data is replaced.
		int currIdx = -1;
		for ( int i = 0; i < abilitiesList.transform.childCount; ++i )
		{
			if ( NGUIManager.SelectedObject() == abilitiesList.transform.GetChild(i).gameObject )
			{
				currIdx = i;
				break;
			}
		}

		List< Hashtable > abilityList = new List< Hashtable >();
		// Without a GameState, two fixed sample rows are shown and the lookup is left as it was.
		if ( GameState.Instance() )
		{
			PlayerStats statsLogic = GameState.Instance().mStatsLogic;
			PlayerCurrentStats stats = GameState.Instance().mStats;

			// handle upgrade slots
			UpdateAbilitySlotIcon( 0, null, statsLogic.IsItemUnlocked(stats, ItemID.Ability_Magnet) );
			// Each slot starts with the "none" icon and is shown only when its unlock item is
			// owned; assigned abilities overwrite the icons below.
			UpdateAbilitySlotIcon( 1, null, statsLogic.IsItemUnlocked(stats, ItemID.Item_AbilitySlot2) );
			UpdateAbilitySlotIcon( 2, null, statsLogic.IsItemUnlocked(stats, ItemID.Item_AbilitySlot3) );

			// clear our lookup
			abilityListLookup.Clear();
			// fill in the ability list
			int listIdx = 0;
			for ( int i = 0; i < statsLogic.mAbilityDefs.Length; ++i )
			{
				PlayerAbility currAbility = statsLogic.mAbilityDefs[i];
				int currAbilityIdx = i;

				// When a replacement exists, its definition is shown instead, and its index is the
				// one stored in the lookup.
				int replaceIdx = statsLogic.GetReplacementAbilityIdx(currAbility, stats);

				// handle upgrade annoyance
				bool hasReplacement = false;
				bool hasReplaceItem = false;
				if(replaceIdx != -1)
				{
					hasReplacement = true;
					currAbilityIdx = replaceIdx;
					currAbility = statsLogic.mAbilityDefs[currAbilityIdx];
				} 
				else 
				{
					hasReplaceItem = (currAbility.ReplaceItem != ItemID.Undefined);
				}

				bool isUnlocked = statsLogic.IsItemUnlocked(stats, currAbility.Item);

				// Locked abilities show placeholder text and icon; real details need both an
				// unlock entry and the unlock itself.
				string abilityName = "LOCKED";
				string abilityDescription = string.Empty;
				string abilityIconName = "locked-ability";

				ItemUnlock ability = statsLogic.GetItemUnlock(currAbility.Item);
				if ( ability != null && isUnlocked == true )
				{
					abilityName = currAbility.Name;
					abilityDescription = currAbility.Description;
					abilityIconName = currAbility.SpriteName;
				}

				// Rows are made for abilities without a ReplaceItem, or for ones resolved to a
				// replacement; an ability whose ReplaceItem is set but has no replacement yet gets
				// no row.
				if ( false == hasReplaceItem || hasReplacement )
				{
					// handle slot icons for each ability
					int slotIdx = PlayerAssignedAbilitySlot(statsLogic, stats, currAbilityIdx);
					// if it has been assigned, set the slot icon
					if ( slotIdx >= 0 )
					{
						UpdateAbilitySlotIcon( slotIdx, abilityIconName, true );
					}

					Hashtable currItem = new Hashtable();
					currItem["name"] = abilityName;
					currItem["description"] = abilityDescription;
					currItem["icon"] = abilityIconName;
					// The overlay marks a row whose ability sits in a slot.
					currItem["overlay"] = (slotIdx >= 0);
					abilityList.Add( currItem );

					// Row keys run 0, 1, 2… with no gaps, which the bounds check in
					// onClickAssignAbility relies on.
					abilityListLookup.Add( listIdx, currAbilityIdx );
					listIdx++;
				}
			}
		}
		else // Debug fill
		{
			Hashtable currItem = new Hashtable();
			currItem["name"] = "Attachment 1";
			currItem["description"] = "Attachment 1 description. Isn't this awesome?!";
			currItem["icon"] = "battery-ability";
			currItem["overlay"] = true;
			Hashtable currItem2 = new Hashtable();
			currItem2["name"] = "Attachment 2";
			currItem2["description"] = "Attachment 2 description. Isn't this awesome?!";
			currItem2["icon"] = "mag-ability";
			currItem2["overlay"] = false;

			abilityList.Add( currItem );
			abilityList.Add( currItem2 );
		}

		abilitiesList.SetListData( abilityList );
		if ( currIdx >= 0 )
		{
			// Reselects by the remembered index, not by ability.
			NGUIManager.SetSelectedObject( abilitiesList.transform.GetChild(currIdx).gameObject );
		}
	}

	private void UpdateAbilitySlotIcon(int slotIdx, string iconName, bool slotActive)
	{
		// A null iconName shows the "none" sprite; slotActive shows or hides the whole slot.
		GameObject slot = abilitySlots[slotIdx];
		GameObject slotIcon = slot.transform.Find("icon").gameObject;

		if ( iconName != null )
		{
			slotIcon.GetComponent<UISprite>().spriteName = iconName;
		}
		else
		{
			slotIcon.GetComponent<UISprite>().spriteName = "none";
		}

		slot.SetActive( slotActive );
	}

	void onClickAssignAbility(GameObject obj)
	{
		// The clicked row's object name must be its integer list index.
		int abilityListIdx = int.Parse( obj.name );

		if ( abilityListLookup == null )
		{
			return;
		}

		// Keys are contiguous from 0, so this range check keeps the lookup below from failing.
		if ( abilityListIdx < 0 || abilityListIdx > abilityListLookup.Count - 1 )
		{
			return;
		}


		// let's go find the ability now.
		
		int abilityDefIdx = abilityListLookup[ abilityListIdx ];
		// Locked abilities can't be equipped or removed here.
		PlayerStats statsLogic = null;
		if ( GameState.Instance() )
		{
			statsLogic = GameState.Instance().mStatsLogic;
			PlayerCurrentStats stats = GameState.Instance().mStats;
			PlayerAbility ability = statsLogic.mAbilityDefs[abilityDefIdx];
			//check if this ability has been unlocked yet. If it hasn't we don't let them equip it
			if ( statsLogic.IsItemUnlocked( stats, ability.Item ) )
			{
				int assignedIdx = PlayerAssignedAbilitySlot(statsLogic, stats, abilityDefIdx);
				if(Debug.isDebugBuild) Debug.Log("assigned slot: " + assignedIdx);
				// Toggles: an assigned ability is cleared from its slot, otherwise
				// AutoAssignAbility picks a slot; the list is then rebuilt to show the result.
				if ( assignedIdx != -1 ) // is already assigned. Unassign.
				{
					statsLogic.SetAbilityActive( stats, abilityDefIdx, assignedIdx, false );
				}
				else // not assigned. Assign.
				{
					statsLogic.AutoAssignAbility( stats, abilityDefIdx );
				}

				UpdateAbilitiesList();
			}
		}
		
	}

	/// <summary>
	/// Checks the first three assigned entries and returns the first slot holding the ability, or
	/// -1 when none does.
	/// </summary>
	int PlayerAssignedAbilitySlot(PlayerStats statsLogic, PlayerCurrentStats stats, int abilityIndex)
	{
		for(int i=0; i<3; ++i)
		{
			if ( stats.mAssignedAbilities[i] == abilityIndex )
			{
				return i;
			}
		}

		return -1;
	}
	
	public override void OnScreenExit()
	{
		base.OnScreenExit();

		if(Game())
		{
			//need to save after changing some player stats

			SaveGame.SetInt("ShipIndex", shipIndex);
			// Stats are written to disk after the ship index is stored; the spawn manager, when
			// present, is told that the abilities changed.
			Game().mStatsLogic.SaveToDisk(GameState.Instance().mStats, false );

			if(Game().spawnManager)
			{
				Game().spawnManager.NotifyAbilitiesChanged();
			}
		}
		
		// Runs whether or not a game instance exists.
		NGUIManager.Instance().OnPlayerPanelExit();
	}

}

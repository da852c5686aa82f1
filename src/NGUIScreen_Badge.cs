/*
 * Lets the player pick a decal texture for one wing, shown through that wing's projector. Init
 * caches both projector materials, paints them from the saved leftDecal and rightDecal ids, and
 * collects the decal item ids once. Each OnEnable rebuilds the list rows from those ids and their
 * unlock state. Clicking an unlocked row toggles that decal on the wing chosen by isRightWing and
 * stores the id, or -1 for none, in the shared player stats. It then rebuilds the list so the
 * overlay flag follows the new choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NGUIScreen_Badge : MonoBehaviour
{
    GameObject decalTemplateObj;

    public NGUI_ListPopulator availableBadgeList;

    public Projector leftWing;
    public Projector rightWing;
    private Material leftWingMat;
    private Material rightWingMat;
    
    public bool isRightWing;

    public Texture lockedTexture;
    public Texture defaultTexture;

    private bool initialized = false;

    /// <summary>
    /// Filled once in Init; its order sets the row order, and onClickAssignDecal relies on that
    /// order to map a clicked row back to an item.
    /// </summary>
    private List<ItemID> decalList = new List<ItemID>();

    void Start()
    {
        Init();
    }

    public void ResetWingDecals()
    {
        if (GameState.Instance() != null)
        {
            PlayerCurrentStats stats = GameState.Instance().mStats;
            SetDecalToMaterial(leftWingMat, GetTextureFromInt(stats.leftDecal));
            SetDecalToMaterial(rightWingMat, GetTextureFromInt(stats.rightDecal));
        }
    }

    public void Init()
    {
        // Guarded so a second call, such as OnEnable after Start, doesn't append the decal ids
        // again; only the wing visibility check below runs every time.
        if (!initialized)
        {
            initialized = true;

            leftWingMat = leftWing.material;
            rightWingMat = rightWing.material;

            if (GameState.Instance() != null)
            {
                PlayerCurrentStats stats = GameState.Instance().mStats;
                SetDecalToMaterial(leftWingMat, GetTextureFromInt(stats.leftDecal));
                SetDecalToMaterial(rightWingMat, GetTextureFromInt(stats.rightDecal));
            }

            // Each enum name containing "Decal" contributes its position in the name array, cast
            // to ItemID; if the name at index 7 matches, (ItemID)7 is added.
            string[] names = Enum.GetNames(typeof(ItemID));
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Contains("Decal"))
                {
                    decalList.Add((ItemID)i);
                }
            }
        }//end if not initialied

        GameState game = GameState.Instance();
        if (game != null)
        {
            //disable the right hand if its not unlocked yet
            bool enableObject = !isRightWing || game.mStatsLogic.IsItemUnlocked(game.mStats, ItemID.Feature_BadgeArea2);
            // The left-wing screen always stays active; the right-wing one hides itself until the
            // second badge area is unlocked.
            gameObject.SetActive(enableObject);
        }
    }

    public void SelectListObject()
    {
        NGUIManager.SetSelectedObject(availableBadgeList.gameObject);
    }

    void OnEnable()
    {
        if (!initialized)
        {
            Init();
        }

        UpdateDecalList();
    }

    void Update()
    {

    }

    void UpdateDecalList()
    {
        if (availableBadgeList == null)
        {
            Debug.LogError("availableBadgeList was null!");
            return;
        }

        // The list children are rebuilt below, so the selection is remembered by child index
        // rather than by object; if child 2 was selected, the new child 2 is reselected
        // afterwards.
        int selectedChildNum = -1;
        for (int i = 0; i < availableBadgeList.transform.childCount; i++)
        {
            if (NGUIManager.SelectedObject() == availableBadgeList.transform.GetChild(i).gameObject)
            {
                selectedChildNum = i;
                break;
            }
        }

        if (GameState.Instance() != null)
        {
            List<Hashtable> listData = new List<Hashtable>();

            PlayerStats stats = GameState.Instance().mStatsLogic;
            PlayerCurrentStats currentStats = GameState.Instance().mStats;

            for (int i = 0; i < decalList.Count; i++)
            {
                Hashtable hash = new Hashtable();
                ItemID itemId = decalList[i];
                // Decals without an unlock entry are skipped, so rows exist only for ids that have
                // one.
                ItemUnlock item = stats.GetItemUnlock(itemId);

                if (item != null)
                {
                    string name = "LOCKED";
                    Texture texture = lockedTexture;
                    // Locked decals show the locked texture and the "LOCKED" label and get no
                    // click handler further down, so they can be seen but not assigned.
                    if (stats.IsDecalUnlocked(currentStats, itemId))
                    {
                        name = item.mItemName;
                        texture = item.mItemTexture;
                    }

                    bool isAssignedToThisWing = false;
                    if (isRightWing)
                    {
                        isAssignedToThisWing = ((int)item.mItemID == currentStats.rightDecal);
                    }
                    else
                    {
                        isAssignedToThisWing = (int)item.mItemID == currentStats.leftDecal;
                    }

                    // The overlay flag marks the one decal already on the wing being edited; the
                    // id is compared as an int with the stored stats value, where -1 means no
                    // decal.
                    hash["overlay"] = isAssignedToThisWing;
                    hash["name"] = name;
                    hash["icon"] = texture;

                    //if the user is able to modify it
                    if (stats.IsDecalUnlocked(currentStats, itemId))
                    {
                        hash["OnClick"] = new UIEventListener.VoidDelegate(onClickAssignDecal);
                    }

                    listData.Add(hash);
                }//end if item found
            }//end foeach

            availableBadgeList.SetListData(listData);
            availableBadgeList.SetupKeys();
            availableBadgeList.GetComponent<UIGrid>().Reposition();

            //re-select the selected object
            if (selectedChildNum >= 0)
            {
              NGUIManager.SetSelectedObject(availableBadgeList.transform.GetChild(selectedChildNum).gameObject);
            }
        }

        ResetWingDecals();
    }
   
    public void SetDecalAssignTab(bool isRight)
    {
        isRightWing = isRight;
    }

    void onClickAssignDecal(GameObject gobj)
    {
        PlayerStats stats = GameState.Instance().mStatsLogic;
        PlayerCurrentStats currentStats = GameState.Instance().mStats;

        // The clicked row's name is parsed as its index among the decals that have an unlock
        // entry, the ones UpdateDecalList adds rows for, in that order.
        ItemID itemId = decalList.FindAll(decal => stats.GetItemUnlock(decal) != null)[int.Parse(gobj.name)];
        ItemUnlock item = stats.GetItemUnlock(itemId);
      
        // Clicking the decal already on this wing clears it to -1 and restores the default
        // texture; clicking any other unlocked decal replaces whatever was there.
        if (isRightWing)
        {
          //toggle off badge
          if (currentStats.rightDecal == (int) item.mItemID)
          {
            SetDecalToMaterial(rightWingMat, defaultTexture);
            currentStats.rightDecal = -1;
          }
          //toggle on the badge
          else
          {
            SetDecalToMaterial(rightWingMat, item.mItemTexture);
            currentStats.rightDecal = (int) item.mItemID;
          }
        }
        else
        {
          //toggle off badge
          if (currentStats.leftDecal == (int) item.mItemID)
          {
            SetDecalToMaterial(leftWingMat, defaultTexture);
            currentStats.leftDecal = -1;
          }
          //toggle it on
          else
          {
            SetDecalToMaterial(leftWingMat, item.mItemTexture);
            currentStats.leftDecal = (int) item.mItemID;
          }
        }

        // Rebuilding the list moves the overlay flag to the new choice and repaints both wings
        // from the stats.
        UpdateDecalList();
    }

    /// <summary>
    /// Uses no instance state; it only writes the texture into the material's _ShadowTex property,
    /// which is where Init, ResetWingDecals and the click handler put every wing texture.
    /// </summary>
    public static void SetDecalToMaterial(Material mat, Texture tex)
    {
        mat.SetTexture("_ShadowTex", tex);
    }

    Texture GetTextureFromInt(int decalIndex)
    {
      // -1 is the stored value for no decal and maps to the default texture; any other id without
      // an unlock entry, or a missing GameState, gives null.
      if (decalIndex == -1)
        return defaultTexture;

        if (GameState.Instance() != null)
        {
            PlayerStats stats = GameState.Instance().mStatsLogic;
            ItemUnlock item = stats.GetItemUnlock((ItemID)decalIndex);
            
            if (item == null)
            {
                return null;
            }

            return item.mItemTexture;
        }

        return null;
    }
}

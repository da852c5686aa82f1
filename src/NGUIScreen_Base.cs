using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// This class gets inherited by the different Screens in the NGUIManager. Alternate classes
// can be defined for each screen, but any classes wishing to maintain the functionality of
// the base features should inherit from this class.
//
public class NGUIScreen_Base : MonoBehaviour
{
    /// <summary>
    /// Last selection inside this screen, restored when the screen becomes topmost again.
    /// </summary>
    GameObject lastSelectedObject;
    public string onEnableTweenEvent = string.Empty;
    public bool DoInputDebounce = true;

    string tweenEventToFire = string.Empty;

    public GameState Game()
    {
        return GameState.Instance();
    }
    
    public Player ThePlayer()
    {
        if (Game() != null)
        {
            return Game().mPlayer;
        }

        return null;
    }

  public static void MapButtonOnClickFunction(string objectName, UIEventListener.VoidDelegate function)
  {
    GameObject gobj = GameObject.Find(objectName);
    if (gobj)
    {
      UIEventListener.Get(gobj).onClick += function;
    }
    else
    {
      Debug.LogError("Couldn't find object to map button click: " + objectName);
    }
  }
    
    public void DoAutoSelectObject()
    {
        if (gameObject.activeInHierarchy)
        {
            AutoSelectObject();
        }
    }

    // Automatically selects the most-recently-selected (lastSelectedObject) button.
    // Defaults to the object specified by GetDefaultSelectedButton()
    //
    void AutoSelectObject()
    {
        // Touch input has no focused button, so restoring a selection is skipped.
        bool useAutoSelect = true;

        // If we're using a touchscreen controller, resetting the controller
        // selection won't mean anything.
        if(UICamera.currentScheme == UICamera.ControlScheme.Touch)
        {
            useAutoSelect = false;
        }

        if(useAutoSelect)
        {
            GameObject selectedButton = GetDefaultSelectedButton();
            // A remembered selection wins over the screen's default button.
            if(lastSelectedObject)
            {
                NGUIManager.SetSelectedObject(lastSelectedObject);
            }
            else if(selectedButton && gameObject.activeInHierarchy)
            {
                NGUIManager.SetSelectedObject(selectedButton);
            }
        }
    }
    
    public virtual void ResetDefaultSelection()
    {
        lastSelectedObject = null;
    }

    // returns null by default, override for subclasses
    public virtual GameObject GetDefaultSelectedButton()
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning("GetDefaultSelectionButton returning null for " + gameObject.name);
        }
        return null;
    }

    public virtual void EnableScreen()
    {
        // SetActive(true) on an already active object does not raise OnEnable, so it is called by
        // hand to re-notify the manager.
        if (gameObject.activeSelf)
        {
            OnEnable();
        }

        gameObject.SetActive(true);
        if (onEnableTweenEvent != string.Empty)
        {
            if (DoInputDebounce)
            {
                // Blocks input for 0.4 s while the screen fades in.
                NGUIManager.Instance().DisableInputForTime(0.4f);
            }

            // The panel stays invisible until the deferred tween event fades it in.
            GetComponent<UIPanel>().alpha = 0.0f;

            tweenEventToFire = onEnableTweenEvent;
            // Stopping by name first means repeated calls fire the event only once.
            StopCoroutine("FireTweenEvent_Deferred");
            StartCoroutine("FireTweenEvent_Deferred");
        }
    }

    public void OnTweenOutFinished()
    {
        // A screen that is still topmost when its tween-out ends stays visible.
        if (NGUIManager.TopMostScreen() != this)
        {
            gameObject.SetActive(false);
        }
    }

    public IEnumerator FireTweenEvent_Deferred()
    {
        //wait one frame so NGUIManager code that disables
        //the new screen can finish
        yield return null;

        //wait an additional frame JUST for the menu movie! (making this one frame may cause visual error)
        yield return null;
        NGUIManager.ActivateCodeEvent(tweenEventToFire);
    }

    public virtual void OnEnable()
    {
        NGUIManager.NotifyScreenActivated(this, true);
    }
    public virtual void OnDisable()
    {
    }

    public virtual void BrowseLeft()
    {
    }

    public virtual void BrowseRight()
    {
    }

    //convenience function to do de-activation
    public virtual void OnScreenExit()
    {
        // Blocks input for 0.25 s during the exit transition.
        if (DoInputDebounce)
        {
            NGUIManager.Instance().DisableInputForTime(0.25f);
        }
        NGUIManager.NotifyScreenActivated(this, false);
    }

    public void RecordSelectedObject(GameObject obj)
    {
        // Null clears the memory. Objects outside this screen are ignored.
        if (!obj || obj.transform.IsChildOf(this.transform))
        {
            lastSelectedObject = obj;
        }
    }

    public void NotifyBecameTopmost()
    {
        AutoSelectObject();
    }
}

/*
 * Level-up panel that fades a set of tweened panels in and out, and deactivates itself once the
 * first panel has fully faded out. Its share button stays hidden; its handler only builds a status
 * text from the current level's item unlock and logs it.
 */
using UnityEngine;

public class NGUIScreen_Levelup : NGUIScreen_Base
{

	public GameObject nextBtn;
	public GameObject shareBtn;
	public TweenAlpha[] panels;

	public override GameObject GetDefaultSelectedButton()
	{
		return nextBtn;
	}

	private void Awake()
	{
		// The callback runs when the tween finishes in either direction; only the end at alpha 0,
		// reached through FadeOutPanels, deactivates the object.
		panels[0].AddOnFinished(delegate
		{
			if (panels[0].GetComponent<UIPanel>().alpha == 0f)
			{
				gameObject.SetActive(false);
			}
		});

		//hide the button for now
		shareBtn.SetActive(false);
		UIEventListener.Get(shareBtn).onClick += onClickLevelUp_Share;
	}

	private void onClickLevelUp_Share(GameObject obj)
	{
		Player player = GameState.Instance().mPlayer;
		PlayerLevelDefinition nextLevelDef = player.StatsLogic().GetLevelDef(player.Stats(), player.Stats().Level - 2);
		// whichever item unlock screen is current (idx starts with one as tick mark)
		int itemUnlockIdx = NGUIManager.Instance().screen_Objectives.ItemDisplayIndex - 1;		
		ItemUnlock itemModel = GameState.Instance().mPlayer.StatsLogic().GetItemUnlock(nextLevelDef.mUnlocks[itemUnlockIdx]);

		string unlockName = itemModel.mItemName;
		string status = "I just unlocked " + unlockName + " in #racethesun.";
		Debug.Log("SHARE: " + status);
	}

	public void FadeInPanels()
	{
		// Activated first so the tweens can play.
		gameObject.SetActive(true);
		for (int i = 0; i < panels.Length; ++i)
			panels[i].PlayForward();
	}

	public void FadeOutPanels()
	{
		for (int i = 0; i < panels.Length; ++i)
			panels[i].PlayReverse();
	}
}

/*
 * Main menu whose buttons do nothing while the splash is showing. DoStartupInit shows the splash;
 * FadeOutSplashScreen hides it and enables the screen if it is not yet active; the worlds button
 * opens the world browser in built-in mode and the options button opens the options screen.
 */
using UnityEngine;

// main menu: the splash while the game loads, then the buttons to the worlds and options screens
public class NGUIScreen_Launch : NGUIScreen_Base
{
	public GameObject splashScreen;
	public GameObject worldsButton;
	public GameObject optionsButton;

	public override GameObject GetDefaultSelectedButton()
	{
		return worldsButton;
	}

	public void DoStartupInit()
	{
		Debug.Log("Launch screen: showing splash");
		splashScreen.SetActive(true);
	}

	public void LoginFinished()
	{
		// IsSignedIn is nullable, so comparing with true logs false for both false and null.
		Debug.Log("Launch screen: login finished, signed in: " + (Platform.IsSignedIn() == true));
	}

	public void FadeOutSplashScreen()
	{
		Debug.Log("Launch screen: splash done");
		splashScreen.SetActive(false);

		if (!gameObject.activeSelf)
		{
			EnableScreen();
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// Handlers are assigned rather than added, so enabling the screen again does not stack
		// them.
		UIEventListener.Get(worldsButton).onClick = onClickWorlds;
		UIEventListener.Get(optionsButton).onClick = onClickOptions;
	}

	void onClickWorlds(GameObject obj)
	{
		if (splashScreen.activeSelf)
		{
			return;
		}
		NGUIManager.Instance().screen_Worlds.EnableScreenWithMode(WorldBrowseMode.BuiltIn);
	}

	void onClickOptions(GameObject obj)
	{
		if (splashScreen.activeSelf)
		{
			return;
		}
		NGUIManager.Instance().screen_Options.EnableScreen();
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// The in-game overlay: shows the HUD or the death screen for the game state, runs the screen
/// fades, and notes an Action press while the death screen waits for one.
/// </summary>
public class RaceTheSunHUD : MonoBehaviour
{
	static RaceTheSunHUD instance;

	[System.NonSerialized]
	public bool bPendingActionPress = false;

	// the fade's colour and how much of the screen it covers (0..1)
	public Color fadeColor;
	public float fadeAlpha = 0f;
	string fadeId;
	Coroutine fadeRoutine;

	CurrentGameState currentState = CurrentGameState.GS_Unititialized;

	public static RaceTheSunHUD Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void Init()
	{
		bPendingActionPress = false;
		fadeAlpha = 0f;
	}

	public void SetState(CurrentGameState state)
	{
		currentState = state;
		bPendingActionPress = false;
		StartCoroutine(ShowScreenForState(state));
	}

	// NGUIManager hides the old state's panel after this state change, so the new one is shown a
	// frame later.
	IEnumerator ShowScreenForState(CurrentGameState state)
	{
		yield return null;
		if (state != currentState)
		{
			yield break;
		}

		if (state == CurrentGameState.GS_Playing)
		{
			NGUIManager.ActivateCodeEvent("GameHud_Activate");
		}
		else if (state == CurrentGameState.GS_GameOver)
		{
			NGUIManager.ActivateCodeEvent("DeathScreen_Activate");
		}
	}

	void Update()
	{
		if (currentState == CurrentGameState.GS_GameOver && cInput.GetButtonDown("Action"))
		{
			bPendingActionPress = true;
		}
	}

	// Fades to the colour over fadeInTime, holds it, then fades back out over fadeOutTime.
	public void DoScreenFade(Color color, float fadeInTime, float holdTime, float fadeOutTime, string id = null)
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
		}
		fadeColor = color;
		fadeId = id;
		fadeRoutine = StartCoroutine(ScreenFade(fadeInTime, holdTime, fadeOutTime));
	}

	IEnumerator ScreenFade(float fadeInTime, float holdTime, float fadeOutTime)
	{
		for (float t = 0f; t < fadeInTime; t += Time.deltaTime)
		{
			fadeAlpha = t / fadeInTime;
			yield return null;
		}
		fadeAlpha = 1f;

		yield return new WaitForSeconds(holdTime);

		for (float t = 0f; t < fadeOutTime; t += Time.deltaTime)
		{
			fadeAlpha = 1f - t / fadeOutTime;
			yield return null;
		}
		EndFade();
	}

	void EndFade()
	{
		fadeAlpha = 0f;
		fadeId = null;
		fadeRoutine = null;
	}

	// Ends the fade at once if it is the one started with this id.
	public void CancelScreenFade(string id)
	{
		if (fadeRoutine != null && fadeId == id)
		{
			StopCoroutine(fadeRoutine);
			EndFade();
		}
	}

	// the short white flash as a round starts or the menu comes back
	public void DoIntroFade()
	{
		DoScreenFade(Color.white, 0f, 0f, 0.5f);
	}

	public static void DoOpenURL(string url)
	{
		Debug.Log("Opening URL: " + url);
		Application.OpenURL(url);
	}
}

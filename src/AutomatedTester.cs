/*
 * Runs unattended play-tests. During play it runs the game at triple speed and steers the player
 * from three sphere casts. On game over it waits a delay that grows with the round count, then
 * clicks the selected UI control to restart. Rounds at 29 modulo 30 also grant shields and
 * periodic boosts. Pressing M loads an empty scene and frees memory, and CameraToggle dumps the
 * tracked objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class AutomatedTester : MonoBehaviour {
	private float UIPauseTime = 0.0f;
	private float steerTime = 0.0f;
	private int numJumpsThisRound = 0;
	private int roundCount = 0;
	private bool gavePowerups = false;
	private float nextSpeedBoostTime = 0.0f;
	private GameObjTracker memoryDumper;

	private int maxJumps = 30;

	// Use this for initialization
	void Start () {
		// Survives scene loads, so the round counters and the attached tracker persist across
		// restarts.
		DontDestroyOnLoad(gameObject);
		memoryDumper = gameObject.AddComponent<GameObjTracker>();
	}

	IEnumerator DoCleanup()
	{
		// Loading the empty scene and waiting two seconds lets the old scene's objects be dropped
		// before unused assets are unloaded and collected.
		SceneManager.LoadScene("EmptyLoading");
		yield return new WaitForSeconds(2.0f);
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Debug.Log("GC.Collect done");
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.M))
		{
			StartCoroutine(DoCleanup());
		}
		if (GameState.Instance() == null)
			return;

		Player thePlayer = GameState.Instance().mPlayer;

		if (cInput.GetButtonDown("CameraToggle"))
		{
			Debug.Log("Dumping object info");
			GameObjTracker.DumpObjects();
			return;
		}

		switch (GameState.Instance().mCurrentState)
		{
		case CurrentGameState.GS_GameOver:
			Time.timeScale = 1;
			if (Input.anyKey) // kick us back to playing if we finish early b/c of game over texts
				UIPauseTime = -3;
			UIPauseTime += Time.deltaTime;
			// Delay ramps with the round and wraps every 30: round 0 waits 0.01s, round 15 about
			// 2.5s, round 29 about 4.83s.
			float waitTime = Mathf.Lerp(0.01f, 5.0f, ((float)roundCount % 30) / 30.0f);
			if (UIPauseTime > waitTime)
			{
				Debug.Log("Autotest restart Wait time: " + waitTime);
				NGUIManager.Instance().SetControllerModeEnabled(true);
				GameObject selectObj = UICamera.selectedObject;
				if (!selectObj)
				{
					NGUIManager.Instance().DoAutoSelect();
					selectObj = UICamera.selectedObject;
				}
				// roundCount advances only when a control was clicked; otherwise UIPauseTime still
				// resets and another full wait passes before retrying.
				if (selectObj) {
					gavePowerups = false;
					++roundCount;
					UICamera.Notify(selectObj, "OnClick", null);
				}
				UIPauseTime = 0;
			}
			break;
		case CurrentGameState.GS_Playing:
			if (!GameState.Instance().Paused())
				Time.timeScale = 3f;
			// Ten shields are granted once per such round, since gavePowerups resets at restart,
			// and a boost follows every 5 seconds.
			if ((roundCount % 30) == 29)
			{
				if (!gavePowerups) {
					for (int i = 0; i < 10; ++i)
						thePlayer.NotifyTouchedPowerup(Powerup.PowerupType.PT_Shield, null);
					gavePowerups = true;
				}
				if (Time.time > nextSpeedBoostTime) {
					nextSpeedBoostTime = Time.time + 5.0f;
					thePlayer.NotifyTouchedPowerup(Powerup.PowerupType.PT_Boost, null);
				}
			}
			// Do AI steering
			if (Time.time > steerTime)
			{
				steerTime = Time.time + 0.05f;
				float yoffset = Random.Range(-1.0f, 1.0f);
				Vector3 startPoint = thePlayer.transform.position + Vector3.up * 2.0f;
				int layerMask = 1 << GameState.LAYER_BUILDINGS | 1 << GameState.LAYER_GROUND;
				float maxRayDist = 750.0f;
				RaycastHit info;
				Vector3 ray1 = Quaternion.AngleAxis(15.0f, Vector3.up) * new Vector3(1.0f, 0.0f, 0.0f);
				Vector3 ray2 = Quaternion.AngleAxis(-15.0f, Vector3.up) * new Vector3(1.0f, 0.0f, 0.0f);
				Physics.SphereCast(startPoint, 1.0f, new Vector3(1.0f, 0.0f, 0.0f), out info, maxRayDist, layerMask);
				// A miss counts as the full 750 units, so open space wins comparisons.
				float distCenter = (!info.collider) ? maxRayDist : info.distance;
				Physics.SphereCast(startPoint, 1.0f, ray1, out info, maxRayDist, layerMask);
				float dist15 = (!info.collider) ? maxRayDist : info.distance;
				Physics.SphereCast(startPoint, 1.0f, ray2, out info, maxRayDist, layerMask);
				float distN15 = (!info.collider) ? maxRayDist : info.distance;

				float steering = 0.0f;
				// A tie with the clearest side still picks random steering; otherwise steer -1
				// when the +15° cast hits nearer, else +1.
				if (distCenter >= dist15 && distCenter >= distN15)
				{
					steering = Random.Range(-0.5f, 0.5f); // nothing anywhere, just steer randomly
				}
				else if (dist15 < distN15)
				{
					steering = -1.0f;
				}
				else
				{
					steering = 1.0f;
				}
				// While any key is held, steering is overridden with 0 rather than the AI value.
				if (!Input.anyKey)
				{
					thePlayer.OverrideSteering(steering);
				} else
				{
					thePlayer.OverrideSteering(0.0f);
				}
			}
			break;
		}
	}
}

/*
 * Each frame, Update reads pause, jump and camera input and expires the HUD message. It then calls
 * Fly, which steers, applies gravity above a floor height and sphere-casts along the frame's move
 * against the buildings layer. After that, Update touches nearby powerups, refreshes the score
 * labels and checks for sunset. NotifyTouchedPowerup feeds tris, jumps, shields and boosts back
 * into the craft, and Score sums the static point totals. InitRound needs the GameState that Awake
 * caches, and EndRound writes the round's stats and any new all-time high score.
 */
using UnityEngine;
using System;

/// <summary>
/// The player's craft. It flies along +x, steers across (positive steering is to its right, -z),
/// scores by distance times the multiplier, collects tris and powerups, and dies on hitting a
/// building or when the sun has set. Round totals are static: they carry through portal worlds,
/// where a new craft takes over, and start again with each new round.
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// Restored by ResetFOV; a boost widens the view to 1.2 times this, 72 with the default 60.
    /// </summary>
    public static float mCameraDefaultFOV = 60f;
    /// <summary>
    /// Every fifth tri in a row resets the combo and plays the level-up sound, and once
    /// Feature_Multiplier is unlocked it also raises the multiplier.
    /// </summary>
    public static int TRI_COMBO_COUNT_MAX = 5;
    /// <summary>
    /// Cap for both jumps and shields held.
    /// </summary>
    public static int MAX_PICKUPS = 3;
    /// <summary>
    /// Scaled by the multiplier at pickup: at x3 a tri is worth 300.
    /// </summary>
    public static int TRI_POINTS = 100;

    public string shipName = "Solar Craft";
    public AudioClip mTriLevelupSound;

    /// <summary>
    /// Speed is baseSpeed plus speedPerStage times the stage: stage 2 gives 120, and the boost
    /// scale of 1.5 makes that 180.
    /// </summary>
    public float baseSpeed = 100f;
    public float speedPerStage = 10f;
    public float steerSpeed = 50f;
    public float jumpSpeed = 35f;
    public float gravity = 40f;
    public float collisionRadius = 1f;
    public float pickupRadius = 4f;
    public float magnetRadius = 16f;
    public float boostSeconds = 3f;
    public float boostSpeedScale = 1.5f;
    public Vector3 thirdPersonCameraOffset = new Vector3(0f, 4f, -12f);
    public Vector3 firstPersonCameraOffset = new Vector3(0f, 0.5f, 0.5f);

    [NonSerialized]
    public NGUIScreen_GameHud hudObj;

    [NonSerialized]
    public string DeathMethod = null;

    /// <summary>
    /// InitRound clears these only outside portal worlds, so each new craft reads and adds to the
    /// same totals.
    /// </summary>
    private static double distancePoints;
    private static long extraPoints;
    private static int trisCollected;
    private static int triCombo;
    private static int numJumps;
    private static int numShields;

    private GameState game;
    private float distance;
    /// <summary>
    /// Floor of flight, taken from the start height; jumps rise above it and gravity pulls the
    /// craft back down to it.
    /// </summary>
    private float flightHeight;
    private float verticalSpeed;
    /// <summary>
    /// A nonzero value replaces steering input; 0 hands control back to the player.
    /// </summary>
    private float overrideSteering;
    /// <summary>
    /// 0 means no boost is active.
    /// </summary>
    private float boostEndTime;
    private bool dead = false;
    private bool paused = false;
    private bool enteringPortal = false;
    private string deathMessage;
    private int latestRoundTime;
    /// <summary>
    /// 0 means no timed message is showing.
    /// </summary>
    private float messageEndTime;
    private int messagePriority;

    public int NumJumpPowerups
    {
        get { return numJumps; }
    }

    void Awake()
    {
        game = GameState.Instance();
        hudObj = NGUIManager.Instance().gameHUD;
    }

    /// <summary>
    /// Called by the WorldSpawnManager right after it creates the craft at the start point.
    /// </summary>
    public void InitRound(float startDistance)
    {
        distance = startDistance;
        flightHeight = transform.position.y;

        // In a portal world, or returning from one, the totals, shields and jumps carry on. Only a
        // fresh round resets them, giving one shield or one jump when that ability is assigned.
        if (!game.inPortalWorld && !game.returningFromPortalWorld)
        {
            distancePoints = 0;
            extraPoints = 0;
            trisCollected = 0;
            numShields = HasAbility(ItemID.Ability_StartShield) ? 1 : 0;
            numJumps = HasAbility(ItemID.Ability_StartJump) ? 1 : 0;
        }

        // The tri combo restarts with every craft, portal or not.
        triCombo = 0;

        // The camera is parented first because UpdateCameraPosition only moves it while it is a
        // child of this craft.
        game.primaryCameraRoot.parent = transform;
        UpdateCameraPosition();
    }

    bool HasAbility(ItemID item)
    {
        // Scans the assigned slots, skipping empty -1 entries; each entry indexes mAbilityDefs.
        foreach (int idx in Stats().mAssignedAbilities)
        {
            if (idx >= 0 && StatsLogic().mAbilityDefs[idx].Item == item)
                return true;
        }
        return false;
    }

    void Update()
    {
        if (dead || game.mCurrentState != CurrentGameState.GS_Playing)
            return;

        // Checked before the paused test below so the pause button still works while paused.
        if (cInput.GetButtonDown("Pause") && !NGUIManager.DrawingDialog())
        {
            game.TogglePause();
        }

        // Messages expire on Time.time even while paused.
        if (messageEndTime > 0f && Time.time >= messageEndTime)
        {
            messageEndTime = 0f;
            hudObj.HudMessageDeactivated();
        }

        float dt = Time.deltaTime;
        // A zero frame time, such as with time scale 0, skips input and movement.
        if (paused || dt <= 0f)
            return;

        if (cInput.GetButtonDown("Action"))
        {
            DoJump();
        }
        if (cInput.GetButtonDown("CameraToggle"))
        {
            ToggleCameraMode();
        }

        Fly(dt);
        // Fly can kill the craft on a building; pickups and the sunset check are then skipped.
        if (dead)
            return;

        Powerup.TouchPowerupsNear(this, pickupRadius, TriPickupRadius());

        hudObj.scoreLabel.text = Score().ToString("n0");
        hudObj.multiplierLabel.text = "x" + game.roundStats.multiplier;

        if (game.sunPivot.SunIsSet())
        {
            Die("Sunset", "The sun has set.");
        }
    }

    void Fly(float dt)
    {
        // Priority goes to VR steering when available, then the override, then the Horiz axis.
        float steering = (overrideSteering != 0f) ? overrideSteering : RTSInput.GetAxis("Horiz");
        float vrSteering;
        if (GameState.IsVRMode() && VRControls.GetVRSteering(out vrSteering))
        {
            steering = vrSteering;
        }

        float speed = baseSpeed + speedPerStage * Stage();
        // On the first frame past the boost's end, the timer is cleared and the field of view
        // restored, once.
        if (boostEndTime > 0f)
        {
            if (Time.time < boostEndTime)
            {
                speed *= boostSpeedScale;
            }
            else
            {
                boostEndTime = 0f;
                ResetFOV();
            }
        }

        Vector3 pos = transform.position;
        // Gravity builds every frame and the clamp below sets it back to 0 on the floor. Example:
        // with dt 0.02 the speed drops to -0.8, a 0.016 fall that the clamp cancels.
        verticalSpeed -= gravity * dt;
        // The -steering term maps steering onto the z axis; at steerSpeed 50 and dt 0.02, full
        // steering of 1 moves the craft one unit sideways.
        Vector3 move = new Vector3(speed * dt, verticalSpeed * dt, -steering * steerSpeed * dt);
        if (pos.y + move.y <= flightHeight)
        {
            move.y = flightHeight - pos.y;
            verticalSpeed = 0f;
        }

        RaycastHit hit;
        // No building collisions while entering or returning from a portal.
        bool invulnerable = enteringPortal || game.returningFromPortalWorld;
        // Sweeps the collision sphere along this frame's move against the buildings layer only.
        if (!invulnerable && Physics.SphereCast(pos, collisionRadius, move.normalized, out hit, move.magnitude, 1 << GameState.LAYER_BUILDINGS))
        {
            if (numShields > 0)
            {
                // A shield is spent and the building switched off; the craft then makes its full
                // move.
                numShields--;
                hit.collider.gameObject.SetActive(false);
                UpdatePickupHud();
            }
            else
            {
                // Without a shield the craft stops at the contact point before dying.
                transform.position = pos + move.normalized * hit.distance;
                Die("Building", "You crashed into a building.");
                return;
            }
        }

        transform.position = pos + move;
        distance += move.x;
        // Only forward movement scores: 2 units at x3 adds 6 points.
        distancePoints += move.x * game.roundStats.multiplier;
    }

    float TriPickupRadius()
    {
        // With the default radii, Strong Magnet gives 32, Magnet 16 and neither 4.
        if (HasAbility(ItemID.Ability_MagnetPlus))
            return magnetRadius * 2f;
        if (HasAbility(ItemID.Ability_Magnet))
            return magnetRadius;
        return pickupRadius;
    }

    void Die(string method, string message)
    {
        // The guard keeps GameState from being notified twice.
        if (dead)
            return;

        dead = true;
        DeathMethod = method;
        deathMessage = message;
        game.NotifyPlayerDied();
    }

    public void NotifyTouchedPowerup(Powerup.PowerupType type, Powerup source)
    {
        // Unity's bool test skips a null or destroyed source; the effect below still applies.
        if (source)
        {
            source.Collect();
        }

        switch (type)
        {
            case Powerup.PowerupType.PT_Tri:
                CollectTri();
                break;

            case Powerup.PowerupType.PT_Jump:
                numJumps = Mathf.Min(numJumps + 1, MAX_PICKUPS);
                UpdatePickupHud();
                break;

            case Powerup.PowerupType.PT_Shield:
                numShields = Mathf.Min(numShields + 1, MAX_PICKUPS);
                UpdatePickupHud();
                break;

            case Powerup.PowerupType.PT_Boost:
                // A new boost restarts the timer instead of adding to it; the wider view is
                // skipped in VR.
                boostEndTime = Time.time + boostSeconds;
                if (!GameState.IsVRMode())
                {
                    Camera.main.fieldOfView = mCameraDefaultFOV * 1.2f;
                }
                break;
        }
    }

    void CollectTri()
    {
        CurrentRoundStats roundStats = game.roundStats;
        trisCollected++;

        // Points use the multiplier as it stands before this tri raises it.
        int points = TRI_POINTS * roundStats.multiplier;
        extraPoints += points;
        hudObj.AddPoints(points);
        bool multiplierUnlocked = StatsLogic().IsItemUnlocked(Stats(), ItemID.Feature_Multiplier);
        if (multiplierUnlocked)
        {
            hudObj.AddTriComboPip();
        }

        // The combo counts even without the multiplier unlocked, so the sound still plays on every
        // fifth tri. Example: the fifth tri at x1 scores 100 and lifts the multiplier to x2, so
        // the sixth scores 200.
        triCombo++;
        if (triCombo == TRI_COMBO_COUNT_MAX)
        {
            triCombo = 0;
            if (multiplierUnlocked)
            {
                roundStats.multiplier++;
                roundStats.currentRoundMaxMultiplier = Mathf.Max(roundStats.currentRoundMaxMultiplier, roundStats.multiplier);
                StatsLogic().UpdateStat(Stats(), PlayerStatType.MultiplierReached, roundStats.multiplier);
            }
            if (mTriLevelupSound)
            {
                MusicGenerator().PlayOneShotFX(mTriLevelupSound, Camera.main.GetComponent<AudioSource>(), 1f);
            }
        }
    }

    void UpdatePickupHud()
    {
        // HUD slot 0 shows jumps and slot 1 shows shields.
        hudObj.UpdatePickupCount(0, numJumps, MAX_PICKUPS);
        hudObj.UpdatePickupCount(1, numShields, MAX_PICKUPS);
        hudObj.OnUpdateJumpVisibility();
    }

    public void DoJump()
    {
        // No jump while airborne, dead or out of jumps.
        if (dead || numJumps <= 0 || transform.position.y > flightHeight)
            return;

        numJumps--;
        verticalSpeed = jumpSpeed;
        UpdatePickupHud();
    }

    public void OverrideSteering(float steering)
    {
        overrideSteering = steering;
    }

    public void NotifyEnteringPortal()
    {
        enteringPortal = true;
    }

    public void SetPaused(bool isPaused)
    {
        paused = isPaused;
    }

    public void ToggleCameraMode()
    {
        game.currentCameraMode = (game.currentCameraMode == CameraMode.FirstPerson) ? CameraMode.Default : CameraMode.FirstPerson;
        UpdateCameraPosition();
    }

    void UpdateCameraPosition()
    {
        Transform cameraRoot = game.primaryCameraRoot;
        // Does nothing while the camera root is parented elsewhere.
        if (cameraRoot.parent == transform)
        {
            cameraRoot.localPosition = (game.currentCameraMode == CameraMode.FirstPerson) ? firstPersonCameraOffset : thirdPersonCameraOffset;
            cameraRoot.rotation = transform.rotation;
        }
    }

    public void ResetFOV()
    {
        Camera.main.fieldOfView = mCameraDefaultFOV;
    }

    public void ResetHud()
    {
        hudObj.ResetHud();
        hudObj.UpdateAbilities();
        UpdatePickupHud();
        hudObj.scoreLabel.text = Score().ToString("n0");
    }

    /// <summary>
    /// Shows a HUD message for some seconds; a message of lower priority doesn't replace one still showing.
    /// </summary>
    public void SetPlayerMessage(string message, float seconds, int priority, bool animate)
    {
        // A message still showing is replaced only by one of equal or higher priority; an expired
        // message is replaced by any.
        if (messageEndTime > 0f && Time.time < messageEndTime && priority < messagePriority)
            return;

        messagePriority = priority;
        messageEndTime = Time.time + seconds;
        hudObj.hudMsgObj.SetActive(true);
        hudObj.messageLabel.text = message;
        if (animate)
        {
            // No receiver is required for the OnClick message.
            hudObj.hudMsgAnim.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void EndRound()
    {
        // Setting dead stops Update for this craft.
        dead = true;
        // Round seconds are truncated to whole numbers.
        latestRoundTime = (int)(Time.time - game.roundStats.roundStartTime);
        if (boostEndTime > 0f)
        {
            boostEndTime = 0f;
            ResetFOV();
        }

        // Score and distance are cast to int for UpdateStat.
        StatsLogic().UpdateStat(Stats(), PlayerStatType.Score, (int)Score());
        StatsLogic().UpdateStat(Stats(), PlayerStatType.Distance, (int)Distance());
        StatsLogic().UpdateStat(Stats(), PlayerStatType.TrisCollected, trisCollected);

        bool newHighScore = false;
        string alltimeKey, dailyKey;
        // A new all-time best is saved at once, and only when the level has save keys.
        if (game.GetSaveKeysForLevel(game.currentMasterWorldInfo, out alltimeKey, out dailyKey) && Score() > SaveGame.GetLong(alltimeKey, 0))
        {
            SaveGame.SetLong(alltimeKey, Score());
            SaveGame.Save(false, false, false);
            newHighScore = true;
        }

        NGUIManager.Instance().screen_GameOver.NotifyRoundFinished(deathMessage, newHighScore);
    }

    public int GetStartMultiplier()
    {
        return 1;
    }

    public long Score()
    {
        // Fractional distance points are truncated before the extra points are added: 1234.7 and
        // 300 give 1534.
        return (long)distancePoints + extraPoints;
    }

    public float Distance()
    {
        return distance;
    }

    public int Stage()
    {
        return game.SpawnManager().CurrentStage();
    }

    public int LatestRoundTime()
    {
        return latestRoundTime;
    }

    public int LastRoundCoinsCollected()
    {
        // Returns the round's tris.
        return trisCollected;
    }

    public long ExtraPoints()
    {
        return extraPoints;
    }

    public int LastRoundMaxMultiplier()
    {
        return game.roundStats.currentRoundMaxMultiplier;
    }

    public MusicGenerator MusicGenerator()
    {
        return game.mMusicGenerator;
    }

    public PlayerStats StatsLogic()
    {
        return game.mStatsLogic;
    }

    public PlayerCurrentStats Stats()
    {
        return game.mStats;
    }
}

using UnityEngine;

/// <summary>
/// The sun: it turns from GameState.mMinSunAngle to mMaxSunAngle (about z) over secondsToSunset of
/// round time and follows the player. The round is lost once it has set. In a world whose file says
/// noSunset it stays where it rises.
/// </summary>
public class SunPivot : MonoBehaviour
{
    public float secondsToSunset = 120f;

    private float sunTime = 0f;
    private bool running = false;
    private bool noSunset = false;
    private Player player;
    private Vector3 startEuler;

    public void Init()
    {
        startEuler = transform.rotation.eulerAngles;
        sunTime = 0f;
        running = false;
        UpdateAngle();
    }

    public void SetPlayer(Player p)
    {
        player = p;
    }

    public void ResetRound(WorldDefinition def)
    {
        GameState game = GameState.Instance();

        // going through a portal and back is still the same round, and the same day
        if (!game.inPortalWorld && !game.returningFromPortalWorld)
        {
            sunTime = 0f;
        }
        noSunset = def.noSunset;
        running = false;
        UpdateAngle();
    }

    public void BeginRound()
    {
        running = true;
    }

    public void EndRound()
    {
        running = false;
    }

    public bool SunIsSet()
    {
        return sunTime >= secondsToSunset;
    }

    void Update()
    {
        if (running && player)
        {
            if (!noSunset)
            {
                sunTime += Time.deltaTime;
            }
            transform.position = player.transform.position;
            UpdateAngle();
        }
    }

    void UpdateAngle()
    {
        GameState game = GameState.Instance();
        float angle = Mathf.Lerp(game.mMinSunAngle, game.mMaxSunAngle, sunTime / secondsToSunset);
        transform.rotation = Quaternion.Euler(startEuler.x, startEuler.y, angle);
    }
}

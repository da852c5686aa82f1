/// <summary>
/// Plain holder for one round's start time, multiplier values and portal flag.
/// </summary>
public class CurrentRoundStats
{
    public float roundStartTime;
    public int multiplier;
    public int currentRoundMaxMultiplier;
    public bool enteredPortal;
}

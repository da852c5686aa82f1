/*
 * Plain data for one floating score label, with an optional onPass callback.
 */
using System;

public class FloatingScoreData
{
    public string displayText;
    public long score;
    public bool isLocalUser;
    public bool daily;
    public Action onPass;
}

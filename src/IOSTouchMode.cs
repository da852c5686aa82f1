/// <summary>
/// Touch input choices: a touch area or force touch.
/// </summary>
public enum IOSTouchMode
{
    TouchArea,
    ForceTouch
}

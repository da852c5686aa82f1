/// <summary>
/// Input option for Apple TV controls, with TiltToSteer as its only value.
/// </summary>
public enum AppleTVControlsToggle
{
    TiltToSteer
}

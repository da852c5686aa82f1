/// <summary>
/// Empty screen subclass that adds nothing to NGUIScreen_Base.
/// </summary>
public class NGUIScreen_RelayInvite : NGUIScreen_Base
{
}

/// <summary>
/// Empty screen subclass that adds nothing to NGUIScreen_Base.
/// </summary>
public class NGUIScreen_ShareDialogSteam : NGUIScreen_Base
{
}

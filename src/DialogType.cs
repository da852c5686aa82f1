/// <summary>
/// Button sets a dialog can show, from a single OK to none.
/// </summary>
public enum DialogType
{
    OK,
    OK_CANCEL,
    CANCEL,
    YES_NO,
    YES_NO_CANCEL,
    YES_VIEW_CANCEL,
    NO_BUTTONS
}

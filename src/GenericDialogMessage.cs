/// <summary>
/// Parameterless callback; the rating dialog runs one when cancelled.
/// </summary>
public delegate void GenericDialogMessage();

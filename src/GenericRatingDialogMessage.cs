/// <summary>
/// Callback taking the chosen value; the rating dialog runs it on OK.
/// </summary>
public delegate void GenericRatingDialogMessage(float rating);

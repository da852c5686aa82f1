/// <summary>
/// A method that takes an input string and returns a string.
/// </summary>
public delegate string StringDialogMessageValidate(string input);

using System.Collections.Generic;

/// <summary>
/// One input setup: the default bindings of each action and the names its buttons show in the UI.
/// </summary>
public class ControllerProfile
{
	public string id;
	public string name;
	// each entry: action, primary key, secondary key (KeyCode names)
	public string[][] bindings;
	public Dictionary<string, string> buttonNames;

	public ControllerProfile(string id, string name, string[][] bindings, Dictionary<string, string> buttonNames)
	{
		this.id = id;
		this.name = name;
		this.bindings = bindings;
		this.buttonNames = buttonNames;
	}
}

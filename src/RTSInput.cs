using UnityEngine;

/// <summary>
/// The game's input on top of cInput: the actions and axes, the controller profile in use, and
/// controller hot-plugging.
/// </summary>
public static class RTSInput
{
	static ControllerProfile currentProfile = ControllerProfiles.GetProfile(ControllerProfiles.KeyboardID);
	static string joystickName = string.Empty;

	public static void InitializeInput()
	{
		joystickName = ControllerProfiles.ConnectedJoystick();
		ResetAllInputs(false);
		// the player's own bindings, which cInput keeps from the last run, stay; the profile's defaults fill the rest
		ApplyBindings(true);

		cInput.SetAxis("Horiz", "Left", "Right");
		cInput.SetAxis("Vert", "Down", "Up");
	}

	public static float GetAxis(string axis)
	{
		return cInput.GetAxis(axis);
	}

	// A joystick plugged in or out switches to the profile that fits it.
	public static void TestHotPlug()
	{
		string connected = ControllerProfiles.ConnectedJoystick();
		if (connected == joystickName)
		{
			return;
		}

		Debug.Log("Controller changed: " + ControllerProfiles.GetPlayerJoystickName());
		joystickName = connected;
		ResetAllInputs(true);
		UpdateUIControllerStrings();
		NGUIManager.Instance().SetNGUIKeyInputs();
	}

	public static ControllerProfile CurrentProfile()
	{
		return currentProfile;
	}

	public static string CurrentProfileID()
	{
		return currentProfile.id;
	}

	// applyBindings sets every action to the profile's default keys.
	public static void SetControllerProfile(string id, bool applyBindings)
	{
		currentProfile = ControllerProfiles.GetProfile(id);
		if (applyBindings)
		{
			ApplyBindings(false);
		}
	}

	// Sets the actions to the profile's default keys; keepDefined leaves actions that already have bindings.
	static void ApplyBindings(bool keepDefined)
	{
		foreach (string[] binding in currentProfile.bindings)
		{
			if (!keepDefined || !cInput.IsKeyDefined(binding[0]))
			{
				cInput.SetKey(binding[0], binding[1], binding[2]);
			}
		}
	}

	// Back to the profile of the connected controller.
	public static void ResetAllInputs(bool applyBindings)
	{
		string id = (joystickName == string.Empty) ? ControllerProfiles.KeyboardID : ControllerProfiles.GamepadID;
		SetControllerProfile(id, applyBindings);
	}

	public static void UpdateUIControllerStrings()
	{
		NGUIManager.Instance().screen_Options.UpdateControllerName();
	}
}

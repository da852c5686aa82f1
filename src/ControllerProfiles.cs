/*
 * Holds a fixed array of input profiles and answers lookups on it: by id, the name and id lists in
 * array order, and the label a bound key shows. GetProfile falls back to the first entry on an
 * unknown id, so it never returns null. The joystick helpers read Unity's joystick list directly
 * and share no state with the profiles.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The input profiles the options screen cycles through: the keyboard and a gamepad.
/// </summary>
public static class ControllerProfiles
{
	public const string KeyboardID = "keyboard";
	public const string GamepadID = "gamepad";

	/// <summary>
	/// Order matters: the keyboard profile is first, so it is GetProfile's fallback, and both name
	/// and id arrays follow this order. Its empty button-name table makes every key show its
	/// KeyCode name.
	/// </summary>
	static ControllerProfile[] allProfiles = {
		new ControllerProfile(KeyboardID, "Keyboard", new string[][] {
			new string[] { "Action", "Space", "" },
			new string[] { "MenuAction", "Return", "KeypadEnter" },
			new string[] { "MenuBack", "Escape", "Backspace" },
			new string[] { "Left", "LeftArrow", "A" },
			new string[] { "Right", "RightArrow", "D" },
			new string[] { "Up", "UpArrow", "W" },
			new string[] { "Down", "DownArrow", "S" },
			new string[] { "Pause", "Escape", "" },
			new string[] { "MenuPageLeft", "Q", "" },
			new string[] { "MenuPageRight", "E", "" },
			new string[] { "Screenshot", "F12", "" },
			new string[] { "CameraToggle", "C", "" }
		}, new Dictionary<string, string>()),

		new ControllerProfile(GamepadID, "Gamepad", new string[][] {
			new string[] { "Action", "JoystickButton0", "Space" },
			new string[] { "MenuAction", "JoystickButton0", "Return" },
			new string[] { "MenuBack", "JoystickButton1", "Escape" },
			new string[] { "Left", "LeftArrow", "A" },
			new string[] { "Right", "RightArrow", "D" },
			new string[] { "Up", "UpArrow", "W" },
			new string[] { "Down", "DownArrow", "S" },
			new string[] { "Pause", "JoystickButton10", "Escape" },
			new string[] { "MenuPageLeft", "JoystickButton4", "Q" },
			new string[] { "MenuPageRight", "JoystickButton5", "E" },
			new string[] { "Screenshot", "F12", "" },
			new string[] { "CameraToggle", "JoystickButton3", "C" }
		}, new Dictionary<string, string>() {
			{ "JoystickButton0", "A" },
			{ "JoystickButton1", "B" },
			{ "JoystickButton2", "X" },
			{ "JoystickButton3", "Y" },
			{ "JoystickButton4", "L1" },
			{ "JoystickButton5", "R1" },
			{ "JoystickButton10", "Start" }
		})
	};

	public static string[] GetAllProfileHumanReadableNames()
	{
		// Same order as GetAllProfileIDs, so the name at index i belongs to the id at index i.
		return System.Array.ConvertAll(allProfiles, p => p.name);
	}

	public static string[] GetAllProfileIDs()
	{
		return System.Array.ConvertAll(allProfiles, p => p.id);
	}

	public static ControllerProfile GetProfile(string id)
	{
		foreach (ControllerProfile profile in allProfiles)
		{
			if (profile.id == id)
			{
				return profile;
			}
		}
		// An unknown or null id matches nothing, logs a warning and gets the keyboard profile.
		Debug.LogWarning("Unknown controller profile: " + id);
		return allProfiles[0];
	}

	// The text a binding shows: the profile's name for the button, else the key name. An empty
	// binding shows as "None" unless allowEmpty.
	public static string GetUIImageForProfile(ControllerProfile profile, string button, bool allowEmpty)
	{
		if (string.IsNullOrEmpty(button))
		{
			return allowEmpty ? string.Empty : "None";
		}
		string buttonName;
		// Example: on the gamepad profile JoystickButton10 shows as Start, while Space has no
		// entry and shows as Space.
		if (profile.buttonNames.TryGetValue(button, out buttonName))
		{
			return buttonName;
		}
		return button;
	}

	// The connected joystick's name, for the options screen.
	public static string GetPlayerJoystickName()
	{
		string joystickName = ConnectedJoystick();
		return joystickName != string.Empty ? joystickName : "None";
	}

	// The first connected joystick, or an empty string when there is none.
	public static string ConnectedJoystick()
	{
		// Empty entries are skipped, so a list holding only empty names yields an empty string.
		foreach (string joystickName in Input.GetJoystickNames())
		{
			if (!string.IsNullOrEmpty(joystickName))
			{
				return joystickName;
			}
		}
		return string.Empty;
	}
}

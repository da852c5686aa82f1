// Stands in for cInput 2 (key remapping asset): actions with two key bindings, kept in PlayerPrefs from one run to the next,
// axes from two actions, rebinding by scanning for the next key pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class cInput : MonoBehaviour
{
    static Dictionary<string, string[]> keys = new Dictionary<string, string[]>();
    static Dictionary<string, string[]> axes = new Dictionary<string, string[]>();
    static HashSet<KeyCode> forbiddenKeys = new HashSet<KeyCode>();
    static KeyCode[] allKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

    static cInput instance;
    static string scanAction;
    static int scanInput;
    static int scanFrame;

    public static bool scanning { get { return scanAction != null && instance; } }

    public static void SetKey(string action, string primary, string secondary = "")
    {
        keys[action] = new string[] { primary, secondary };
        SaveKey(action);
    }

    static void SaveKey(string action)
    {
        PlayerPrefs.SetString("cInput_" + action, string.Join("|", keys[action]));
    }

    // The action's bindings, read from PlayerPrefs the first time; null when the action is not defined.
    static string[] Bindings(string action)
    {
        string[] bindings;
        if (!keys.TryGetValue(action, out bindings) && PlayerPrefs.HasKey("cInput_" + action))
        {
            bindings = keys[action] = PlayerPrefs.GetString("cInput_" + action).Split('|');
        }
        return bindings;
    }

    public static void SetAxis(string axis, string negativeAction, string positiveAction)
    {
        axes[axis] = new string[] { negativeAction, positiveAction };
    }

    public static bool IsKeyDefined(string action)
    {
        return Bindings(action) != null;
    }

    public static string GetText(string action, int input)
    {
        string[] bindings = Bindings(action);
        if (input < 1 || input > 2 || bindings == null)
            return string.Empty;
        return bindings[input - 1];
    }

    public static KeyCode String2Key(string keyText)
    {
        KeyCode key;
        if (!string.IsNullOrEmpty(keyText) && Enum.TryParse(keyText, out key) && Enum.IsDefined(typeof(KeyCode), key))
            return key;
        return KeyCode.None;
    }

    static bool AnyBinding(string action, Func<KeyCode, bool> pressed)
    {
        string[] bindings = Bindings(action);
        if (bindings == null)
        {
            Debug.LogError("cInput: action '" + action + "' is not defined");
            return false;
        }
        foreach (string name in bindings)
        {
            KeyCode key = String2Key(name);
            if (key != KeyCode.None && pressed(key))
                return true;
        }
        return false;
    }

    public static bool GetKey(string action) { return AnyBinding(action, Input.GetKey); }
    public static bool GetKeyDown(string action) { return AnyBinding(action, Input.GetKeyDown); }
    public static bool GetKeyUp(string action) { return AnyBinding(action, Input.GetKeyUp); }
    public static bool GetButtonDown(string action) { return GetKeyDown(action); }

    public static float GetAxis(string axis)
    {
        string[] actions;
        if (!axes.TryGetValue(axis, out actions))
        {
            Debug.LogError("cInput: axis '" + axis + "' is not defined");
            return 0;
        }
        // The axis jumps straight to -1, 0 or 1, and both keys held give 0. Unlike cInput's axes,
        // it has no gravity or sensitivity easing.
        return (GetKey(actions[1]) ? 1f : 0f) - (GetKey(actions[0]) ? 1f : 0f);
    }

    public static void ForbidKey(KeyCode key)
    {
        forbiddenKeys.Add(key);
    }

    public static void UnforbidKey(KeyCode key)
    {
        forbiddenKeys.Remove(key);
    }

    // The next key pressed that is not forbidden becomes binding 'input' (1 or 2) of the action.
    public static void ChangeKey(string action, int input)
    {
        if (Bindings(action) == null || input < 1 || input > 2)
        {
            Debug.LogError("cInput: can't change binding " + input + " of '" + action + "'");
            return;
        }
        if (!instance)
        {
            GameObject go = new GameObject("cInput");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<cInput>();
        }
        scanAction = action;
        scanInput = input;
        scanFrame = Time.frameCount;
    }

    void Update()
    {
        // the key that started the change is not taken for the new binding
        if (scanAction == null || Time.frameCount == scanFrame)
            return;
        // Only KeyCodes are scanned, so a mouse or joystick axis movement never becomes the new
        // binding. cInput's ChangeKey can also accept those axes.
        foreach (KeyCode key in allKeys)
        {
            if (key != KeyCode.None && !forbiddenKeys.Contains(key) && Input.GetKeyDown(key))
            {
                keys[scanAction][scanInput - 1] = key.ToString();
                SaveKey(scanAction);
                scanAction = null;
                return;
            }
        }
    }
}

/*
 * Holds the VR control mode as static state and loads it from SaveGame under the "VRControlMode"
 * key. It cycles through the three modes, saving each change, and gives a display label for the
 * current mode.
 */
using UnityEngine;
using UnityEngine.VR;

public class VRControls : MonoBehaviour
{
    public enum VRControlMode
    {
        Default = 0,
        HeadTilt,
        HeadLook
    }

    private static float HEAD_TILT_MAX_DEG = 10f;
    private static float HEAD_TURN_MAX_DEG = 15f;

    private static VRControlMode currentControlMode = VRControlMode.Default;

    public static bool GetVRSteering(out float steering)
    {
        steering = 0f;
        return false; // use default controls
    }

    public static void LoadControlMode()
    {
        currentControlMode = (VRControlMode)SaveGame.GetInt("VRControlMode", (int)VRControlMode.Default);
    }

    public static void ToggleControls()
    {
        currentControlMode += 1;
        // HeadLook (2) + 1 gives 3, which is past the last mode, so it wraps back to Default (0).
        if (currentControlMode > VRControlMode.HeadLook)
        {
            currentControlMode = VRControlMode.Default;
        }

        SaveGame.SetInt("VRControlMode", (int)currentControlMode);
    }

    public static string GetControlModeDesc()
    {
        switch (currentControlMode)
        {
            case VRControlMode.Default:
                return "Default";
                
            case VRControlMode.HeadLook:
                return "Head look";

            case VRControlMode.HeadTilt:
                return "Head tilt";
        }

        // Reached only when a saved int outside 0 to 2 was loaded into currentControlMode.
        return string.Empty;
    }
}

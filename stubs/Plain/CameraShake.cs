// Stands in for the Camera Shake utility asset: the base component of _CameraShake, no members are used.
namespace ThinksquirrelSoftware.Utilities
{
    public class CameraShake : UnityEngine.MonoBehaviour { }
}

/*
 * Exposes the library CameraShake component under a Utilities menu entry.
 */
using UnityEngine;
using ThinksquirrelSoftware.Utilities;

[AddComponentMenu("Utilities/Camera Shake")]
public class _CameraShake : CameraShake {
}

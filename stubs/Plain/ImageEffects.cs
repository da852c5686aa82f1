// Stands in for Unity Standard Assets' image effects (bloom, antialiasing): components with no rendering, only switched on and off.
namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : UnityEngine.MonoBehaviour { }

    public class BloomOptimized : UnityEngine.MonoBehaviour { }

    public class Antialiasing : UnityEngine.MonoBehaviour { }
}

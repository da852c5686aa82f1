// Stands in for the Diffusion share plugin: its receiver and completion delegates (no share call remains in the code).
using UnityEngine;

public enum DiffusionPlatform { }

public class Diffusion : MonoBehaviour
{
    public delegate void OnCompleted(DiffusionPlatform platform);
    public delegate void OnCancelled();

    public GameObject eventReceiver;
    public OnCompleted onCompleted;
    public OnCancelled onCancelled;
}

/*
 * Static class whose init only logs that it ran; it holds no state.
 */
using UnityEngine;

public static class MovementManager
{
    public static void init()
    {
        Debug.Log("MovementManager initialized.");
    }
}

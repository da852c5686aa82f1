/*
 * Empty MonoBehaviour component that adds no fields or behavior of its own.
 */
using UnityEngine;

public class ColorOverlay : MonoBehaviour
{
}

/*
 * Contract for objects that take an offset vector through UpdateOffset.
 */
using UnityEngine;

public interface IHorizontalDraggable
{
    void UpdateOffset(Vector3 offset);
}

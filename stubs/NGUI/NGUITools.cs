// Replaces NGUI (a small stand-in written from its callers): NGUITools.AddChild and RealTime.
using UnityEngine;

public static class NGUITools
{
	// A clone of the prefab (or a new empty object) under the parent, at its origin, on its layer.
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = prefab ? Object.Instantiate(prefab) : new GameObject();
		if (parent)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

public class RealTime : MonoBehaviour
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}

using UnityEngine;

public class Analytics : MonoBehaviour {
	/// <summary>
	/// Defaults to false. Both tracking methods return early and record nothing either way.
	/// </summary>
	public static bool isEnabled;
	private static string mCategoryPrefix = string.Empty;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Only stores the prefix. Nothing here reads it.
	/// </summary>
	public static void Init(string categoryPrefix) {
		mCategoryPrefix = categoryPrefix;
	}


	/// <summary>
	/// Tracks an event
	/// </summary>
	/// <param name="category">Category (required).  Ex: Video</param>
	/// <param name="action">Action (required).  Ex: Play</param>
	/// <param name="opt_label">Label (optional, can be null).  Ex: Fall Campaign</param>
	/// <param name="val">Value (optional inteter, can be -1 for not used).  Ex: 300 (for 300ms)</param>
	public static void TrackEvent(string category, string action, string opt_label = null, int val = -1)
	{

		if (!isEnabled)
			return;
	}

	public static void TrackPageView(string page) {
		if (!isEnabled)
			return;
	}
}

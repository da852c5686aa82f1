// Replaces NGUI (a small stand-in written from its callers): UICamera, the event camera: selection, submit and arrow keys, clicks.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public delegate float GetAxisFunc(string name);
	public delegate void OnSelectionChangedFunc(GameObject selection);

	// The project's own additions: while disableInput is true no click or key reaches the UI;
	// onSelectionChanged hears of every change of selectedObject.
	public static bool disableInput;
	public static OnSelectionChangedFunc onSelectionChanged;

	public static GetAxisFunc GetAxis;
	public static ControlScheme currentScheme = ControlScheme.Mouse;

	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	// The axes the game's input defines (RTSInput).
	public string horizontalAxisName = "Horiz";
	public string verticalAxisName = "Vert";

	static GameObject mSelected;
	static int mLastFrame = -1;
	int mLastX, mLastY;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
			if (onSelectionChanged != null) onSelectionChanged(value);
		}
	}

	public static bool inputHasFocus
	{
		get { return mSelected && mSelected.activeInHierarchy && mSelected.GetComponent<UIInput>() != null; }
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// The host's click: a press, a release and a click, as a mouse gives them to the object.
	public static void SimulateClick(GameObject go)
	{
		if (disableInput || !go || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col && !col.enabled) return;
		currentScheme = ControlScheme.Mouse;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
	}

	void Update()
	{
		if (disableInput || mLastFrame == Time.frameCount) return;
		mLastFrame = Time.frameCount;

		GameObject sel = mSelected;
		if (sel && (Input.GetKeyDown(submitKey0) || Input.GetKeyDown(submitKey1)))
		{
			currentScheme = ControlScheme.Controller;
			Notify(sel, "OnClick", null);
			UIKeyNavigation clicked = sel.GetComponent<UIKeyNavigation>();
			if (clicked && clicked.onClick) selectedObject = clicked.onClick;
			return;
		}

		int x = Input.GetKeyDown(KeyCode.RightArrow) ? 1 : Input.GetKeyDown(KeyCode.LeftArrow) ? -1 : 0;
		int y = Input.GetKeyDown(KeyCode.UpArrow) ? 1 : Input.GetKeyDown(KeyCode.DownArrow) ? -1 : 0;
		// The axes move the selection once each time they are pushed past half way; a held arrow
		// key moves it alone.
		int ax = AxisStep(horizontalAxisName), ay = AxisStep(verticalAxisName);
		if (!Input.GetKey(KeyCode.RightArrow) && !Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow))
		{
			if (ax != mLastX) x = ax;
			if (ay != mLastY) y = ay;
		}
		mLastX = ax;
		mLastY = ay;

		UIKeyNavigation nav = sel && (x != 0 || y != 0) ? sel.GetComponent<UIKeyNavigation>() : null;
		if (nav)
		{
			GameObject next = y > 0 ? nav.onUp : y < 0 ? nav.onDown : x > 0 ? nav.onRight : nav.onLeft;
			if (next && next.activeInHierarchy)
			{
				currentScheme = ControlScheme.Controller;
				selectedObject = next;
			}
		}
	}

	static int AxisStep(string axis)
	{
		if (GetAxis == null || string.IsNullOrEmpty(axis)) return 0;
		float v = GetAxis(axis);
		return v > 0.5f ? 1 : v < -0.5f ? -1 : 0;
	}
}

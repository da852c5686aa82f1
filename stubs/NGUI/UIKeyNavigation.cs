// Replaces NGUI (a small stand-in written from its callers): UIKeyNavigation, the links UICamera follows on arrow keys, and its legacy subclass UIButtonKeys.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
	public bool startsSelected;
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;
	public GameObject onClick;

	void OnEnable()
	{
		GameObject sel = UICamera.selectedObject;
		if (startsSelected && (!sel || !sel.activeInHierarchy) && UICamera.currentScheme != UICamera.ControlScheme.Touch)
		{
			UICamera.selectedObject = gameObject;
		}
	}
}

public class UIButtonKeys : UIKeyNavigation
{
}

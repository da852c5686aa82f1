using UnityEngine;

// Clicks the button it sits on when MenuBack or Escape is pressed, while enabled.
public class NGUI_SpecialKeyBinding : MonoBehaviour
{
	void Update()
	{
		if (UICamera.disableInput)
		{
			return;
		}

		if (cInput.GetButtonDown("MenuBack") || Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("Back key clicks " + gameObject.name);
			gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}

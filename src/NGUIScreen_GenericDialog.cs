/*
 * Shows a reusable dialog with a title, a message or text input, and up to three buttons: OK/YES,
 * NO/VIEW TERMS and CANCEL. DoDialog sets their visibility, labels and left/right navigation from
 * the DialogType, and stores per-call callbacks. The click handlers hide the dialog and invoke
 * those callbacks. DoDialogWithInput builds on DoDialog, replacing the message with an input box
 * whose OK goes through a validator.
 */
using UnityEngine;

public class NGUIScreen_GenericDialog : NGUIScreen_Base
{
	public UILabel title;
	public UILabel msg;
	
	public UIInput inputBox;
	public UILabel inputPrompt;
	
	public GameObject okButton;
	public GameObject cancelButton;
	public GameObject noButton;
	
	public UIGrid buttonGrid;
	
	/// <summary>
	/// Validator for input dialogs: an empty return closes the dialog, and any other string is
	/// shown in the prompt as an error.
	/// </summary>
	StringDialogMessageValidate onOKInputMessage;
	GenericDialogMessage onOKMessage;
	GenericDialogMessage onCancelMessage;
	GenericDialogMessage onNoMessage;
	
	
	GameObject previousSelection;
	
	
	public void DoDialog(string title, string message,
	                     DialogType type,
	                     GenericDialogMessage onOK, GenericDialogMessage onCancel, GenericDialogMessage onNo)
	{
		
		Debug.Log("dialog title: " + title + " message: " + message);

		// Hiding an open dialog first makes the later SetActive(true) run OnDisable and OnEnable
		// as a fresh open would, rebinding handlers.
		if (gameObject.activeInHierarchy)
		{
				gameObject.SetActive(false);
		}
			
		this.title.text = title;
		this.msg.text = message;
		
		// OK shows for every type except NO_BUTTONS and CANCEL.
		bool showOK = 
			type != DialogType.NO_BUTTONS &&
			type != DialogType.CANCEL;
		
		
		bool showCancel = 
			type == DialogType.OK_CANCEL ||
				type == DialogType.YES_NO_CANCEL ||
				type == DialogType.YES_VIEW_CANCEL ||
				type == DialogType.CANCEL;
		
		
		bool showNo =
			type == DialogType.YES_NO ||
				type == DialogType.YES_NO_CANCEL ||
				type == DialogType.YES_VIEW_CANCEL;
		
		okButton.SetActive(showOK);
		cancelButton.SetActive(showCancel);
		noButton.SetActive(showNo);
		
		UIKeyNavigation nav;
		
		gameObject.SetActive(true);
		
		
		// Yes/no types rename OK to YES and chain navigation OK to NO to CANCEL.
		if (type == DialogType.YES_NO || type == DialogType.YES_NO_CANCEL || type == DialogType.YES_VIEW_CANCEL)
		{
			okButton.GetComponentInChildren<UILabel>().text = "YES";
			nav = okButton.GetComponent<UIKeyNavigation>();
			nav.onRight = noButton;
			nav = noButton.GetComponent<UIKeyNavigation>();
			nav.onLeft = okButton;
			nav.onRight = cancelButton;
			nav = cancelButton.GetComponent<UIKeyNavigation>();
			nav.onLeft = noButton;
		}
		else
		{
			if (okButton.activeSelf)
			{
				// Restores the "OK" label, since an earlier yes/no call on this reused dialog may
				// have left "YES".
				okButton.GetComponentInChildren<UILabel>().text = "OK";
				nav = okButton.GetComponent<UIKeyNavigation>();
				nav.onRight = cancelButton;
			}
			
			if (cancelButton.activeSelf)
			{
				nav = cancelButton.GetComponent<UIKeyNavigation>();
				nav.onLeft = okButton;
			}
		}
		
		if (noButton.activeSelf)
		{
			if (type == DialogType.YES_VIEW_CANCEL)
				noButton.GetComponentInChildren<UILabel>().text = "VIEW TERMS";
			else
				noButton.GetComponentInChildren<UILabel>().text = "NO";
		}

		inputBox.gameObject.SetActive(false);
		inputPrompt.gameObject.SetActive(false);
		msg.gameObject.SetActive(true);
			
		// Cleared so a plain dialog's OK runs onOKMessage rather than a stale validator.
		this.onOKInputMessage = null;
		this.onOKMessage = onOK;
		this.onCancelMessage = onCancel;
		this.onNoMessage = onNo;
		
		// Repositions after the active buttons changed so hidden ones leave no gaps.
		buttonGrid.Reposition();
	}
	
	
	public void DoDialogWithInput(string title, string message, 	
	                              bool showOK, bool showCancel,
	                              StringDialogMessageValidate onOK, 
	                              GenericDialogMessage onCancel)
	{
		// Maps the flags onto a type; for example, showOK true and showCancel false gives OK, and
		// both false gives NO_BUTTONS.
		DialogType ctype = showOK ? (showCancel ? DialogType.OK_CANCEL : DialogType.OK) : (showCancel ? DialogType.CANCEL : DialogType.NO_BUTTONS);
		DoDialog(title, message, ctype, null, onCancel, null);
		
		inputBox.gameObject.SetActive(true);
		inputPrompt.gameObject.SetActive(true);
		msg.gameObject.SetActive(false);
		
		inputPrompt.text = message;
		
		// Assigned after DoDialog, because DoDialog clears it.
		this.onOKInputMessage = onOK;
	}
	
	// Functions.
	
	// Called when the window is opened.
	public override void OnEnable()
	{
		base.OnEnable();
		
		// Uses = rather than += so reopening the dialog never stacks handlers.
		UIEventListener.Get(okButton).onClick = onClickOK;
		UIEventListener.Get(cancelButton).onClick = onClickCancel;
		UIEventListener.Get(noButton).onClick = onClickNo;
		

		
	}
	
	
	
	// Called when the window is closing.
	public override void OnDisable()
	{
		base.OnDisable();
		
		OnScreenExit();
	}
	
	void onClickOK(GameObject obj)
	{
		if (onOKInputMessage != null)
		{
			// If the validator opened a new dialog and replaced the callback, this dialog neither
			// closes nor shows an error, so the new one stays visible.
			StringDialogMessageValidate validator = onOKInputMessage;
			string result = onOKInputMessage(inputBox.value);
			if (onOKInputMessage == validator)
			{
				if (result == string.Empty)
				{
					gameObject.SetActive(false);
				}
				else
				{
					inputPrompt.text = result;
				}
			}
			
		}
		else
		{
			// Hidden before the callback so the callback can open another dialog without it being
			// closed.
			gameObject.SetActive(false);
			if (onOKMessage != null)
				onOKMessage();
		}
		
		
	
	}
	
	void onClickCancel(GameObject obj)
	{
		gameObject.SetActive(false);
		
		if (onCancelMessage != null)
			onCancelMessage();
	}
	
	void onClickNo(GameObject obj)
	{
		gameObject.SetActive(false);
		
		if (onNoMessage != null)
			onNoMessage();
	}
	
	
	/// <summary>
	/// Prefers OK, then CANCEL; a NO-only or button-less dialog has no default.
	/// </summary>
	public override GameObject GetDefaultSelectedButton()
    {
		if (okButton.activeSelf)
			return okButton;
		else if (cancelButton.activeSelf)
			return cancelButton;		
		else
			return null;
	}
}

/*
 * Login dialog that collects a username and password and passes them to a sign-in callback
 * supplied by the caller. The callback reports either success, which hides the dialog, or failure,
 * whose reason is shown. DoLoginDialog must run first: it stores the callbacks, wires the buttons,
 * fills the fields, and submits at once when a username and password are prefilled. Cancel hides
 * the dialog through a code event and then runs the cancel callback.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Platforms;
using DoubleDip;

public class NGUIScreen_Login : NGUIScreen_Base {

	CylelinUser user;
	public GameObject login_btn;
	public GameObject offline_btn;
	public GameObject register_btn;

	SignInCallback signInCallback = null;
	System.Action cancelSignInCallback = null;

	public UIInput passwordInput;

	public delegate void SignInCallback(string username, string Password, System.Action success, System.Action<string> onFail);
	
	public void DoLoginDialog(string defaultUsername, string defaultPassword, SignInCallback onSignIn, System.Action onCancel)
	{
		// Both callbacks are required; if either is null, the dialog is not shown.
		if (onSignIn == null || onCancel == null)
		{
			Debug.LogError("Bad function call to DoLoginDialog");
			return;
		}

		Debug.Log("Show Login Dialog");

		gameObject.SetActive(true);
		UICamera.disableInput = false;

		signInCallback = onSignIn;
		cancelSignInCallback = onCancel;

		SetLoginDialogMsg("Please Login:");

		// Handlers are assigned with = rather than +=, so opening the dialog again replaces them
		// instead of stacking them.
		UIEventListener.Get(login_btn).onClick = onClick_Login;
		UIEventListener.Get(offline_btn).onClick = onClick_Cancel;
		UIEventListener.Get(register_btn).onClick = onClick_Register;

		GameObject UsernameObj = GameObject.Find("Login_Username");
		GameObject PasswordObj = GameObject.Find("Login_Password");
		// The fields are filled only when both named objects exist in the scene; the password goes
		// into the UIInput field.
		if (UsernameObj && PasswordObj)
		{
			UsernameObj.GetComponent<UILabel>().text = defaultUsername;
			passwordInput.value = defaultPassword;
		}
		
		// If we're prepopulated, assume the user here isn't offline and attempt to sign in
		if (defaultUsername != null && defaultPassword != null && defaultUsername != string.Empty)
		{
			onClick_Login(null);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnDisable()
	{
		base.OnDisable();

		// While loading is unfinished, UI input is switched off again when the dialog goes away;
		// DoLoginDialog switches it back on.
		if (!GameState.loadSequenceDone)
			UICamera.disableInput = true;
	}

	public void onClick_Login(GameObject obj)
	{
		// Does nothing until DoLoginDialog has stored a callback.
		if (signInCallback != null)
		{
			GameObject UsernameObj = GameObject.Find("Login_Username");
			string username = UsernameObj.GetComponent<UILabel>().text;
			string password = passwordInput.value;

			SetLoginDialogMsg("Logging in...");

			signInCallback(username, password, delegate
			{
				// ON success...
				gameObject.SetActive(false);
			},
			delegate(string failReason)
			{
				SetLoginDialogMsg(failReason);
			});
		}
	}

	void onClick_Cancel(GameObject obj)
	{
		HideLoginDialog();
		if (cancelSignInCallback != null)
			cancelSignInCallback();
	}

	void onClick_Register(GameObject obj)
	{
		RaceTheSunHUD.DoOpenURL("http://www.gamestudio.example/my-account");
	}

	#region STATIC HELPER FUNCS	
	public static void HideLoginDialog()
	{
		Debug.Log("HideLoginDialog");
		NGUIManager.ActivateCodeEvent("DeactivateLoginDialog");
	}

	public static void SetLoginDialogMsg(string msg)
	{
		NGUIManager.UpdateLabel("Login_Msg", msg);
	}

	#endregion

	public override GameObject GetDefaultSelectedButton()
	{
		return login_btn;
	}
}

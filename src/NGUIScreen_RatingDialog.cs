/*
 * Modal slider dialog for choosing a number between a minimum and a maximum. DoDialog stores the
 * range, steps and callbacks, places the slider and shows the dialog; OK hides it and passes
 * GetValue to the OK callback, Cancel hides it and runs the cancel callback. The slider's change
 * event keeps the value label in step with the slider.
 */
using UnityEngine;

public class NGUIScreen_RatingDialog : NGUIScreen_Base
{
	public UILabel title;
	public UILabel valueLabel;
	public UISlider slider;

	public GameObject okButton;
	public GameObject cancelButton;

	float minValue;
	float maxValue;
	int steps;

	GenericRatingDialogMessage onOKMessage;
	GenericDialogMessage onCancelMessage;

	void Awake()
	{
		EventDelegate.Add(slider.onChange, UpdateValueLabel);
	}

	public void DoDialog(string title, float startValue, float minValue, float maxValue, int steps,
	                     GenericRatingDialogMessage onOK, GenericDialogMessage onCancel)
	{
		Debug.Log("rating dialog title: " + title);

		// Deactivating first makes the later SetActive(true) run OnDisable and OnEnable again for
		// a dialog that is already open.
		if (gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
		}

		this.title.text = title;
		this.minValue = minValue;
		this.maxValue = maxValue;
		this.steps = steps;
		this.onOKMessage = onOK;
		this.onCancelMessage = onCancel;

		// Maps startValue onto the slider's 0..1; e.g. 7 in 5..15 gives 0.2. An empty or inverted
		// range gives 0.
		slider.value = (maxValue > minValue) ? Mathf.Clamp01((startValue - minValue) / (maxValue - minValue)) : 0f;
		UpdateValueLabel();

		gameObject.SetActive(true);
	}

	// slider position mapped from min to max, snapped to the steps when there are any
	public float GetValue()
	{
		float t = slider.value;
		if (steps > 1)
		{
			// Example: steps 5 and slider 0.3 give round(1.2) = 1, so t = 0.25; steps of 0 or 1
			// leave t unsnapped.
			t = Mathf.Round(t * (steps - 1)) / (steps - 1);
		}
		return minValue + (maxValue - minValue) * t;
	}

	void UpdateValueLabel()
	{
		valueLabel.text = GetValue().ToString("0.##");
	}

	public override void OnEnable()
	{
		base.OnEnable();

		UIEventListener.Get(okButton).onClick = onClickOK;
		UIEventListener.Get(cancelButton).onClick = onClickCancel;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		OnScreenExit();
	}

	void onClickOK(GameObject obj)
	{
		gameObject.SetActive(false);

		if (onOKMessage != null)
			onOKMessage(GetValue());
	}

	void onClickCancel(GameObject obj)
	{
		gameObject.SetActive(false);

		if (onCancelMessage != null)
			onCancelMessage();
	}

	public override GameObject GetDefaultSelectedButton()
	{
		return okButton;
	}
}

// Replaces NGUI (a small stand-in written from its callers): UITweener and TweenAlpha; a tween runs frame by frame while enabled.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mWait;
	bool mForward = true;

	// Moves toward the end of the play direction; there it stops, disables itself and runs
	// onFinished with current set to this tween.
	void Update()
	{
		float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (mWait > 0f)
		{
			mWait -= dt;
			return;
		}
		float step = duration > 0f ? dt / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
		bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
		Sample(mFactor, finished);
		if (!finished) return;

		enabled = false;
		UITweener before = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = before;
	}

	public void Play(bool forward)
	{
		mForward = forward;
		mWait = delay;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

// Fades the UIRect (widget or panel) on its object from `from` to `to`.
public class TweenAlpha : UITweener
{
	public float from = 0f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

// Replaces NGUI (a small stand-in written from its callers): the scene's click wiring, UIButtonActivate, UIButtonMessage and UIPlayTween.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

// On a click, sets the target active (state true) or inactive.
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (enabled && target) target.SetActive(state);
	}
}

// On a click, sends functionName to the target (this object when none) with this object as the
// argument; to the target's children too with includeChildren.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target ? target : gameObject;
		if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// On a click, plays the tweens of tweenGroup on the target (this object when none; with its
// active children's too with includeChildren), then runs onFinished once all have finished,
// inside the last one's onFinished (UITweener.current set). With no tween to play it runs at once.
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive;

	void OnClick()
	{
		if (enabled) Play(playDirection == AnimationOrTween.Direction.Forward);
	}

	public void Play(bool forward)
	{
		GameObject go = tweenTarget ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		mActive = 0;
		foreach (UITweener tween in tweens)
		{
			if (tween.tweenGroup != tweenGroup || !tween.gameObject.activeInHierarchy) continue;
			++mActive;
			EventDelegate.Add(tween.onFinished, OnTweenFinished, true);
			tween.Play(forward);
		}
		if (mActive == 0) EventDelegate.Execute(onFinished);
	}

	void OnTweenFinished()
	{
		if (--mActive == 0) EventDelegate.Execute(onFinished);
	}
}

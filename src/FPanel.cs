using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the HUD panels. A panel is on while its object is active. Turning it on or off may play an
/// in or out clip of the panel's Animation; once the clip has finished, a panel being turned off is
/// deactivated and the callback method (if any) is sent to the callback target (the panel itself when
/// no target is given).
/// </summary>
public class FPanel : MonoBehaviour
{
	/// <summary>
	/// Clip played by TurnOn() and TurnOn(callbackMethod, callbackTarget); empty for none
	/// </summary>
	public string InAnimation;

	/// <summary>
	/// Clip played by TurnOff() and TurnOff(callbackMethod, callbackTarget); empty for none
	/// </summary>
	public string OutAnimation;

	// Counts the turn ons and offs, so that a transition waiting for its clip knows when another replaced it
	protected int mTransition;

	public bool On
	{
		get { return gameObject.activeInHierarchy; }
	}

	public bool Off
	{
		get { return !On; }
	}

	public virtual void TurnOn()
	{
		TurnOn(InAnimation, string.Empty, null);
	}

	public void TurnOn(string callbackMethod, GameObject callbackTarget)
	{
		TurnOn(InAnimation, callbackMethod, callbackTarget);
	}

	public void TurnOn(AnimationClip clip, string callbackMethod, GameObject callbackTarget)
	{
		TurnOn(clip != null ? clip.name : string.Empty, callbackMethod, callbackTarget);
	}

	public void TurnOn(string animationName, string callbackMethod, GameObject callbackTarget)
	{
		NGUITools.SetActive(gameObject, true);
		Transition(animationName, callbackMethod, callbackTarget, false);
	}

	public virtual void TurnOnImmediate()
	{
		mTransition++;
		NGUITools.SetActive(gameObject, true);
	}

	public virtual void TurnOff()
	{
		TurnOff(OutAnimation, string.Empty, null);
	}

	public void TurnOff(string callbackMethod, GameObject callbackTarget)
	{
		TurnOff(OutAnimation, callbackMethod, callbackTarget);
	}

	public void TurnOff(string animationName, string callbackMethod, GameObject callbackTarget)
	{
		Transition(animationName, callbackMethod, callbackTarget, true);
	}

	public virtual void TurnOffImmediate()
	{
		mTransition++;
		NGUITools.SetActive(gameObject, false);
	}

	/// <summary>
	/// Plays the clip if the panel's Animation has it, then finishes the turn on or off: at once when there is
	/// neither a clip nor a callback, else when the clip has ended (the next frame when there is no clip, as callers
	/// set up the state the callback reads after starting the transition)
	/// </summary>
	protected void Transition(string animationName, string callbackMethod, GameObject callbackTarget, bool turnOff)
	{
		int transition = ++mTransition;

		Animation anim = GetComponent<Animation>();
		if (anim == null || string.IsNullOrEmpty(animationName) || anim[animationName] == null)
		{
			animationName = null;
		}

		if (!gameObject.activeInHierarchy || (animationName == null && string.IsNullOrEmpty(callbackMethod)))
		{
			FinishTransition(transition, callbackMethod, callbackTarget, turnOff);
			return;
		}

		if (animationName != null)
		{
			anim.Play(animationName);
		}
		StartCoroutine(WaitForAnimation(transition, anim, animationName, callbackMethod, callbackTarget, turnOff));
	}

	protected IEnumerator WaitForAnimation(int transition, Animation anim, string animationName, string callbackMethod, GameObject callbackTarget, bool turnOff)
	{
		do
		{
			yield return null;
		}
		while (transition == mTransition && animationName != null && anim.IsPlaying(animationName));

		FinishTransition(transition, callbackMethod, callbackTarget, turnOff);
	}

	protected void FinishTransition(int transition, string callbackMethod, GameObject callbackTarget, bool turnOff)
	{
		if (transition != mTransition)
		{
			return;
		}

		if (!string.IsNullOrEmpty(callbackMethod))
		{
			GameObject target = callbackTarget != null ? callbackTarget : gameObject;
			target.SendMessage(callbackMethod, gameObject, SendMessageOptions.DontRequireReceiver);
		}

		// the callback may have turned the panel on again
		if (turnOff && transition == mTransition)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}

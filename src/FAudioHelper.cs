/*
 * Drives the AudioSource on the same object: it plays a clip at a position, sets volume at once,
 * or fades in or out over time with coroutines shaped by FUtil.smoothstep. Every public volume or
 * fade call first stops running coroutines, so only one fade or timed release acts on the source
 * at a time. Release hands the helper to FApp.SoundManager after a fade, once a one-shot clip has
 * had time to finish, or on request, and OnReleaseObject resets the source to defaults.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class FAudioHelper : MonoBehaviour
{
	void Start()
	{
	}

	protected IEnumerator DoFadeOut(float baseVolume, float fadeTime, bool releaseWhenDone)
	{
		float fadeTimeRemaining = fadeTime;
		while(fadeTimeRemaining > 0)
		{
			// Ratio runs from 1 toward 0; e.g. with fadeTime 2 and 1.5 s left it is 0.75 before
			// smoothing. A fadeTime of 0 skips the loop and stops the source at once.
			float ratio = fadeTimeRemaining / fadeTime;
			ratio = FUtil.smoothstep(ratio);
			GetComponent<AudioSource>().volume = ratio * baseVolume;
			fadeTimeRemaining -= Time.deltaTime;
			yield return null;
		}
		
		GetComponent<AudioSource>().Stop();
		
		if(releaseWhenDone) {
			Release();		
		}
	}
	
	protected IEnumerator DoFadeIn(float targetVolume, float fadeTime, float startDelayTime)
	{
        if (startDelayTime > 0.0f) {
            GetComponent<AudioSource>().Stop();
        }
		float delayTimeRemaining = startDelayTime;
		while(delayTimeRemaining > 0) {
			delayTimeRemaining -= Time.deltaTime;
			yield return null;
		}

		GetComponent<AudioSource>().Play();
		
		float fadeTimeRemaining = fadeTime;
		while(fadeTimeRemaining > 0) {
			float ratio = fadeTimeRemaining / fadeTime;
			ratio = FUtil.smoothstep(ratio);
			// Uses the complement of the ratio, so volume rises from 0 toward targetVolume.
			GetComponent<AudioSource>().volume = (1.0f - ratio) * targetVolume;
			fadeTimeRemaining -= Time.deltaTime;
			yield return null;
		}
	}

    public void OnReleaseObject()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().pitch = 1.0f;
        GetComponent<AudioSource>().volume = 1.0f;
        GetComponent<AudioSource>().loop = false;
		// Also cancels any pending fade or WaitThenRelease so they cannot act after the reset.
		StopAllCoroutines();
    }
	
	public void PlayAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, bool looping = false, bool selfDestruct = true)
	{
		transform.position = position;
		GetComponent<AudioSource>().clip = clip;
		GetComponent<AudioSource>().volume = volume;
		GetComponent<AudioSource>().pitch = pitch;
		GetComponent<AudioSource>().loop = looping;
		if(volume > FUtil.Epsilon)	// avoid triggering distant / silent effects
		{
			GetComponent<AudioSource>().Play();
		}
		if(selfDestruct) {
			// Scheduled even when the volume was too low to play, so silent effects are still
			// released.
			StartCoroutine(WaitThenRelease());
		}
	}
	
	public void SetVolume(float volume)
	{
		StopAllCoroutines();
		if(!GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Play();
		}
		GetComponent<AudioSource>().volume = volume;
	}
	
	public void FadeOut(float fadeTime, bool releaseWhenDone)
	{
		StopAllCoroutines();
		
		StartCoroutine(DoFadeOut(GetComponent<AudioSource>().volume, fadeTime, releaseWhenDone));
	}
	
	public void FadeIn(float fadeTime, float targetVolume, float startDelayTime)
	{
		StopAllCoroutines();
        if (startDelayTime > 0.0f)
        {
            GetComponent<AudioSource>().Stop();
        }

		StartCoroutine(DoFadeIn(targetVolume, fadeTime, startDelayTime));
	}
	
	public void Release()
	{
		FApp.SoundManager.ReleaseHelper(this);
	}

	protected IEnumerator WaitThenRelease()
	{
		// Clip length divided by pitch, plus 0.1 s; e.g. a 2 s clip at pitch 2 waits 1.1 s.
		float waitTime = GetComponent<AudioSource>().clip.length / GetComponent<AudioSource>().pitch + 0.1f;
		yield return new WaitForSeconds(waitTime);	// clean up when we're done :)
		Release();
	}
}

/*
 * Keeps a sound set playing only while this object is visible. mRegistered pairs each
 * PlayExistSound with one StopExistSound, and disabling or destroying the object also stops the
 * sound.
 */
using UnityEngine;

public class FExistSound : MonoBehaviour
{
	public string SoundSetName;

	// Track OnBecameVisible/OnBecameInvisible events
	// to unbreak Unity's call pattern.
	protected bool mRegistered = false;

    void OnDisable()
    {
        OnBecameInvisible();
    }

    void OnDestroy()
    {
        OnBecameInvisible();
    }

	void OnBecameInvisible()
	{
		if ( ! mRegistered )
		{
			return;
		}

		if ( FApp.SoundManager == null )
		{
			return;
		}
		FApp.SoundManager.StopExistSound( SoundSetName );
		mRegistered = false;
	}

	void OnBecameVisible()
	{
		if ( mRegistered )
		{
			return;
		}

		if ( FApp.SoundManager == null )
		{
			return;
		}
		FApp.SoundManager.PlayExistSound( SoundSetName );
		mRegistered = true;
	}
}

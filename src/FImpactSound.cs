/*
 * Plays at most one sound set per collision, at this object's position, chosen by the relative
 * impact speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FImpactSound : MonoBehaviour
{
	public List<FImpactSoundInfo> ImpactSoundInfos;

	void Start()
	{
		// Sorts by descending threshold so that OnCollisionEnter can stop at the first match,
		// which is the highest threshold met.
		ImpactSoundInfos.Sort(delegate(FImpactSoundInfo x, FImpactSoundInfo y)
		{
			return y.MinImpactSpeed.CompareTo(x.MinImpactSpeed);
		});
	}

	void OnCollisionEnter(Collision collision)
	{
		float impactSpeed = collision.relativeVelocity.magnitude;
		
		// With thresholds 1, 5 and 10, a speed of 7 plays the 5 set; below 1, nothing plays.
		foreach(FImpactSoundInfo soundInfo in ImpactSoundInfos)
		{
			if (impactSpeed >= soundInfo.MinImpactSpeed)
			{
				FApp.SoundManager.PlaySoundSetAtPoint(soundInfo.SoundSetName, transform.position);

				return;
			}
		}
	}
}

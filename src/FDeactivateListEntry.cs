/*
 * Pairs a game object with a remaining time value in one record.
 */
using UnityEngine;

public class FDeactivateListEntry
{
	public GameObject	Target;
	public float		RemainingTime;
	
	public FDeactivateListEntry(GameObject target, float remainingTime)
	{
		Target			= target;
		RemainingTime	= remainingTime;
	}
}

/*
 * Pairs a mob with a distance value as one record.
 */
using UnityEngine;

public class FMobDistanceSortEntry
{
	public FMob		Mob;
	public float	Distance;
	
	public FMobDistanceSortEntry(FMob mob, float distance)
	{
		Mob			= mob;
		Distance	= distance;
	}
}

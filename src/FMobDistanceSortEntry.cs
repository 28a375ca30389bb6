using UnityEngine;

public class FMobDistanceSortEntry
{
	public FMob		Mob;
	public float	Distance;
	
	public FMobDistanceSortEntry(FMob m, float d)
	{
		Mob			= m;
		Distance	= d;
	}
}

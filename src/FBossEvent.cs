/*
 * Spawns prefabs at set positions when a boss reports a new health value. DamageTaken uses that
 * value as an index into HealthEvents. SpawnObjects places each entry's object, taking it from
 * FObjectManager by prefab name before falling back to instantiating. It also copies GroundAtStart
 * to any FMobController on the object.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FBossEventEntry
{
	public GameObject Prefab;
	public Transform Position;
	public bool GroundAtStart = true;
}

[System.Serializable]
public class FBossEventEntryList
{
	public FBossEventEntry[] Pairs;
}

public class FBossEvent : MonoBehaviour
{
	public FBossEventEntryList[] HealthEvents;

	private void Start()
	{}

	private void Update()
	{}

	public void DamageTaken(int newHealth)
	{
		// Health values outside the array do nothing; with three lists, health 3 spawns nothing.
		if(newHealth < 0 || newHealth >= HealthEvents.Length)
			return;

		SpawnObjects(HealthEvents[newHealth]);
	}

	protected void SpawnObjects(FBossEventEntryList entries)
	{
		for(int i = 0; i < entries.Pairs.Length; ++i)
		{
			// get it from reserve or instantiate a clone
			GameObject spawned = FObjectManager.GetObject(entries.Pairs[i].Prefab.name);
			if(spawned == null)
			{
				spawned = (GameObject)Instantiate(entries.Pairs[i].Prefab);
				// If instantiation yields null, the remaining entries in this list are not
				// spawned.
				if(spawned == null)
					return;
			}

			spawned.transform.position = entries.Pairs[i].Position.position;

			FMobController controller = spawned.GetComponent<FMobController>();
			if(controller != null)
			{
				controller.GroundAtStart = entries.Pairs[i].GroundAtStart;
			}
		}
	}
}

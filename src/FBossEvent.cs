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
		if(newHealth < 0 || newHealth >= HealthEvents.Length)
			return;

		SpawnObjects(HealthEvents[newHealth]);
	}

	protected void SpawnObjects(FBossEventEntryList e)
	{
		for(int i = 0; i < e.Pairs.Length; ++i)
		{
			// get it from reserve or instantiate a clone
			GameObject obj = FObjectManager.GetObject(e.Pairs[i].Prefab.name);
			if(obj == null)
			{
				obj = (GameObject)Instantiate(e.Pairs[i].Prefab);
				if(obj == null)
					return;
			}

			obj.transform.position = e.Pairs[i].Position.position;

			FMobController controller = obj.GetComponent<FMobController>();
			if(controller != null)
			{
				controller.GroundAtStart = e.Pairs[i].GroundAtStart;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

public class FGibSpawnEntry
{
	public GameObject	Prefab;
	public Vector3		Position;
	public Vector3		ExplosionCenter;
	public float		ExplosionForce;
	public float		ExplosionRadius;
	public float		ForceUpwardsOffset;
	public float		AddTime;
	
	public FGibSpawnEntry(GameObject prefab, Vector3 position, Vector3 explosionCenter, float explosionForce, float explosionRadius, float forceUpwardsOffset, float addTime)
	{
		Prefab				= prefab;
		Position			= position;
		ExplosionCenter		= explosionCenter;
		ExplosionForce		= explosionForce;
		ExplosionRadius		= explosionRadius;
		ForceUpwardsOffset	= forceUpwardsOffset;
		AddTime				= addTime;
	}
	
	public void Spawn()
	{
		// A null result means no instance was available, so this gib is dropped.
		GameObject zInstance = FObjectManager.GetObject(Prefab.name, false, Position);
		if (zInstance == null)
		{
			return;
		}
		if (zInstance.GetComponent<Rigidbody>() != null)
		{
			zInstance.GetComponent<Rigidbody>().AddExplosionForce(ExplosionForce, ExplosionCenter, ExplosionRadius, ForceUpwardsOffset);
		}
	}
}

public class FGibManager : MonoBehaviour
{
	// How many spawns per frame are allowed
	public static int				MaxSpawnsPerFrame	= 1;
	// The spawn list, if we can't spawn them all this frame, they gotta wait
	protected static LinkedList<FGibSpawnEntry>	SpawnList	 = new LinkedList<FGibSpawnEntry>();
	// How many spawns happened this frame
	protected static int			SpawnsThisFrame = 0;
	// If the spawn entry is stuck in the list longer than this, then just kill it
	private const float				LagTimeTilNuked = 0.25f; 
	// Have we been initialized yet?
	protected static bool			mInitialized = false;
	
	public static void Init()
	{
		// Outside play mode no object is created and mInitialized stays false.
		if (!Application.isPlaying)
		{
			return;
		}
		if (mInitialized)
		{
			return;
		}
		GameObject zGibManagerObj = new GameObject("zzzzzzGibManager");
		zGibManagerObj.AddComponent<FGibManager>();
		
		// Queued entries are processed only while this object exists, so it must survive scene
		// loads.
		DontDestroyOnLoad(zGibManagerObj);
		mInitialized = true;
	}
	
	public static void Spawn(GameObject prefab, Vector3 position, Vector3 explosionCenter, float explosionForce, float explosionRadius, float forceUpwardsOffset)
	{
		// Queued entries use up the budget first. With MaxSpawnsPerFrame 1 and one entry waiting,
		// 0 < 0 fails, so this call queues too.
		if (SpawnsThisFrame < MaxSpawnsPerFrame - SpawnList.Count)
		{
			// Force a spawn immediately
			GameObject zInstance = FObjectManager.GetObject(prefab.name, false, position);
			if (zInstance == null)
			{
				return;
			}
			if (zInstance.GetComponent<Rigidbody>() != null)
			{
				zInstance.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, explosionCenter, explosionRadius, forceUpwardsOffset);
			}
			SpawnsThisFrame++;
			return;
		}
		
		// Put it in the spawn list
		FGibSpawnEntry zEntry = new FGibSpawnEntry(prefab, position, explosionCenter, explosionForce, explosionRadius, forceUpwardsOffset, Time.realtimeSinceStartup);
		SpawnList.AddLast(zEntry);
	}
	
	public void Update()
	{
		// Go through as many as we can until the max amount is full, spawn them
		int zNumToProcess = Mathf.Min(SpawnList.Count, MaxSpawnsPerFrame - SpawnsThisFrame);
		for (int zIndex = 0; zIndex < zNumToProcess; zIndex++)
		{
			LinkedListNode<FGibSpawnEntry> zNode = SpawnList.First;
			zNode.Value.Spawn();
			SpawnList.RemoveFirst();
		}
		// Spawns made after this Update in the same frame count toward the next frame's budget.
		SpawnsThisFrame = 0;
		
		// Get rid of entries that are lagging way too far behind
		float zCurrentTime = Time.realtimeSinceStartup;
		LinkedListNode<FGibSpawnEntry> zCurrentNode = SpawnList.First;
		// Entries are appended with increasing AddTime, so the scan can stop at the first one that
		// is young enough. Dropped entries never spawn.
		while (zCurrentNode != null && zCurrentTime - zCurrentNode.Value.AddTime > LagTimeTilNuked)
		{
			SpawnList.RemoveFirst();
			zCurrentNode = SpawnList.First;
		}
	}
}

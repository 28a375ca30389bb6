/*
 * Configures how an object breaks into gibs and spawns them. SelectGibs fills a prefab list from a
 * named loot table or from GibPrefabs. SpawnGibs shifts the center, draws one force for the whole
 * burst and passes each prefab to FGibManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FGibInfo
{
	public List<GameObject>	GibPrefabs;
	public string			LootTableName;
	public enum Mode 
	{ 	Random,
		InOrder
	};
	public Mode			GibMode;
	public int			GibMinCount = 8;
	public int 			GibMaxCount = 12;
	public float 		GibStartRadiusX = 1;
	public float 		GibStartRadiusY = 1;
	public float 		GibForceMin = 200;
	public float 		GibForceMax = 400;
	public float		GibForceUpwardsOffset = 0.5f;
	public float		GibExplosionRadius = 2;
	public Vector3		GibCenterOffset = Vector3.zero;
	public bool			ForceNonRigidBodyToCenter = true;

	/// <summary>
	/// True when the loot table name is non-empty or at least one prefab is listed.
	/// </summary>
	public bool HasGibs
	{
		get
		{
			if (LootTableName != null && LootTableName.Length > 0)
			{
				return true;
			}
			if (GibPrefabs != null && GibPrefabs.Count > 0)
			{
				return true;
			}
			return false;
		}
	}

	public void SelectGibs(List<GameObject> resultPrefabs)
	{
		// Lootable

		if (LootTableName != null)
		{
			// A table that is found fills the list and ends selection; if no table is returned,
			// selection falls back to the prefab list.
			FLootTable zLootable = FApp.LootTableManager.GetLootTable(LootTableName);
			if (zLootable != null)
			{
				zLootable.Evaluate(resultPrefabs, FApp.Random);
				return;
			}
		}
		
		// Basic

		if (GibPrefabs == null || GibPrefabs.Count <= 0)
		{
			return;
		}
		int zNumSpawns = FApp.Random.RangeInt(GibMinCount, GibMaxCount);
		for (int zIndex = 0; zIndex < zNumSpawns; zIndex++)
		{
			GameObject zGib = null;
			switch (GibMode)
			{
			case Mode.Random:
				int zRandom = FApp.Random.RangeInt(0, GibPrefabs.Count - 1);
				zGib = GibPrefabs[zRandom];
				break;
			case Mode.InOrder:
				// Cycles through the list: with 3 prefabs and 8 spawns this picks indices
				// 0,1,2,0,1,2,0,1.
				int zInOrder = zIndex % GibPrefabs.Count;
				zGib = GibPrefabs[zInOrder];
				break;
		    }
			// Null slots are skipped, so fewer gibs than the drawn count may be added.
			if (zGib == null)
			{
				continue;
			}
			resultPrefabs.Add(zGib);
		}
	}
	
	public void SpawnGibs(Vector3 position, bool forceZ=true)
	{
		List<GameObject> zPrefabs = new List<GameObject>();
		SelectGibs(zPrefabs);

		position += GibCenterOffset;
        if (forceZ)
        {
            position.z = 1.8f;
        }
		
		float zForce = FApp.Random.RangeFloat(GibForceMin, GibForceMax);
		foreach (GameObject zPrefab in zPrefabs)
		{
			Vector3 zOffsetPosition	= position;
			// Rigidbody gibs, or all gibs when the flag is off, get a random offset within the
			// radius box; the explosion center stays unjittered.
			if (zPrefab.GetComponent<Rigidbody>() != null || ForceNonRigidBodyToCenter == false)
			{
				zOffsetPosition			+= new Vector3(FApp.Random.RangeFloat(-GibStartRadiusX, GibStartRadiusX), FApp.Random.RangeFloat(-GibStartRadiusY, GibStartRadiusY), 0);
			}
			FGibManager.Spawn(zPrefab, zOffsetPosition, position, zForce, GibExplosionRadius, GibForceUpwardsOffset);
		}
	}
	
	public void DrawSpawnGizmo(Vector3 position)
	{
		// Drawn only outside play mode, with z always pinned as when forceZ is true.
		if (!Application.isPlaying)
		{
			position	+= GibCenterOffset;
            position.z = 1.8f;
			Gizmos.DrawWireCube(position, new Vector3(2 * GibStartRadiusX, 2 * GibStartRadiusY, 0));
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The object pool.  Lives on the "Prefabs/Pool" prefab and registers itself as FApp.ObjectManager when it wakes.
/// Keeps inactive copies of prefabs by name under itself and hands them out instead of instantiating new ones;
/// objects are given back with ReleaseObject.  Pooled objects carry an FObjectManagerEventHandler whose events
/// tell their components when they are handed out and given back.
/// </summary>
public class FObjectManager : MonoBehaviour
{
	/// <summary>
	/// A prefab the pool holds from the start: the name it is asked for, the prefab, and how many copies to pre-create.
	/// </summary>
	[Serializable]
	public class Entry
	{
		public string		Name;
		public GameObject	Prefab;
		public int			Count = 1;
	}

	protected class Pool
	{
		public string			Name;
		public GameObject		Prefab;
		public List<GameObject>	Free = new List<GameObject>();
	}

	public List<Entry>	Prefabs = new List<Entry>();

	protected Dictionary<string, Pool>		mPools = new Dictionary<string, Pool>();
	protected Dictionary<GameObject, Pool>	mOwners = new Dictionary<GameObject, Pool>();

	void Awake()
	{
		FApp.ObjectManager = this;

		for (int i = 0; i < Prefabs.Count; i++)
		{
			Add(Prefabs[i].Name, Prefabs[i].Prefab, Prefabs[i].Count);
		}
	}

	/// <summary>
	/// Hands out a copy of the named prefab (more are created when all are out), or null with an error if the pool does not hold that name.
	/// </summary>
	public static GameObject GetObject(string prefabName)
	{
		return HandOut(prefabName, false, null);
	}

	/// <summary>
	/// Hands out a copy of the named prefab placed at position.  With onlyPooled, gives null rather than creating a copy when all are out.
	/// </summary>
	public static GameObject GetObject(string prefabName, bool onlyPooled, Vector3 position)
	{
		return HandOut(prefabName, onlyPooled, position);
	}

	/// <summary>
	/// Gives an object back to the pool: raises its ReleaseObject event, deactivates it and puts it back under the pool.
	/// False if the object did not come from the pool.
	/// </summary>
	public static bool ReleaseObject(GameObject go)
	{
		FObjectManager manager = FApp.ObjectManager;
		Pool pool;
		if (manager == null || go == null || !manager.mOwners.TryGetValue(go, out pool))
		{
			return false;
		}
		if (pool.Free.Contains(go))
		{
			return true;
		}

		GetEventHandler(go).OnReleaseObject();
		go.SetActive(false);
		go.transform.parent = manager.transform;
		pool.Free.Add(go);
		return true;
	}

	/// <summary>
	/// Hands out a copy of the named prefab at position and plays the sound set there.
	/// </summary>
	public static void Spawn(string prefabName, Vector3 position, bool onlyPooled, string soundSet)
	{
		GetObject(prefabName, onlyPooled, position);
		FApp.SoundManager.PlaySoundSetAtPoint(soundSet, position);
	}

	/// <summary>
	/// Adds a prefab to the pool under the given name, with count copies created up front.
	/// </summary>
	public static void AddPrefab(string name, GameObject prefab, int count)
	{
		FApp.ObjectManager.Add(name, prefab, count);
	}

	/// <summary>
	/// The event handler of an object (added if it has none yet).
	/// </summary>
	public static FObjectManagerEventHandler GetEventHandler(GameObject go)
	{
		FObjectManagerEventHandler handler = go.GetComponent<FObjectManagerEventHandler>();
		if (handler == null)
		{
			handler = go.AddComponent<FObjectManagerEventHandler>();
		}
		return handler;
	}

	/// <summary>
	/// The prefab the pool holds under name, or null.  Works before the pool is created, from the "Prefabs/Pool" prefab's list.
	/// </summary>
	public static GameObject GetPrefab(string name)
	{
		FObjectManager manager = FApp.ObjectManager;
		if (manager == null)
		{
			GameObject asset = Resources.Load("Prefabs/Pool") as GameObject;
			if (asset == null)
			{
				return null;
			}
			manager = asset.GetComponent<FObjectManager>();
		}

		Pool pool;
		if (manager.mPools.TryGetValue(name, out pool))
		{
			return pool.Prefab;
		}
		for (int i = 0; i < manager.Prefabs.Count; i++)
		{
			if (manager.Prefabs[i].Name == name)
			{
				return manager.Prefabs[i].Prefab;
			}
		}
		return null;
	}

	protected static GameObject HandOut(string prefabName, bool onlyPooled, Vector3? position)
	{
		FObjectManager manager = FApp.ObjectManager;
		Pool pool = null;
		if (manager == null || prefabName == null || !manager.mPools.TryGetValue(prefabName, out pool))
		{
			Debug.LogError("FObjectManager: no pooled object named '" + prefabName + "'");
			return null;
		}

		// Copies destroyed since they were given back are gone for good.
		while (pool.Free.Count > 0 && pool.Free[pool.Free.Count - 1] == null)
		{
			pool.Free.RemoveAt(pool.Free.Count - 1);
		}
		if (pool.Free.Count == 0)
		{
			if (onlyPooled)
			{
				return null;
			}
			manager.CreateCopy(pool);
		}

		GameObject copy = pool.Free[pool.Free.Count - 1];
		pool.Free.RemoveAt(pool.Free.Count - 1);
		copy.name = pool.Name;
		if (position.HasValue)
		{
			copy.transform.position = position.Value;
		}
		copy.SetActive(true);
		GetEventHandler(copy).OnGetObject();
		return copy;
	}

	protected void Add(string name, GameObject prefab, int count)
	{
		Pool pool;
		if (!mPools.TryGetValue(name, out pool))
		{
			pool = new Pool();
			pool.Name = name;
			pool.Prefab = prefab;
			mPools.Add(name, pool);
		}
		for (int i = 0; i < count; i++)
		{
			CreateCopy(pool);
		}
	}

	protected void CreateCopy(Pool pool)
	{
		GameObject copy = Instantiate(pool.Prefab) as GameObject;
		copy.name = pool.Name;
		GetEventHandler(copy);
		copy.SetActive(false);
		copy.transform.parent = transform;
		mOwners.Add(copy, pool);
		pool.Free.Add(copy);
	}
}

/*
 * Holds per-floor data plus a history of placed rooms. TrackRoom appends a room ID to mRoomIDs and
 * a snapshot of the active tag IDs to mRoomTagIDs at the same index. The count methods query
 * either all of that history or only its newest entries. ReplaceObject swaps children of
 * FloorObject for pooled objects, and GetNukeables filters children by their x distance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FFloor
{
	public string Name;
	public GameObject FloorObject;
	public GameObject DeactivateFloor;
	public GameObject ActivateFloor;
	public float Elevation;
	public Vector3 DefaultRunDirection = new Vector3( 1, 0, 0 );
	public float HealthRestore = 1f;
	public bool Fireballs;

	public int ID { get { return mID; } set { mID = value; } }
	public int CoinCount { get { return mCoinCount; } set { mCoinCount = value; } }
	public int RoomCount { get { return mRoomIDs.Count; } }

	protected int mID = -1;
	protected int mCoinCount = 0;

	protected List< int > mRoomIDs = new List< int >();
	protected List< HashSet< int > > mRoomTagIDs = new List< HashSet< int > >();

	public void ReverseRooms()
	{
		// Both lists are reversed together, so each tag set stays at the same index as its room
		// ID.
		mRoomIDs.Reverse();
		mRoomTagIDs.Reverse();
	}

	public int CountCoins()
	{
		if ( FloorObject == null )
			return 0;

		return FloorObject.GetComponentsInChildren< FCollectableCoin >().Length;
	}

	public void ReplaceObject( string oldType, string newName, float yOffset, float percentage = 1f )
	{
		List< GameObject > oldObjects = new List< GameObject >();
		FUtil.FindChildrenRecursive( FloorObject, oldType, oldObjects );
		for ( int i = 0; i < oldObjects.Count; i++ )
		{
			// this has to be the first instance every time,
			// so that if we want to replace only SOME, we don't
			// get any handler bugs
			if ( i > 0 && percentage < 1f )
			{
				// Each instance after the first is skipped with chance 1 - percentage: with
				// percentage 0.25, a roll of 0.6 skips it and a roll of 0.1 replaces it.
				float roll = FApp.Random.RangeFloat( 0, 1 );
				if ( roll > percentage )
				{
					continue;
				}
			}

			// don't have to instantiate, use pooling!  that's why it exists!
			GameObject newObject = FObjectManager.GetObject( newName );
			// An empty pool ends the whole pass, leaving this and all later old objects in place
			// while earlier ones stay replaced.
			if ( newObject == null )
				return;

			// calculate the new position
			Vector3 newPosition = oldObjects[ i ].transform.position;
			newPosition.y += yOffset;

			// call clean-up handler on the old object
			FGameplayEventHandler handler = oldObjects[ i ].GetComponent< FGameplayEventHandler >();
			if ( handler != null )
			{
				handler.OnReplace( oldObjects[ i ] );
			}

			// destroy the old object
			// don't have to destroy, release to pool!
			if ( ! FObjectManager.ReleaseObject( oldObjects[ i ] ) )
			{
				GameObject.Destroy( oldObjects[ i ] );
			}

			// move the new object into place
			newObject.transform.position = newPosition;
			newObject.transform.parent = FloorObject.transform;
		}
	}

	public void TrackRoom( int roomID )
	{
		mRoomIDs.Add( roomID );

		HashSet< int > tagIDs = new HashSet< int >();
		foreach ( KeyValuePair< int, int > kvp in FApp.FloorDescriptionManager.ActiveTags )
		{
			// Only the keys are copied, so the snapshot records which tags were active, not their
			// reference counts.
			tagIDs.Add( kvp.Key );
		}
		mRoomTagIDs.Add( tagIDs );
	}

	public int CountOfRoomIDInPrevious( int roomID, int roomsPreviousCount )
	{
		int count = 0;
		int lastIndex = mRoomIDs.Count - 1;
		// Only the newest roomsPreviousCount entries are scanned: with rooms [3, 5, 3, 7], roomID
		// 3 and a window of 3, indices 3 down to 1 are checked and the result is 1. A window of 0
		// or an empty history returns 0.
		int startIndex = lastIndex - roomsPreviousCount + 1;
		if ( startIndex < 0 )
			startIndex = 0;
		for ( int i = lastIndex; i >= startIndex; i-- )
		{
			if ( mRoomIDs[ i ] == roomID )
				count++;
		}
		return count;
	}

	public int CountOfTagIDInPrevious( int tagID, int roomsPreviousCount )
	{
		int count = 0;
		int lastIndex = mRoomTagIDs.Count - 1;
		int startIndex = lastIndex - roomsPreviousCount + 1;
		if ( startIndex < 0 )
			startIndex = 0;
		for ( int i = lastIndex; i >= startIndex; i-- )
		{
			if ( mRoomTagIDs[ i ].Contains( tagID ) )
			{
				count++;
			}
		}

		return count;
	}

	public int CountOfRoomID( int roomID )
	{
		int count = 0;
		foreach ( int id in mRoomIDs )
		{
			if ( id == roomID )
				count++;
		}
		return count;
	}

	public int CountOfTagID( int tagID )
	{
		int count = 0;
		foreach ( HashSet< int > ids in mRoomTagIDs )
		{
			if ( ids.Contains( tagID ) )
				count++;
		}
		return count;
	}

	public void GenerateName()
	{
		// ID 0 yields "Floor 1", or "Floor 1: <desc>" when the description manager returns a
		// non-empty name.
		Name = "Floor " + ( ID + 1 );
		string desc = FApp.FloorDescriptionManager.GenerateName();
		if ( desc != null && desc.Length > 0 )
		{
			Name = Name + ": " + desc;
		}
	}

	public List< GameObject > GetNukeables( Vector3 position, Vector3 forward, float forwardLimit, float rearLimit )
	{
		List< GameObject > results = new List< GameObject >();
		FUtil.FindChildrenRecursive( FloorObject, "TypeNukeable", results );
		for ( int i = 0; i < results.Count; i++ )
		{
			// Only the x offset counts: an object whose offset sign differs from forward.x is
			// behind and must lie within rearLimit, otherwise within forwardLimit. With position.x
			// 10, forward.x 1 and rearLimit 5, an object at x 4 (d = -6) is removed.
			float d = results[ i ].transform.position.x - position.x;
			if ( Mathf.Sign( d ) != Mathf.Sign( forward.x ) )
			{
				if ( rearLimit < Mathf.Abs( d ) )
				{
					results.RemoveAt( i );
					--i;
				}
				else
				{
					continue;
				}
			}
			else if ( forwardLimit < Mathf.Abs( d ) )
			{
				results.RemoveAt( i );
				--i;
			}
			else
			{
				continue;
			}
		}
		return results;
	}
}

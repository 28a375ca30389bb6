/*
 * Loads floor descriptions and floor name sets from XML text assets in Resources into dictionaries
 * keyed by their Name attribute, and hands out dense integer IDs for tag and room names.
 * ActiveTags reference-counts the tags currently in effect, which FFloor snapshots per room. The
 * LoadRooms coroutine loads the scene for each name in RoomIDs that is not already present, one
 * additive load at a time. PostLoadRooms then deactivates each room root and keeps it across scene
 * loads. Floor names come from the highest-priority name sets collected through
 * AddPossibleNameSet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

public class FFloorDescriptionManager
{
	public Dictionary< string, FFloorDescription > FloorDescriptions = new Dictionary< string, FFloorDescription >();
	public Dictionary< string, int > TagIDs = new Dictionary< string, int >();
	public Dictionary< int, int > ActiveTags = new Dictionary< int, int >();
	public Dictionary< string, int > RoomIDs = new Dictionary< string, int >();
	public Dictionary< string, FFloorNameSet > NameSets = new Dictionary< string, FFloorNameSet >();
	protected HashSet< FFloorNameSet > mPossibleNameSets = new HashSet< FFloorNameSet >();
	protected FRoomComposite mRoomComposite = null;

	public bool Loaded { get; set; }
	public bool RoomsLoaded { get; set; }

	public bool LoadNameSets( string filename )
	{
		XmlDocument xmlDoc = new XmlDocument();
		bool result = false;
		try
		{
			// A missing asset or malformed XML throws before result is set, so the catch logs it
			// and the method returns false.
			TextAsset text = ( TextAsset ) Resources.Load( filename, typeof( TextAsset ) );
			xmlDoc.LoadXml( text.text );
			XmlElement xmlRoot = xmlDoc.DocumentElement;
			if ( xmlRoot == null )
			{
				Debug.LogError( "Failed to load/parse floor names file" );
			}
			else
			{
				result = true;
				foreach ( XmlNode child in xmlRoot.ChildNodes )
				{
					// ignore comments
					if ( child.NodeType != XmlNodeType.Element )
					{
						continue;
					}
					FFloorNameSet nameSet = new FFloorNameSet();
					if ( nameSet.LoadXml( child as XmlElement ) )
					{
						// A duplicate name is logged and the first set is kept without failing the
						// load; only a set that fails to load makes the result false.
						if ( NameSets.ContainsKey( nameSet.Name ) )
						{
							Debug.LogError( "Duplicate floor NameSet name: " + nameSet.Name );
						}
						else
						{
							NameSets.Add( nameSet.Name, nameSet );
						}
					}
					else
					{
						result = false;
					}
				}
			}
		}
		catch ( System.Exception e )
		{
			Debug.LogError( "Failed to load/parse floor names file: " + e );
		}
		return result;
	}

	public bool LoadFromXmlFile( string filename )
	{
		float start = Time.realtimeSinceStartup;

		// load the name sets first
		LoadNameSets( "FloorNames" );

		XmlDocument xmlDoc = new XmlDocument();
		bool result = false;
		try
		{
			TextAsset text = ( TextAsset ) Resources.Load( filename, typeof( TextAsset ) );
			xmlDoc.LoadXml( text.text );
			XmlElement xmlRoot = xmlDoc.DocumentElement;
			if ( xmlRoot == null )
			{
				Debug.LogError( "Failed to load/parse floor description file" );
			}
			else
			{
				result = LoadXml( xmlRoot );
			}
		}
		catch ( System.Exception e )
		{
			Debug.LogError( "Failed to load/parse floor description file: " + e );
		}
		// Loaded is set even when parsing failed, so it marks that an attempt was made, not that
		// descriptions exist.
		Loaded = true;

		float elapsed = Time.realtimeSinceStartup - start;
		// Seconds are converted to milliseconds: 0.012 becomes 12ms.
		Debug.Log( "Floors.xml parse in " + ( elapsed * 1000f ) + "ms" );

		return result;
	}

	public bool LoadXml( XmlElement root )
	{
		bool result = true;
		foreach ( XmlNode child in root.ChildNodes )
		{
			// ignore comments
			if ( child.NodeType != XmlNodeType.Element )
			{
				continue;
			}
			FFloorDescription floorDescription = new FFloorDescription();
			if ( floorDescription.LoadXml( child as XmlElement ) )
			{
				if ( FloorDescriptions.ContainsKey( floorDescription.Name ) )
				{
					Debug.LogError( "Duplicate floor description name: " + floorDescription.Name );
				}
				else
				{
					FloorDescriptions.Add( floorDescription.Name, floorDescription );
				}
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	public FFloorDescription GetFloorDescription( string name )
	{
		FFloorDescription result = null;
		if ( FloorDescriptions.TryGetValue( name, out result ) )
		{
			return result;
		}
		return null;
	}

	public int GetTagID( string name )
	{
		if ( name == null )
		{
			return -1;
		}
		if ( name.Length == 0 )
		{
			return -1;
		}
		int result = -1;
		if ( TagIDs.TryGetValue( name, out result ) )
		{
			return result;
		}
		return -1;
	}

	public int GetOrCreateTagID( string name )
	{
		if ( name == null )
		{
			return -1;
		}
		if ( name.Length == 0 )
		{
			return -1;
		}
		int result = -1;
		if ( TagIDs.TryGetValue( name, out result ) )
		{
			return result;
		}
		// A new ID is the dictionary count at insertion, and nothing here removes entries, so the
		// first new name gets 0, the next gets 1, and so on; null and empty names get -1.
		int id = TagIDs.Count;
		TagIDs.Add( name, id );
		return id;
	}

	public int GetOrCreateRoomID( string name )
	{
		if ( name == null )
		{
			return -1;
		}
		if ( name.Length == 0 )
		{
			return -1;
		}
		int result = -1;
		if ( RoomIDs.TryGetValue( name, out result ) )
		{
			return result;
		}
		int id = RoomIDs.Count;
		RoomIDs.Add( name, id );
		return id;
	}

	public void ActiveTagAddRef( int tagID )
	{
		int count = 0;
		// TryGetValue leaves count at 0 for an absent tag, so the first reference stores 1.
		ActiveTags.TryGetValue( tagID, out count );
		ActiveTags[ tagID ] = count + 1;
	}

	public void ActiveTagRemoveRef( int tagID )
	{
		int count = 0;
		if ( ! ActiveTags.TryGetValue( tagID, out count ) )
		{
			Debug.LogError( "overreleased a floor description tag: " + DebugSlowGetNameForTagID( tagID ) );
			return;
		}
		count--;
		// A tag whose count reaches 0 is removed, so ActiveTags holds only tags still referenced:
		// a count of 2 becomes 1 and stays, while a count of 1 is removed.
		if ( count <= 0 )
		{
			if ( count < 0 )
			{
				Debug.LogError( "overreleased a floor description tag with busted dictionary too: " + DebugSlowGetNameForTagID( tagID ) );
			}
			ActiveTags.Remove( tagID );
		}
		else
		{
			ActiveTags[ tagID ] = count;
		}
	}

	public string DebugSlowGetNameForTagID( int tagID )
	{
		foreach ( KeyValuePair< string, int > kvp in TagIDs )
		{
			if ( kvp.Value == tagID )
			{
				return kvp.Key;
			}
		}
		return null;
	}

	public IEnumerator LoadRooms()
	{
		float start = Time.realtimeSinceStartup;

		// load composite
		Debug.Log( "LoadRooms -- load composite" );
		AsyncOperation compositeAsync = Application.LoadLevelAdditiveAsync( "RoomCompositeScene" );
		// The coroutine resumes after the composite scene finishes loading, plus one more frame,
		// before it searches for RoomContainer.
		yield return compositeAsync;
		yield return null;
		GameObject roomContainer = GameObject.Find( "RoomContainer" );
		if ( roomContainer != null )
		{
			// don't destroy it!
			GameObject.DontDestroyOnLoad( roomContainer );
			mRoomComposite = roomContainer.GetComponent< FRoomComposite >();
		}

		foreach ( KeyValuePair< string, int > roomEntry in RoomIDs )
		{
			string sceneName = roomEntry.Key;
			// A room's scene name doubles as the name of its root object, so a room already in the
			// composite or already active in the hierarchy skips its scene load; each remaining
			// load is awaited before the next starts.
			if ( mRoomComposite != null && mRoomComposite.FindRoom( sceneName ) != null )
			{
				continue;
			}
			GameObject root = GameObject.Find( sceneName );
			if ( root != null )
			{
				continue;
			}
			AsyncOperation async = Application.LoadLevelAdditiveAsync( sceneName );
			yield return async;
		}

		float elapsed = Time.realtimeSinceStartup - start;
		Debug.Log( "LoadRooms: " + elapsed.ToString() + " sec" );
	}

	public void PostLoadRooms()
	{
		foreach ( KeyValuePair< string, FFloorDescription > floorEntry in FloorDescriptions )
		{
			FFloorDescription floorDesc = floorEntry.Value;
			floorDesc.PostLoadRooms();
		}

		// turn off all rooms, so we can unroll them
		// only the objects are turned off, the rest remain in memory
		foreach ( KeyValuePair< string, int > roomEntry in RoomIDs )
		{
			string sceneName = roomEntry.Key;
			GameObject root = GetRoomObject( sceneName );
			if ( root == null )
			{
				Debug.LogError( "Missing root object for '" + sceneName + "'" );
				continue;
			}
			root.SetActive( false );
			GameObject.DontDestroyOnLoad( root );
		}

		RoomsLoaded = true;
	}

	public GameObject GetRoomObject( string roomName )
	{
		if ( mRoomComposite != null )
		{
			GameObject room = mRoomComposite.FindRoom( roomName );
			if ( room != null )
			{
				return room;
			}
		}
		// GameObject.Find returns only active objects, so a standalone room root deactivated by
		// PostLoadRooms is no longer found here.
		return GameObject.Find( roomName );
	}

	public FFloorNameSet GetNameSet( string name )
	{
		FFloorNameSet result = null;
		NameSets.TryGetValue( name, out result );
		return result;
	}

	public void AddPossibleNameSet( FFloorNameSet nameSet )
	{
		mPossibleNameSets.Add( nameSet );
	}

	public string GenerateName()
	{
		if ( mPossibleNameSets.Count <= 0 )
		{
			return null;
		}
		List< FFloorNameSet > possibles = new List< FFloorNameSet >();
		foreach ( FFloorNameSet nameSet in mPossibleNameSets )
		{
			// Keeps only the sets sharing the highest Priority seen so far: priorities 1, 3, 3
			// leave the two sets of priority 3.
			if ( possibles.Count > 0 )
			{
				if ( possibles[ 0 ].Priority > nameSet.Priority )
				{
					// ignore the lower priority
					continue;
				}
				else if ( nameSet.Priority > possibles[ 0 ].Priority )
				{
					// ignore the previous higher priority
					possibles.Clear();
				}
			}
			possibles.Add( nameSet );
		}
		int selectedNameSetIndex = FApp.Random.RangeInt( 0, possibles.Count - 1 );
		string result = possibles[ selectedNameSetIndex ].SelectName();
		// The collected sets are consumed, so the next call returns null until AddPossibleNameSet
		// is called again.
		mPossibleNameSets.Clear();
		return result;
	}
}

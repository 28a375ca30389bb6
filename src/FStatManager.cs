/*
 * Loads stat definitions from an XML text resource. It builds an FStatCounterInt or
 * FStatCounterFloat for each element according to its Type attribute, keys each by name in mStats,
 * and groups each by action in an array with one list per StatAction value. Event and StringEvent
 * forward a game event only to the stats in that action's list, and each stat then filters by its
 * state and object. LoadXml must run first, because mStats is created there and the other methods
 * use it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class FStatManager
{
	// Class vars
	#region Vars

	// A key-value map of the statistics a user needs to complete to successfully complete a quest.
	protected Dictionary<string, FStat>		mStats;
	/// <summary>
	/// Kept so ClearAll can reload the same resource.
	/// </summary>
	protected string						mFilename;

	/// <summary>
	/// Advanced only by AddStat, so stats that fail to load or are duplicates do not use up an ID.
	/// </summary>
	protected int							mNextID;

	protected FStatCounterFloat				mLifetimeGameTimeStat;
	
	// Super internal optimization.
	protected List<FStat>[ ]				mStatsByAction = new List<FStat> [ Enum.GetNames( typeof( FStat.StatAction ) ).Length ];

	#endregion

	public FStatManager()
	{
	}

	// Properties
	#region Properties

	public Dictionary<string, FStat> Stats
	{
		get { return mStats; }
	}

	#endregion

	static public FStatManager CreateFromXmlFile( string filename )
	{
		FStatManager statManager = new FStatManager();
		statManager.LoadXml( filename );
		return statManager;
	}

	public bool LoadXml( string filename )
	{
		mFilename = filename;
		
		// Derive the stats from the given XML resource.
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs or entities named in the file are not fetched.
		doc.XmlResolver = null;
		
		
		try
		{
			// The name is a Resources path without extension. A missing asset makes the text
			// access throw, which is logged below and returns false.
			TextAsset textAsset = (TextAsset)Resources.Load( filename, typeof( TextAsset ) );
			doc.LoadXml( textAsset.text );

			// Get the root node.
			XmlElement root = doc.DocumentElement;
			if( root == null )
			{
				Debug.LogError( "Failed to parse Stats file." );
			}
			else
			{
				return LoadXml( root );
			}
		}
		catch( Exception e )
		{
			Debug.LogError( "Failed during load of Stats file: " + e );
		}

		return false;
	}

	public bool LoadXml( XmlElement root )
	{
		// Create the map.
		mStats = new Dictionary<string, FStat>();
		// This resets names and IDs but does not clear mStatsByAction, which ClearAll empties
		// before it reloads.
		mNextID = 0;

		bool success = true;

		// Iterate all child nodes, i.e., the children of "Stats".
		foreach( XmlNode node in root.ChildNodes )
		{
			if( node.NodeType != XmlNodeType.Element )
			{
				// Broken node. Ignore.
				continue;
			}
			
			// A missing or unknown Type gives None, so the element is skipped without marking the
			// load as failed.
			FStat.StatType type = ParseStatType( (XmlElement)node );
			
			// We have the data to create the object now.
			FStat stat = null;
			
			switch( type )
			{
			case FStat.StatType.CounterInt:
			{
				stat = new FStatCounterInt();
			}
				break;
				
			case FStat.StatType.CounterFloat:
			{
				stat = new FStatCounterFloat();
			}
				break;
			}
			if( stat == null )
			{
				continue;
			}
			
			stat.ID = mNextID;
			
			// Load the rest of the stat data.
			if( stat.LoadXml( (XmlElement)node, string.Empty ) )
			{
				if( ! AddStat( stat ) )
				{
					// A duplicate name is logged in AddStat and skipped, and success stays true.
					continue;
				}
			}
			else
			{
				Debug.LogError( "Error loading stat name '" + stat.Name + "'." );
				// One bad stat marks the whole load as failed, but the remaining elements are
				// still loaded.
				success = false;
			}
		}
		
		// Store this so Update() is quick.
		mLifetimeGameTimeStat = GetStat( "LifetimeGameTime" ) as FStatCounterFloat;
		if (mLifetimeGameTimeStat == null) {
			Debug.LogError( "Could not find LifetimeGameTime stat!" );
		}

		return success;
	}

	public FStat LoadStat( XmlElement root, string nameOverride = "" )
	{
		// Works only after LoadXml has created the map.
		if( mStats == null )
		{
			// Stats can only be loaded from an existing container.
			return null;
		}
		
		FStat.StatType type = ParseStatType( root );
			
		// We have the data to create the object now.
		FStat stat = null;
		
		switch( type )
		{
		case FStat.StatType.CounterInt:
		{
			stat = new FStatCounterInt();
		}
			break;
			
		case FStat.StatType.CounterFloat:
		{
			stat = new FStatCounterFloat();
		}
			break;
		}
		if( stat == null )
		{
			return null;
		}
		
		stat.ID = mNextID;
		
		// Load the rest of the stat data.
		if( stat.LoadXml( root, nameOverride ) )
		{
			if( ! AddStat( stat ) )
			{
				return null;
			}
		}
		else
		{
			Debug.LogError( "Error loading stat name '" + stat.Name + "'." );
			return null;
		}

		return stat;
	}
	
	protected bool AddStat( FStat stat )
	{
	
		if( mStats.ContainsKey( stat.Name ) )
		{
			Debug.LogError( "Duplicate stat name '" + stat.Name + "'." );
			return false;
		}
	
		mStats.Add( stat.Name, stat );
		
		// The enum value indexes the array directly, which works because StatAction values run
		// from 0 with no gaps, matching the array length.
		int actionIndex = (int)stat.Action;
		if( mStatsByAction[actionIndex] == null ) {
			mStatsByAction[actionIndex] = new List<FStat>();
		}
		
		mStatsByAction[actionIndex].Add( stat );
		
		mNextID++;
		
		return true;
	}
	
	private FStat.StatType ParseStatType( XmlElement root )
	{
		String typeString = root.GetAttribute( "Type" );
		if( String.IsNullOrEmpty( typeString ) )
		{
			Debug.Log( "No type string present for stat at index=" + mNextID );
			return FStat.StatType.None;
		}
		
		if( Enum.IsDefined( typeof( FStat.StatType ), typeString ) )
		{
			return (FStat.StatType)Enum.Parse( typeof( FStat.StatType ), typeString );
		}
		
		Debug.Log( "Unknown type string '" + typeString + "' for stat at index=" + mNextID );
		return FStat.StatType.None;
	}

	// Clear all the stats and reload them.
	public void ClearAll()
	{
		Debug.Log( "Clearing Stats and reloading with '" + mFilename + ".xml'." );
		// Clears both the name map and the per-action lists, so reloading does not register stats
		// twice in an action list.
		mStats.Clear();
		for( int i = 0; i < mStatsByAction.Length; i++ ) {
			if( mStatsByAction[i] != null ) {
				mStatsByAction[i].Clear();
			}
		}

		LoadXml( mFilename );
	}

	// Retrieve a stat based upon its name.
	public FStat GetStat( string name )
	{
		FStat stat = null;
		if( mStats.TryGetValue( name, out stat ) )
		{
			return stat;
		}
		
		return null;
	}
	
	public FStat GetStat( int id )
	{	
		// A linear scan over all stats, returning the first with that ID.
		foreach (KeyValuePair<string, FStat> kvp in mStats)
		{
			if( kvp.Value.ID == id )
			{
				return kvp.Value;
			}
		}

		return null;
	}

	public void DumpDebugState()
	{
		string display;
		foreach (KeyValuePair<string, FStat> kvp in mStats)
		{
			display = string.Empty;
			kvp.Value.GetDebugState( ref display );
			Debug.Log( display );
		}
	}
	
	public void Event( GameObject o, FStat.StatAction action, int count = 1 )
	{	
		// The list is null when no loaded stat uses this action, so the event costs nothing.
		List<FStat> stats = mStatsByAction[(int)action];
		if( stats == null ) {
			return;
		}
		
		for( int i = 0; i < stats.Count; i++ ) {
			// Each stat checks its own state and object filter. The int overload is used when
			// count is left at its default of 1.
			stats[i].Apply( o, action, count );
		}
	}
	
	public void StringEvent( string s, FStat.StatAction action, int count = 1 )
	{	
		List<FStat> stats = mStatsByAction[(int)action];
		if( stats == null ) {
			return;
		}
		
		for( int i = 0; i < stats.Count; i++ ) {
			stats[i].StringApply( s, action, count );
		}
	}

	public void Event( GameObject o, FStat.StatAction action, float count )
	{	
		List<FStat> stats = mStatsByAction[(int)action];
		if( stats == null ) {
			return;
		}
		
		for( int i = 0; i < stats.Count; i++ ) {
			// FStatCounterInt overrides only the int Apply, so its float Apply falls back to the
			// base and returns false.
			stats[i].Apply( o, action, count );
		}
	}
	
	public void Save()
	{
		foreach (KeyValuePair<string, FStat> kvp in mStats) {
			kvp.Value.Save();
		}
	}
	
	public void Load()
	{
		foreach (KeyValuePair<string, FStat> kvp in mStats) {
			kvp.Value.Load();
		}
	}
	
	public int GetIntCounter( string name, int defaultValue = 0 ) {
		// Returns defaultValue both when the name is missing and when the stat is a float counter.
		FStatCounterInt stat = GetStat( name ) as FStatCounterInt;
		if( stat == null ) {
			return defaultValue;			
		}
		
		return stat.Count;
	}
	
	public void ResetFloorStats() {
		foreach( KeyValuePair< string, FStat > kvp in mStats ) {
			// Only Active stats are reset. Disabled, failed or completed ones keep their counts.
			if( kvp.Value.State == FStat.States.Active ) {
				kvp.Value.ResetSingleFloor();
			}
		}
	}
	
	public float GetLifetimeGameTime() {
		// This relies on LifetimeGameTime having loaded as a float counter. Otherwise the cached
		// stat is null, which LoadXml only logs.
		return mLifetimeGameTimeStat.Count;
	}
}

using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

/// <summary>
/// Defines a hierarchy of loot to choose from.  Note that re-usable pieces
/// of the hierarchy are stored easier via preconfigured pieces, but you also
/// just generally need to set a loot table by code.  In raw form, you can
/// manually specify all of the prefabs via code.  This allows the code to
/// generate a loot table instance and have it stored neatly for re-use.
/// </summary>
[Serializable]
public class FLootTable
{
	/// <summary>
	/// Name of this loot table.  Required for lazy creation / saving.
	/// </summary>
	public string Name;
	
	/// <summary>
	/// Root node
	/// </summary>
	public FLootNode Root = new FLootNodeAnd();
	
	//------------------------------------------------------------------------
	/// <summary>
	/// Evaluate the contained tree, generating the specifically chosen
	/// game objects to place here.
	/// </summary>
	/// <param name='resultPrefabs'>
	/// List that will be appended with prefabs representing what objects need
	/// to be placed.  Note that empty nodes are simply not represented in
	/// this list.
	/// </param>
	public void Evaluate (System.Collections.Generic.List<GameObject> resultPrefabs, FRandom random)
	{
		Root.Evaluate(resultPrefabs, random);
	}

	public bool LoadXml(XmlElement xmlRoot)
	{
		Name = xmlRoot.GetAttribute("Name");
		return Root.LoadXml(xmlRoot);
	}
}

/// <summary>
/// Contains the common elements for making loot replacements.  Used internally
/// by the loot table manager.
/// </summary>
public class FLootReplacement
{
	public GameObject OldPrefab;
	public GameObject NewPrefab;
	public float Chance = 1.0f;
	public int StopAfterFloorID = -1;

	/// <summary>
	/// Function to decide whether this replacement should be made or not,
	/// rolling against the chance that was specified.
	/// </summary>
	public bool ShouldReplace()
	{
		float roll = FApp.Random.RangeFloat(0.0f, 1.0f);
		if(roll <= Chance)
			return true;
		
		return false;	
	}
}

/// <summary>
/// Maintains a list of loot tables, a list of loot table replacements.
/// Loot table replacements are set up in game logic, not staticly in
/// the editor.  Consider this a key piece of the gameplay systems.
/// </summary>
public class FLootTableManager
{
	public Dictionary<string, FLootTable> LootTables = new Dictionary<string, FLootTable>();

	protected Dictionary<GameObject, List<FLootReplacement>> mLootReplacements = new Dictionary<GameObject, List<FLootReplacement>>();

	/// <summary>
	/// Create an instance from an XML file object
	/// </summary>
	public static FLootTableManager CreateFromXmlFile(string filename)
	{
		FLootTableManager manager = new FLootTableManager();
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		
		try
		{
			TextAsset textAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
			xml.LoadXml(textAsset.text);
			XmlElement root = xml.DocumentElement;
			if(root == null)
			{
				Debug.LogError("Failed to load/parse loot table file");
				return manager;
			}

			manager.LoadXml(root);
		}
		catch(Exception e)
		{
			Debug.LogError("Failed to load/parse loot table file: " + e);
		}
		
		return manager;
	}

	public bool LoadXml(XmlElement root)
	{
		bool success = true;
		foreach(XmlNode childNode in root.ChildNodes)
		{
			// Only look at top-level nodes
			if(childNode.NodeType != XmlNodeType.Element)
				continue;
			
			FLootTable lootTable = new FLootTable();
			if(lootTable.LoadXml((childNode as XmlElement)))
			{
				if(LootTables.ContainsKey(lootTable.Name))
				{
					Debug.LogError("Duplicate loot table name: " + lootTable.Name);
					continue;
				}
				
				LootTables.Add(lootTable.Name, lootTable);
			}
			else
			{
				success = false;
			}
		}
		
		return success;
	}

	/// <summary>
	/// Gets a loot table
	/// </summary>
	public FLootTable GetLootTable(string name)
	{
		if(name == null)
			return null;
		FLootTable lootTable = null;
		if(LootTables.TryGetValue(name, out lootTable))
			return lootTable;		
		return null;
	}

	/// <summary>
	/// Add a loot replacement for sneaky evil gameplay functions only.
	/// Actually, for anything fancy like this, the evil comment applies.
	/// The replacement stays until the stop floor is reached or the game ends.
	/// </summary>
	public void AddLootReplacement(GameObject oldPrefab, GameObject newPrefab,
	                               float chance = 1.0f, int stopAfterFloorID = -1)
	{
		FLootReplacement replacement = new FLootReplacement();
		replacement.OldPrefab = oldPrefab;
		replacement.NewPrefab = newPrefab;
		replacement.Chance = chance;
		replacement.StopAfterFloorID = stopAfterFloorID;
		
		List<FLootReplacement> replacements = null;
		if(!mLootReplacements.TryGetValue(oldPrefab, out replacements) || replacements == null)
		{
			replacements = new List<FLootReplacement>();
			mLootReplacements[oldPrefab] = replacements;
		}
		
		replacements.Add(replacement);
	}

	/// <summary>
	/// Get a current replacement for a specified node.  Evaluates the chance
	/// for each replacement, newest first, and returns the first that passes.
	/// </summary>
	public GameObject GetReplacement(GameObject prefab)
	{
		List<FLootReplacement> replacements = null;
		if(!mLootReplacements.TryGetValue(prefab, out replacements) ||
		   replacements == null)
		{
			return prefab;
		}
		
		// Iterate backwards so the newest replacements are tried first
		for(int i = replacements.Count-1; i >= 0; i--)
		{
			FLootReplacement replacement = replacements[i];
			if(replacement.ShouldReplace())
			{
				return replacement.NewPrefab;
			}
		}
		
		return prefab;
	}

	public void FloorChange(int newFloorID)
	{
		// Iterate through the replacements and remove anything that might expire
		// because of this new floor ID.
		foreach(KeyValuePair<GameObject, List<FLootReplacement>> pair in mLootReplacements)
		{
			List<FLootReplacement> replacements = pair.Value;
			if(replacements == null)
				continue;
			
			// Iterate backwards so we can remove nodes that should no longer exist
			for(int i = replacements.Count-1; i >= 0; i--)
			{
				if(replacements[i].StopAfterFloorID < 0)
					continue;
				
				if(newFloorID >= replacements[i].StopAfterFloorID)
				{
					replacements.RemoveAt(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Clear replacements
	/// </summary>
	public void GameOver()
	{
		mLootReplacements.Clear();
	}
}

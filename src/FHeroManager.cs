/*
 * Loads every hero definition from an XML text resource into a dictionary keyed by hero name.
 * Definitions can be looked up by name, visible name, prefab or sequential ID. IDs are handed out
 * in document order to accepted definitions only, so they run from 0 to NumberHeroes - 1 with no
 * gaps, and GetHeroByNextID and GetHeroByPrevID wrap around that range.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class FHeroManager
{
    public Dictionary<string, FHeroDefinition> Heroes = new Dictionary<string, FHeroDefinition>();
    
    public FHeroManager()
    {
    }
    
    public int NumberHeroes { 
        get {
            return Heroes.Count;
        }
    }
    
    public static FHeroManager CreateFromXmlFile(string filename)
    {
        FHeroManager heroManager = new FHeroManager();
        XmlDocument doc = new XmlDocument();
        // Any failure, including a missing resource (ta is then null), is caught and logged.
        // Callers always get a manager back, which may be empty or hold only the heroes read
        // before the error.
        try {
            TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
            doc.LoadXml(ta.text);
            
            XmlElement root = doc.DocumentElement;
            if (root == null) {
                Debug.LogError("Failed to load/parse Heroes.xml file A.");
            } else {
                heroManager.LoadXml(root);
            }
        } catch (Exception e) {
            Debug.LogError("Failed to load/parse Heroes.xml file B: " + e);
        }
        
        return heroManager;
    }
    
    public bool LoadXml(XmlElement root)
    {
        bool clean = true;
        
        int id = 0;
    	foreach (XmlNode child in root.ChildNodes) {
    		if (child.NodeType != XmlNodeType.Element) {
    			continue;
    		}
    		
    		FHeroDefinition def = new FHeroDefinition();
    		if (def.LoadXml(child as XmlElement)) {
    		    // A duplicate is logged and dropped without taking an ID and without clearing
    		    // clean, so later heroes keep contiguous IDs.
    		    if (Heroes.ContainsKey(def.Name)) {
    		        Debug.LogError("Duplicate Hero name: " + def.Name + " in Heroes.xml.");
    		        continue;
    		    }
    		    
    		    def.ID = id;
    		    ++id;
    	        Heroes.Add(def.Name, def);
    		} else {
    		    clean = false;
    		}
    	}
    	
    	return clean;
    }
    
    public FHeroDefinition GetHeroByName(string name)
    {
        FHeroDefinition result = null;
        // TryGetValue throws on a null name rather than returning null.
        if (Heroes.TryGetValue(name, out result)) {
            return result;
        }
        return null;
    }
    
    public FHeroDefinition GetHeroByVisibleName(string name)
    {
        // Linear scan in dictionary enumeration order; the first hero with a matching VisibleName
        // is returned. GetHeroByPrefab and GetHeroByID scan the same way.
        foreach (KeyValuePair<string, FHeroDefinition> kvp in Heroes) {
            if (kvp.Value.VisibleName == name) {
                return kvp.Value;
            }
        }
        return null;
    }
    
    public FHeroDefinition GetHeroByPrefab(string name)
    {
        foreach (KeyValuePair<string, FHeroDefinition> kvp in Heroes) {
            if (kvp.Value.Prefab == name) {
                return kvp.Value;
            }
        }
        return null;
    }
    
    public FHeroDefinition GetHeroByID(int id)
    {
        foreach (KeyValuePair<string, FHeroDefinition> kvp in Heroes) {
            if (kvp.Value.ID == id) {
                return kvp.Value;
            }
        }
        return null;
    }
    
    public FHeroDefinition GetHeroByNextID(int id)
    {
        int nextID = id + 1;
        // Wraps past the last ID: with 3 heroes, an id of 2 gives 0. With no heroes, nextID is 0
        // and GetHeroByID returns null.
        if (nextID >= NumberHeroes) {
            nextID = 0;
        }
        return GetHeroByID(nextID);
    }
    
    public FHeroDefinition GetHeroByPrevID(int id)
    {
        int prevID = id - 1;
        if (prevID < 0) {
            // With 3 heroes, an id of 0 wraps to 2. With none, prevID becomes -1 and the lookup
            // returns null.
            prevID = NumberHeroes - 1;
        }
        return GetHeroByID(prevID);
    }
}

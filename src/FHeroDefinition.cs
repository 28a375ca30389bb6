/*
 * Reads hero definitions from XML and switches between alternative child objects of a hero's
 * GameObject. Each Part element becomes an FPart holding the names of interchangeable children,
 * and a definition keeps its parts keyed by name. InitHeroInstance activates each part's first
 * listed child. SetHeroPart later activates one chosen child and deactivates the other listed
 * children it finds.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set and SetDefault activate at most one of the listed children and deactivate every other listed
/// child they find under the target.
/// </summary>
public class FPart
{
    public string Name;
    public List<string> ReplacementList = new List<string>();
    
    public FPart()
    {
    }
    
    public static FPart CreateFromXml(XmlElement root)
    {
        FPart part = new FPart();
        // Returns null whenever LoadXml fails, including when a part has fewer than two
        // replacements.
        if (!part.LoadXml(root)) {
            return null;
        }
        return part;
    }
    
    public bool LoadXml(XmlElement root)
    {
        Name = root.GetAttribute("Name");
        if (string.IsNullOrEmpty(Name)) {
            Debug.LogError("no Name specified for Part");
            return false;
        }
        
        foreach (XmlNode child in root.ChildNodes) {
            if (child.NodeType != XmlNodeType.Element) {
                continue;
            }
            
            XmlElement childElement = child as XmlElement;
            if (childElement == null) {
                continue;
            }
            
            if (childElement.Name == "Replacement") {
                // Replacements without a Name are logged and skipped, and they do not count toward
                // the two replacements required below.
                string name = childElement.GetAttribute("Name");
                if (string.IsNullOrEmpty(name)) {
                    Debug.LogError("no Name specified for replacement");
                    continue;
                }
                ReplacementList.Add(name);
            }
        }
        
        // only need to have more than one replacement to have anything to deal with
        if (ReplacementList.Count > 1) {
            return true;
        }
        return false;
    }
    
    public void Set(GameObject target, string choiceName)
    {
        foreach (string replacement in ReplacementList) {
            GameObject childObj = target.FindFirstRecursive(replacement);
            if (childObj == null) {
                continue;
            }
            // The comparison is exact and case-sensitive. If choiceName matches no entry, every
            // found child is deactivated, and children missing under target are skipped.
            if (string.Compare(choiceName, replacement) == 0) {
                childObj.SetActive(true);
            } else {
                childObj.SetActive(false);
            }
        }
    }
    
    public void SetDefault(GameObject target)
    {
        // The flag flips after the first entry whether or not its object was found, so if the
        // first child is missing, none of the listed children ends up active.
        bool first = false;
        foreach (string replacement in ReplacementList) {
            GameObject childObj = target.FindFirstRecursive(replacement);
            if (!first) {
                if (childObj != null) {
                    childObj.SetActive(true);
                }
                first = true;
            } else {
                if (childObj != null) {
                    childObj.SetActive(false);
                }
            }
        }
    }
}

[Serializable]public class FHeroDefinition
{
    protected int mID;
    protected string mName;
    protected string mVisibleName;
    protected string mBodyShot;
    protected string mPrefab;
    protected Dictionary<string, FPart> mParts = new Dictionary<string, FPart>();
    
    public FHeroDefinition()
    {
    }
    
    public int ID {
        get { return mID; }
        set { mID = value; }
    }
    
    public string Name {
        get { return mName; }
    }
    
    public string VisibleName {
        get { return mVisibleName; }
    }
    
    public string BodyShot {
        get { return mBodyShot; }
    }
    
    public string Prefab {
        get { return mPrefab; }
    }
    
    public bool LoadXml( XmlElement root )
    {
        // GetAttribute yields an empty string for a missing attribute, so absent values load as
        // empty strings rather than null.
        mName = root.GetAttribute( "name" );
        mVisibleName = root.GetAttribute( "visibleName" );
        mBodyShot = root.GetAttribute( "bodyShot" );
        mPrefab = root.GetAttribute( "prefab" );
        
    	foreach (XmlNode child in root.ChildNodes) {
    		 if (child.NodeType != XmlNodeType.Element) {
    			continue;
    		}
    
    		XmlElement childElement = child as XmlElement;
    		if (childElement == null) {
    			continue;
    		}
    		
    		if (childElement.Name == "Part") {
    			FPart part = FPart.CreateFromXml(childElement);
    			if (part == null) {
    				continue;
    			}
    			
    			// Indexer assignment means a later Part with the same Name replaces the earlier
    			// one instead of throwing.
    			mParts[part.Name] = part;
    		}
        }
        
        // Parts that fail to load are skipped rather than failing the definition, so this method
        // returns true in every case.
        return true;
    }
    
    public void InitHeroInstance(FHero hero)
    {
        hero.HDID = ID;
        
        foreach (KeyValuePair<string, FPart> kvp in mParts) {
            kvp.Value.SetDefault(hero.gameObject);
        }
    }
    
    public void SetHeroPart(FHero hero, string partName, string replacementName)
    {
        FPart part;
        // An unknown part name leaves part null, and the call then does nothing.
        mParts.TryGetValue(partName, out part);
        if (part == null) {
            return;
        }
        
        part.Set(hero.gameObject, replacementName);
    }
}

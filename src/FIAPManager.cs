/*
 * Loads in-app purchase pack definitions from a Resources text asset into a name-keyed table and a
 * store-ID table, then answers lookups and purchase requests against them. CreateFromXmlFile runs
 * LoadXml, which parses the asset and builds each pack from one child element. The other methods
 * read the tables that loading produced, so LoadXml must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// This class deals with in-app purchase packs defined in an xml file.

public class FIAPManager
{
    /// <summary>
    /// Packs keyed by their Name, rebuilt by each LoadXml(XmlElement) call.
    /// </summary>
    protected Dictionary<string, FIAPPack> mPacks;
    /// <summary>
    /// Packs keyed by StoreID, holding only packs whose StoreID is non-empty.
    /// </summary>
    protected Dictionary<string, FIAPPack> mStoreIDMap = new Dictionary<string, FIAPPack>();
    /// <summary>
    /// ID given to the next pack that loads successfully.
    /// </summary>
    protected int mNextID;

    public Dictionary<string, FIAPPack> Packs { get { return mPacks; } }
    public Dictionary<string, FIAPPack> StoreIDMap { get { return mStoreIDMap; } }

	public static FIAPManager CreateFromXmlFile(string filename)
	{
		FIAPManager manager = new FIAPManager();
		manager.LoadXml(filename);
		return manager;
	}

    /// <summary>
    /// With XmlResolver set to null, no external resources referenced by the document are fetched.
    /// A missing asset or malformed XML throws inside the try and is logged, returning false; a
    /// parsed document with no root also returns false.
    /// </summary>
    public bool LoadXml(string filename)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            TextAsset contentsAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
            xmlDoc.LoadXml(contentsAsset.text);
            XmlElement xmlRoot = xmlDoc.DocumentElement;

            if (xmlRoot == null)
            {
                Debug.LogError("Failed to parse IAP Packs file.");
            }
            else
            {
                return LoadXml(xmlRoot);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed during load of IAP Packs file: " + e);
        }
        return false;
    }

    /// <summary>
    /// Each element child becomes a pack, and non-element nodes such as comments are skipped. IDs
    /// advance only on success, so with three elements where the second fails, the first gets 0 and
    /// the third 1. A failed pack is logged and makes the result false, but the rest still load.
    /// </summary>
    public bool LoadXml(XmlElement root)
    {
        mPacks = new Dictionary<string, FIAPPack>();
        mNextID = 0;
        bool retval = true;
        foreach (XmlNode aNode in root.ChildNodes)
        {
            if (aNode.NodeType != XmlNodeType.Element)
                continue;

            FIAPPack pack = new FIAPPack();
            if (pack == null)
                continue;

            pack.ID = mNextID;
            bool packOK = pack.LoadXml(aNode as XmlElement);
            if (packOK)
            {
                if (mPacks.ContainsKey(pack.Name))
                    Debug.LogError("Duplicate IAPPack name: " + pack.Name);
                mPacks.Add(pack.Name, pack);
                if (!string.IsNullOrEmpty(pack.StoreID))
                    mStoreIDMap.Add(pack.StoreID, pack);
                mNextID++;
            }
            else
            {
                Debug.LogError("Error loading IAPPack name '" + pack.Name + "'.");
                retval = false;
            }
        }
        return retval;
    }

    public FIAPPack GetPack(string name)
    {
        FIAPPack retval = null;
        if (mPacks.TryGetValue(name, out retval))
            return retval;
        return null;
    }

    /// <summary>
    /// Linear scan over all packs, returning the first with that ID or null.
    /// </summary>
    public FIAPPack GetPack(int id)
    {
        foreach (KeyValuePair<string, FIAPPack> p in mPacks)
        {
            if (p.Value.ID == id)
                return p.Value;
        }
        return null;
    }

    public FIAPPack GetPackByStoreID(string storeID)
    {
        FIAPPack retval = null;
        if (mStoreIDMap.TryGetValue(storeID, out retval))
            return retval;
        return null;
    }

    /// <summary>
    /// False for an unknown name; otherwise the result of the pack's own Buy.
    /// </summary>
    public bool BuyPack(string name)
    {
        FIAPPack pack = GetPack(name);
        if (pack == null)
            return false;
        bool retval = pack.Buy();
        return retval;
    }

    /// <summary>
    /// Fills each pack's external price from its Cost and marks it loaded; for example, a cost of 2
    /// becomes "$2".
    /// </summary>
    public void FakeExternalPrices()
    {
        foreach (KeyValuePair<string,FIAPPack> pair in mPacks)
        {
            pair.Value.ExternalCostString = "$" + pair.Value.Cost;
            pair.Value.ExternalCostLoaded = true;
        }
    }

    public string GetStoreIDForPack(string packName)
    {
        FIAPPack pack = GetPack(packName);
        if (pack == null)
            return null;
        return pack.StoreID;
    }

    /// <summary>
    /// Picks the pack of the given item type with the fewest items that still holds at least count,
    /// by default among money-priced packs only. Example: packs of 100, 500 and 1000 with a count
    /// of 300 give the 500 pack. With equal counts, the one enumerated later wins; the result is
    /// null when none qualifies.
    /// </summary>
    public FIAPPack GetSmallestPackWithAtLeast(FIAPPack.Items itemType, int count, bool moneyOnly = true)
    {
        FIAPPack winner = null;
        foreach (KeyValuePair<string, FIAPPack> pair in mPacks)
        {
            FIAPPack pack = pair.Value;
            if (pack.Item != itemType)
                continue;
            if (moneyOnly)
            {
                if (pack.Currency != FPlayerData.Currency.Money)
                    continue;
            }
            if (pack.ItemCount < count)
                continue;
            if (winner != null)
            {
                if (winner.ItemCount < pack.ItemCount)
                    continue;
            }
            winner = pack;
        }
        return winner;
    }
}

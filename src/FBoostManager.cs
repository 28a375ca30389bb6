/*
 * Loads boost definitions from an XML resource and answers lookups and random picks over them.
 * CreateFromXmlFile reads the text asset and passes its root to LoadXml, which fills a name
 * dictionary and an ordered list side by side. GetValidBoosts and PickRewardBoost then filter that
 * list by floor and by the per-player award counters kept in FApp.CurrentPlayerData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class FBoostManager
{
	protected Dictionary<string, FBoost> mBoosts;
	protected List<FBoost> mBoostList;

	public FBoostManager()
	{
	}

	/// <summary>
	/// Any exception while loading is caught and logged, and the manager is still returned,
	/// possibly with no boosts loaded.
	/// </summary>
	public static FBoostManager CreateFromXmlFile(string filename)
	{
		FBoostManager manager = new FBoostManager();
		XmlDocument xmlDoc = new XmlDocument();
		try
		{
			TextAsset xmlAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
			xmlDoc.LoadXml(xmlAsset.text);
			XmlElement eltRoot = xmlDoc.DocumentElement;
			if (eltRoot == null)
			{
				Debug.LogError("Failed to parse Boosts file.");
			}
			else
			{
				manager.LoadXml(eltRoot);
			}
		}
		catch
		{
			Debug.LogError("Failed during load of Boosts file.");
		}
		return manager;
	}

	/// <summary>
	/// IDs go only to accepted boosts, in document order, so each boost's ID equals its list index.
	/// A duplicate name is logged and skipped; it uses no ID and does not mark the load as failed.
	/// </summary>
	public bool LoadXml(XmlElement root)
	{
		mBoosts = new Dictionary<string, FBoost>();
		mBoostList = new List<FBoost>();
		int idx = 0;
		bool allGood = true;
		foreach (XmlNode xmlNode in root.ChildNodes)
		{
			if (xmlNode.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			FBoost boost = new FBoost();
			if (boost.LoadXml(xmlNode as XmlElement))
			{
				if (mBoosts.ContainsKey(boost.Name))
				{
					Debug.LogError("Duplicate Boost name: " + boost.Name);
					continue;
				}
				boost.ID = idx++;

				mBoosts.Add(boost.Name, boost);
				mBoostList.Add(boost);
			}
			else
			{
				allGood = false;
			}
		}
		return allGood;
	}

	public FBoost GetBoost(string name)
	{
		FBoost boost = null;
		if (mBoosts.TryGetValue(name, out boost))
		{
			return boost;
		}
		return null;
	}

	/// <summary>
	/// Linear scan by ID; returns null when no boost has that ID.
	/// </summary>
	public FBoost GetBoost(int id)
	{
		for(int i = 0; i < mBoostList.Count; ++i)
		{
			if(mBoostList[i].ID == id)
			{
				return mBoostList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Appends IDs to the caller's list without clearing it. A boost whose RealBoostName is
	/// BoostRetaliate, BoostNuke or BoostCard is left out once the matching player counter reaches
	/// its AwardMax; for example, AwardMax 2 with NumberNukeAwards 2 skips it. With randomOrder,
	/// each ID after the first is inserted at a position from FApp.Random.RangeInt(0, list.Count).
	/// </summary>
	public void GetValidBoosts(int floorID, List<int> list, bool randomOrder)
	{
		for(int i = 0; i < mBoostList.Count; ++i)
		{
			if(mBoostList[i].MinimumFloor <= floorID)
			{
				if(mBoostList[i].HasRealBoost)
				{
					if(mBoostList[i].RealBoostName == "BoostRetaliate")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberRetaliateAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostNuke")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberNukeAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostCard")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberCardAwards)
						{
							continue;
						}
					}
				}
				if (randomOrder && list.Count > 0)
				{
					int idx = FApp.Random.RangeInt(0, list.Count);
					list.Insert(idx, mBoostList[i].ID);
				}
				else
				{
					list.Add(mBoostList[i].ID);
				}
			}
		}
	}

	/// <summary>
	/// Weighted pick in two passes that must share the same filter. The first pass sums the weights
	/// of eligible boosts, and the second walks their running total until it exceeds the random
	/// value. With weights 3 and 1, values below 3 pick the first boost and 3 picks the second. A
	/// total weight of zero or less returns null.
	/// </summary>
	public FBoost PickRewardBoost(int floorID)
	{
		int count = 0;
		for(int i = 0; i < mBoostList.Count; ++i)
		{
			if(mBoostList[i].MinimumFloor <= floorID)
			{
				if(mBoostList[i].HasRealBoost)
				{
					if(mBoostList[i].RealBoostName == "BoostRetaliate")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberRetaliateAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostNuke")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberNukeAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostCard")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberCardAwards)
						{
							continue;
						}
					}
				}
				count = count + mBoostList[i].Weight;
			}
		}
		if (count <= 0)
		{
			return null;
		}
		int rnd = FApp.Random.RangeInt(0, count-1);
		int total = 0;
		for(int i = 0; i < mBoostList.Count; ++i)
		{
			if(mBoostList[i].MinimumFloor <= floorID)
			{
				if(mBoostList[i].HasRealBoost)
				{
					if(mBoostList[i].RealBoostName == "BoostRetaliate")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberRetaliateAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostNuke")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberNukeAwards)
						{
							continue;
						}
					}
					else if (mBoostList[i].RealBoostName == "BoostCard")
					{
						if(mBoostList[i].AwardMax <= FApp.CurrentPlayerData.NumberCardAwards)
						{
							continue;
						}
					}
				}
				total = total + mBoostList[i].Weight;
				if (rnd < total) 
				{
					return mBoostList[i];
				}
			}
		}
		return null;
	}
}

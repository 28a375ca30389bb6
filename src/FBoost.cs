using UnityEngine;
using System.Xml;

public class FBoost
{
	public int ID { get; set; }							// unique unchanging id of this Boost
	public string Name { get; set; }					// name of the Boost (programmatic)
	public string VisibleName { get; set; }				// name of the Boost (for UI only)
	public string Details { get; set; }					// details of the Boost (for UI only)
	public string Icon { get; set; }					// icon of the Boost (for UI only)
	public string SortKey { get; set; }					// sort key of the Boost 
	public string RewardEffect { get; set; }			// particle effect specific to this reward boost (can be empty)
	public FPlayerData.Currency Currency { get; set; }	// type of currency used to purchase this Item
	public int Cost { get; set; }						// num of currency required to purchase this Boost
	public int Weight { get; set; }						// weight (likelihood of this Boost appearing during prize pick)
	public bool RewardOnly { get; set; }				// true if this Boost can only be gotten during Prize Pick
	public bool RequiresCard { get; set; }				// true if this Boost requires selection of a card
	public int MinimumFloor { get; set; }				// minimum floor ID when this Boost is awarded or allowed for purchase
	public int AwardMax { get; set; }					// maximum number of these Boosts allowed per game
	public string RealBoostName { get; set; }			// the named of the real Boost that we're actually granting

	public bool HasRealBoost { get { return !string.IsNullOrEmpty(RealBoostName); } }

	public bool LoadXml(XmlElement root)
	{
		Name = root.GetAttribute("Name");
		VisibleName = root.GetAttribute("VisibleName");
		Details = root.GetAttribute("Details");
		Icon = root.GetAttribute("Icon");
		SortKey = root.GetAttribute("SortKey");
		RewardEffect = root.GetAttribute("RewardEffect");
		RewardOnly = root.HasAttribute("RewardOnly");
		RequiresCard = root.HasAttribute("RequiresCard");
		string currencyName = root.GetAttribute("Currency");
		if (!string.IsNullOrEmpty(currencyName))
		{
			if (System.Enum.IsDefined(typeof(FPlayerData.Currency), currencyName))
			{
				Currency = (FPlayerData.Currency)System.Enum.Parse(typeof(FPlayerData.Currency), currencyName);
			}
			else
			{
				Debug.LogError("Invalid currency specified for Boost '" + Name + "'.");
				Currency = FPlayerData.Currency.Token;
			}
		}
		int number;
		if (int.TryParse(root.GetAttribute("Cost"), out number))
		{
			Cost = number;
		}
		else 
		{
			Cost = 1;
		}

		if (int.TryParse(root.GetAttribute("Weight"), out number))
		{
			Weight = number;
		}
		else
		{
			Weight = 1;
		}

		if (int.TryParse(root.GetAttribute("MinimumFloor"), out number))
		{
			MinimumFloor = number;
		}
		else
		{
			MinimumFloor = 0;
		}

		if (int.TryParse(root.GetAttribute("AwardMax"), out number))
		{
			AwardMax = number;
		}
		else
		{
			AwardMax = -1;
		}

		RealBoostName = root.GetAttribute("RealBoostName");

		return true;
	}
}

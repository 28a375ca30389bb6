/*
 * Describes one purchasable pack that is loaded from an XML element and then taken through
 * purchase and grant. LoadXml fills the fields from attributes, using fallbacks where attributes
 * are missing, and resets the store-price state that IsReady reads. Buy sends a Money pack that
 * has a store ID to FStorekit; otherwise it charges the player's in-game currency and then calls
 * Apply. Apply adds ItemCount of the chosen item to FApp.CurrentPlayerData, logs analytics, saves,
 * and notifies the bonus card screen when it is showing.
 */
using System;
using System.Linq;
using System.Xml;

using UnityEngine;

[Serializable]
public class FIAPPack
{
	// Types
	public enum Categories
	{
		None,
		All,
		Item,
		Resource
	}
	/// <summary>
	/// Apply maps each value except None to a field on the player data; None makes Apply return
	/// false.
	/// </summary>
	public enum Items
	{
		None,
		HealthPotion,
		ExtraLife,
		Coin,
		Token,
		FrankFanClub
	}

	// Members
	protected int mID;
	protected string mName;
	protected string mVisibleName;
	protected string mText;
	protected string mDetails;
	protected string mIcon;
	protected string mBackground;
	protected FPlayerData.Currency mCurrency;
	protected float mCost;
	protected Items mItem;
	protected int mItemCount;
	protected Categories mCategory;
	protected string mSortKey;
	protected string mBuyDetails;
	protected Color mBackgroundColor;

	public int ID
	{
		get { return mID; }
		set { mID = value; }
	}

	public string Name
	{
		get { return mName; }
		set { mName = value; }
	}

	public string VisibleName
	{
		get { return mVisibleName; }
		set { mVisibleName = value; }
	}

	/// <summary>
	/// Built from the zero-based ID, so ID 0 gives "Chapter 1" and ID 4 gives "Chapter 5".
	/// </summary>
	public string ChapterName
	{
		get { return "Chapter " + (mID+1).ToString(); }
	}
	
	public string Text
	{
		get { return mText; }
		set { mText = value; }
	}

	public string Details
	{
		get { return mDetails; }
		set { mDetails = value; }
	}

	public string Icon
	{
		get { return mIcon; }
		set { mIcon = value; }
	}

	public string Background
	{
		get { return mBackground; }
		set { mBackground = value; }
	}

	public FPlayerData.Currency Currency
	{
		get { return mCurrency; }
		set { mCurrency = value; }
	}

	public float Cost
	{
		get { return mCost; }
		set { mCost = value; }
	}

	public Items Item
	{
		get { return mItem; }
		set { mItem = value; }
	}

	public int ItemCount
	{
		get { return mItemCount; }
		set { mItemCount = value; }
	}

	public Categories Category
	{
		get { return mCategory; }
		set { mCategory = value; }
	}

	public string SortKey
	{
		get { return mSortKey; }
		set { mSortKey = value; }
	}

	public string BuyDetails
	{
		get { return mBuyDetails; }
		set { mBuyDetails = value; }
	}

	/// <summary>
	/// Read from the PlayID attribute; Buy passes it to FStorekit.Purchase.
	/// </summary>
	public string StoreID { get; set; }
	/// <summary>
	/// LoadXml resets this to "Loading..." and ExternalCostLoaded to false; for Money packs,
	/// IsReady waits on that flag.
	/// </summary>
	public string ExternalCostString { get; set; }
	public bool ExternalCostLoaded { get; set; }
	public bool ShowInventory { get; set; }
	public bool SinglePurchase { get; set; }

	public Color BackgroundColor
	{
		get { return mBackgroundColor; }
		set { mBackgroundColor = value; }
	}

	/// <summary>
	/// Returns false only when Name is missing or empty, and that check runs first, so every other
	/// field keeps its earlier value in that case. Other missing or bad attributes fall back to
	/// defaults and the method still returns true.
	/// </summary>
	public bool LoadXml(XmlElement root)
	{
		mName = root.GetAttribute("Name");
		if (string.IsNullOrEmpty(mName))
		{
			Debug.LogError("Invalid Name specified for IAPPackID=" + mID);
			return false;
		}

		// Display text falls back in a chain: VisibleName and Text default to Name, and Details
		// defaults to Text, so an element with only Name="X" gets "X" for all three.
		mVisibleName = root.GetAttribute("VisibleName");
		if (string.IsNullOrEmpty(mVisibleName))
		{
			mVisibleName = mName;
		}

		mText = root.GetAttribute("Text");
		if (string.IsNullOrEmpty(mText) == true)
		{
			mText = mName;
		}

		mDetails = root.GetAttribute("Details");
		if (string.IsNullOrEmpty(mDetails) == true)
		{
			mDetails = mText;
		}

		mIcon = root.GetAttribute("Icon");
		if (string.IsNullOrEmpty(mIcon) == true)
		{
			mIcon = "MinigameEmpty";
		}

		mBackground = root.GetAttribute("Background");

		mSortKey = root.GetAttribute("SortKey");
		if (string.IsNullOrEmpty(mSortKey) == true)
		{
			mSortKey = mCost.ToString();
		}

		mBuyDetails = root.GetAttribute("BuyDetails");

		// Presence alone decides, so any value, even "false" or empty, sets the flag to true.
		if (root.HasAttribute("ShowInventory"))
		{
			ShowInventory = true;
		}
		else
		{
			ShowInventory = false;
		}
		
		if (root.HasAttribute("SinglePurchase"))
		{
			SinglePurchase = true;
		}
		else
		{
			SinglePurchase = false;
		}

		// Enum.IsDefined matches member names exactly, so "Item" parses, while "item" or "2" logs
		// an error and gives None. A missing attribute leaves mCategory unchanged.
		string category = root.GetAttribute("Category");
		if (string.IsNullOrEmpty(category) == false)
		{
			if (Enum.IsDefined(typeof(Categories), category))
			{
				mCategory = (Categories)System.Enum.Parse(typeof(Categories), category);
			}
			else
			{
				Debug.LogError("Invalid category specified for IAP Pack '" + mName + "'.");
				mCategory = Categories.None;
			}
		}

		// An unknown name logs an error and falls back to Token; a missing attribute leaves
		// mCurrency unchanged.
		string currency = root.GetAttribute("Currency");
		if (string.IsNullOrEmpty(currency) == false)
		{
			if (Enum.IsDefined(typeof(FPlayerData.Currency), currency))
			{
				mCurrency = (FPlayerData.Currency)System.Enum.Parse(typeof(FPlayerData.Currency), currency);
			}
			else
			{
				Debug.LogError("Invalid currency specified for IAP Pack '" + mName + "'.");
				mCurrency = FPlayerData.Currency.Token;
			}
		}

		// A missing or unparsable Cost becomes 1.0.
		if (float.TryParse(root.GetAttribute("Cost"), out mCost) == false)
		{
			mCost = 1.0f;
		}

		// Starts from white and overrides only the channels that parse, so BGColorR="0.5" alone
		// gives (0.5, 1, 1), with alpha left at 1.
		mBackgroundColor = Color.white;
		float tmpChannel;
		if (float.TryParse(root.GetAttribute("BGColorR"), out tmpChannel) == true)
		{
			mBackgroundColor.r = tmpChannel;
		}
		if (float.TryParse(root.GetAttribute("BGColorG"), out tmpChannel) == true)
		{
			mBackgroundColor.g = tmpChannel;
		}
		if (float.TryParse(root.GetAttribute("BGColorB"), out tmpChannel) == true)
		{
			mBackgroundColor.b = tmpChannel;
		}

		string item = root.GetAttribute("Item");
		if (string.IsNullOrEmpty(item) == false)
		{
			if (Enum.IsDefined(typeof(Items), item))
			{
				mItem = (Items)System.Enum.Parse(typeof(Items), item);
			}
			else
			{
				Debug.LogError("Invalid item specified for IAP Pack '" + mName + "'.");
				mItem = Items.None;
			}
		}

		// A missing or unparsable ItemCount grants one unit.
		if (int.TryParse(root.GetAttribute("ItemCount"), out mItemCount) == false)
		{
			mItemCount = 1;
		}

		StoreID = root.GetAttribute("PlayID");

		ExternalCostString = "Loading...";
		ExternalCostLoaded = false;

		return true;
	}

	public bool IsReady()
	{
		// The only time we are not ready to purchase an item is when we are purchasing with cash
		// And the cost hasn't yet been loaded from the store

		if (mCurrency != FPlayerData.Currency.Money)
			return true;

		return ExternalCostLoaded;
	}

	/// <summary>
	/// Only non-Money packs qualify; affordability is decided by the player data's CanPayCost using
	/// this pack's currency and cost.
	/// </summary>
	public bool CanBuyWithoutIAP()
	{
		if (mCurrency == FPlayerData.Currency.Money)
			return false;

		return FApp.CurrentPlayerData.CanPayCost(Currency, Cost);
	}

	/// <summary>
	/// Returns true only when the item was granted during this call. The store path returns false
	/// because nothing is granted here, and the in-game path returns false when PayCost fails, so
	/// Apply is skipped. A Money pack with no StoreKit or no StoreID goes through PayCost.
	/// </summary>
	public bool Buy()
	{
		if (Currency == FPlayerData.Currency.Money && FStorekit.Available && !string.IsNullOrEmpty(StoreID))
		{
			// On iOS we simply call initiate the purchase through storekit
			FStorekit.Purchase(StoreID);
			return false;
		}
		else
		{
			// Otherwise we essentially directly do what would've been done after a successful purchase
			// Attempt to pay for the current cost
			if (!FApp.CurrentPlayerData.PayCost(Currency, Cost, true))
			{
				// We failed to pay for the item
				return false;
			}

			// Apply any boosts to the world based on the purchased items
			Apply(false);
			return true;
		}
	}

	/// <summary>
	/// With no current player data, or with Item None, this returns false before any save or
	/// analytics; otherwise it grants the item, logs, saves and returns true.
	/// </summary>
	public bool Apply(bool repurchase)
	{
		if (FApp.CurrentPlayerData == null)
		{
			return false;
		}

		switch (Item)
		{
			case Items.HealthPotion:
				FApp.CurrentPlayerData.HealthPotions += ItemCount;
				break;

			case Items.ExtraLife:
				FApp.CurrentPlayerData.ExtraLives += ItemCount;
				break;

			case Items.Coin:
				FApp.CurrentPlayerData.Coins += ItemCount;
				break;

			case Items.Token:
				FApp.CurrentPlayerData.Tokens += ItemCount;
				break;

			// This item is a flag rather than a count, so ItemCount is ignored.
			case Items.FrankFanClub:
				FApp.CurrentPlayerData.FrankFanClub = true;
				break;

			default:
				return false;
		}

		// IAP executed analytics
		float timePlayedInMinutes = FApp.StatManager.GetLifetimeGameTime() / 60;
		// The same minutes value is bucketed for Flurry and rounded to a whole number for Google
		// Analytics, and both events are keyed by the pack Name.
		FFlurry.LogEvent("IAP_" + Name, new string[] { "LifetimeGameTimeMinutes", FBucketer.Bucket("TotalGameTimeMinutes", timePlayedInMinutes) });
		FGoogleAnalytics.TrackEvent("IAP", Name, string.Empty, Mathf.RoundToInt(timePlayedInMinutes));

		// Save
		FApp.CurrentPlayerData.Save();
		
		// Each link is null-checked, so the notification is skipped when the HUD or screen is
		// missing or the screen is off.
		if (FApp.HUD != null && FApp.HUD.BonusCardScreen != null && FApp.HUD.BonusCardScreen.On == true)
		{
			// We are currently on the bonus card screen so notify it of a potential purchase
			FApp.HUD.BonusCardScreen.IAPPackPurchased(this);
		}

		return true;
	}
}

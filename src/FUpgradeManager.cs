using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;



//*************************************
///<summary>
///FUpgradeManager holds every FUpgrade (the bonus cards and their tiers) read from the Upgrades data file, and
///buys them for the current player.
///</summary>
public class FUpgradeManager
{
    #region Member Variables
    protected Dictionary<string, FUpgrade> mUpgrades;   ///< Upgrades by name.
    protected List<FUpgrade> mUpgradeList;              ///< Upgrades in data-file order.
    #endregion

    //---------------------------------------------------------
    public static FUpgradeManager CreateFromXmlFile(string resourceName)
    {
        FUpgradeManager um = new FUpgradeManager();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        try
        {
            TextAsset xmlAsset = (TextAsset)Resources.Load(resourceName, typeof(TextAsset));
            xmlDoc.LoadXml(xmlAsset.text);
            XmlElement root = xmlDoc.DocumentElement;

            if (root == null)
                Debug.LogError("Failed to parse Upgrades file.");
            else
                um.LoadXml(root);
        }
        catch (Exception e)
        {
            Debug.LogError("Failed during load of Upgrades file: " + e);
        }

        return um;
    }

    //---------------------------------------------------------
    ///<summary>
    ///One upgrade per element child of the root, then the prereqs are linked.
    ///</summary>
    public bool LoadXml(XmlElement root)
    {
        mUpgrades = new Dictionary<string, FUpgrade>();
        mUpgradeList = new List<FUpgrade>();

        bool allGood = true;

        foreach (XmlNode child in root.ChildNodes)
        {
            if (child.NodeType != XmlNodeType.Element)
                continue;

            FUpgrade upgrade = new FUpgrade();

            if (!upgrade.LoadXml(child as XmlElement))
            {
                allGood = false;
                continue;
            }

            if (mUpgrades.ContainsKey(upgrade.Name))
            {
                Debug.LogError("Duplicate Upgrade name: " + upgrade.Name);
                allGood = false;
                continue;
            }

            mUpgrades.Add(upgrade.Name, upgrade);
            mUpgradeList.Add(upgrade);
        }

        foreach (FUpgrade upgrade in mUpgradeList)
            upgrade.LinkPrereq(this);

        return allGood;
    }

    //---------------------------------------------------------
    public FUpgrade GetUpgrade(string id)
    {
        FUpgrade upgrade = null;

        mUpgrades.TryGetValue(id, out upgrade);

        return upgrade;
    }

    //---------------------------------------------------------
    ///<summary>
    ///How many of the upgrade the player owns (0 for an unknown name).
    ///</summary>
    public int GetUpgradeCount(string id)
    {
        FUpgrade upgrade = GetUpgrade(id);

        return (upgrade != null) ? upgrade.Count : 0;
    }

    //---------------------------------------------------------
    public bool CanAffordUpgrade(string id)
    {
        FUpgrade upgrade = GetUpgrade(id);

        return (upgrade != null) && upgrade.CanPayCost();
    }

    //---------------------------------------------------------
    ///<summary>
    ///Pays for the upgrade, raises its count, gives it to the profile and saves.  False when it cannot be bought
    ///(locked, at its limit, not purchaseable) or cannot be afforded.
    ///</summary>
    public bool BuyUpgrade(string id)
    {
        FUpgrade upgrade = GetUpgrade(id);

        if (upgrade == null || !upgrade.ReadyToPurchase())
            return false;

        FPlayerData player = FApp.CurrentPlayerData;

        if (!player.PayCost(upgrade.Currency, player.GetDiscountedCost(upgrade, upgrade.Cost), false))
            return false;

        upgrade.Count++;

        player.ApplyUpgrade(upgrade);
        player.Save();

        return true;
    }

    //---------------------------------------------------------
    ///<summary>
    ///The smallest real-money pack of the upgrade's currency that covers what the player lacks.
    ///</summary>
    public FIAPPack GetPackNeededToAffordUpgrade(string id)
    {
        FUpgrade upgrade = GetUpgrade(id);

        if (upgrade == null)
            return null;

        FPlayerData player = FApp.CurrentPlayerData;
        int cost = player.GetDiscountedCost(upgrade, upgrade.Cost);

        if (upgrade.Currency == FPlayerData.Currency.Coin)
            return FApp.IAPManager.GetSmallestPackWithAtLeast(FIAPPack.Items.Coin, cost - player.Coins);

        if (upgrade.Currency == FPlayerData.Currency.Token)
            return FApp.IAPManager.GetSmallestPackWithAtLeast(FIAPPack.Items.Token, cost - player.Tokens);

        return null;
    }

    //---------------------------------------------------------
    ///<summary>
    ///The store's cards for a hero: each visible card that is not a higher tier of another, shown at the highest
    ///tier the player owns.
    ///</summary>
    public void GetBonusScreenUpgrades(int heroID, List<string> results)
    {
        foreach (FUpgrade upgrade in mUpgradeList)
        {
            if (!upgrade.Visible || upgrade.HasVisiblePrereqs() || !upgrade.ValidForHero(heroID))
                continue;

            FUpgrade tier = upgrade;

            while (tier.Count >= tier.Limit && tier.Children.Count > 0 && tier.Children[0].Count > 0)
                tier = tier.Children[0];

            results.Add(tier.Name);
        }
    }

    //---------------------------------------------------------
    ///<summary>
    ///How many cards and tiers the hero could buy now (the store badge).
    ///</summary>
    public int GetNumberAffordableUpgrades(int heroID)
    {
        int count = 0;

        foreach (FUpgrade upgrade in mUpgradeList)
        {
            if (upgrade.Visible && upgrade.ValidForHero(heroID) && upgrade.ReadyToPurchase() && upgrade.CanPayCost())
                count++;
        }

        return count;
    }

    //---------------------------------------------------------
    ///<summary>
    ///Owned out of total of the store's cards and tiers for the hero (each counted up to its limit).
    ///</summary>
    public void GetNumberUpgrades(int heroID, out int owned, out int total)
    {
        owned = 0;
        total = 0;

        foreach (FUpgrade upgrade in mUpgradeList)
        {
            if (!upgrade.Visible || !upgrade.Purchaseable || !upgrade.ValidForHero(heroID))
                continue;

            owned += Mathf.Min(upgrade.Count, upgrade.Limit);
            total += upgrade.Limit;
        }
    }

    //---------------------------------------------------------
    ///<summary>
    ///The cards the elevator may offer the hero: visible cards the player owns, for this hero, at their highest
    ///owned tier.
    ///</summary>
    public void GetValidUpgrades(FHero hero, List<string> results)
    {
        foreach (FUpgrade upgrade in mUpgradeList)
        {
            if (upgrade.Visible && upgrade.Count > 0 && upgrade.GetActiveChildCount() == 0 && upgrade.ValidForHero(hero))
                results.Add(upgrade.Name);
        }
    }
}

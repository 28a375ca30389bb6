using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;



//*************************************
///<summary>
///FUpgrade contains all of the neccessaary data needed to create a user-usable GUI component.
///</summary>
public class FUpgrade
{
    #region Member Variables
    protected string mName;                         ///< The  classname of the FUpgrade.
    protected string mVisibleName;                  ///< Re-named classname of the FUpgrade visible to the user.
    protected string mDetails;                      ///< Default details.
    protected string mShortDetails;                 ///< 'Shortened' version of the details.
    protected string mUpgradeDetails;               ///< Details regarding specific upgrades such as Dual Axe Training.
    protected string mIcon;                         ///< The atlas image reference for the upgrade.
    protected string mForceBackground;              ///< String defining the background for the upgrade.

    protected List<FBuffEffect> mEffects;           ///< List of buff effects.

    protected int mCost;                            ///< Integral value defined the cost of the upgrade.
    protected FPlayerData.Currency mCurrency;       ///< Defines which currency type is used for upgrade transactions.

    protected List<FUpgrade> mChildren;             ///< All items that are downstream of this.
    protected List<FUpgrade> mPrereqs;              ///< All items that are upstream of this.
    protected List<string> mPrereqNames;            ///< String names of pre-requirements for puchasing an upgrade.

    protected List<int> mValidHeroes;               ///< Determines wether or not a hero can use a particular upgrade.

    protected int mLimit;							///< Defines how many levels of improvement are posible w/in the upgrade.
    protected int mInitialCount;                    ///< This corresponds to how many they have AT FIRST.  We use it to show which ones went up.
	protected int mCount;                           ///< References the current level of the upgrade.

	protected bool mPurchaseable;                   ///< Determines wether or not an upgrade can be purchased.
	protected bool mVisible;                        ///< Determines wether or not an upgrade is visible.
	protected bool mHiddenIfLocked;                 ///< Determines wether the upgrade should present the user with a filled-in version of the UI creation, or not.

	protected bool mSingleFloor;                    ///< indicates the item is limited to 1 per run. (used for GUI items)
	protected string mSortKey;                      ///< generated sort key based on cost, or explictly specified in a Djinn.
	protected string mQuestUnlock;                  ///< optional - if specified, indicates the upgrade must unlock a particular quest before the upgrade will appear in the shops.

	// for rendering
	protected int mTierOffset;                      ///< adjustment to the rendering tier.  A value of 2 means 0,2,4, while 1 means 0,1,2.
    protected int mHiddenTier;                      ///< if you can't buy it - what tier do you render it at instead.
    #endregion
    //---------------------------------------------------------
    public string Name { get { return mName; } set { mName = value; } }
    public string VisibleName { get { return mVisibleName; } set { mVisibleName = value; } }
    public string Details { get { return mDetails; } set { mDetails = value; } }
    public string ShortDetails { get { return mShortDetails; } set { mShortDetails = value; } }
    public string UpgradeDetails { get { return mUpgradeDetails; } set { mUpgradeDetails = value; } }
    public string Icon { get { return mIcon; } set { mIcon = value; } }
    public string ForceBackground { get { return mForceBackground; } set { mForceBackground = value; } }

    public List<FBuffEffect> Effects { get { return mEffects; } }

    public int Cost { get { return mCost; } set { mCost = value; } }
    public FPlayerData.Currency Currency { get { return mCurrency; } set { mCurrency = value; } }
    public bool Free { get { return (mCost == 0); } }

    public List<FUpgrade> Prereqs { get { return mPrereqs; } }
    public List<FUpgrade> Children { get { return mChildren; } }

    public int Limit { get { return mLimit; } set { mLimit = value; } }
    public int Count { get { return mCount; } set { mCount = value; } }
    public int InitialCount { get { return mInitialCount; } set { mInitialCount = value; } }

    public bool Purchaseable { get { return mPurchaseable; } set { mPurchaseable = value; } }
    public bool Visible { get { return mVisible; } set { mVisible = value; } }
    public bool HiddenIfLocked { get { return mHiddenIfLocked; } set { mHiddenIfLocked = value; } }
    public bool HideData { get { return (HiddenIfLocked && (Count <= 0) && !ReadyToPurchase()); } }

    public bool SingleFloor { get { return mSingleFloor; } set { mSingleFloor = value; } }
    public string SortKey { get { return mSortKey; } set { mSortKey = value; } }
    public string QuestUnlock { get { return mQuestUnlock; } set { mQuestUnlock = value; } }

    public int TierOffset { get { return mTierOffset; } set { mTierOffset = value; } }
    public int HiddenTier { get { return mHiddenTier; } set { mHiddenTier = value; } }

    //---------------------------------------------------------
    public bool LoadXml(XmlElement root)
    {
        mPrereqs = new List<FUpgrade>();
        mChildren = new List<FUpgrade>();
        mPrereqNames = new List<string>();
        mEffects = new List<FBuffEffect>();
        mValidHeroes = new List<int>();

        mName = root.GetAttribute("Name");
        mVisibleName = root.GetAttribute("VisibleName");
        mDetails = root.GetAttribute("Details");
        mShortDetails = root.GetAttribute("ShortDetails");
        mUpgradeDetails = root.GetAttribute("UpgradeDetails");
        mIcon = root.GetAttribute("Icon");
        mForceBackground = root.GetAttribute("ForceBackground");

        if (!int.TryParse(root.GetAttribute("Cost"), out mCost)) mCost = 1;
        if (!int.TryParse(root.GetAttribute("Limit"), out mLimit)) mLimit = 1;
        if (!int.TryParse(root.GetAttribute("Count"), out mCount)) mCount = 0;

        mInitialCount = mCount;

        if (!bool.TryParse(root.GetAttribute("Purchaseable"), out mPurchaseable)) mPurchaseable = true;
        if (!bool.TryParse(root.GetAttribute("Visible"), out mVisible)) mVisible = true;
        if (!bool.TryParse(root.GetAttribute("HiddenIfLocked"), out mHiddenIfLocked)) mHiddenIfLocked = true;

        if (!int.TryParse(root.GetAttribute("TierOffset"), out mTierOffset)) mTierOffset = 0;
        if (!int.TryParse(root.GetAttribute("HiddenTier"), out mHiddenTier)) mHiddenTier = 0;

        string currency = root.GetAttribute("Currency");

        if (!string.IsNullOrEmpty(currency))
        {
            if (Enum.IsDefined(typeof(FPlayerData.Currency), currency))
                mCurrency = (FPlayerData.Currency)Enum.Parse(typeof(FPlayerData.Currency), currency);
            else
            {
                Debug.LogError("Invalid currency specified for Upgrade '" + mName + "'.");
                mCurrency = FPlayerData.Currency.Coin;
            }
        }
        else
            mCurrency = FPlayerData.Currency.Coin;

        string prereq = root.GetAttribute("Prereq");

        if (prereq != null && prereq.Length > 0)
            mPrereqNames.Add(prereq);

        mSortKey = root.GetAttribute("SortKey");

        if (string.IsNullOrEmpty(mSortKey))
            mSortKey = string.Format("{0:000000000}", mCost);

        mQuestUnlock = root.GetAttribute("QuestUnlock");

        mSingleFloor = false;

        // Get all Prereq, Effect and Hero nodes.
        foreach (XmlNode child in root.ChildNodes)
        {
            if (child.NodeType != XmlNodeType.Element)
                continue;

            if (child.Name == "Prereq")
            {
                prereq = ParsePrereqNode(child as XmlElement);

                if (prereq != null && prereq.Length > 0)
                    mPrereqNames.Add(prereq);
            }
            else
            if (child.Name == "Effect")
            {
                FBuffEffect effect = new FBuffEffect();

                if (effect.ParseEffectNode(child as XmlElement))
                {
                    mEffects.Add(effect);

                    if (effect.Floor == true) // if any effect is floored, then the upgrade counts.
                        mSingleFloor = true;
                }
            }
            else
            if (child.Name == "Hero")
            {
                string heroName = ParseHeroNode(child as XmlElement);

                if ((heroName != null) && (heroName.Length > 0))
                {
                    FHeroDefinition hero = FApp.HeroManager.GetHeroByName(heroName);

                    if (hero != null)
                        mValidHeroes.Add(hero.ID);
                    else
                        Debug.Log("Update '" + mName + "' has invalid Hero node.");
                }
            }
        } // foreach 

        return true;
    }

    //---------------------------------------------------------
    private string ParsePrereqNode(XmlElement root)
    {
        return root.GetAttribute("Name");
    }

    //---------------------------------------------------------
    private string ParseHeroNode(XmlElement root)
    {
        return root.GetAttribute("Name");
    }

    //---------------------------------------------------------
    public void LinkPrereq(FUpgradeManager upgradeManager)
    {
        if (mPrereqNames.Count <= 0)
            return;

        foreach (string prereq in mPrereqNames)
        {
            FUpgrade prereqUpgrade = upgradeManager.GetUpgrade(prereq);

            if (prereqUpgrade != null)
            {
                mPrereqs.Add(prereqUpgrade);
                prereqUpgrade.Children.Add(this);
            }
            else
                Debug.LogError("Invalid prereq (" + prereq + ") on upgrade: " + mName);
        }
    }
    //---------------------------------------------------------
    public bool ReadyToPurchase()
    {
        if (!Purchaseable)
            return false;

        if (mPrereqs != null)
        {
            foreach (FUpgrade upgrade in mPrereqs)
            {
                if (upgrade.Count <= 0)
                    return false;
            }
        }

        if (mCount >= mLimit)
            return false;

        if (!string.IsNullOrEmpty(mQuestUnlock) && FApp.QuestManager != null)
        {
            FQuest quest = FApp.QuestManager.GetQuest(mQuestUnlock);

            if ((quest != null) && !quest.Complete)
                return false;
        }

        return true;
    }
    //---------------------------------------------------------
    public bool ValidForHero(FHero hero)
    {
        if (hero == null)
            return false;

        return ValidForHero(hero.HDID);
    }
    //---------------------------------------------------------
    public bool ValidForHero(int id)
    {
        // Valid for all heroes
        if (mValidHeroes.Count <= 0)
            return true;

        // Valid if this hero is listed.
        if (mValidHeroes.Contains(id))
            return true;

        return false;
    }
    //---------------------------------------------------------
    public void DumpState(string indent = "")
    {
        FApp.Log(indent + "Upgrade:  " + Name + ", VisName='" + VisibleName + "'.");
        FApp.Log(indent + "  Count=" + Count + ", InitialCount=" + InitialCount + ", Limit=" + Limit);
        FApp.Log(indent + "  Cost=" + Cost + ", ReadyToPurchase=" + ReadyToPurchase());
        FApp.Log(indent + "  Purchaseable=" + Purchaseable + ", HiddenIfLocked=" + HiddenIfLocked + ", Visible=" + Visible + ", Hide=" + HideData);
        FApp.Log(indent + "  Prereqs:  " + mPrereqs.Count);

        foreach (FUpgrade upgrade in mPrereqs)
            upgrade.DumpState("    ");
    }


    //---------------------------------------------------------
    public int GetActiveChildCount()
    {
        int count = 0;

        for (int i=0; i<mChildren.Count; i++)
            count += mChildren[i].Count;

        return count;
    }

    //---------------------------------------------------------
    public bool HasVisiblePrereqs()
    {
        for (int i=0; i<mPrereqs.Count; i++)
            if (mPrereqs[i].Visible)
                return true;
        
        return false;
    }

    //---------------------------------------------------------
    public bool HasUpgradeLevels()
    {
        if (mPrereqs.Count > 0 && HasVisiblePrereqs())
            return true;

        if (mChildren.Count > 0)
            return true;

        return false;
    }
    //---------------------------------------------------------
    public int GetUpgradeLevel()
    {
        if (mPrereqs.Count <= 0 || mPrereqs[0] == null)
            return 0;

        return mPrereqs[0].GetUpgradeLevel() + 1;
    }

    //---------------------------------------------------------
    public bool HasAncestor(FUpgrade ancestor)
    {
        for (int i = 0; i < mPrereqs.Count; i++)
        {
            if (mPrereqs[i] == ancestor || mPrereqs[i].HasAncestor(ancestor))
                return true;
        }

        return false;
    }

    //---------------------------------------------------------
    public bool CanPayCost()
    {
        int cost = FApp.CurrentPlayerData.GetDiscountedCost(this, mCost);

        return (FApp.CurrentPlayerData.CanPayCost(mCurrency, cost));
    }
}

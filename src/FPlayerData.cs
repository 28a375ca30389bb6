using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// The player's saved profile: currencies, inventory, owned boosts and cards, tutorial flags, ad and rating
/// times, and generic keys.  Kept in FApp.CurrentPlayerData and written to PreviewLabs.PlayerPrefs.
/// </summary>
public class FPlayerData
{
    /// <summary>  What a price is paid in.  Money is real money and is only paid through the store.
    /// </summary>
    public enum Currency
    {
        Coin,
        Token,
        Money
    }

    /// <summary>  Saved data with a lower version than this cannot be read and must be cleared.
    /// </summary>
    protected const int cSaveVersion = 1;

    protected const int cShuffleCost = 100;               //  Price of the first shuffle in a game, each further one costs this much more
    protected const string cNeverAsk = "NeverAsk";        //  RatedVersion when the player never wants to be asked to rate

    protected const string cKeyPrefix = "PlayerData.";
    protected const string cGenericKeyPrefix = "PlayerData.Key.";

    public string PlayerName = "Player";
    public string Hero = string.Empty;                  //  Prefab name of the chosen hero
    public string LastLevelName = string.Empty;         //  Level a retry reloads

    public int Coins = 0;
    public int Tokens = 0;
    public int HealthPotions = 0;                       //  Gummie packs in stock
    public int HealthPotionLimit = 3;                   //  Gummie packs that may be eaten in a single game
    public int ExtraLives = 0;
    public bool FrankFanClub = false;

    public bool FirstGameTutorial = true;
    public bool ShowStoryIntro = true;
    public float RejumpWindow = 0.05f;
    public int NumSessions = 0;

    public float ShowedAdGametime = 0;
    public DateTime ShowedAdCalendarTime = DateTime.MinValue;
    public float ShowedEarlyAdGametime = 0;
    public DateTime ShowedEarlyAdCalendarTime = DateTime.MinValue;
    public float AskedToRateGametime = 0;
    public DateTime AskedToRateCalendarTime = DateTime.MinValue;
    public string RatedVersion = string.Empty;

    public int NumberRetaliateAwards = 0;
    public int NumberNukeAwards = 0;
    public int NumberCardAwards = 0;
    public int ForceBoostID = -1;                       //  Boost won as a prize: free in the next game

    protected Dictionary<string, int> mBoostCounts = new Dictionary<string, int>();     //  Owned boosts by boost name
    protected Dictionary<string, int> mUpgradeCounts = new Dictionary<string, int>();   //  Owned cards by upgrade name

    /// <summary>  The chosen hero, else the first one.
    /// </summary>
    public FHeroDefinition HeroDefinition
    {
        get
        {
            FHeroDefinition hd = FApp.HeroManager.GetHeroByPrefab(Hero);
            if (hd == null)
            {
                hd = FApp.HeroManager.GetHeroByID(0);
            }
            return hd;
        }
    }

    /// <summary>  Token balance as an analytics bucket label.
    /// </summary>
    public string BucketedTokens { get { return FBucketer.Bucket("Tokens", Tokens); } }

    /// <summary>  True when the first game's tutorial is over and the elevator's bonus cards have been taught.
    /// </summary>
    public bool IsFullTutorialComplete()
    {
        return !FirstGameTutorial && LoadGenericKey("TeachElevator", "false") == "true";
    }

    /// <summary>  Never after "Never", nor once this version was rated.
    /// </summary>
    public bool CanAskToRate()
    {
        return RatedVersion != cNeverAsk && RatedVersion != FVersionInfo.GetVersionString();
    }

    public bool CanPayCost(Currency currency, float cost)
    {
        switch (currency)
        {
            case Currency.Coin:
                return Coins >= cost;
            case Currency.Token:
                return Tokens >= cost;
        }
        return false;
    }

    /// <summary>  Takes the cost in coins or tokens when there are enough, and saves when asked.
    /// </summary>
    public bool PayCost(Currency currency, float cost, bool save)
    {
        if (!CanPayCost(currency, cost))
        {
            return false;
        }

        if (currency == Currency.Coin)
        {
            Coins -= Mathf.CeilToInt(cost);
        }
        else
        {
            Tokens -= Mathf.CeilToInt(cost);
        }

        if (save)
        {
            Save();
        }
        return true;
    }

    /// <summary>  No upgrade effect or hero variable gives a store discount, so an upgrade costs its price.
    /// </summary>
    public int GetDiscountedCost(FUpgrade upgrade, int cost)
    {
        return cost;
    }

    /// <summary>  The shuffle price rises with each shuffle in the game.
    /// </summary>
    public int CalculateShuffleCost(int shuffleCount)
    {
        return cShuffleCost * (shuffleCount + 1);
    }

    public int GetInventoryCount(FIAPPack.Items item)
    {
        switch (item)
        {
            case FIAPPack.Items.HealthPotion:
                return HealthPotions;
            case FIAPPack.Items.ExtraLife:
                return ExtraLives;
            case FIAPPack.Items.Coin:
                return Coins;
            case FIAPPack.Items.Token:
                return Tokens;
            case FIAPPack.Items.FrankFanClub:
                return FrankFanClub ? 1 : 0;
        }
        return 0;
    }

    /// <summary>  A single-purchase pack is bought once the profile holds its item.
    /// </summary>
    public bool HasPurchasedNonConsumableIAP(string packName)
    {
        FIAPPack pack = FApp.IAPManager.GetPack(packName);

        return pack != null && pack.SinglePurchase && GetInventoryCount(pack.Item) > 0;
    }

    /// <summary>  Owned boosts, plus the prize boost won for this game.
    /// </summary>
    public int GetBoostCount(FBoost boost)
    {
        int count;
        mBoostCounts.TryGetValue(boost.Name, out count);

        if (boost.ID == ForceBoostID)
        {
            count++;
        }
        return count;
    }

    /// <summary>  Uses the prize boost or an owned one; false when there is none.
    /// </summary>
    public bool PayForBoost(FBoost boost)
    {
        if (boost.ID == ForceBoostID)
        {
            ForceBoostID = -1;
            return true;
        }

        int count;
        if (!mBoostCounts.TryGetValue(boost.Name, out count) || count <= 0)
        {
            return false;
        }

        mBoostCounts[boost.Name] = count - 1;
        return true;
    }

    /// <summary>  Records the upgrade's owned count and gives what its effects give for good.
    /// </summary>
    public void ApplyUpgrade(FUpgrade upgrade)
    {
        mUpgradeCounts[upgrade.Name] = upgrade.Count;

        foreach (FBuffEffect effect in upgrade.Effects)
        {
            ApplyEffect(effect);
        }
    }

    /// <summary>  Gives what an effect gives for good (currencies, stock, boosts, cards); the other effects only act
    /// on the hero during a game.
    /// </summary>
    public void ApplyEffect(FBuffEffect effect)
    {
        int amount = Mathf.FloorToInt(effect.Amount);

        switch (effect.Type)
        {
            case FBuffEffect.EffectType.Coin:
                Coins += amount;
                break;
            case FBuffEffect.EffectType.Token:
                Tokens += amount;
                break;
            case FBuffEffect.EffectType.ExtraLife:
            case FBuffEffect.EffectType.ExtraLifeConsumable:
                ExtraLives += amount;
                break;
            case FBuffEffect.EffectType.HealthPotionConsumable:
                HealthPotions += amount;
                break;
            case FBuffEffect.EffectType.BoostRetaliate:
                AddBoost("BoostRetaliate", amount);
                break;
            case FBuffEffect.EffectType.BoostNuke:
                AddBoost("BoostNuke", amount);
                break;
            case FBuffEffect.EffectType.BoostStartingCard:
                AddBoost("BoostCard", amount);
                break;
            case FBuffEffect.EffectType.AddUpgrade:
                FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(effect.Upgrade);
                if (upgrade != null)
                {
                    upgrade.Count = Mathf.Min(upgrade.Count + amount, upgrade.Limit);
                    ApplyUpgrade(upgrade);
                }
                break;
        }
    }

    protected void AddBoost(string boostName, int amount)
    {
        int count;
        mBoostCounts.TryGetValue(boostName, out count);
        mBoostCounts[boostName] = count + amount;
    }

    public string LoadGenericKey(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(cGenericKeyPrefix + key, defaultValue);
    }

    public void SaveGenericKey(string key, string value)
    {
        PlayerPrefs.SetString(cGenericKeyPrefix + key, value);
    }

    /// <summary>  Writes the profile, then the stats, quests, tips, news and owned cards.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt(cKeyPrefix + "Version", cSaveVersion);

        PlayerPrefs.SetString(cKeyPrefix + "PlayerName", PlayerName);
        PlayerPrefs.SetString(cKeyPrefix + "Hero", Hero);
        PlayerPrefs.SetString(cKeyPrefix + "LastLevelName", LastLevelName);

        PlayerPrefs.SetInt(cKeyPrefix + "Coins", Coins);
        PlayerPrefs.SetInt(cKeyPrefix + "Tokens", Tokens);
        PlayerPrefs.SetInt(cKeyPrefix + "HealthPotions", HealthPotions);
        PlayerPrefs.SetInt(cKeyPrefix + "ExtraLives", ExtraLives);
        PlayerPrefs.SetInt(cKeyPrefix + "FrankFanClub", FrankFanClub ? 1 : 0);

        PlayerPrefs.SetInt(cKeyPrefix + "FirstGameTutorial", FirstGameTutorial ? 1 : 0);
        PlayerPrefs.SetInt(cKeyPrefix + "ShowStoryIntro", ShowStoryIntro ? 1 : 0);
        PlayerPrefs.SetFloat(cKeyPrefix + "RejumpWindow", RejumpWindow);
        PlayerPrefs.SetInt(cKeyPrefix + "NumSessions", NumSessions);

        PlayerPrefs.SetFloat(cKeyPrefix + "ShowedAdGametime", ShowedAdGametime);
        PlayerPrefs.SetString(cKeyPrefix + "ShowedAdCalendarTime", ShowedAdCalendarTime.Ticks.ToString());
        PlayerPrefs.SetFloat(cKeyPrefix + "ShowedEarlyAdGametime", ShowedEarlyAdGametime);
        PlayerPrefs.SetString(cKeyPrefix + "ShowedEarlyAdCalendarTime", ShowedEarlyAdCalendarTime.Ticks.ToString());
        PlayerPrefs.SetFloat(cKeyPrefix + "AskedToRateGametime", AskedToRateGametime);
        PlayerPrefs.SetString(cKeyPrefix + "AskedToRateCalendarTime", AskedToRateCalendarTime.Ticks.ToString());
        PlayerPrefs.SetString(cKeyPrefix + "RatedVersion", RatedVersion);

        PlayerPrefs.SetInt(cKeyPrefix + "NumberRetaliateAwards", NumberRetaliateAwards);
        PlayerPrefs.SetInt(cKeyPrefix + "NumberNukeAwards", NumberNukeAwards);
        PlayerPrefs.SetInt(cKeyPrefix + "NumberCardAwards", NumberCardAwards);
        PlayerPrefs.SetInt(cKeyPrefix + "ForceBoostID", ForceBoostID);

        PlayerPrefs.SetString(cKeyPrefix + "Boosts", JoinCounts(mBoostCounts));
        PlayerPrefs.SetString(cKeyPrefix + "Upgrades", JoinCounts(mUpgradeCounts));

        FApp.StatManager.Save();
        FApp.QuestManager.Save();
        FTipManager.SaveToPrefs();
        FNewsManager.SaveToPrefs();
    }

    /// <summary>  Reads back what Save wrote (keeping the defaults of a new player where nothing was saved).  Saved
    /// data of an older format is not read: FApp.NeedClearData asks the main menu to clear it.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey(cKeyPrefix + "Version") && PlayerPrefs.GetInt(cKeyPrefix + "Version", 0) < cSaveVersion)
        {
            FApp.NeedClearData = true;
            return;
        }

        PlayerName = PlayerPrefs.GetString(cKeyPrefix + "PlayerName", PlayerName);
        Hero = PlayerPrefs.GetString(cKeyPrefix + "Hero", Hero);
        LastLevelName = PlayerPrefs.GetString(cKeyPrefix + "LastLevelName", LastLevelName);

        Coins = PlayerPrefs.GetInt(cKeyPrefix + "Coins", Coins);
        Tokens = PlayerPrefs.GetInt(cKeyPrefix + "Tokens", Tokens);
        HealthPotions = PlayerPrefs.GetInt(cKeyPrefix + "HealthPotions", HealthPotions);
        ExtraLives = PlayerPrefs.GetInt(cKeyPrefix + "ExtraLives", ExtraLives);
        FrankFanClub = PlayerPrefs.GetInt(cKeyPrefix + "FrankFanClub", FrankFanClub ? 1 : 0) != 0;

        FirstGameTutorial = PlayerPrefs.GetInt(cKeyPrefix + "FirstGameTutorial", FirstGameTutorial ? 1 : 0) != 0;
        ShowStoryIntro = PlayerPrefs.GetInt(cKeyPrefix + "ShowStoryIntro", ShowStoryIntro ? 1 : 0) != 0;
        RejumpWindow = PlayerPrefs.GetFloat(cKeyPrefix + "RejumpWindow", RejumpWindow);
        NumSessions = PlayerPrefs.GetInt(cKeyPrefix + "NumSessions", NumSessions);

        ShowedAdGametime = PlayerPrefs.GetFloat(cKeyPrefix + "ShowedAdGametime", ShowedAdGametime);
        ShowedAdCalendarTime = LoadTime("ShowedAdCalendarTime", ShowedAdCalendarTime);
        ShowedEarlyAdGametime = PlayerPrefs.GetFloat(cKeyPrefix + "ShowedEarlyAdGametime", ShowedEarlyAdGametime);
        ShowedEarlyAdCalendarTime = LoadTime("ShowedEarlyAdCalendarTime", ShowedEarlyAdCalendarTime);
        AskedToRateGametime = PlayerPrefs.GetFloat(cKeyPrefix + "AskedToRateGametime", AskedToRateGametime);
        AskedToRateCalendarTime = LoadTime("AskedToRateCalendarTime", AskedToRateCalendarTime);
        RatedVersion = PlayerPrefs.GetString(cKeyPrefix + "RatedVersion", RatedVersion);

        NumberRetaliateAwards = PlayerPrefs.GetInt(cKeyPrefix + "NumberRetaliateAwards", NumberRetaliateAwards);
        NumberNukeAwards = PlayerPrefs.GetInt(cKeyPrefix + "NumberNukeAwards", NumberNukeAwards);
        NumberCardAwards = PlayerPrefs.GetInt(cKeyPrefix + "NumberCardAwards", NumberCardAwards);
        ForceBoostID = PlayerPrefs.GetInt(cKeyPrefix + "ForceBoostID", ForceBoostID);

        SplitCounts(PlayerPrefs.GetString(cKeyPrefix + "Boosts", string.Empty), mBoostCounts);
        SplitCounts(PlayerPrefs.GetString(cKeyPrefix + "Upgrades", string.Empty), mUpgradeCounts);

        foreach (KeyValuePair<string, int> kvp in mUpgradeCounts)
        {
            FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(kvp.Key);
            if (upgrade != null)
            {
                upgrade.Count = kvp.Value;
                upgrade.InitialCount = kvp.Value;
            }
        }

        FApp.StatManager.Load();
        FApp.QuestManager.Load();
        FTipManager.LoadFromPrefs();
    }

    protected DateTime LoadTime(string name, DateTime defaultValue)
    {
        return new DateTime(long.Parse(PlayerPrefs.GetString(cKeyPrefix + name, defaultValue.Ticks.ToString())), DateTimeKind.Utc);
    }

    /// <summary>  "name=count/name=count/" (names as in the data files).
    /// </summary>
    protected static string JoinCounts(Dictionary<string, int> counts)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, int> kvp in counts)
        {
            sb.Append(kvp.Key).Append('=').Append(kvp.Value).Append('/');
        }
        return sb.ToString();
    }

    protected static void SplitCounts(string text, Dictionary<string, int> counts)
    {
        counts.Clear();
        foreach (string entry in text.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = entry.Split('=');
            counts[pair[0]] = int.Parse(pair[1]);
        }
    }
}

using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using static TestData;

public class PlayerDataTests
{
    class Tips : FTipManager { public static void Load(string xml) { mTips.Clear(); LoadXml(Xml(xml)); } }

    static void ClearSavedData()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        FApp.NeedClearData = false;
    }

    // What the game has after start-up, before the profile is loaded: the data files and a new profile.
    static FPlayerData NewSession()
    {
        FApp.StatManager = new FStatManager();
        FApp.StatManager.LoadXml(Xml("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/>"
            + "<Stat Name=\"LifetimeFloors\" Type=\"CounterInt\" Action=\"AddFloor\" State=\"Active\"/></Stats>"));
        FApp.QuestManager = new FQuestManager();
        FApp.QuestManager.LoadXml(Xml("<Quests/>"));
        FApp.UpgradeManager = new FUpgradeManager();
        FApp.UpgradeManager.LoadXml(Xml("<Upgrades><Upgrade Name=\"Magnet\" Cost=\"100\"/></Upgrades>"));
        FApp.CurrentPlayerData = new FPlayerData();
        return FApp.CurrentPlayerData;
    }

    [Fact]
    public void SavingThenLoadingRestoresTheProfile()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        player.Coins = 500;
        player.Tokens = 7;
        player.HealthPotions = 2;
        player.ExtraLives = 1;
        player.SaveGenericKey("TeachShuffle", "true");
        FApp.StatManager.Event(null, FStat.StatAction.AddFloor, 4);
        Assert.True(FApp.UpgradeManager.BuyUpgrade("Magnet"));

        player = NewSession();
        player.Load();

        Assert.Equal(400, player.Coins);
        Assert.Equal(7, player.Tokens);
        Assert.Equal(2, player.GetInventoryCount(FIAPPack.Items.HealthPotion));
        Assert.Equal(1, player.GetInventoryCount(FIAPPack.Items.ExtraLife));
        Assert.Equal("true", player.LoadGenericKey("TeachShuffle", "false"));
        Assert.Equal(4, FApp.StatManager.GetIntCounter("LifetimeFloors", -1));
        Assert.Equal(1, FApp.UpgradeManager.GetUpgradeCount("Magnet"));
        Assert.False(FApp.NeedClearData);
    }

    [Fact]
    public void DataOfAnOlderFormatIsNotReadAndTheMainMenuClearsIt()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        player.Coins = 300;
        player.Save();
        PlayerPrefs.SetInt("PlayerData.Version", 0);

        player = NewSession();
        player.Load();

        Assert.True(FApp.NeedClearData);
        Assert.Equal(0, player.Coins);

        new GameObject("MainMenu").AddComponent<FMainMenu>().ButtonClearData();

        Assert.False(PlayerPrefs.HasKey("PlayerData.Coins"));
        Assert.NotSame(player, FApp.CurrentPlayerData);
    }

    [Fact]
    public void PayCostRefusesWhatCannotBeAffordedAndLeavesTheBalance()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        player.Coins = 50;
        player.Tokens = 2;

        Assert.False(player.PayCost(FPlayerData.Currency.Coin, 80, true));
        Assert.False(player.PayCost(FPlayerData.Currency.Money, 1, true));
        Assert.Equal(50, player.Coins);

        Assert.True(player.PayCost(FPlayerData.Currency.Token, 2, false));
        Assert.Equal(0, player.Tokens);
        Assert.Equal(50, player.Coins);
    }

    [Fact]
    public void CanAskToRateUntilNeverAskOrThisVersionWasRated()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        Assert.True(player.CanAskToRate());

        player.RatedVersion = FVersionInfo.GetVersionString();
        Assert.False(player.CanAskToRate());

        player.RatedVersion = "1.0.0-older";
        FAdManager.UserRateNever();
        Assert.False(player.CanAskToRate());
    }

    [Fact]
    public void QuestRewardGivesCoinsForGoodAndABoostThatIsUsedOnce()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        FQuestReward reward = new FQuestReward();
        reward.LoadXml(Xml("<Reward Name=\"Prize\"><Effect Coin=\"1\" Amount=\"100\"/><Effect BoostNuke=\"1\" Amount=\"1\"/></Reward>"));
        FBoost nuke = new FBoost { Name = "BoostNuke", ID = 1 };

        reward.Apply(true);

        Assert.Equal(100, player.Coins);
        Assert.Equal(1, player.GetBoostCount(nuke));
        Assert.True(player.PayForBoost(nuke));
        Assert.False(player.PayForBoost(nuke));
    }

    [Fact]
    public void ATipPlaceSavedBeforeTheTipsFileShrankStartsOverAtTheFirstTip()
    {
        ClearSavedData();
        FPlayerData player = NewSession();
        Tips.Load("<Tips><Tip>One</Tip><Tip>Two</Tip><Tip>Three</Tip></Tips>");
        FTipManager.GetNextTip();
        FTipManager.GetNextTip();   // saves the place: the third tip

        Tips.Load("<Tips><Tip>One</Tip><Tip>Two</Tip></Tips>");
        player = NewSession();
        player.Load();

        Assert.Equal("One", FTipManager.GetNextTip());
    }
}

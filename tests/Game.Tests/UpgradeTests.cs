using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestData;

public class UpgradeTests
{
    // Two heroes (Frank = 0, Stein = 1), a Copper/Silver card chain for both and one card for each hero.
    static FUpgradeManager SetUp(int coins)
    {
        Engine.Reset();
        PreviewLabs.PlayerPrefs.DeleteAll();
        FApp.HeroManager = new FHeroManager();
        FApp.HeroManager.LoadXml(Xml("<Heroes><Hero name=\"Frank\" prefab=\"HeroFrank\"/><Hero name=\"Stein\" prefab=\"HeroStein\"/></Heroes>"));
        FApp.StatManager = new FStatManager();
        FApp.StatManager.LoadXml(Xml("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/></Stats>"));
        FApp.QuestManager = new FQuestManager();
        FApp.QuestManager.LoadXml(Xml("<Quests/>"));
        FApp.UpgradeManager = new FUpgradeManager();
        FApp.UpgradeManager.LoadXml(Xml("<Upgrades>"
            + "<Upgrade Name=\"MagnetCopper\" Cost=\"100\"/>"
            + "<Upgrade Name=\"MagnetSilver\" Prereq=\"MagnetCopper\" Cost=\"300\"/>"
            + "<Upgrade Name=\"Sneakers\" Cost=\"50\"><Hero Name=\"Frank\"/></Upgrade>"
            + "<Upgrade Name=\"Armor\" Cost=\"50\"><Hero Name=\"Stein\"/></Upgrade>"
            + "</Upgrades>"));
        FApp.CurrentPlayerData = new FPlayerData();
        FApp.CurrentPlayerData.Coins = coins;
        return FApp.UpgradeManager;
    }

    [Fact]
    public void BuyingAnAffordableUpgradeRaisesItsCountAndLowersTheCoins()
    {
        FUpgradeManager upgrades = SetUp(150);

        Assert.True(upgrades.BuyUpgrade("MagnetCopper"));

        Assert.Equal(1, upgrades.GetUpgradeCount("MagnetCopper"));
        Assert.Equal(50, FApp.CurrentPlayerData.Coins);
    }

    [Fact]
    public void UnaffordableOrLockedUpgradesAreRefused()
    {
        FUpgradeManager upgrades = SetUp(250);

        Assert.False(upgrades.BuyUpgrade("MagnetSilver"));     // prerequisite not owned
        Assert.True(upgrades.BuyUpgrade("MagnetCopper"));
        Assert.False(upgrades.BuyUpgrade("MagnetCopper"));     // at its limit
        Assert.False(upgrades.CanAffordUpgrade("MagnetSilver"));
        Assert.False(upgrades.BuyUpgrade("MagnetSilver"));     // 300 coins, 150 left

        Assert.Equal(1, upgrades.GetUpgradeCount("MagnetCopper"));
        Assert.Equal(0, upgrades.GetUpgradeCount("MagnetSilver"));
        Assert.Equal(150, FApp.CurrentPlayerData.Coins);
    }

    [Fact]
    public void StoreShowsTheHerosCardsEachAtItsHighestOwnedTier()
    {
        FUpgradeManager upgrades = SetUp(1000);
        List<string> cards = new List<string>();

        upgrades.GetBonusScreenUpgrades(0, cards);
        Assert.Equal(new[] { "MagnetCopper", "Sneakers" }, cards);

        upgrades.BuyUpgrade("MagnetCopper");
        upgrades.BuyUpgrade("MagnetSilver");
        cards.Clear();
        upgrades.GetBonusScreenUpgrades(1, cards);
        Assert.Equal(new[] { "MagnetSilver", "Armor" }, cards);
    }

    [Fact]
    public void ElevatorOffersOwnedCardsOfThisHeroOnly()
    {
        FUpgradeManager upgrades = SetUp(0);
        foreach (string name in new[] { "MagnetCopper", "MagnetSilver", "Sneakers", "Armor" })
        {
            upgrades.GetUpgrade(name).Count = 1;
        }
        FHero frank = new GameObject("HeroFrank").AddComponent<FHero>();
        frank.HDID = 0;
        List<string> valid = new List<string>();

        upgrades.GetValidUpgrades(frank, valid);

        Assert.Equal(new[] { "MagnetSilver", "Sneakers" }, valid);
    }

    [Fact]
    public void MissingCoinsPointToTheSmallestMoneyPackThatCoversThem()
    {
        FUpgradeManager upgrades = SetUp(50);
        FApp.IAPManager = new FIAPManager();
        FApp.IAPManager.LoadXml(Xml("<IAPPacks>"
            + "<Pack Name=\"Coins100\" Item=\"Coin\" ItemCount=\"100\" Currency=\"Money\" PlayID=\"coins_100\"/>"
            + "<Pack Name=\"Coins500\" Item=\"Coin\" ItemCount=\"500\" Currency=\"Money\" PlayID=\"coins_500\"/>"
            + "<Pack Name=\"Coins2000\" Item=\"Coin\" ItemCount=\"2000\" Currency=\"Money\" PlayID=\"coins_2000\"/>"
            + "</IAPPacks>"));

        Assert.Equal("Coins500", upgrades.GetPackNeededToAffordUpgrade("MagnetSilver").Name);
    }
}

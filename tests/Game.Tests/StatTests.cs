using Xunit;
using static TestData;

public class StatTests
{
    static FStatManager LoadStats(string xml)
    {
        FStatManager manager = new FStatManager();
        manager.LoadXml(Xml(xml));
        return manager;
    }

    [Fact]
    public void FloatStatCountsFloatsAndReportsItsType()
    {
        UnityEngine.Engine.Reset();
        FStatManager stats = LoadStats("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/></Stats>");

        stats.Event(null, FStat.StatAction.AddTime, 1.25f);
        stats.Event(null, FStat.StatAction.AddTime, 2.5f);

        FStat time = stats.GetStat("LifetimeGameTime");
        Assert.Equal(FStat.StatType.CounterFloat, time.Type);
        Assert.Equal(3.75f, time.GetCountFloat());
    }

    [Fact]
    public void CardBoughtInTheStoreCountsInTheStoreStats()
    {
        UnityEngine.Engine.Reset();
        PreviewLabs.PlayerPrefs.DeleteAll();
        FApp.HeroManager = new FHeroManager();
        FApp.HeroManager.LoadXml(Xml("<Heroes><Hero name=\"Frank\" prefab=\"HeroFrank\"/></Heroes>"));
        FApp.StatManager = LoadStats("<Stats>"
            + "<Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/>"
            + "<Stat Name=\"LifetimeCards\" Type=\"CounterInt\" Action=\"BuyCard\" State=\"Active\"/>"
            + "<Stat Name=\"LifetimeCardUpgrades\" Type=\"CounterInt\" Action=\"BuyUpgrade\" State=\"Active\"/>"
            + "<Stat Name=\"OwnsMagnetSilver\" Type=\"CounterInt\" Action=\"HaveCard\" Object=\"MagnetSilver\" State=\"Active\"/>"
            + "</Stats>");
        FApp.QuestManager = new FQuestManager();
        FApp.QuestManager.LoadXml(Xml("<Quests/>"));
        FApp.UpgradeManager = new FUpgradeManager();
        FApp.UpgradeManager.LoadXml(Xml("<Upgrades><Upgrade Name=\"MagnetCopper\" Cost=\"100\"/><Upgrade Name=\"MagnetSilver\" Prereq=\"MagnetCopper\" Cost=\"300\"/></Upgrades>"));
        FApp.SoundManager = new FSoundManager();
        FApp.CurrentPlayerData = new FPlayerData();
        FApp.CurrentPlayerData.Coins = 400;
        FApp.HUD = new UnityEngine.GameObject("HUD").AddComponent<FHUD>();
        FBonusCardScreen store = new UnityEngine.GameObject("BonusCardScreen").AddComponent<FBonusCardScreen>();
        UnityEngine.Engine.Step();
        store.TabMode = FBonusCardScreen.TabModes.Card;

        Assert.True(store.BuyUpgrade(FApp.UpgradeManager.GetUpgrade("MagnetCopper")));
        Assert.True(store.BuyUpgrade(FApp.UpgradeManager.GetUpgrade("MagnetSilver")));

        Assert.Equal(1, FApp.StatManager.GetIntCounter("LifetimeCards"));
        Assert.Equal(1, FApp.StatManager.GetIntCounter("LifetimeCardUpgrades"));
        Assert.Equal(1, FApp.StatManager.GetIntCounter("OwnsMagnetSilver"));
    }

    [Fact]
    public void CoinsTheHeroEarnsCountInLifetimeCoins()
    {
        UnityEngine.Engine.Reset();
        FApp.StatManager = LoadStats("<Stats>"
            + "<Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/>"
            + "<Stat Name=\"LifetimeCoins\" Type=\"CounterInt\" Action=\"AddCoin\" State=\"Active\"/>"
            + "</Stats>");
        FApp.CurrentPlayerData = new FPlayerData();
        UnityEngine.GameObject heroObject = new UnityEngine.GameObject("HeroFrank");
        heroObject.SetActive(false);
        FHero hero = heroObject.AddComponent<FHero>();

        hero.AddCoins(5, false, false);
        hero.AddCoins(3, false, false);

        Assert.Equal(8, ((FStatCounterInt)FApp.StatManager.GetStat("LifetimeCoins")).Count);
    }

    [Fact]
    public void AQuestTaskWhoseSecondStatDidNotLoadCountsItsFirst()
    {
        UnityEngine.Engine.Reset();
        FApp.StatManager = LoadStats("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/></Stats>");
        FQuestTask task = new FQuestTask();
        task.LoadXml(Xml("<Task Name=\"Ch2Floors\"><Stat Type=\"CounterInt\" Action=\"AddFloor\" MaxCount=\"2\"/><Stat Type=\"CounterInteger\"/></Task>"));

        task.Enable();
        FApp.StatManager.Event(null, FStat.StatAction.AddFloor, 1);

        Assert.Equal(0.5f, task.GetProgress());
    }
}

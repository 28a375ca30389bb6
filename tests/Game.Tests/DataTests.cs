using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;
using static TestData;

public class DataTests
{
    // Access to the loaders' static lists, which outlive a test.
    class Buckets : FBucketer { public static void Clear() { mBucketInfos.Clear(); } }
    class Tips : FTipManager { public static int Reset() { int n = mTips.Count; mTips.Clear(); return n; } }

    [Fact]
    public void EveryDataFileLoadsThroughItsManagerWithoutError()
    {
        FApp.Init(); // the app instance, made once per run: the pool's prefab lookup needs it
        Engine.Reset();
        foreach (string name in new[] { "CoinCopper", "CoinSilver", "CoinHealth", "CrateSmall", "MobSpider", "CollectableCookie" })
        {
            GameObject prefab = new GameObject(name);
            prefab.SetActive(false);
            Engine.RegisterPrefab(name, prefab);
        }
        GameObject helper = new GameObject("zzzzzzAudioHelper");
        helper.SetActive(false);
        helper.AddComponent<AudioSource>();
        helper.AddComponent<FAudioHelper>();
        Engine.RegisterPrefab("Prefabs/Misc/zzzzzzAudioHelper", helper);
        XmlDocument sounds = new XmlDocument();
        sounds.LoadXml(((TextAsset)Resources.Load("SoundSets", typeof(TextAsset))).text);
        foreach (XmlElement sound in sounds.GetElementsByTagName("Sound"))
        {
            Engine.RegisterAsset("Sounds/" + sound.GetAttribute("Name"), new AudioClip());
        }
        Buckets.Clear();
        Tips.Reset();

        // FApp.Init
        FApp.ParseConfigs();
        Assert.Equal("http://127.0.0.1:8080/", FComboServer.RootURL);
        FBucketer.Init("Buckets");
        Assert.Equal("60-120", FBucketer.Bucket("GameTime", 90f));

        // FApp.Init2
        FApp.HeroManager = FHeroManager.CreateFromXmlFile("Heroes");
        Assert.Equal(1, FApp.HeroManager.GetHeroByPrefab("HeroStein").ID);
        FApp.StatManager = FStatManager.CreateFromXmlFile("Stats");
        Assert.IsType<FStatCounterFloat>(FApp.StatManager.GetStat("LifetimeGameTime"));
        FApp.QuestManager = FQuestManager.CreateFromXmlFile("Quests");
        Assert.Equal(2, FApp.QuestManager.NumberQuests);
        Assert.Equal(3, FApp.QuestManager.GetQuest("Chapter2").Tasks.Count);
        Assert.Same(FApp.QuestManager.GetQuest("Chapter2").GetTask("Ch2Spiders"), FApp.StatManager.GetStat("Ch2SpidersStat0").QuestTask);
        FApp.LootTableManager = FLootTableManager.CreateFromXmlFile("Loot");
        Assert.Equal(6, FApp.LootTableManager.LootTables.Count);
        FApp.UpgradeManager = FUpgradeManager.CreateFromXmlFile("Upgrades");
        Assert.Equal(2, FApp.UpgradeManager.GetUpgrade("MagnetGold").GetUpgradeLevel());
        Assert.False(FApp.UpgradeManager.GetUpgrade("MechaLegs").ValidForHero(FApp.HeroManager.GetHeroByName("Stein").ID));
        List<string> cards = new List<string>();
        FApp.UpgradeManager.GetBonusScreenUpgrades(0, cards);
        FApp.UpgradeManager.GetBonusScreenUpgrades(1, cards);
        foreach (string card in cards) // the store re-syncs a bought tier's cell by its SortKey: a card's tiers share it
            for (FUpgrade tier = FApp.UpgradeManager.GetUpgrade(card); tier.Children.Count > 0; tier = tier.Children[0])
                Assert.Equal(tier.SortKey, tier.Children[0].SortKey);
        FApp.BuffManager = FBuffManager.CreateFromXmlFile("Buffs");
        Assert.Equal(2, FApp.BuffManager.GetBuff("Slime").Effects.Count);
        FApp.SoundManager = FSoundManager.CreateFromXmlFile("SoundSets");
        Assert.NotNull(FApp.SoundManager.GetSoundSet("MainMenuTheme"));
        FApp.IAPManager = FIAPManager.CreateFromXmlFile("IAPPacks");
        Assert.Equal("FrankFanClub", FApp.IAPManager.StoreIDMap["frank_fan_club"].Name);
        Assert.NotEqual(FPlayerData.Currency.Money, FApp.IAPManager.GetPack("ExtraLifePOP").Currency);
        FApp.BoostManager = FBoostManager.CreateFromXmlFile("Boosts");
        Assert.Equal("BoostCard", FApp.BoostManager.GetBoost(2).Name);
        Assert.NotNull(FApp.BoostManager.GetBoost(FApp.BoostManager.GetBoost("PrizeNuke").RealBoostName));
        Assert.NotNull(FApp.UpgradeManager.GetUpgrade(FApp.BoostManager.GetBoost("PrizeCoins").RewardEffect));
        FApp.TextNuggetManager = FTextNuggetManager.CreateFromXmlFile("TextNuggets");
        List<FTextNugget> credits = new List<FTextNugget>();
        FApp.TextNuggetManager.GetNuggets(FTextNugget.Categories.Credit, credits);
        Assert.Equal(3, credits.Count);
        Assert.True(FTipManager.Init());
        Assert.Equal(5, Tips.Reset());
        FAchievementManager.Init();
        Assert.True(FAchievementManager.StatHasAchievements("LifetimeFloors"));
        FAdManager.Init();
        Assert.NotNull(FAdManager.GetAdPlacement("Early"));
        Assert.NotNull(FAdManager.GetAdPlacement("Default"));

        // FBootstrap
        FApp.FloorDescriptionManager = new FFloorDescriptionManager();
        Assert.True(FApp.FloorDescriptionManager.LoadFromXmlFile("Floors"));
        Assert.NotNull(FApp.FloorDescriptionManager.GetFloorDescription("DefaultLevel"));
        Assert.Equal(3, FApp.FloorDescriptionManager.NameSets.Count);
        Assert.Equal(5, FApp.FloorDescriptionManager.RoomIDs.Count);
        Assert.True(FApp.FloorDescriptionManager.GetTagID("SkeletonFloor") >= 0);

        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ThresholdsInTenthsFromZeroToOneEndAtOne()
    {
        FBucketInfo tenths = new FBucketInfo();
        Assert.True(tenths.LoadXml(Xml("<Bucket><Thresholds Start=\"0\" End=\"1\" Increment=\"0.1\"/></Bucket>")));

        Assert.Equal(11, tenths.Thresholds.Count);
        Assert.Equal("> 1", tenths.Bucket(1.05f));
    }

    [Fact]
    public void ARoomsEnableListSwitchesThoseChildrenOfACopyOn()
    {
        Engine.Reset();
        FApp.FloorDescriptionManager = new FFloorDescriptionManager();
        FRoomInfo info = new FRoomInfo();
        Assert.True(info.LoadXml(Xml("<Room Name=\"Room_Spiders_112\"><Enable Name=\"Spider\"/><Disable Name=\"Crate\"/></Room>")));
        GameObject room = new GameObject("Room_Spiders_112");
        GameObject spider = new GameObject("Spider");
        spider.transform.parent = room.transform;
        spider.SetActive(false);
        new GameObject("Crate").transform.parent = room.transform;

        info.ProcessInstantiatedRoom(room);

        Assert.True(spider.activeSelf);
        Assert.False(room.transform.Find("Crate").gameObject.activeSelf);
    }

    [Fact]
    public void AnEffectsAmountReadsTheSameOnADeviceThatWritesDecimalCommas()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            FBuffEffect effect = new FBuffEffect();
            Assert.True(effect.ParseEffectNode(Xml("<Effect Variable=\"CollectionRadius\" Op=\"Mul\" Amount=\"1.5\"/>")));
            Assert.Equal(1.5f, effect.Amount);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AMissingQuestsFileOrAQuestNamedTwiceLeavesAWorkingQuestList()
    {
        Engine.Reset();
        FQuestManager none = FQuestManager.CreateFromXmlFile("NoSuchQuests");
        none.PickCurrentQuest();
        Assert.Null(none.GetQuest("Chapter1"));

        FQuestManager quests = new FQuestManager();
        Assert.False(quests.LoadXml(Xml("<Quests><Quest Name=\"Chapter1\"/><Quest Name=\"Chapter1\"/><Quest Name=\"Chapter2\"/></Quests>")));
        Assert.Equal(2, quests.NumberQuests);
        Assert.Equal(1, quests.GetQuest("Chapter2").ID);
    }
}

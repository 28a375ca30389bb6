using UnityEngine;
using Xunit;
using static TestData;

public class CollectableTests
{
    // A hero with its buffs set up (not running: its Update drives a whole world).
    static FHero NewHero(float coinMultiplier)
    {
        FApp.QuestManager = new FQuestManager();
        FApp.QuestManager.LoadXml(Xml("<Quests/>"));
        FApp.SoundManager = new FSoundManager();
        FHero hero = new GameObject("Frank").AddComponent<FHero>();
        hero.enabled = false;
        hero.FootstepSoundSetName = hero.SlimeFootstepSoundSetName = hero.MechaFootstepSoundSetName = "";
        hero.Init(false);
        FBuffFloat multiplier = hero.GetBuff("CoinMultiplier");
        multiplier.BaseValue = coinMultiplier;
        multiplier.Update(0.0f);
        return hero;
    }

    [Fact]
    public void CollectingACoinPaysItsValueTimesTheMultiplierCountsItAndReleasesIt()
    {
        Engine.Reset();
        FApp.StatManager = new FStatManager();
        FApp.StatManager.LoadXml(Xml("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/>"
            + "<Stat Name=\"Pickups\" Type=\"CounterInt\" Action=\"Collect\" State=\"Active\"/></Stats>"));
        FApp.CurrentPlayerData = new FPlayerData();
        FHero hero = NewHero(2.0f);

        GameObject coinPrefab = new GameObject("Coin");
        coinPrefab.SetActive(false);
        coinPrefab.AddComponent<FCollectableCoin>().Coins = 5;
        Engine.RegisterPrefab("Pool/Coin", coinPrefab);
        GameObject poolObject = new GameObject("Pool");
        poolObject.SetActive(false);
        poolObject.AddComponent<FObjectManager>().Prefabs.Add(new FObjectManager.Entry { Name = "Coin", Prefab = coinPrefab, Count = 1 });
        poolObject.SetActive(true);
        int bank = FApp.CurrentPlayerData.Coins;
        int pickups = FApp.StatManager.GetIntCounter("Pickups", 0);

        GameObject coin = FObjectManager.GetObject("Coin");
        coin.GetComponent<FCollectable>().Collect(hero.gameObject);
        Engine.Run(1.0f);

        Assert.Equal(10, hero.Coins);
        Assert.Equal(10, hero.FloorCoins);
        Assert.Equal(bank + 10, FApp.CurrentPlayerData.Coins);
        Assert.Equal(pickups + 1, FApp.StatManager.GetIntCounter("Pickups", 0));
        Assert.False(coin.activeSelf);
        Assert.Same(coin, FObjectManager.GetObject("Coin"));
    }

    [Theory]
    [InlineData(false, 5.0f)]   // MaxHeight above the start
    [InlineData(true, 4.0f)]    // MobMode: MaxHeight is the world height of the peak
    public void AParabolaGoesFromTheStartOverThePeakToFinalPositionInFlightTime(bool mobMode, float peak)
    {
        Engine.Reset();
        GameObject rock = new GameObject("Rock");
        rock.transform.position = new Vector3(0, 1, 0);
        FParabolicMotion motion = rock.AddComponent<FParabolicMotion>();
        motion.FinalPosition = new Vector3(6, 0, 0);
        motion.FlightTime = 1.0f;
        motion.MaxHeight = 4.0f;
        motion.MobMode = mobMode;

        Engine.Step();
        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), rock.transform.position) < 0.5f);
        float top = rock.transform.position.y;
        for (int i = 1; i < 60; i++)
        {
            Engine.Step();
            top = Mathf.Max(top, rock.transform.position.y);
        }

        Assert.InRange(top, peak - 0.01f, peak + 0.0001f);
        Assert.True(Vector3.Distance(new Vector3(6, 0, 0), rock.transform.position) < 0.001f);
        Engine.Step();
        Assert.Null(rock.GetComponent<FParabolicMotion>());
    }

    [Fact]
    public void AnAggregatorSendsItsCompletionOnceThoughMoreOfItsObjectsAreCollected()
    {
        Engine.Reset();
        GameObject[] coins = { new GameObject("Coin1"), new GameObject("Coin2"), new GameObject("Coin3") };
        PanelTests.Recipient door = new GameObject("Door").AddComponent<PanelTests.Recipient>();
        FGameplayEventAggregator aggregator = new GameObject("Aggregator").AddComponent<FGameplayEventAggregator>();
        aggregator.Objects = coins;
        aggregator.TriggerMode = FGameplayEventAggregator.TriggerModes.Collect;
        aggregator.CompleteCount = 2;
        aggregator.Recipient = door.gameObject;
        aggregator.RecipientMethod = "Answer";
        Engine.Step();

        foreach (GameObject coin in coins)
            coin.GetComponent<FGameplayEventHandler>().OnCollect(coin);

        Assert.Equal(1, door.Calls);
    }
}

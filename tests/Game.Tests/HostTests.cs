using System.Reflection;
using UnityEngine;
using Xunit;

public class HostTests
{
    class Buckets : FBucketer { public static void Clear() { mBucketInfos.Clear(); } }

    /// <summary>A new player's game (owning the cards given) started through the host, as `dotnet run --project host` does.</summary>
    static void Boot(string cards = "")
    {
        Engine.Reset();
        foreach (FieldInfo field in typeof(FApp).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsLiteral && !field.IsInitOnly)
                field.SetValue(null, null);
        typeof(FApp).GetField("mNeedsInit2", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        Buckets.Clear();
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.SetString("PlayerData.Upgrades", cards);

        Program.RegisterAll();
        Program.Start();
        Engine.Run(3);
    }

    static void Do(string command)
    {
        Program.Command(command.Split(' '));
    }

    [Fact]
    public void BootThroughTheHostsRegistrationShowsTheMainMenuWithTheCurrentChapter()
    {
        Boot();

        Assert.True(FApp.HUD.MainMenu.On);
        Assert.Same(FApp.HUD.MainMenu, FApp.HUD.TopScreen);
        FQuest quest = FApp.QuestManager.CurrentQuest;
        Assert.Equal(quest.ChapterName + ": " + quest.VisibleName, FApp.HUD.MainMenu.CurrentQuest.text.Replace("\n", " "));
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>Play, the story, then the countdown's "tap anywhere": the run is on.</summary>
    static FHero StartRun()
    {
        Do("send MainMenu ButtonPlay");
        Do("wait 5");
        Do("tap");          // the story
        Do("wait 1");
        Do("tap");          // tap anywhere to play
        Do("wait 3");
        return FApp.Hero;
    }

    [Fact]
    public void ARunCrossesTheFloorRidesTheElevatorWithTheCardTouchedAndGoesOnOnTheNextFloor()
    {
        Boot("PowerJolt=1/SpeedCopper=1/MagnetCopper=1/");
        FHero hero = StartRun();
        Assert.True(hero.Grounded && hero.Moving);
        Assert.Equal(0f, hero.transform.position.y, 3);

        FElevatorPanel panel = FApp.HUD.GameScreen.ElevatorPanel;
        for (int i = 0; i < 60 && !panel.gameObject.activeInHierarchy; i++)
            Do("wait 1");
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(0, hero.FloorID);

        Do("send OkPanel ButtonOk");
        Do("tap BonusCards1");
        string touched = panel.BonusCards[1].Upgrade.VisibleName;
        Assert.Equal(touched, panel.CardName.text);
        Do("send ElevatorPanel ButtonConfirm");
        Assert.Equal(touched, FApp.UpgradeManager.GetUpgrade(panel.Result).VisibleName);
        Do("wait 3");
        Assert.Equal(1, hero.FloorID);
        Assert.Equal(FWorld.cFloorHeight, hero.transform.position.y, 3);
        Assert.True(hero.Moving && hero.HorizontalDirection.x < 0);
        Assert.Equal(3, FApp.World.Floors.Count);
        Assert.Equal(0, Engine.ErrorCount);
    }

    static float Peak(int frames)
    {
        float peak = 0f;
        for (int i = 0; i < frames; i++, Engine.Step())
            peak = Mathf.Max(peak, FApp.Hero.transform.position.y);
        return peak;
    }

    [Fact]
    public void ATapJumpsAndAHeldTapJumpsHigher()
    {
        Boot();
        StartRun();
        Do("tap");
        float tap = Peak(120);
        Do("tap 0.4");
        float held = Peak(120);
        Assert.True(tap > 1f && held > tap);
        Assert.True(FApp.Hero.Grounded);
    }

    [Fact]
    public void ATwoFingerTapFiresTheElectroBombAtAMobAhead()
    {
        Boot();
        FHero hero = StartRun();
        FApp.World.UseBoost(FApp.BoostManager.GetBoost("BoostNuke"), null);
        // a spider where a room's spawn point would put one
        GameObject mob = FObjectManager.GetObject("MobSpider");
        mob.transform.parent = FApp.World.GetHeroFloor().FloorObject.transform;
        mob.transform.position = hero.transform.position + new Vector3(8f, 0f, 0f);

        Do("tap2");
        Assert.Equal(0, hero.NukeCharges);
        Assert.True(mob.GetComponent<FMob>().MarkedForNuke);
        Engine.Step();
        Assert.True(Time.timeScale < 1f);
    }

    [Fact]
    public void TheDeathScreenIsStillUpAfterAStoreVisitFromIt()
    {
        Boot();
        FApp.CurrentPlayerData.FirstGameTutorial = false;   // past the tutorial and the story, a death offers to continue
        FApp.CurrentPlayerData.ShowStoryIntro = false;
        FApp.HUD.MainMenu.ButtonPlay();
        Engine.Run(6);
        FApp.HUD.GameScreen.CountdownPanel.ButtonInput();
        FApp.Hero.QueueDamage(1000f);
        Engine.Run(3);
        Assert.True(FApp.HUD.GameScreen.KilledBar.On);

        FApp.HUD.GameScreen.ButtonResourceStore();          // Yes on "You need an Extra Life Zap"
        Engine.Run(1);
        FApp.HUD.BonusCardScreen.ButtonBack();
        Engine.Run(1);

        Assert.True(FApp.HUD.GameScreen.KilledBar.On);
        Assert.True(FApp.World.PendingOver);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void AFloorHiddenAboveTheStartShowsWhenTheElevatorActivatesIt()
    {
        Boot();
        StartRun();
        FWorld world = FApp.World;
        world.GenerateFloor(2);
        world.TestGenerateLevel = false;    // a level laid out by hand: the hero's floor and the next are on at the start
        world.ActivateInitialFloors();
        Assert.False(world.GetFloor(2).FloorObject.activeSelf);

        world.ActivateFloor(2);             // what the elevator does two floors below it

        Assert.True(world.GetFloor(2).FloorObject.activeSelf);
    }

    [Fact]
    public void TheBombReadySignStaysUpWhenFullPowerComesSoonAfterPartPower()
    {
        Boot();
        StartRun();
        FGameScreen game = FApp.HUD.GameScreen;

        game.TurnOnNukePanel(75);
        Do("wait 1");
        game.TurnOnNukePanel(100);
        Do("wait 2");

        Assert.True(game.NukeReadyObject.activeSelf);
        Assert.False(game.NukeProgressObject.activeSelf);
    }

    [Fact]
    public void TheQuestCompleteScreenWithoutAStoryPanelGoesOnToTheNextQuestAndCloses()
    {
        Boot();
        FQuestCompleteScreen screen = FApp.HUD.QuestCompleteScreen;
        screen.StoryPanel = null;

        screen.TurnOn(FApp.QuestManager.CurrentQuest);
        for (int i = 0; i < 20 && screen.On; i++)
        {
            Do("wait 1");
            screen.ButtonTap();
        }

        Assert.True(screen.Off);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ATeleporterTurnedOffDuringItsFlyOverStillPutsTheHeroAtItsTarget()
    {
        Boot();
        FHero hero = StartRun();
        GameObject target = new GameObject("TeleportTarget");
        target.transform.position = hero.transform.position + new Vector3(20f, 0f, 0f);
        FTeleporter teleporter = new GameObject("Teleporter").AddComponent<FTeleporter>();
        teleporter.TeleportLocation = target.transform;
        Engine.Step();

        teleporter.TriggerEnter(hero.gameObject);
        Engine.Step();
        Assert.Equal(FTeleporter.States.WaitingForCamera, teleporter.State);
        teleporter.TurnOff();      // e.g. the room's last mob dies while the camera flies over
        Engine.Run(3);

        Assert.False(hero.ExternallyControlled);
        Assert.True(FApp.World.CountingTime);
        Assert.True(hero.transform.position.x > target.transform.position.x - 1f);
        Assert.Equal(FTeleporter.States.WaitingToSpawnLoot, teleporter.State);
    }

    [Fact]
    public void AMobsFireballTrackingTheHeroAtHisHeightStaysWhereItIsWhileTheGameIsPaused()
    {
        Boot();
        FHero hero = StartRun();
        FProjectile fireball = FObjectManager.GetObject("Fireball").GetComponent<FProjectile>();
        fireball.Mob = FObjectManager.GetObject("MobSpider").GetComponent<FMob>();
        fireball.SetDirection(true);
        Engine.Step();
        Vector3 tracking = hero.transform.position + hero.GetComponent<CharacterController>().center - new Vector3(fireball.TrackXOffset, 0f, 0f);
        fireball.transform.position = tracking;

        Do("send GameScreen ButtonMenu");
        Engine.Step();

        Assert.True(FApp.World.Paused);
        Assert.Equal(tracking, fireball.transform.position);
    }

    [Fact]
    public void AJumpShowsTheJumpAnimationUntilItEndsThenJumpIdleForTheHeroAndForAMob()
    {
        Boot();
        FHero hero = StartRun();
        hero.JumpAnim = "Jump";
        hero.JumpIdleAnim = "JumpIdle";
        GameObject mob = FObjectManager.GetObject("MobSpider");
        mob.transform.parent = FApp.World.GetHeroFloor().FloorObject.transform;
        mob.transform.position = hero.transform.position + new Vector3(12f, 0f, 0f);
        mob.GetComponent<FMob>().Jump = FMob.JumpModes.Timed;
        mob.GetComponent<FMob>().JumpIdleAnim = "JumpIdle";
        mob.SendMessage("OnBecameVisible");    // what its renderer gets, on screen

        Do("tap");
        for (int i = 0; i < 10; i++)
            Engine.Step();

        Assert.False(hero.Grounded);
        Assert.True(hero.AnimationObject.GetComponent<Animation>().IsPlaying("Jump"));
        Assert.False(mob.GetComponent<CharacterController>().isGrounded);
        Assert.True(mob.GetComponent<Animation>().IsPlaying("Jump"));
        for (int i = 0; i < 25; i++)
            Engine.Step();
        Assert.False(mob.GetComponent<CharacterController>().isGrounded);
        Assert.True(mob.GetComponent<Animation>().IsPlaying("JumpIdle"));
    }

    [Fact]
    public void AMobDestroyedWhenNotVisibleLivesUntilItHasBeenSeenAndLeftTheScreen()
    {
        Boot();
        FHero hero = StartRun();
        GameObject mob = FObjectManager.GetObject("MobSpider");
        mob.transform.parent = FApp.World.GetHeroFloor().FloorObject.transform;
        mob.transform.position = hero.transform.position + new Vector3(12f, 0f, 0f);
        mob.GetComponent<FMob>().DestroyWhenNotVisible = true;
        Engine.Step();
        Engine.Step();
        Assert.True(mob != null);

        mob.SendMessage("OnBecameVisible");         // what its renderer gets from the camera
        Engine.Step();
        Assert.True(mob != null);
        mob.SendMessage("OnBecameInvisible");
        Engine.Step();
        Assert.True(mob == null);
    }

    [Fact]
    public void AFireballThatDiedFacingLeftComesBackFromThePoolWholeAndFacingTheWayItIsSent()
    {
        Boot();
        StartRun();
        FProjectile fireball = FObjectManager.GetObject("Fireball").GetComponent<FProjectile>();
        GameObject flame = new GameObject("Flame");
        flame.AddComponent<MeshRenderer>();
        flame.transform.parent = fireball.transform;
        fireball.SetDirection(false);
        fireball.StartCoroutine(fireball.PlayDeathEffect());
        Engine.Run(6);
        Assert.False(fireball.gameObject.activeSelf);

        Assert.Same(fireball.gameObject, FObjectManager.GetObject("Fireball"));
        fireball.SetDirection(true);

        Assert.True(fireball.transform.localScale.x > 0f);
        Assert.True(flame.GetComponent<Renderer>().enabled);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AHeroHitHeadOnByAFireballIsKnockedBackWhicheverWayHeRuns(bool runningLeft)
    {
        Boot();
        FHero hero = StartRun();
        if (runningLeft)
        {
            hero.ImmediateLowLeveDirectionChange();
            Engine.Run(1);
        }
        FProjectile fireball = FObjectManager.GetObject("Fireball").GetComponent<FProjectile>();
        fireball.SetDirection(runningLeft);
        fireball.Damage = 0.01f;
        fireball.HeroStunVelocity = new Vector3(-20f, 0f, 0f);
        fireball.Launch();
        float x = hero.transform.position.x;

        fireball.SendMessage("OnTriggerEnter", hero.GetComponent<CharacterController>(), SendMessageOptions.RequireReceiver);
        Engine.Run(0.3f);

        Assert.True(hero.Stunned);
        Assert.True((hero.transform.position.x - x) * hero.HorizontalDirection.x < -1f);
    }
}

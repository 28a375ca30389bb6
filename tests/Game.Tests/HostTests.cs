using System.Reflection;
using UnityEngine;
using Xunit;

public class HostTests
{
    class Buckets : FBucketer { public static void Clear() { mBucketInfos.Clear(); } }

    static void Boot()
    {
        Engine.Reset();
        foreach (FieldInfo field in typeof(FApp).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsLiteral && !field.IsInitOnly)
                field.SetValue(null, null);
        typeof(FApp).GetField("mNeedsInit2", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        Buckets.Clear();

        Program.RegisterAll();
        Program.Start();
        Engine.Run(3);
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

    [Fact]
    public void TheDeathScreenIsStillUpAfterAStoreVisitFromIt()
    {
        PreviewLabs.PlayerPrefs.DeleteAll();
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
}

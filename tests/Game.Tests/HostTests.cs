using System.Reflection;
using UnityEngine;
using Xunit;

public class HostTests
{
    class Buckets : FBucketer { public static void Clear() { mBucketInfos.Clear(); } }

    /// <summary>A new player's game started through the host, as `dotnet run --project host` does.</summary>
    static void Boot()
    {
        Engine.Reset();
        foreach (FieldInfo field in typeof(FApp).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsLiteral && !field.IsInitOnly)
                field.SetValue(null, null);
        typeof(FApp).GetField("mNeedsInit2", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        Buckets.Clear();
        PreviewLabs.PlayerPrefs.DeleteAll();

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

    [Fact]
    public void ARunCrossesTheFloorRidesTheElevatorAndGoesOnOnTheNextFloor()
    {
        Boot();
        Do("send MainMenu ButtonPlay");
        Do("wait 5");
        Do("tap");          // the story
        Do("wait 1");
        Do("tap");          // tap anywhere to play
        Do("wait 3");
        FHero hero = FApp.Hero;
        Assert.True(hero.Grounded && hero.Moving);
        Assert.Equal(0f, hero.transform.position.y, 3);

        FElevatorPanel panel = FApp.HUD.GameScreen.ElevatorPanel;
        for (int i = 0; i < 60 && !panel.gameObject.activeInHierarchy; i++)
            Do("wait 1");
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(0, hero.FloorID);

        Do("send OkPanel ButtonOk");
        Do("send ElevatorPanel ButtonConfirm");
        Do("wait 3");
        Assert.Equal(1, hero.FloorID);
        Assert.Equal(FWorld.cFloorHeight, hero.transform.position.y, 3);
        Assert.True(hero.Moving && hero.HorizontalDirection.x < 0);
        Assert.Equal(3, FApp.World.Floors.Count);
        Assert.Equal(0, Engine.ErrorCount);
    }
}

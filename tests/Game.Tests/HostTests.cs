using System.Reflection;
using UnityEngine;
using Xunit;

public class HostTests
{
    class Buckets : FBucketer { public static void Clear() { mBucketInfos.Clear(); } }

    [Fact]
    public void BootThroughTheHostsRegistrationShowsTheMainMenuWithTheCurrentChapter()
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

        Assert.True(FApp.HUD.MainMenu.On);
        Assert.Same(FApp.HUD.MainMenu, FApp.HUD.TopScreen);
        FQuest quest = FApp.QuestManager.CurrentQuest;
        Assert.Equal(quest.ChapterName + ": " + quest.VisibleName, FApp.HUD.MainMenu.CurrentQuest.text.Replace("\n", " "));
        Assert.Equal(0, Engine.ErrorCount);
    }
}

using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void UserConfigOverridesTheGameConfigAndBadLinesAreReported()
    {
        Engine.Reset();
        File.WriteAllText(FApp.UserConfigFilename, "// mine\nNumSessionsBeforeAds = 7|||GameTimeBetweenAds = 12.5\nNoSuchSetting\nNumSessionsBeforeAds = many\n");
        try
        {
            FApp.ParseConfigs();

            Assert.Equal("http://127.0.0.1:8080/", FComboServer.RootURL);   // from GameConfig
            Assert.Equal(300f, FAdManager.CalendarTimeBetweenAds);             // from GameConfig, not overridden
            Assert.Equal(7, FAdManager.NumSessionsBeforeAds);                  // int, after the game's 3
            Assert.Equal(12.5f, FAdManager.GameTimeBetweenAds);                // float, split on |||
            Assert.Equal(2, Engine.ErrorCount);                                // an unknown name, a value of the wrong type
        }
        finally
        {
            File.Delete(FApp.UserConfigFilename);
            FApp.ParseConfigs();
        }
        Assert.Equal(3, FAdManager.NumSessionsBeforeAds);
    }

    [Fact]
    public void TheMusicSwitchIsWrittenToTheUserConfigAndReadAtTheNextStart()
    {
        Engine.Reset();
        Program.RegisterAll();
        File.WriteAllText(FApp.UserConfigFilename, "NumSessionsBeforeAds = 7\n");
        FApp.SoundManager = FSoundManager.CreateFromXmlFile("SoundSets");
        try
        {
            FApp.ParseConfigs();
            new GameObject("OptionScreen").AddComponent<FOptionScreen>().ButtonMusic();   // Music: Off

            FApp.ParseConfigs();                                                         // as at the next start
            FApp.SoundManager.PlayMusic("MainMenuTheme");
            Assert.False(FApp.SoundManager.IsMusicPlaying());
            Assert.Equal(7, FAdManager.NumSessionsBeforeAds);                            // the player's other line kept
        }
        finally
        {
            File.Delete(FApp.UserConfigFilename);
            FApp.ParseConfigs();
        }
    }
}

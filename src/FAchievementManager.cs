using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

// Achievements, defined in Resources "Achievements": each one is earned by a stat reaching a threshold
// (<Achievement Name="id" Stat="StatName" Threshold="100"/>) or by completing a quest
// (<Achievement Name="id" Quest="QuestName"/>). Progress is reported through Social once the user is signed in.
public static class FAchievementManager {
  private class Achievement {
    public string Name;
    public string Stat;
    public float Threshold;
    public string Quest;
    public double ReportedProgress = -1.0;
  }

  private static List<Achievement> mAchievements;
  private static List<Achievement> Achievements {
    get {
      // stats ask for their achievements while they load, before Init
      if (mAchievements == null) {
        LoadXml("Achievements");
      }
      return mAchievements;
    }
  }

  private static bool mInitialized;
  public static bool Initialized { get { return mInitialized; } }

  public static void Init() {
    mInitialized = true;

    // the sign-in may have finished before we were ready
    if (Social.localUser.authenticated) {
      Authenticated();
    }
  }

  private static void LoadXml(string filename) {
    mAchievements = new List<Achievement>();
    try {
      TextAsset textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.LoadXml(textAsset.text);

      foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
        XmlElement element = node as XmlElement;
        if (element == null) {
          continue;
        }
        Achievement achievement = new Achievement();
        achievement.Name = element.GetAttribute("Name");
        achievement.Stat = element.GetAttribute("Stat");
        achievement.Quest = element.GetAttribute("Quest");
        float.TryParse(element.GetAttribute("Threshold"), NumberStyles.Float, CultureInfo.InvariantCulture, out achievement.Threshold);
        mAchievements.Add(achievement);
      }
    } catch (Exception e) {
      Debug.LogError("Failed during load of Achievements file: " + e);
    }
  }

  // the user signed in: bring every achievement up to date
  public static void Authenticated() {
    foreach (Achievement achievement in Achievements) {
      if (FUtil.StringValid(achievement.Stat)) {
        SyncForStat(achievement.Stat);
      } else {
        SyncForQuest(achievement.Quest);
      }
    }
  }

  public static void ShowAchievementsUI() {
    Social.ShowAchievementsUI();
  }

  public static bool StatHasAchievements(string statName) {
    foreach (Achievement achievement in Achievements) {
      if (achievement.Stat == statName) {
        return true;
      }
    }
    return false;
  }

  public static void SyncForStat(string statName) {
    if (!Social.localUser.authenticated) {
      return;
    }

    FStat stat = FApp.StatManager.GetStat(statName);
    float count = (stat.Type == FStat.StatType.CounterFloat) ? stat.GetCountFloat() : stat.GetCountInt();
    foreach (Achievement achievement in Achievements) {
      if (achievement.Stat == statName) {
        ReportProgress(achievement, Mathf.Clamp(100.0f * count / achievement.Threshold, 0.0f, 100.0f));
      }
    }
  }

  public static void SyncForQuest(string questName) {
    if (!Social.localUser.authenticated) {
      return;
    }

    FQuest quest = FApp.QuestManager.GetQuest(questName);
    if (quest == null || !quest.Complete) {
      return;
    }
    foreach (Achievement achievement in Achievements) {
      if (achievement.Quest == questName) {
        ReportProgress(achievement, 100.0);
      }
    }
  }

  // report only progress the platform has not been told yet (stats sync on every change)
  private static void ReportProgress(Achievement achievement, double progress) {
    if (progress <= achievement.ReportedProgress) {
      return;
    }
    achievement.ReportedProgress = progress;
    Social.ReportProgress(achievement.Name, progress, (success) => {
      // not delivered: try again on the next sync
      if (!success) {
        achievement.ReportedProgress = -1.0;
      }
    });
  }
}

/*
 * Signs the local player in to the platform social service and mirrors the top of the "Distance"
 * leaderboard into a shared static list of name and score entries. Init starts sign-in; on success
 * ProcessAuth lets the achievement manager continue and then calls Refresh, which loads scores,
 * then loads the matching user profiles, and only then rebuilds the list and notifies the HUD.
 * Scores hands out the same list instance that Refresh clears and refills, so holders see updates
 * in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class FLeaderboardManager {
  protected static ILeaderboard DistanceLeaderboard;

  protected static List<FScoreEntry> mScores = new List<FScoreEntry>();
  public static List<FScoreEntry> Scores { get { return mScores; } }

  public static void Init() {
    Social.localUser.Authenticate(ProcessAuth);
  }

  public static void ShowLeaderboardUI() {
    Social.ShowLeaderboardUI();
  }

  protected static void ProcessAuth(bool success) {
    if (!success) {
      Debug.Log("FLeaderboardManager did not authenticate.");
      return;
    }
    Debug.Log("FLeaderboard manager authenticated as: " + Social.localUser.userName);

    // Give the task a chance to complete now that we have an OS login token
    if (FAchievementManager.Initialized) {
      FAchievementManager.Authenticated();
    }

    Refresh();
  }

  public static void ReportScore(string leaderboardID, int score) {
    Social.ReportScore(score, leaderboardID, (success) => { });
  }

  /// <summary>
  /// The float is scaled by 100 and truncated toward zero, so 3.759 is reported as 375.
  /// </summary>
  public static void ReportScore(string leaderboardID, float score) {
    Social.ReportScore((long)(100.0f * score), leaderboardID, (success) => { });
  }

  public static void Refresh() {
    ILeaderboard leaderboard = Social.CreateLeaderboard();
    leaderboard.id = "Distance";
    leaderboard.userScope = UserScope.Global;
    leaderboard.range = new Range(1, 25);
    leaderboard.timeScope = TimeScope.AllTime;

    leaderboard.LoadScores(result => {
      if (!result) {
        Debug.LogError("could not get scores");
        return;
      }

      // get list of userids
      IScore[] scores = leaderboard.scores;
      string[] userIDList = new string[scores.Length];
      for (int i = 0; i < scores.Length; i++) {
        IScore score = scores[i];
        Debug.Log("score-- user: " + score.userID + " val: " + score.value);
        userIDList[i] = score.userID;
      }

      // get name of users from user ids
      Social.LoadUsers(userIDList, (users) => {
        // Clearing waits until the profiles arrive, so the previous entries stay readable during
        // both loads; a user ID that appears on several scores adds one entry per score.
        mScores.Clear();
        foreach (IUserProfile user in users) {
          Debug.Log("userID: " + user.id + " name: " + user.userName);
          foreach (IScore score in scores) {
            if (score.userID == user.id) {
              Debug.Log("MATCH: userID: " + user.id + " name: " + user.userName + " score: " + score.value);
              mScores.Add(new FScoreEntry(user.userName, (int)score.value, FScoreEntryTypes.GameCenter, user.image));
            }
          }
        }

        if (FApp.HUD != null) {
          FApp.HUD.ScoresUpdated();
        }
      });
    });
  }
}

/*
 * Static entry points for achievements and leaderboards, plus private callbacks that write service
 * events to the Unity log, with failures logged through LogError. Only the service-ready callback
 * goes beyond logging: it passes authentication on to FAchievementManager.
 */
using UnityEngine;

public class FGameCircle
{
    public static void Init()
    {
    }

    public static void ShowAchievementsUI()
    {
    }

    public static void ShowLeaderboardUI()
    {
    }

    public static void ReportProgress(string achievementID, float progress)
    {
    }

    public static void ReportScore(string leaderboardID, int score)
    {
    }

    /// <summary>
    /// The only callback with an effect besides logging; FAchievementManager is told the player is
    /// authenticated.
    /// </summary>
    private static void ServiceReadyEvent()
    {
        UnityEngine.Debug.Log("serviceReadyEvent");
        FAchievementManager.Authenticated();
    }

    private static void ServiceNotReadyEvent(string param)
    {
        UnityEngine.Debug.LogError("serviceNotReadyEvent: " + param);
    }

    private static void PlayerAliasReceivedEvent(string playerAlias)
    {
        UnityEngine.Debug.Log("playerAliasReceivedEvent: " + playerAlias);
    }

    private static void UpdateAchievementSucceededEvent()
    {
        UnityEngine.Debug.Log("updateAchievementSucceededEvent");
    }

    private static void UpdateAchievementFailedEvent(string param)
    {
        UnityEngine.Debug.LogError("updateAchievementFailedEvent: " + param);
    }
}

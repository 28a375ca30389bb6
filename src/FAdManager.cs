using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FAdManager
{
    public static float GameTimeBetweenRatingRequests = 20*60; // 20 minutes between asking to rate
    public static float CalendarTimeBetweenRatingRequests = 24 * 60 * 60; // 1 day between rate asks
    public static float GameTimeToIgnoreSessionCount = 60F * 60F; // if go over this time in a session, ignore session count for rating prompt
    public static int NumSessionsBeforeRatingRequest = 3; // AFTER X sessions
    public static int NumSessionsBeforeAds = 3; // after X sessions
    public static float GameTimeBetweenAds = 30f;
    public static float CalendarTimeBetweenAds = 5 * 60;
    public static float GameTimeBetweenEarlyAds = 30f;
    public static float CalendarTimeBetweenEarlyAds = 5 * 60;
    public static float TimeSinceAppStartedBeforeAd = 120f;
    public static float TimeSinceMultitaskToBeNewSession = 30f;
    public static float ChartboostMoreGamesWeight = 1f;

    protected static Dictionary<string, FAdPlacement> mPlacements = new Dictionary<string, FAdPlacement>();
    protected static DateTime TimeWeBecameActive = DateTime.MaxValue;
    protected static DateTime TimeWeResignedActive = DateTime.MinValue;
    protected static bool mFirstSessionRecorded = false;

    public static Texture2D testTexture = null;



    public static void PossiblyShowAd()
    {
        if (IsTooEarlyInSession())
        {
            // try early ad trigger
            if (CanShowEarlyAd())
            {   
                ShowAdPlacement("Early");
                SaveEarlyAdTime();
            }
            return;
        }

        if (CanAskToRate())
        {
            ShowUserRateDialog();
            return;
        }

        // Can an ad be shown?
        if (!CanShowDefaultAd())
        {
            return;
        }

        // update timing info to prevent future ads before time
        SaveDefaultAdTime();

        ShowAdPlacement("Default");
    }

    protected static void ShowAdPlacement(string placementName)
    {
        if (!mFirstSessionRecorded)
        {
            return;
        }

        FAdPlacement placement = GetAdPlacement(placementName);
        if (placement == null)
        {
            return;
        }

        placement.Show();
    }

    public static void SaveDefaultAdTime()
    {
        FApp.CurrentPlayerData.ShowedAdGametime = FApp.StatManager.GetLifetimeGameTime();
        FApp.CurrentPlayerData.ShowedAdCalendarTime = DateTime.UtcNow;

        FApp.CurrentPlayerData.Save();
    }

    public static void SaveEarlyAdTime()
    {
        FApp.CurrentPlayerData.ShowedEarlyAdGametime = FApp.StatManager.GetLifetimeGameTime();
        FApp.CurrentPlayerData.ShowedEarlyAdCalendarTime = DateTime.UtcNow;

        FApp.CurrentPlayerData.Save();
    }


    public static bool CanShowDefaultAd()
    {
        if (FConfig.AlwaysShowAds)
        {
            return true;
        }
        if (FApp.CurrentPlayerData.NumSessions < NumSessionsBeforeAds)
        {
            return false;
        }

        // check enough time
        float deltaGame = FApp.StatManager.GetLifetimeGameTime() - FApp.CurrentPlayerData.ShowedAdGametime;
        if (deltaGame < GameTimeBetweenAds)
        {
            return false;
        }
        TimeSpan deltaCal = DateTime.UtcNow - FApp.CurrentPlayerData.ShowedAdCalendarTime;
        if (deltaCal.TotalSeconds < CalendarTimeBetweenAds) // only allow if call time between ticks is large (will prevent ads after future time jumps)
        {
            return false;
        }

        return true;
    }

    public static bool CanShowEarlyAd()
    {
        if (FConfig.AlwaysShowAds)
        {
            return true;
        }
        if (FApp.CurrentPlayerData.NumSessions < NumSessionsBeforeAds)
        {
            return false;
        }

        // check enough time
        float deltaGame = FApp.StatManager.GetLifetimeGameTime() - FApp.CurrentPlayerData.ShowedEarlyAdGametime;
        if (deltaGame < GameTimeBetweenEarlyAds)
        {
            return false;
        }
        TimeSpan deltaCal = DateTime.UtcNow - FApp.CurrentPlayerData.ShowedEarlyAdCalendarTime;
        if (deltaCal.TotalSeconds < CalendarTimeBetweenEarlyAds) // only allow if call time between ticks is large (will prevent ads after future time jumps)
        {
            return false;
        }

        return true;
    }

    public static void SaveRatingTime()
    {
        FApp.CurrentPlayerData.AskedToRateGametime = FApp.StatManager.GetLifetimeGameTime();
        FApp.CurrentPlayerData.AskedToRateCalendarTime = DateTime.UtcNow;

        SaveDefaultAdTime(); // if rating request is shown, skip an add too, need extra reset because we can show a rating request before we've seen enough sessions
    }

    public static bool CanAskToRate()
    {
        if (!FApp.CurrentPlayerData.CanAskToRate())
        {
            return false;
        }

        float deltaGame = FApp.StatManager.GetLifetimeGameTime() - FApp.CurrentPlayerData.AskedToRateGametime;
        if (deltaGame < GameTimeBetweenRatingRequests)
        {
            return false;
        }

        if ((FApp.CurrentPlayerData.NumSessions < NumSessionsBeforeRatingRequest) && (deltaGame <= GameTimeToIgnoreSessionCount)) // only ask if have sufficient player data, or if session has gone on a bit, then default ok
        {
            return false;
        }

        TimeSpan deltaCal = DateTime.UtcNow - FApp.CurrentPlayerData.AskedToRateCalendarTime;
        if (deltaCal.TotalSeconds < CalendarTimeBetweenRatingRequests)
        {
            return false;
        }

        return true;
    }

    public static void UserRateYes()
    {
        Application.OpenURL("market://details?id=com.example.monstercrew"); 
        FApp.CurrentPlayerData.RatedVersion = FVersionInfo.GetVersionString();
    }

    public static void UserRateDeclined()
    {
    }

    public static void UserRateNever()
    {
        FApp.CurrentPlayerData.RatedVersion = "NeverAsk";
    }

    public static void ShowUserRateDialog()
    {
        SaveRatingTime();
        FApp.HUD.TurnOnRatePanel();
    }

    public static void DidBecomeActive()
    {
        TimeSpan deltaTime = DateTime.UtcNow - TimeWeResignedActive;
        TimeWeBecameActive = DateTime.UtcNow;
        if (deltaTime.TotalSeconds > TimeSinceMultitaskToBeNewSession)
        {
            NewSession();
        }
    }

    protected static void NewSession()
    {
        if (FApp.CurrentPlayerData == null)
        {
            return;
        }
        FApp.CurrentPlayerData.NumSessions++;
        FApp.CurrentPlayerData.Save();
        mFirstSessionRecorded = true;
    }

    public static void Init()
    {
        LoadDefaultPlacements();
    }

    public static void LoadDefaultPlacements()
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        try
        {
            TextAsset textAsset = (TextAsset)Resources.Load("AdPlacements", typeof(TextAsset));
            xmlDocument.LoadXml(textAsset.text);
            XmlElement root = xmlDocument.DocumentElement;
            if (root == null)
            {
                Debug.LogError("Failed to load/parse ad placements file");
            }
            else
            {
                LoadXml(root);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to load/parse ad placements file: " + e.ToString());
        }
    }

    public static void LoadXmlStringPlacements(string xmlStr )
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        try
        {
            xmlDocument.LoadXml(xmlStr);
            XmlElement root = xmlDocument.DocumentElement;
            if (root == null)
            {
                Debug.LogError("Failed to parse ad placements file");
            }
            else
            {
                LoadXml(root);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to parse ad placements file: " + e.ToString());
        }
    }

    public static bool LoadXml(XmlElement root)
    {
        mPlacements.Clear();

        foreach (XmlNode placementNode in root.ChildNodes)
        {
            if (placementNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            XmlElement placementElement = placementNode as XmlElement;
            if (placementElement == null)
            {
                continue;
            }

            FAdPlacement placement = new FAdPlacement();
            if (placement.LoadXml(placementElement))
            {
                mPlacements[placement.Name] = placement;
            }
        }

        return true;
    }


    public static void PostAppInit()
    {
        if (mFirstSessionRecorded)
        {
            return;
        }

        NewSession();
    }

    public static void WillResignActive()
    {
        TimeWeResignedActive = DateTime.UtcNow;
    }

    public static bool IsTooEarlyInSession()
    {
        TimeSpan deltaTime = DateTime.UtcNow - TimeWeBecameActive;
        if (deltaTime.TotalSeconds > TimeSinceAppStartedBeforeAd)
        {
            return false;
        }

        return true;
    }


    public static void ShowMoreGames()
    {
        // Check for internet
        if (!FApp.IsInternetReachable())
        {
            FApp.HUD.TurnOnOkPanel("More Games", "You must be connected to the Internet to view More Games.", null, string.Empty);
            return;
        }

        FChartboost.ShowMoreApps();
    }

    public static FAdPlacement GetAdPlacement(string name)
    {
        FAdPlacement result = null;
        if (mPlacements.TryGetValue(name, out result))
        {
            return result;
        }
        return null;
    }

}

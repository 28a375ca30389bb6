/*
 * Static wrapper around the Chartboost SDK for interstitial and More Apps ads; where a location is
 * optional, null defaults to CBLocation.Default. Init must run first: it creates a host object for
 * the SDK component that survives scene loads, starts caching both ad kinds and subscribes the
 * display and dismiss handlers. Those handlers switch the game screen's button bar input off while
 * an interstitial shows and back on after it closes, and each dismissal caches the next ad.
 */
using ChartboostSDK;
using System;
using UnityEngine;

public class FChartboost
{
    protected static Chartboost mChartboost;

    public static bool Available
    {
        get
        {
            return true;
        }
    }

    public FChartboost()
    {
    }

    public static void CacheInterstitial(CBLocation location = null)
    {
        if (location == null)
        {
            location = CBLocation.Default;
        }
        Chartboost.cacheInterstitial(location);
    }

    public static void CacheMoreApps()
    {
        Chartboost.cacheMoreApps(CBLocation.Default);
    }

    private static void didFinishInterstitialEvent(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Concat("didFinishInterstitialEvent: ", location));
        // Caching again at once lets a later HasCachedInterstitial check find an ad.
        FChartboost.CacheInterstitial(location);
        if (FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.ButtonBar != null && FApp.HUD.GameScreen.ButtonBar.On)
        {
            // Re-enables the buttons that didShowInterstitialEvent disabled, but only while the
            // bar is on.
            FApp.HUD.GameScreen.ButtonBar.ButtonsActive = true;
        }
    }

    private static void didFinishMoreAppsEvent(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Concat("didFinishMoreAppsEvent: ", location));
        FChartboost.CacheMoreApps();
    }

    public static void didShowInterstitialEvent(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Concat("combo didShowInterstitialEvent: ", location));
        if (FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.ButtonBar != null && FApp.HUD.GameScreen.ButtonBar.On)
        {
            FApp.HUD.GameScreen.ButtonBar.ButtonsActive = false;
        }
    }

    /// <summary>
    /// Restores button input when an interstitial fails to load, with the same on-bar check.
    /// </summary>
    public static void didFailToLoadInterstitialEvent(string param)
    {
        UnityEngine.Debug.Log("combo didFailToLoadInterstitialEvent: " + param);
        if (FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.ButtonBar != null && FApp.HUD.GameScreen.ButtonBar.On)
        {
            FApp.HUD.GameScreen.ButtonBar.ButtonsActive = true;
        }
    }

    public static bool HasCachedInterstitial(CBLocation location = null)
    {
        if (location == null)
        {
            location = CBLocation.Default;
        }
        // Returns whether an ad was ready before this call; a miss starts caching, so a later call
        // may succeed.
        bool cached = Chartboost.hasInterstitial(location);
        if (!cached)
        {
            FChartboost.CacheInterstitial(location);
        }
        return cached;
    }

    public static bool HasCachedMoreApps()
    {
        return Chartboost.hasMoreApps(CBLocation.Default);
    }

    public static void Init()
    {
        // Outside play mode nothing is created or subscribed.
        if (!Application.isPlaying)
        {
            return;
        }
        GameObject chartboostObject = new GameObject("zzzChartboost");
        UnityEngine.Object.DontDestroyOnLoad(chartboostObject);
        FChartboost.mChartboost = chartboostObject.AddComponent<Chartboost>();
        FChartboost.CacheMoreApps();
        FChartboost.CacheInterstitial(CBLocation.Default);
        Chartboost.didDisplayInterstitial += new Action<CBLocation>(FChartboost.didShowInterstitialEvent);
        Chartboost.didDismissInterstitial += new Action<CBLocation>(FChartboost.didFinishInterstitialEvent);
        Chartboost.didDismissMoreApps += new Action<CBLocation>(FChartboost.didFinishMoreAppsEvent);
    }

    public static void ShowInterstitial(CBLocation location = null)
    {
        if (location == null)
        {
            location = CBLocation.Default;
        }
        Chartboost.showInterstitial(location);
    }

    public static void ShowMoreApps()
    {
        // When nothing is cached, the player sees a message and a new cache request is made
        // instead of showing the view.
        if (!FChartboost.HasCachedMoreApps())
        {
            FApp.HUD.TurnOnOkPanel("More Games", "Unable to download More Games. Please try again later.", null, string.Empty);
            FChartboost.CacheMoreApps();
            return;
        }
        Chartboost.showMoreApps(CBLocation.Default);
        // The screen view is tracked only when the view is actually shown.
        FApp.TrackScreenView("ChartboostMoreApps");
    }
}

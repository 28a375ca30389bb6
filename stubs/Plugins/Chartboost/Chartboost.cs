// Stands in for the Chartboost Unity SDK's Chartboost class (namespace ChartboostSDK), the ad service.
// No ad is downloaded or drawn. Caching an interstitial or More Apps page for a location makes it available
// (has* true); showing an available one uses it up and at once raises didDisplayInterstitial then
// didDismissInterstitial (More Apps: didDismissMoreApps), as if the user had seen and closed it. Showing one that
// is not available does nothing. There are no click, failure or reward events and no network access.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
        private static readonly HashSet<CBLocation> mInterstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> mMoreApps = new HashSet<CBLocation>();

        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDismissMoreApps;

        public static void cacheInterstitial(CBLocation location)
        {
            mInterstitials.Add(location);
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return mInterstitials.Contains(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!mInterstitials.Remove(location))
            {
                return;
            }
            if (didDisplayInterstitial != null)
            {
                didDisplayInterstitial(location);
            }
            if (didDismissInterstitial != null)
            {
                didDismissInterstitial(location);
            }
        }

        public static void cacheMoreApps(CBLocation location)
        {
            mMoreApps.Add(location);
        }

        public static bool hasMoreApps(CBLocation location)
        {
            return mMoreApps.Contains(location);
        }

        public static void showMoreApps(CBLocation location)
        {
            if (!mMoreApps.Remove(location))
            {
                return;
            }
            if (didDismissMoreApps != null)
            {
                didDismissMoreApps(location);
            }
        }
    }
}

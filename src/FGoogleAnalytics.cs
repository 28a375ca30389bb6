/*
 * Static entry points for screen-view and event tracking, with an Android Java class handle
 * created when the type initializes.
 */
using UnityEngine;

public class FGoogleAnalytics
{
    private static AndroidJavaClass mGAObject = new AndroidJavaClass("com.dordelin.monstercrew.MonsterCrewApplication");

    public static void TrackView(string screenName)
    {
    }

    public static void TrackEvent(string category, string action, string label, long value = 0)
    {
    }
}

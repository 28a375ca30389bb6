using UnityEngine;

/// <summary>
/// Bridge between the game and the native platform.  Lives on a persistent object named "FPluginRelay",
/// which the native side sends its messages to; calls to the native side go through the app's Java class.
/// </summary>
public class FPluginRelay : MonoBehaviour
{
    protected const string cObjectName = "FPluginRelay";

    protected static FPluginRelay mInstance;
    public static FPluginRelay Instance { get { return mInstance; } }

    protected AndroidJavaClass mAppObject;

    /// <summary>  Creates the relay object, kept across scenes.
    /// </summary>
    public static void Init()
    {
        if (mInstance != null) { return; }

        GameObject relayObject = new GameObject(cObjectName);
        DontDestroyOnLoad(relayObject);
        mInstance = relayObject.AddComponent<FPluginRelay>();
        mInstance.mAppObject = new AndroidJavaClass("com.dordelin.monstercrew.MonsterCrewApplication");
    }

    /// <summary>  Tells the native side that the game has loaded and can take its messages.
    /// </summary>
    public void AppInitComplete()
    {
        mAppObject.CallStatic("AppInitComplete");
    }

    /// <summary>  Opens a link (ad click-through, store page) outside the game.
    /// </summary>
    public void HandleCustomURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>  Asks the native side for the news feed; it answers with the NewsUpdated message.
    /// </summary>
    public void RequestNews()
    {
        mAppObject.CallStatic("RequestNews");
    }

    /// <summary>  Message from the native side: the news feed as JSON.
    /// </summary>
    public void NewsUpdated(string newsJSON)
    {
        FNewsManager.NewsUpdatedJSON(newsJSON);
    }

    /// <summary>  The app goes to the background (true) or comes back (false).
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            FApp.WillResignActive();
        }
        else
        {
            FApp.DidBecomeActive();
        }
    }
}

/*
 * Holds one lazily created FApp instance whose world, camera, object manager, player data and
 * random generator are reached through static properties, next to static slots for the XML-backed
 * managers and other shared state. Startup runs in two stages. Init is called from FAppInit.Awake,
 * or on first use of Instance, and sets frame rate, quality, configs, logging and an empty player
 * profile. Init2 (a coroutine that yields between groups) or NonCoroutineInit2 then loads the
 * managers and the saved profile and places an audio listener. The mNeedsInit2 flag lets only the
 * first second-stage call run, and DidBecomeActive does nothing until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PreviewLabs;

/// <summary>
/// This is the heart and soul of the entire game.  Tracks current instances of virtually everything.
/// </summary>
public class FApp {
	/// <summary>  Screen resolution modes
	/// </summary>
	public enum ResolutionModes
	{
		/// <summary>
		/// Chosen by FAtlasSelector from the screen width: HD2 is tested first, then HD, with SD as
		/// the fallback.
		/// </summary>
		SD = 0,
		HD = 1,
		HD2 = 2
	}
	
	protected static FApp mInstance = null;             //  Singleton instance

	protected FWorld mWorld;                            //  Current world
	protected FCamera mCamera;                          //  Current camera
	protected FObjectManager mObjectManager;            //  Current object manager
	protected FPlayerData mCurrentPlayerData;           //  Current player profile
	protected int mNextLevelSeed = -1;                  //  If != -1, seed the next level will use
		
	protected FRandom mRandom = new FRandom();          //  Random number generator

	/// <summary>
	/// Reading this before startup runs Init on the spot, so once Init has completed it does not
	/// return null.
	/// </summary>
	public static FApp Instance             { get { if (mInstance == null) { Init(); } return mInstance; } }
		
	public static FWorld World              { get { return Instance.mWorld; }               set { Instance.mWorld = value; } }
	/// <summary>
	/// Returns null while no world is set, where reading the world's Hero directly would throw.
	/// </summary>
	public static FHero Hero                { get { if (Instance == null || Instance.mWorld == null) { return null; } return Instance.mWorld.Hero; } }
	public static FCamera Camera            { get { return Instance.mCamera; }              set { Instance.mCamera = value; } }
	public static FObjectManager ObjectManager { get { return Instance.mObjectManager; }    set { Instance.mObjectManager = value; } }
	public static FPlayerData CurrentPlayerData { get { return Instance.mCurrentPlayerData; } set { Instance.mCurrentPlayerData = value; } }

	public static int NextLevelSeed         { get { return Instance.mNextLevelSeed; }       set { Instance.mNextLevelSeed = value; } }

	public static FRandom Random            { get { return Instance.mRandom; }              set { Instance.mRandom = value; } }

    /// <summary>
    /// These start null and are filled by Init2 or NonCoroutineInit2, so readers must not use them
    /// before the second stage has run; FloorDescriptionManager is not assigned in this class.
    /// </summary>
    public static FLootTableManager LootTableManager { get; set; }
    public static FFloorDescriptionManager FloorDescriptionManager { get; set; }
    public static FUpgradeManager UpgradeManager { get; set; }
    public static FBuffManager BuffManager { get; set; }
    public static FHeroManager HeroManager { get; set; }
    public static FStatManager StatManager { get; set; }
    public static FQuestManager QuestManager { get; set; }
    public static FIAPManager IAPManager { get; set; }
    public static FBoostManager BoostManager { get; set; }
    public static FSoundManager SoundManager { get; set; }
	public static FTextNuggetManager TextNuggetManager { get; set; }
	
	/// <summary>
	/// Set true by Init and by LoadLevel; nothing in this class clears it.
	/// </summary>
	public static bool NeedsBootstrap { get; set; }
	public static AudioListener Listener { get; set; }
	public static FHUD HUD { get; set; }
	
	public static bool NeedClearData { get; set; }
	public static ResolutionModes ResolutionMode { get; set; }

    /// <summary>
    /// True until Init2 or NonCoroutineInit2 starts; each clears it first, so a second call of
    /// either kind returns at once.
    /// </summary>
    protected static bool mNeedsInit2 = true;

    protected static string mUserConfigFilename = null;
    /// <summary>
    /// Built from Application.persistentDataPath on first read and cached; ParseConfigs reads the
    /// user config from this path.
    /// </summary>
    public static string UserConfigFilename { get {
        if (mUserConfigFilename == null) {
            mUserConfigFilename = Application.persistentDataPath + "/UserConfig.txt";
        }
        return mUserConfigFilename;
    } }
    
    /// <summary>
    /// Null while no world is loaded; otherwise the world's own generator, separate from Random.
    /// </summary>
    public static FRandom LevelRandom { get {
        if (Instance.mWorld == null) {
            return null;
        }
        return Instance.mWorld.LevelRandom;
    } }

    /// <summary>
    /// False until an instance and a floor description manager exist, then defers to that manager.
    /// </summary>
    public static bool RoomsLoaded { get {
        if (Instance == null) { return false; }
        if (FloorDescriptionManager == null) { return false; }
        return FloorDescriptionManager.RoomsLoaded;
    } }
    
    /// <summary>  Initialize the app (Called by FAppInit during level load before the game starts)
    /// </summary>
    public static void Init() {
        // Repeat calls return here, so the settings below are applied once per run.
        if (mInstance != null) { return; }
        
        // Assigned before anything else so code below that reads mInstance, such as Log and
        // OpenLog, finds it.
        mInstance = new FApp();
        
        float InitStartTime = Time.realtimeSinceStartup;
        
        NeedsBootstrap = true;
        
        FGameCircle.Init();
        FPluginRelay.Init();
        FLeaderboardManager.Init();
        
        int MaxGibsPerFrame = 2;
        // Widths above 1439 get level 2, above 480 level 1, otherwise 0; e.g. 1440 gives 2, 1024
        // gives 1, 480 gives 0.
        int QualityLevel = (Screen.width > 1439) ? 2 : (Screen.width > 480) ? 1 : 0;
        int TargetFrameRate = 60;
		Application.targetFrameRate = TargetFrameRate;
        FGibManager.MaxSpawnsPerFrame = MaxGibsPerFrame;

        // Skipped outside play mode, so editor-time calls leave the quality setting alone.
        if(Application.isPlaying) {
            // No log file is open yet and no world exists, so Log reaches WriteLog, which writes
            // nothing; this text only appears through Debug.Log.
            Log("Set quality level: " + QualityLevel, true, true);
            QualitySettings.SetQualityLevel(QualityLevel);
        }

        // Runs before the LogFileOn check so FConfig has processed both config texts by then.
        ParseConfigs();

        if (FConfig.LogFileOn) {
            // OpenLog replaces any previous log with a fresh file under persistentDataPath.
            OpenLog("Freedom2.txt");
            Log("//===================================");
            Log("//  " + System.DateTime.Now);
            Log("//  Version: " + FVersionInfo.GetVersionString());
            Log("//===================================");
        }

		FPhysicsLayers.Init();
		
        FBucketer.Init("Buckets");

        // The profile is only constructed here; its saved values are loaded in the second stage,
        // which relies on this object existing, so Init must run first.
        mInstance.mCurrentPlayerData = new FPlayerData();
    }

    /// <summary>
    /// Coroutine form of the second startup stage; each yield return null ends the frame, spreading
    /// the XML loads over several frames in the order heroes, stats and quests, loot, upgrades and
    /// buffs, sound sets, then IAP packs, boosts, text nuggets and tips.
    /// </summary>
    public static IEnumerator Init2()
    {
        if(mNeedsInit2 == false) { yield break; }
        // Cleared before any work so a second start of this coroutine, or NonCoroutineInit2,
        // returns at once even while this one is still yielding.
        mNeedsInit2 = false;

        FVersionInfo.Init();
        FDownloadManager.Init();

        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        HeroManager = FHeroManager.CreateFromXmlFile("Heroes");
        if (HeroManager != null)
        {
            Debug.Log("Loaded Heroes.XML with " + HeroManager.Heroes.Count + " Heroes.");
        }

        StatManager = FStatManager.CreateFromXmlFile("Stats");
		QuestManager = FQuestManager.CreateFromXmlFile("Quests");

        yield return null;

        LootTableManager = FLootTableManager.CreateFromXmlFile("Loot");

        yield return null;

        UpgradeManager = FUpgradeManager.CreateFromXmlFile("Upgrades");
        BuffManager = FBuffManager.CreateFromXmlFile("Buffs");
		
		yield return null;
		
		SoundManager = FSoundManager.CreateFromXmlFile("SoundSets");

        yield return null;

        IAPManager = FIAPManager.CreateFromXmlFile("IAPPacks");
        BoostManager = FBoostManager.CreateFromXmlFile("Boosts");
		TextNuggetManager = FTextNuggetManager.CreateFromXmlFile("TextNuggets");
		FTipManager.Init();
		

        yield return null;

        FAchievementManager.Init();
        FChartboost.Init();
        FStorekit.Init();
        FAdManager.Init();
        // Loads the profile created in Init, after the store and ad setup above.
        mInstance.mCurrentPlayerData.Load();
        FNewsManager.Init();

        Debug.Log("PlayerPrefs is located at " + PreviewLabs.PlayerPrefs.GetFilename());
        Debug.Log(mInstance.mCurrentPlayerData.PlayerName + " has " + mInstance.mCurrentPlayerData.Coins + " Coins.");

        if (Application.isPlaying)
        {
            // Reuses a listener object already present under this name, otherwise instantiates the
            // prefab; the rename lets later Find calls locate the copy, and DontDestroyOnLoad
            // keeps it through LoadLevel.
            GameObject listenerObject = GameObject.Find(".AudioListener");
            if (listenerObject == null)
            {
                listenerObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Misc/AudioListener")) as GameObject;
            }

            if (listenerObject != null)
            {
                listenerObject.name = ".AudioListener";
                Listener = listenerObject.GetComponent<AudioListener>();
                GameObject.DontDestroyOnLoad(listenerObject);
            }
        }

		FGibManager.Init();
		
        //  See where the launch resolution was set.
        Debug.Log("Starting resolution: " + Screen.width + ", " + Screen.height + ".");

        FAdManager.PostAppInit();
        // Called after mNeedsInit2 was cleared, so its guard lets the news, ad and countdown
        // handling run now.
        DidBecomeActive();
        
        // Only the coroutine path sends this notification; NonCoroutineInit2 ends after
        // DidBecomeActive.
        FPluginRelay.Instance.AppInitComplete();
    }
    
    /// <summary>
    /// Same steps and order as Init2 but all in one call, without frame yields or the
    /// AppInitComplete notification.
    /// </summary>
    public static void NonCoroutineInit2() {
        if(mNeedsInit2 == false) { return; }
        mNeedsInit2 = false;
        FVersionInfo.Init();
        FDownloadManager.Init();

        HeroManager = FHeroManager.CreateFromXmlFile("Heroes");
        if (HeroManager != null)
        {
            Debug.Log("Loaded Heroes.XML with " + HeroManager.Heroes.Count + " Heroes.");
        }

        StatManager = FStatManager.CreateFromXmlFile("Stats");
        QuestManager = FQuestManager.CreateFromXmlFile("Quests");
        LootTableManager = FLootTableManager.CreateFromXmlFile("Loot");
        UpgradeManager = FUpgradeManager.CreateFromXmlFile("Upgrades");
        BuffManager = FBuffManager.CreateFromXmlFile("Buffs");
        SoundManager = FSoundManager.CreateFromXmlFile("SoundSets");
        IAPManager = FIAPManager.CreateFromXmlFile("IAPPacks");
        BoostManager = FBoostManager.CreateFromXmlFile("Boosts");
        TextNuggetManager = FTextNuggetManager.CreateFromXmlFile("TextNuggets");
		FTipManager.Init();

        FAchievementManager.Init();
        FChartboost.Init();
        FStorekit.Init();
        FAdManager.Init();
        mInstance.mCurrentPlayerData.Load();
        FNewsManager.Init();

        Debug.Log("PlayerPrefs is located at " + PreviewLabs.PlayerPrefs.GetFilename());
        Debug.Log(mInstance.mCurrentPlayerData.PlayerName + " has " + mInstance.mCurrentPlayerData.Coins + " Coins.");

        if (Application.isPlaying)
        {
            GameObject listenerObject = GameObject.Find(".AudioListener");
            if (listenerObject == null)
            {
                listenerObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Misc/AudioListener")) as GameObject;
            }

            if (listenerObject != null)
            {
                listenerObject.name = ".AudioListener";
                Listener = listenerObject.GetComponent<AudioListener>();
                GameObject.DontDestroyOnLoad(listenerObject);
            }
        }

        FGibManager.Init();
		
        //  See where the launch resolution was set.
        Debug.Log("Starting resolution: " + Screen.width + ", " + Screen.height + ".");

        FAdManager.PostAppInit();
        DidBecomeActive();
    }

	/// <summary>
	/// Does nothing outside play mode. FileMode.Create truncates an existing file of the same name,
	/// and FileShare.Read lets others read the file while this writer holds it.
	/// </summary>
	public static void OpenLog(string name) {
        if(Application.isPlaying == false) { return;}
        
        if (mInstance.mLogFile != null) {
            mInstance.mLogFile.Close();
        }
        string path = Application.persistentDataPath + "/" + name;
		FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		mInstance.mLogFile = new StreamWriter(stream);
		Debug.Log("Logfile is located at: " + path);
	}
	
	/// <summary>
	/// Full path of the open log file, or null when there is no instance, no log, or the writer's
	/// stream is not a FileStream.
	/// </summary>
	public static string LogFileName { get {
		if (mInstance == null) { return null; }                                         // no app instance
		if (mInstance.mLogFile == null) { return null; }                                // no log file
		FileStream stream = mInstance.mLogFile.BaseStream as FileStream;
		if (stream == null) { return null; }
		return stream.Name;
	} }

	/// <summary>
	/// Closing and nulling makes WriteLog skip afterwards and lets OpenLog start a new file.
	/// </summary>
	public static void CloseLog() {
		if (mInstance.mLogFile != null) {
			mInstance.mLogFile.Close();
			mInstance.mLogFile = null;
		}
	}
	
    protected StreamWriter mLogFile;

    /// <summary>
    /// With a world present the text goes to the world's Log instead of straight to the file;
    /// unityLog also echoes it to the Unity console.
    /// </summary>
    public static void Log(string text, bool unityLog = false, bool testFlightLog = false) {
        if (mInstance.mWorld != null) {
            mInstance.mWorld.Log(text);
        } else {
            WriteLog(text);
        }

        if (unityLog) {
            Debug.Log(text);
        }
    }

    /// <summary>
    /// Flushes after every line so the file on disk stays current for ReadLog; with no log open the
    /// text is dropped.
    /// </summary>
    public static void WriteLog(string text) {
        if (mInstance.mLogFile != null) {
            mInstance.mLogFile.WriteLine(text);
            mInstance.mLogFile.Flush();
        }
    }
    
    /// <summary>
    /// Opens a second read handle with FileShare.ReadWrite so it can coexist with the open writer;
    /// disposing the reader closes that handle.
    /// </summary>
    public static string ReadLog() {
        string name = LogFileName;
        if (name == null) { return null; }
        FileStream stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using (StreamReader reader = new StreamReader(stream)) {
            return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// Feeds the built-in GameConfig text asset, then the user config file, to FConfig in that
    /// order; either source is skipped if it is missing.
    /// </summary>
    public static void ParseConfigs() {
        TextAsset gameConfigText = (TextAsset)Resources.Load("GameConfig", typeof(TextAsset));
        if (gameConfigText != null) {
            FConfig.ProcessString(gameConfigText.text);
        }

        Debug.Log("User config location: " + UserConfigFilename);

        if (File.Exists(UserConfigFilename)) {
            using (StreamReader reader = new StreamReader(UserConfigFilename)) {
                FConfig.ProcessString(reader.ReadToEnd());
            }
        }
    }
    
    /// <summary>
    /// Re-reads both config sources after the user config has been written.
    /// </summary>
    public static void ConfigSaved() {
        ParseConfigs();
    }

    /// <summary>
    /// Puts up the load screen and clears any pending tap before the scene switch, and flags
    /// NeedsBootstrap for the next scene; HUD must already be set.
    /// </summary>
    public static void LoadLevel(string levelName) {
        HUD.AddScreen(HUD.LoadScreen, false, true);
        HUD.ClearTap();
        
        NeedsBootstrap = true;
        Application.LoadLevel(levelName);
    }

	/// <summary>
	/// Returns early until the second startup stage has run.
	/// </summary>
	public static void DidBecomeActive() {
        if(mNeedsInit2) { return; }
		Debug.Log("FApp:DidBecomeActive");
        FNewsManager.RequestNewsUpdate(false);
        FAdManager.DidBecomeActive();
		
		// pop up the countdown clock when the game becomes active again
		if (World != null && World.Active && !World.Paused && HUD != null && HUD.GameScreen != null) {
			HUD.GameScreen.ShowCountdownCountdown(-1, null, string.Empty);
		}
	}
	
	/// <summary>
	/// Forwards to FAdManager only; unlike DidBecomeActive it has no startup guard.
	/// </summary>
	public static void WillResignActive() {
		Debug.Log("FApp:WillResignActive");
		FAdManager.WillResignActive();
    }

    public static void LogMemCounts() {
    }

    /*! Shows the story intro on the quest screen. */
    public static void PlayIntroMovie() {
        //  Unity would not instantiate the video player until some time later and the intro
        //  always played on Android.  Moving this to the game's intro screen, which includes
        //  a static (non-playing) version of Earth.
        Debug.Log("Showing alternate intro.");
        // If the quest screen is already showing, only its story view is opened; otherwise the
        // screen is turned on in story mode.
        if (HUD.QuestScreen.On) {
            HUD.QuestScreen.ShowStory();
        } else {
            HUD.TurnOnQuestScreenStoryMode();
        }
    }
    public const string IntroMovie = "http://video.example/intro_39797989.m3u8";

    /*! Returns true if any network connection is open.
     *  NOTE: This function appears to only work on Android.
     */
    public static bool IsInternetReachable() {
        // Calls an IsInternetReachable method on the current Unity player activity through the
        // Java bridge; the using blocks release both Java references.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
            return jo.Call<bool>("IsInternetReachable");
        }
    }

    public static void TrackScreenView(string screenName) {
        // The first call logs the screen as an event prefixed with TurnOn, e.g. Shop becomes
        // TurnOnShop; the second reports the plain name as a view.
        FFlurry.LogEvent("TurnOn" + screenName);
        FGoogleAnalytics.TrackView(screenName);
    }

    public static void TrackEvent(string eventName) {
        FFlurry.LogEvent(eventName);
        // Sent under the category uncategorized with an empty label and a value of -1.
        FGoogleAnalytics.TrackEvent("uncategorized", eventName, string.Empty, -1);
    }
}

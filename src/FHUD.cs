/*
 * Runs the game's HUD: it owns the stack of full screens, the popup panels, single-pointer tap
 * tracking and deferred texture unloading. Input arrives through HandleInput, which opens a tap
 * and tells the hero, and later closes it on release. Between those calls, Update keeps the tap's
 * latest point current during live play. Screens go through AddScreen and RemoveScreen so that
 * normally only the top one is on, and MainMenu is pushed when RemoveScreen with popStack empties
 * the stack. Texture owners pair LoadedTexture with UnloadTexture, and LateUpdate unloads textures
 * whose count reached zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FHUD : MonoBehaviour
{
    public FMainMenu MainMenu;
    public FBonusCardScreen BonusCardScreen;
    public FOptionScreen OptionScreen;
    public FQuestScreen QuestScreen;
    public FQuestCompleteScreen QuestCompleteScreen;
    public FGameScreen GameScreen;
    public FLoadScreen LoadScreen;
    public FStatScreen StatScreen;
    public FOkPanel OkPanel;
    public FAdPanel AdPanel;
    public FPOPPanel POPPanel;
    public FNewsPanel NewsPanel;
    public FRatePanel RatePanel;
    public FRestorePurchasesPanel RestorePurchasesPanel;
    public FWaitPanel WaitPanel;
    public FFPSGraph FPSGraph;
    public GameObject FPSText;
    public Camera HUDCamera;
    public float SwipeLength = 80;
    public float SwipeAngle = 140;
    /// <summary>
    /// Seconds after a tap starts during which IsTapInRejumpWindow is true; Start replaces the
    /// inspector value with the player's saved RejumpWindow.
    /// </summary>
    public float RejumpWindow = 0.05f;
    public string CardSpriteTier0;
    public string CardSpriteTier1;
    public string CardSpriteTier2;

    protected bool mCheckDebugInput;

    /// <summary>
    /// Index 0 holds where the current tap began and index 1 its latest or final position, both in
    /// screen pixels as read from Input.
    /// </summary>
    protected Vector2[] mTapPoints;
    protected bool mTapInProgress;
    protected float mTapStartTime;
    /// <summary>
    /// Screens in push order; the last entry is the top, which is the one AddScreen and
    /// RemoveScreen act on.
    /// </summary>
    protected List<FScreen> mScreenStack;
    /// <summary>
    /// Counts taps begun since the last ClearTap, so comparing it with a stored value tells a new
    /// tap from one already seen.
    /// </summary>
    protected int mTapID;

    /// <summary>
    /// Textures whose reference count fell to zero since the last LateUpdate; ProcessUnloadTextures
    /// unloads and clears them.
    /// </summary>
    protected HashSet<Texture> mUnloadTextures = new HashSet<Texture>();
    /// <summary>
    /// How many LoadedTexture calls each texture has not yet matched with UnloadTexture; entries
    /// stay in the map at zero.
    /// </summary>
    protected Dictionary<Texture, int> mLoadedTextureRefCount = new Dictionary<Texture, int>();

    /// <summary>
    /// Holding the space key also counts as a tap in progress, though it never sets tap points, the
    /// start time or the tap ID.
    /// </summary>
    public bool TapInProgress { get { return mTapInProgress || Input.GetKey(KeyCode.Space); } }
    /// <summary>
    /// Both tap points read as zero whenever no tap is open, including right after EndTap has
    /// stored the release position.
    /// </summary>
    public Vector2 FirstTapPoint { get { if (mTapInProgress) return mTapPoints[0]; else return Vector2.zero; } }
    public Vector2 LastTapPoint { get { if (mTapInProgress) return mTapPoints[1]; else return Vector2.zero; } }
    /// <summary>
    /// Null when the stack is empty or not yet created.
    /// </summary>
    public FScreen TopScreen { get { if (mScreenStack == null || mScreenStack.Count <= 0) return null; else return mScreenStack[mScreenStack.Count - 1]; } }
    public float TapStartTime { get { return mTapStartTime; } }
    public int TapID { get { return mTapID; } }


	/// <summary>
	/// FApp is initialised and the tap buffer and screen stack are created here, before any Start
	/// runs, so other components may push screens from their own Start.
	/// </summary>
	void Awake()
	{
        FApp.Init();
        mTapPoints = new Vector2[2];
        mScreenStack = new List<FScreen>();
	}

	/// <summary>
	/// Finds the NGUI camera that renders this object's layer and enables debug input on every
	/// platform but iPhone. It then hides each assigned popup without transition, hides the FPS
	/// displays, loads the rejump window from player data and resets tap state.
	/// </summary>
	void Start()
	{
        HUDCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            mCheckDebugInput = false;
        else
            mCheckDebugInput = true;
        if (OkPanel != null)
            OkPanel.TurnOffImmediate();
        if (AdPanel != null)
            AdPanel.TurnOffImmediate();
        if (POPPanel != null)
            POPPanel.TurnOffImmediate();
        if (NewsPanel != null)
            NewsPanel.TurnOffImmediate();
        if (RatePanel != null)
            RatePanel.TurnOffImmediate();
        if (RestorePurchasesPanel != null)
            RestorePurchasesPanel.TurnOffImmediate();
        if (WaitPanel != null)
            WaitPanel.TurnOffImmediate();
        
        ShowFPSGraph(false);
        ShowFPS(false);
        RejumpWindow = FApp.CurrentPlayerData.RejumpWindow;

        ClearTap();
	}

	/// <summary>
	/// Tap positions are only tracked while a world exists and is past pregame, not over and not
	/// paused; in any other state the last stored point stays frozen.
	/// </summary>
	void Update()
	{
        if (mCheckDebugInput)
            HandleDebugInput();

        if (FApp.World == null || FApp.World.GameOver)
            return;

        if (FApp.World.Pregame)
            return;
        
        if (!FApp.World.Paused)
        {
            if (mTapInProgress)
                UpdateTap();
        }
	}

    /// <summary>
    /// Unloading in LateUpdate lets a texture that is released and reacquired earlier in the same
    /// frame escape unloading, since LoadedTexture removes it from the pending set.
    /// </summary>
    void LateUpdate()
    {
        ProcessUnloadTextures();
    }

	void HandleDebugInput()
	{
    }

    /// <summary>
    /// Called from FHUDWorldLayer on NGUI press and click events. Each call made with two or more
    /// touches while the hero has a nuke charge fires the nuke, and the tap logic still runs
    /// afterwards. A press with no tap open starts one and notifies the hero; a release while one
    /// is open only ends it.
    /// </summary>
    public void HandleInput()
    {
        if (!FApp.World || FApp.World.Pregame || FApp.World.GameOver)
            return;

        if (Input.touchCount > 1 && FApp.Hero != null && FApp.Hero.NukeCharges > 0)
            FApp.Hero.DoNuke(21f, 6f, 0.1f);

        if (!mTapInProgress && StartTap())
        {
            if (FApp.Hero)
                FApp.Hero.StartTap();
        }
        else if (mTapInProgress && EndTap())
        {
        }
    }

    /// <summary>
    /// Moved and Stationary phases are accepted as well as Began, so a finger already down when no
    /// tap is open still starts one, and the mouse counts while held, not only on its down frame.
    /// Touch is checked first. The start time uses real time, so Time.timeScale does not affect it.
    /// </summary>
    bool StartTap()
    {
        if (mTapInProgress)
            return false;
        
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                mTapPoints[0] = Input.GetTouch(0).position;
                mTapInProgress = true;
                mTapStartTime = Time.realtimeSinceStartup;
                mTapID++;
                return true;
            }
        }
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {
            mTapPoints[0] = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            mTapInProgress = true;
            mTapStartTime = Time.realtimeSinceStartup;
            mTapID++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the pointer's current position into the second tap point each frame while a finger is
    /// moving or resting, or while the mouse button is held. The result is true whenever a tap is
    /// open, whether or not a position was read.
    /// </summary>
    bool UpdateTap()
    {
        if (!mTapInProgress)
            return false;

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                mTapPoints[1] = Input.GetTouch(0).position;
                return true;
            }
        }
        if (Input.GetMouseButton(0))
        {
            mTapPoints[1] = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            return true;
        }
        return true;
    }

    /// <summary>
    /// Closes the tap only on a touch's Ended or Canceled phase or on the mouse-up frame, storing
    /// the release position; while the pointer stays down it returns false and the tap stays open.
    /// </summary>
    bool EndTap()
    {
        if (!mTapInProgress)
            return false;

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                mTapPoints[1] = Input.GetTouch(0).position;
                mTapInProgress = false;
                return true;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            mTapPoints[1] = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            mTapInProgress = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A start time of -1 makes IsTapInRejumpWindow false afterwards whenever the window is under
    /// one second, since the elapsed time is then at least one second.
    /// </summary>
    public void ClearTap()
    {
        mTapInProgress = false;
        mTapStartTime = -1;
        mTapID = 0;
    }

    /// <summary>
    /// Example: with a window of 0.05 and a tap started at 10.00 s, a check at 10.04 s gives true
    /// and one at 10.06 s gives false.
    /// </summary>
    public bool IsTapInRejumpWindow()
    {
        return Time.realtimeSinceStartup - mTapStartTime <= RejumpWindow;
    }

    /// <summary>
    /// A screen already on top is left alone and TurnOn is not called again. A screen deeper in the
    /// stack is refused unless popIfNeeded is set, in which case every screen above it is turned
    /// off and discarded. A new screen is pushed after handling the old top, and turnOn false
    /// pushes it without showing it.
    /// </summary>
    public bool AddScreen(FScreen screen, bool popIfNeeded = false, bool turnOn = true)
    {
        if (screen == null)
            return false;

        if (mScreenStack.Count > 0 && mScreenStack[mScreenStack.Count - 1] == screen)
            return true;

        if (mScreenStack.Contains(screen))
        {
            if (!popIfNeeded)
            {
                Debug.LogError("FHUD::AddScreen: Screen is already in stack, " + screen.name);
                return false;
            }
            // The target is known to be in the stack, so popping stops at it; screens popped this
            // way are removed even if they are StayInStack.
            while (mScreenStack[mScreenStack.Count - 1] != screen)
            {
                mScreenStack[mScreenStack.Count - 1].TurnOff();
                mScreenStack.RemoveAt(mScreenStack.Count - 1);
                if (mScreenStack.Count <= 0)
                {
                    Debug.LogError("FHUD::AddScreen: crazy error A, " + screen.name);
                    return false;
                }
            }
            if (turnOn)
                screen.TurnOn();
            return true;
        }

        // Example: with stack [A, B] where B is not StayInStack, adding C turns B off and leaves
        // [A, C]; if B were StayInStack the result is [A, B, C] with B hidden, or still showing if
        // B is also AlwaysOnInStack.
        if (mScreenStack.Count > 0)
        {
            FScreen curScreen = mScreenStack[mScreenStack.Count - 1];
            if (curScreen.StayInStack)
            {
                if (!curScreen.AlwaysOnInStack)
                    curScreen.TurnOff();
            }
            else
            {
                curScreen.TurnOff();
                mScreenStack.RemoveAt(mScreenStack.Count - 1);
            }
        }
        mScreenStack.Add(screen);
        if (turnOn)
            screen.TurnOn();
        return true;
    }

    public bool IsScreenInStack(FScreen screen)
    {
        for (int i = 0; i < mScreenStack.Count; i++)
            if (mScreenStack[i] == screen)
                return true;
        return false;
    }

    /// <summary>
    /// Only the top screen can be removed; any other request is logged and refused. With popStack,
    /// the screen beneath is turned back on unless AlwaysOnInStack already left it on, and an
    /// emptied stack gets MainMenu pushed. Without popStack, the new top stays in whatever state it
    /// was left.
    /// </summary>
    public bool RemoveScreen(FScreen screen, bool popStack)
    {
        if (screen == null)
            return false;

        if (mScreenStack.Count <= 0)
        {
            Debug.LogError("FHUD::TOS: Nothing in screen stack, cannot turn off, " + screen.name);
            return false;
        }

        if (mScreenStack[mScreenStack.Count - 1] != screen)
        {
            Debug.LogError("FHUD::TOS: Screen is not last on stack, " + screen.name);
            return false;
        }
        
        screen.TurnOff();
        mScreenStack.Remove(screen);
        
        if (!popStack)
            return true;

        if (mScreenStack.Count > 0)
        {
            FScreen topScreen = mScreenStack[mScreenStack.Count - 1];
            if (!topScreen.AlwaysOnInStack)
                topScreen.TurnOn();
        }
        else
        {
            AddScreen(MainMenu, false, true);
        }
        return true;
    }
    
    /// <summary>
    /// Hides every full screen without transition but leaves the screen stack as it is, so
    /// TopScreen still names the last pushed screen.
    /// </summary>
    public void TurnOffAllScreens()
    {
        MainMenu.TurnOffImmediate();
        BonusCardScreen.TurnOffImmediate();
        OptionScreen.TurnOffImmediate();
        QuestScreen.TurnOffImmediate();
        QuestCompleteScreen.TurnOffImmediate();
        GameScreen.TurnOffImmediate();
        LoadScreen.TurnOffImmediate();
        StatScreen.TurnOffImmediate();
    }

    public void LoadLevel(string levelName)
    {
        StartCoroutine(FApp.HUD.LoadLevelCoroutine(levelName));
    }

    /// <summary>
    /// Pushes the load screen and waits one frame. When there is a sound manager, it then fades the
    /// music over one second and waits that long. Only then is the level name handed to
    /// FApp.LoadLevel, so without a sound manager the load starts after that single frame.
    /// </summary>
    public IEnumerator LoadLevelCoroutine(string levelName)
    {
        FApp.HUD.AddScreen(FApp.HUD.LoadScreen, false, true);

        yield return null;

		if (FApp.SoundManager != null)
		{
			FApp.SoundManager.FadeOutMusic(1.0f);
        	yield return new WaitForSeconds(1.0f);
    	}

        FApp.LoadLevel(levelName);
    }
    
    /// <summary>
    /// Each popup helper below does nothing when its panel is unassigned, and a request while the
    /// panel is already open is dropped rather than replacing the open content.
    /// </summary>
    public void TurnOnOkPanel(string title, string text, GameObject recip = null, string recipMethod = "")
    {
        if (OkPanel == null)
            return;
        if (OkPanel.Open)
            return;
        OkPanel.TurnOnOk(title, text, recip, recipMethod);
    }
    
    public void TurnOnYesNoPanel(string title, string text, GameObject yesRecip = null, string yesRecipMethod = "", GameObject noRecip = null, string noRecipMethod = "")
    {
        if (OkPanel == null)
            return;
        if (OkPanel.Open)
            return;
        OkPanel.TurnOnYesNo(title, text, yesRecip, yesRecipMethod, noRecip, noRecipMethod);
    }

    /// <summary>
    /// Same as the overload above, but takes delegates for the two buttons instead of a target
    /// object and method names.
    /// </summary>
    public void TurnOnYesNoPanel(string title, string text, Action okButtonAction, Action cancelButtonAction)
    {
        if (OkPanel == null)
            return;
        if (OkPanel.Open)
            return;
        OkPanel.TurnOnYesNo(title, text, okButtonAction, cancelButtonAction);
    }
    
    public void TurnOffOkPanel()
    {
        if (OkPanel == null)
            return;
        if (OkPanel.Open)
            OkPanel.TurnOff();
    }
    
    public void TurnOnAdPanel()
    {
        if (AdPanel == null)
            return;
        if (AdPanel.Open)
            return;
        AdPanel.TurnOn();
    }
    
    public void TurnOffAdPanel()
    {
        if (AdPanel == null)
            return;
        if (AdPanel.Open)
            AdPanel.TurnOff();
    }
    
    /// <summary>
    /// Overload taking a pack object; the one below takes the icon, button text, currency and cost
    /// directly.
    /// </summary>
    public void TurnOnPOPPanel(string text, FIAPPack pack, GameObject recip, string buyMethod, string storeMethod, string cancelMethod)
    {
        if (POPPanel == null)
            return;
        if (POPPanel.Open)
            return;
        POPPanel.TurnOn(text, pack, recip, buyMethod, storeMethod, cancelMethod);
    }

	public void TurnOnPOPPanel(string text, string icon, string buyText, FPlayerData.Currency currencyType, float cost, GameObject recip, string buyMethod, string cancelMethod)
	{
		if (POPPanel == null)
			return;
		if (POPPanel.Open)
			return;
		POPPanel.TurnOn(text, icon, buyText, currencyType, cost, recip, buyMethod, cancelMethod);
	}
    
    public void TurnOffPOPPanel()
    {
        if (POPPanel == null)
            return;
        if (POPPanel.Open)
            POPPanel.TurnOff();
    }

    public void TurnOnNewsPanel(GameObject recip = null, string recipMethod = "")
    {
        if (NewsPanel == null)
            return;
        if (NewsPanel.Open)
            return;
        NewsPanel.TurnOn(FNewsPanel.Modes.News, recip, recipMethod);
    }

    public void TurnOffNewsPanel()
    {
        if (NewsPanel == null)
            return;
        if (NewsPanel.Open)
            NewsPanel.TurnOff();
    }
    
    /// <summary>
    /// Credits, news and about share NewsPanel in different modes, so only one can be open; any of
    /// the three turn-off helpers closes whichever is showing.
    /// </summary>
    public void TurnOnCreditsPanel(GameObject recip = null, string recipMethod = "")
    {
        if (NewsPanel == null)
            return;
        if (NewsPanel.Open)
            return;
        NewsPanel.TurnOn(FNewsPanel.Modes.Credits, recip, recipMethod);
    }

    public void TurnOffCreditsPanel()
    {
        TurnOffNewsPanel();
    }

    public void TurnOnAboutPanel(GameObject recip = null, string recipMethod = "")
    {
        if (NewsPanel == null)
            return;
        if (NewsPanel.Open)
            return;
        NewsPanel.TurnOn(FNewsPanel.Modes.About, recip, recipMethod);
    }

    public void TurnOffAboutPanel()
    {
        TurnOffNewsPanel();
    }

    public void TurnOnRatePanel()
    {
        if (RatePanel == null)
            return;
        if (RatePanel.Open)
            return;
        RatePanel.TurnOn();
    }
    
    public void TurnOffRatePanel()
    {
        if (RatePanel == null)
            return;
        if (RatePanel.Open)
            RatePanel.TurnOff();
    }

    /// <summary>
    /// RestorePurchasesPanel and WaitPanel report visibility through On rather than Open.
    /// </summary>
    public void TurnOnRestorePurchasesPanel()
    {
        if (RestorePurchasesPanel == null)
            return;
        if (RestorePurchasesPanel.On)
            return;
        RestorePurchasesPanel.TurnOn();
    }
    
    public void TurnOffRestorePurchasesPanel()
    {
        if (RestorePurchasesPanel == null)
            return;
        if (RestorePurchasesPanel.On)
            RestorePurchasesPanel.TurnOff();
    }

    /// <summary>
    /// Ignored unless the panel is showing, so a result arriving after the panel closed is dropped.
    /// </summary>
    public void ShowRestorePurchasesResult(bool success)
    {
        if (RestorePurchasesPanel != null && RestorePurchasesPanel.On)
            RestorePurchasesPanel.ShowResult(success);
    }
    
    /// <summary>
    /// Text and result strings are set before TurnOn; when the panel is already on, the call is
    /// dropped and the earlier text stays.
    /// </summary>
    public void TurnOnWaitPanel(string text, string successString, string failureString)
    {
        if (WaitPanel == null)
            return;
        if (WaitPanel.On)
            return;
        WaitPanel.Text.text = text;
        WaitPanel.SuccessString = successString;
        WaitPanel.FailureString = failureString;
        WaitPanel.TurnOn();
    }
    
    public void TurnOffWaitPanel()
    {
        if (WaitPanel == null)
            return;
        if (WaitPanel.On)
            WaitPanel.TurnOff();
    }

    public void ShowWaitPanelResult(bool success)
    {
        if (WaitPanel != null && WaitPanel.On)
            WaitPanel.ShowResult(success);
    }
    
    /// <summary>
    /// Goes straight to the screen, bypassing the screen stack.
    /// </summary>
    public void TurnOnQuestCompleteScreen(FQuest quest)
    {
        QuestCompleteScreen.TurnOn(quest);
    }

    public void TurnOnOptionScreen()
    {
        AddScreen(OptionScreen);
    }
    
    public void TurnOnQuestScreen()
    {
        AddScreen(QuestScreen);
    }

    /// <summary>
    /// The story state and turn-off flag are set before AddScreen so they are in place when TurnOn
    /// runs; if QuestScreen is already on top, AddScreen does not call TurnOn again.
    /// </summary>
    public void TurnOnQuestScreenStoryMode()
    {
        QuestScreen.TurnOnState = FQuestScreen.States.StoryIntro;
        QuestScreen.TurnOffAfterStory = true;
        AddScreen(QuestScreen);
    }
    
    /// <summary>
    /// Stats and scores share StatScreen; OpenMode is set before the screen is pushed.
    /// </summary>
    public void TurnOnStatsScreen()
    {
        StatScreen.OpenMode = FStatScreen.Modes.Stats;
        AddScreen(StatScreen);
    }
    
    public void TurnOnScoreScreen()
    {
        StatScreen.OpenMode = FStatScreen.Modes.Scores;
        AddScreen(StatScreen);
    }
    
    public void TurnOnBonusCardScreen()
    {
        AddScreen(BonusCardScreen);
    }

    /// <summary>
    /// The resource tab is selected only after the screen has been pushed and turned on.
    /// </summary>
    public void TurnOnBonusCardScreenResource()
    {
        if (BonusCardScreen != null)
        {
            AddScreen(BonusCardScreen);
            BonusCardScreen.ButtonTabResource();
        }
    }

    public void ShowFPSGraph(bool show)
    {
        if (FPSGraph != null)
            NGUITools.SetActive(FPSGraph.gameObject, show);
    }
    
    public void ShowFPS(bool show)
    {
        if (FPSText != null)
            NGUITools.SetActive(FPSText, show);
    }

    /// <summary>
    /// Example: after two LoadedTexture calls the count is 2; one UnloadTexture leaves 1 and queues
    /// nothing, and a second drops it to 0 and queues the texture for LateUpdate. Calls for a
    /// texture at 0 or never loaded are ignored, so counts never go negative.
    /// </summary>
    public void UnloadTexture(Texture texture)
    {
        if (texture == null)
            return;
        int count = 0;
        mLoadedTextureRefCount.TryGetValue(texture, out count);
        if (count == 0)
            return;
        int newCount = count - 1;
        mLoadedTextureRefCount[texture] = newCount;
        if (newCount <= 0)
            mUnloadTextures.Add(texture);
    }

    /// <summary>
    /// Removing the texture from the pending set first cancels an unload queued earlier in the same
    /// frame.
    /// </summary>
    public void LoadedTexture(Texture texture)
    {
        if (texture == null)
            return;
        mUnloadTextures.Remove(texture);
        int count = 0;
        mLoadedTextureRefCount.TryGetValue(texture, out count);
        mLoadedTextureRefCount[texture] = count + 1;
    }

    /// <summary>
    /// Every queued texture is passed to Resources.UnloadAsset once, then the set is emptied.
    /// </summary>
    protected void ProcessUnloadTextures()
    {
        foreach (Texture texture in mUnloadTextures)
            Resources.UnloadAsset(texture);
        mUnloadTextures.Clear();
    }

    /// <summary>
    /// True when any popup panel, or the game screen's boost or starting-card panel, is showing.
    /// </summary>
    public bool PopupsOpen()
    {
        if (OkPanel != null && OkPanel.Open)
            return true;
        if (AdPanel != null && AdPanel.Open)
            return true;
        if (POPPanel != null && POPPanel.Open)
            return true;
        if (NewsPanel != null && NewsPanel.Open)
            return true;
        if (RatePanel != null && RatePanel.Open)
            return true;
        if (RestorePurchasesPanel != null && RestorePurchasesPanel.On)
            return true;
        if (WaitPanel != null && WaitPanel.On)
            return true;
        if (GameScreen.BoostPanel != null && GameScreen.BoostPanel.On)
            return true;
        if (GameScreen.StartingCardPanel != null && GameScreen.StartingCardPanel.On)
            return true;
        return false;
    }

    /// <summary>
    /// Forwards to the stat screen when one is assigned.
    /// </summary>
    public void ScoresUpdated()
    {
        if (StatScreen != null)
            StatScreen.ScoresUpdated();
    }

}

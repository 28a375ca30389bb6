/*
 * Main menu screen. Its buttons open other HUD screens, start a run, exit or reset saved data, and
 * TurnOn refreshes the quest label, images, music and the news and upgrade badges. Update runs
 * each frame and checks pending work in order: a queued news popup, the back-key exit prompt, then
 * a short delayed ad. TurnOn records the ad's start time in mAdTimer and TurnOff cancels it.
 * SyncNewsCount is called from TurnOn and is also given to the news panel as its callback, and it
 * is what arms mNewsPopup.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class FMainMenu : FScreen
{
	public UILabel CurrentQuest;
	public FStoryImagePanel Background;
	public FStoryImagePanel FrankFanClub;
	public FStoryImagePanel Logo;

	public GameObject StoreNotif;
	public UILabel StoreNotifCount;
	
	public GameObject NewsNotif;
	public UILabel NewsNotifCount;
	
	public GameObject LeaderboardButton;
	
	/// <summary>
	/// Set by SyncNewsCount when the news manager has a popup waiting; Update uses it once the OK
	/// panel is closed.
	/// </summary>
	protected bool mNewsPopup = false;
	
	public const float cSecondsBeforeShowingAd = 0.25f;
	/// <summary>
	/// Real-time stamp of when the screen turned on, or -1 when no ad is pending. Example: set to
	/// 10.0 in TurnOn, the ad is shown on the first frame after realtimeSinceStartup passes 10.25,
	/// then reset to -1 so it fires once.
	/// </summary>
	protected float mAdTimer = -1.0f;

	void Start ()
	{
	}

	public override void Update()
	{
		base.Update();

		// Latch in any queued news popup as soon as the OK panel closes
		if(mNewsPopup && FApp.HUD != null && FApp.HUD.OkPanel != null && !FApp.HUD.OkPanel.Open)
		{
			// Cleared before opening the news panel so it is not reopened on every later frame.
			mNewsPopup = false;
			ButtonNews();
		}
		// Check for back button and present confirmation
		else if (Input.GetKeyDown (KeyCode.Escape) && FApp.HUD != null && FApp.HUD.OkPanel != null && !FApp.HUD.OkPanel.Open) 
		{
			// The Yes button calls ButtonExit by name on this object. The return skips the ad
			// check for this frame.
			FApp.HUD.TurnOnYesNoPanel("Aww, You're Gonna Leave?", "We hope you had fun playing Monster Crew!\n\n\nDo you really want to Exit?", this.gameObject, "ButtonExit", null, string.Empty);
			return;
		}

		// Check to show an ad shortly after the screen becomes visible
		if (mAdTimer > 0.0f)
		{
			float elapsed = Time.realtimeSinceStartup - mAdTimer;
			
			if(elapsed > cSecondsBeforeShowingAd)
			{
				FAdManager.PossiblyShowAd();
				mAdTimer = -1.0f;
			}
		}
	}

	public void ButtonPlay()
	{
		FApp.HUD.LoadLevel("testgenerate2");
		
		// Log the stat
		FApp.StatManager.Event(null, FStat.StatAction.GameStart, 1);
	}
	
	public void ButtonBonus()
	{
		FApp.HUD.AddScreen(FApp.HUD.BonusCardScreen);
	}
	
	public void ButtonOptions()
	{		
		FApp.HUD.AddScreen(FApp.HUD.OptionScreen);
	}
	
	public void ButtonQuests()
	{
		FApp.HUD.AddScreen(FApp.HUD.QuestScreen);
	}
	
	public void ButtonStats()
	{
		FApp.HUD.TurnOnStatsScreen();
	}
	
	public void ButtonNews()
	{
		FApp.HUD.TurnOnNewsPanel(this.gameObject, "SyncNewsCount");
	}
	
	public void ButtonExit()
	{
		// Asks the Android side, through a static Java call, to move the app to the background.
		AndroidJavaClass ajc = new AndroidJavaClass("com.dordelin.monstercrew.MonsterCrewApplication");
		ajc.CallStatic("GoToBackground");
	}
	
	public void ButtonMoreGames()
	{
		FAdManager.ShowMoreGames();
	}
	
	public void ButtonLeaderboards()
	{
		FApp.HUD.TurnOnScoreScreen();
	}

	public void ButtonClearData()
	{
		PreviewLabs.PlayerPrefs.DeleteAll();
		// Stored prefs and the in-memory player data are both reset before a new quest is picked,
		// so the pick works from fresh progress.
		FApp.CurrentPlayerData = new FPlayerData();
		FApp.QuestManager.PickCurrentQuest();
		FillCurrentQuest();
	}

	protected void FillCurrentQuest()
	{
		if(CurrentQuest != null)
		{
			if(FApp.QuestManager.CurrentQuest != null)
			{
				// The chapter and quest names are joined and word-wrapped over two lines.
				CurrentQuest.text = FUtil.BalancedWordWrap(FApp.QuestManager.CurrentQuest.ChapterName + ": " + FApp.QuestManager.CurrentQuest.VisibleName, 2);
			}
			else
			{
				CurrentQuest.text = "Tap for Mystery Info";
			}
		}
	}
	
	public override void TurnOn()
	{
		base.TurnOn();

		// We might just need to show our cleardata popup
		if(FApp.NeedClearData)
		{
			// OK calls ButtonClearData, which picks the quest itself. The flag is cleared so this
			// prompt shows only once.
			FApp.HUD.TurnOnOkPanel("Data is out of date!", "Your saved player data is old.  You must clear out that data in order to keep playing.  You will lose any progress, quests, coins, & bonuses.  Enjoy!", this.gameObject, "ButtonClearData");
			FApp.NeedClearData = false;
		}
		else
		{
			FApp.QuestManager.PickCurrentQuest();
		}

		if (Background != null && !Background.ImageLoaded)
			Background.LoadRandomImage();

		if (FrankFanClub != null) 
		{
			// When the player flag is off, the panel is hidden. When the flag is on and the image
			// is already loaded, the panel is left as it is.
			if (FApp.CurrentPlayerData.FrankFanClub && !FrankFanClub.ImageLoaded) 
			{
				FrankFanClub.LoadRandomImage();				
			} 
			else 
			{
				NGUITools.SetActive(FrankFanClub.gameObject, false);
			}
		}
		
		if (Logo != null && !Logo.ImageLoaded)
			Logo.LoadRandomImage();
		
		FillCurrentQuest();

		FNewsManager.RequestNewsUpdate(false);
		SyncNewsCount();
		
		// Play the main menu music because we were in some other screen like the power-up screen
		FApp.SoundManager.PlayMusic("MainMenuTheme");
		
		// Track this event
		FApp.TrackScreenView("MainMenu");

		// Kick-off timer for displaying ads
		mAdTimer = Time.realtimeSinceStartup;
		
		// Show the count of affordable upgrades
		SyncNotif();
		
		FApp.LogMemCounts();
	}
	
	public override void TurnOff()
	{
		// Logs only if the screen was actually active in the scene.
		if (gameObject.activeInHierarchy)
		{
			FFlurry.LogEvent("TurnOffMainMenu");
		}

		// Clear out any pending state
		mAdTimer = -1.0f;
		
		base.TurnOff();

	}
	
	public void SyncNewsCount()
	{
		if (NewsNotif == null || NewsNotifCount == null)
			return;
		
		int count = FNewsManager.NewCount;
		if (count <= 0)
		{
			NGUITools.SetActive(NewsNotif, false);
			return;
		}
		
		NGUITools.SetActive(NewsNotif, true);
		// The badge shows at most one digit: 3 new items shows "3", 12 shows "9+", and 0 hides the
		// badge.
		if (count > 9)
		{
			NewsNotifCount.text = "9+";
		}
		else
		{
			NewsNotifCount.text = count.ToString();		
		}
		
		// Stash whether there is a popup throughout this screen
		mNewsPopup = FNewsManager.NewPopup;
	}
	
	protected void SyncNotif()
	{
		if (StoreNotif == null || StoreNotifCount == null)
			return;
			
		// Counts the upgrades the current hero can afford, using the same 9+ cap as the news
		// badge.
		int count = FApp.UpgradeManager.GetNumberAffordableUpgrades(FApp.CurrentPlayerData.HeroDefinition.ID);
		if (count <= 0)
		{
			NGUITools.SetActive(StoreNotif, false);
			return;
		}
		
		NGUITools.SetActive(StoreNotif, true);
		if (count > 9)
		{
			StoreNotifCount.text = "9+";
		}
		else
		{
			StoreNotifCount.text = count.ToString();		
		}	
	}
}

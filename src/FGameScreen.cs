/*
 * Drives the in-game HUD: health bar, coin counter, pause and countdown flow, quest and boss bars,
 * announcements, the nuke panel and bug reports. Update runs only while a world exists and play is
 * under way. It handles Escape, removes finished health particles, feeds queued quest completions
 * to the quest bar one at a time, and keeps the single active announcement anchored. While
 * unpaused it calls UpdateNormal for health smoothing, low-health strobing, the warning sound and
 * coins. Start must run before Update because it creates the quest queue and caches the original
 * health bar colours that TurnOffHealthWarnings restores. Pausing goes ButtonMenu → ShowPause +
 * TogglePause, and resuming goes ButtonResumeGame → HidePause → a countdown or CountdownComplete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class FGameScreen : FScreen
{
	public FCountdownPanel CountdownPanel;
	public FElevatorPanel ElevatorPanel;

	/// <summary>
	/// Multiplies the warning timer before the sine, so at 4 the sine crosses zero every π/4 ≈
	/// 0.785 s; each crossing is one strobe for the forced-warning count.
	/// </summary>
	public float HealthBarWarningSpeed = 4.0f;
	/// <summary>
	/// Seeds the warning timer when a warning begins; 0.3 × 4 = 1.2 rad gives |sin| ≈ 0.93, so the
	/// first frame is already near a red peak rather than at the original colour.
	/// </summary>
	public float HealthBarWarningStartValue = 0.3f;
	public float HealthBarWarningScale = 0.1f;
	public float HealthWarningSoundFrequency = 1.0f;
	/// <summary>
	/// Smooth time, in seconds, handed to Mathf.SmoothDamp for both the paused and unpaused health
	/// bar updates.
	/// </summary>
	public float HealthBarDamping = 0.1f;

	public GameObject MenuButton;
	public GameObject WorldLayer;
	public FQuestBarPanel QuestBar;
	public FKilledPanel KilledBar;
	public FBossBar BossBar;

	public FButtonBar ButtonBar;
	public FQuestSummaryBar QuestSummaryBar;

	public FBoostPanel BoostPanel;
	public FStartingCardPanel StartingCardPanel;

	public ParticleSystem HealthBarParticles;

	public GameObject NukeReadyObject;
	public GameObject NukeProgressObject;
	public UILabel NukeProgressText;

	public GameObject AnnounceWindow;
	public UILabel AnnounceWindowTitle;
	public UILabel AnnounceWindowSubTitle;
	public UILabel AnnounceWindowText;

	public UISprite CoinSprite;
	public UILabel CoinLabel;

	public UISlider HealthBar;
	public UILabel HealthBarText;
	public UISprite HealthBarThumb;
	public string HealthWarningSound;

	public UISprite FireArmorSprite;
	public UILabel FireArmorLabel;

	/// <summary>
	/// Start sets this to -1 so the first UpdateNormal sees a change from a zero coin count and
	/// pushes the value to the counter.
	/// </summary>
	protected int mLastCoins;
	/// <summary>
	/// Reused every frame for the strobe colour; its alpha stays at the 1 it got from Color.white
	/// in Start, because only r, g and b are written.
	/// </summary>
	protected Color mTempColor;
	
	/// <summary>
	/// Shared by both SmoothDamp calls, so switching between paused and unpaused keeps the bar's
	/// motion continuous.
	/// </summary>
	protected float mHealthBarVelocity;
	/// <summary>
	/// Starts as the scene scale and is replaced by SyncHitpointBarScale, which keeps y and z and
	/// rewrites x.
	/// </summary>
	protected Vector3 mOriginalHealthBarScale;
	protected float mWarningSoundTimer;
	protected UIFilledSprite mHealthBarForeground;
	protected Color mOriginalHealthBarColor;
	protected Color mOriginalHealthBarThumbColor;
	/// <summary>
	/// Remaining sine zero crossings to strobe even when health is not low; UpdateNormal decrements
	/// it and TurnOffHealthWarnings zeroes it.
	/// </summary>
	protected int mForceHealthBarWarningStrobeCount;
	protected float mHealthBarWarningTimer;
	/// <summary>
	/// False until the first warning frame, which uses it to seed mHealthBarWarningTimer only once
	/// per warning.
	/// </summary>
	protected bool mHealthBarWarningActive;
	/// <summary>
	/// FIFO queue of completed quest tasks that arrived while the quest bar was busy.
	/// </summary>
	protected List<FQuestBarEntry> mQuestBarEntries;
	protected bool mMenuButtonActive;
	protected FUICycleImage mMenuButtonCycleImage;
	protected bool mQuestMenuButton;

	protected FThrob mCoinThrob;
	protected FPinballText mCoinPinball;
	protected FAnnounceObject mAnnouncement;
	
	public FAnnounceObject Announcement { get { return mAnnouncement; } }
	public bool MenuButtonActive { get { return mMenuButtonActive; } set { mMenuButtonActive = value; } }
	public bool QuestMenuButton { get { return mQuestMenuButton; } }

	
	void Start()
	{
		mOriginalHealthBarScale = HealthBar.gameObject.transform.localScale;

		mHealthBarForeground = HealthBar.foreground.gameObject.GetComponent<UIFilledSprite>();
		if (mHealthBarForeground != null)
		{
			mOriginalHealthBarColor = mHealthBarForeground.color;
		}

		if (HealthBarThumb != null)
		{
			mOriginalHealthBarThumbColor = HealthBarThumb.color;
		}

		mForceHealthBarWarningStrobeCount = 0;
		mHealthBarWarningActive = false;
		mHealthBarWarningTimer = 0.0f;
		
		if (HealthBarText != null)
		{
			HealthBarText.text = string.Empty;
		}
		mLastCoins = -1;
		mTempColor = Color.white;
		mMenuButtonActive = true;
		mQuestBarEntries = new List<FQuestBarEntry>();
		mQuestMenuButton = false;

		if (MenuButton != null)
		{
			mMenuButtonCycleImage = MenuButton.GetComponentInChildren<FUICycleImage>();
		}

		if (CoinSprite != null)
		{
			mCoinThrob = CoinSprite.GetComponent<FThrob>();
		}

		if (CoinLabel != null)
		{
			mCoinPinball = CoinLabel.GetComponent<FPinballText>();
		}
	}

	
	/// <summary>
	/// The early returns mean nothing below runs during pregame or after game over, including
	/// Escape handling and announcement cleanup.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if (FApp.World == null)
		{
			return;
		}

		if (FApp.World.GameOver)
		{
			return;
		}

		if (FApp.World.Pregame)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape toggles the menu only when this screen is on top and no popup is open, so
			// Escape inside a nested screen does not pause or resume play.
			if (this == FApp.HUD.TopScreen)
			{
				if (!FApp.HUD.PopupsOpen())
				{
					ButtonMenu();
				}
			}
		}

		//health particles
		if (HealthBarParticles != null)
		{
			if (HealthBarParticles.gameObject.activeSelf)
			{
				// Once the system has finished emitting, it is stopped, cleared and deactivated;
				// TurnOnHealthBarParticles reactivates the object before playing again.
				if (!HealthBarParticles.IsAlive())
				{
					HealthBarParticles.Stop();
					HealthBarParticles.Clear();
					NGUITools.SetActive(HealthBarParticles.gameObject, false);
				}
			}
		}
		
		//quest bar

		if (mQuestBarEntries.Count > 0)
		{
			// At most one queued entry is shown per frame, and only after the bar has turned
			// itself off, so completions appear in arrival order.
			if (QuestBar != null)
			{
				if (QuestBar.Off)
				{
					QuestBar.TurnOn(mQuestBarEntries[0].task);
					mQuestBarEntries.RemoveAt(0);
				}
			}
		}

		//announcements
		if (mAnnouncement != null)
		{
			if (AnnounceWindow != null && AnnounceWindow.activeSelf)
			{
				AnchorAnnouncementWindow(mAnnouncement);
			}

			// A finished announcement releases the slot, unpauses the world and hides the window
			// through StopAnnouncement.
			if (mAnnouncement.Done)
			{
				StopAnnouncement();
			}
		}
		else
		{
			//make sure window is closed when win window is open
			if (AnnounceWindow != null && AnnounceWindow.activeSelf)
			{
				NGUITools.SetActive(AnnounceWindow, false);
			}
		}
		
		// While paused, only the health bar keeps easing toward Hero.Health; strobing, text and
		// coins wait for UpdateNormal.
		if (!FApp.World.Paused)
		{
			UpdateNormal();
		}
		else //paused
		{
			//health bar
			HealthBar.sliderValue = Mathf.SmoothDamp(HealthBar.sliderValue, FApp.Hero.Health, ref mHealthBarVelocity, HealthBarDamping, float.PositiveInfinity, Time.deltaTime);
		}
	}

	/// <summary>
	/// Runs each unpaused frame. FApp.Hero is used after checking World.Hero, so both are expected
	/// to refer to the same live hero.
	/// </summary>
	protected void UpdateNormal()
	{
		if (FApp.World.Hero == null)
		{
			return;
		}

		//health bar
		HealthBar.sliderValue = Mathf.SmoothDamp(HealthBar.sliderValue, FApp.Hero.Health, ref mHealthBarVelocity, HealthBarDamping, float.PositiveInfinity, Time.deltaTime);

		if (HealthBarText != null)
		{
			// The numeric hitpoint text is visible only while the elevator panel is on; the
			// activeSelf checks avoid calling SetActive every frame.
			if (ElevatorPanel == null || !ElevatorPanel.On)
			{
				if (HealthBarText.gameObject.activeSelf)
				{
					NGUITools.SetActive(HealthBarText.gameObject, false);
				}
			}
			else
			{
				if (!HealthBarText.gameObject.activeSelf)
				{
					NGUITools.SetActive(HealthBarText.gameObject, true);
				}

				// Both values round up, so 12.2 of 30 hitpoints reads "13 / 30".
				int curHitpoints = Mathf.CeilToInt(FApp.Hero.Hitpoints);
				int maxHitpoints = Mathf.CeilToInt(FApp.Hero.MaximumHitpoints);
				HealthBarText.text = curHitpoints.ToString() + " / " + maxHitpoints.ToString();
			}
		}

		//health warnings
		if (FApp.Hero.LowHealth || mForceHealthBarWarningStrobeCount > 0)
		{
			// With the elevator open or the game about to end, the warning is cancelled through
			// TurnOffHealthWarnings instead of strobing.
			if (ElevatorPanel.Off && !FApp.World.PendingOver)
			{
				if (!mHealthBarWarningActive)
				{
					mHealthBarWarningTimer = HealthBarWarningStartValue;
					mHealthBarWarningActive = true;
				}

				float sinValue = Mathf.Sin(mHealthBarWarningTimer * HealthBarWarningSpeed);
				// Halving |sin| keeps the pulse in 0..0.5. Example: |sin| = 0.93 gives 0.466, so
				// red becomes 0.966 and green and blue drop by 0.932, clamped at 0.
				float sinValueAbs = Mathf.Abs(sinValue) * 0.5f;

				mTempColor.r = 0.5f + sinValueAbs;
				mTempColor.g = mOriginalHealthBarColor.g - (sinValueAbs * 2.0f);
				if (mTempColor.g < 0.0f)
				{
					mTempColor.g = 0.0f;
				}
				mTempColor.b = mOriginalHealthBarColor.b - (sinValueAbs * 2.0f);
				if (mTempColor.b < 0.0f)
				{
					mTempColor.b = 0.0f;
				}

				if (mHealthBarForeground != null)
				{
					mHealthBarForeground.color = mTempColor;
				}

				if (HealthBarThumb != null)
				{
					HealthBarThumb.color = mTempColor;
				}

				if (mForceHealthBarWarningStrobeCount > 0)
				{
					// Forced strobes also tint the hero, using green and blue of 1 − pulse so the
					// hero flushes red; otherwise the tint is reset to white every frame.
					mTempColor.g = 1.0f - sinValueAbs;
					mTempColor.b = 1.0f - sinValueAbs;

					
					FApp.Hero.SetTintColor(mTempColor);
				}
				else
				{
					FApp.Hero.SetTintColor(Color.white);
				}

				//sound warnings
				if (FApp.Hero.LowHealth && HealthWarningSound != null)
				{
					// The timer is zero after TurnOffHealthWarnings, so the sound plays on the
					// first low-health frame and then every HealthWarningSoundFrequency seconds.
					mWarningSoundTimer -= Time.deltaTime;
					if (mWarningSoundTimer <= 0.0f)
					{
						FApp.SoundManager.PlaySoundSetAtPoint(HealthWarningSound, FApp.Hero.transform.position);
						
						mWarningSoundTimer = HealthWarningSoundFrequency;
					}
				}

				mHealthBarWarningTimer += Time.deltaTime;

				if (mForceHealthBarWarningStrobeCount > 0)
				{
					float newSinValue = Mathf.Sin(mHealthBarWarningTimer * HealthBarWarningSpeed);
					// Comparing the sine's sign before and after advancing the timer detects a
					// zero crossing, so a count of 3 lasts about three half-periods, roughly 2.4 s
					// at speed 4.
					if (Mathf.Sign(sinValue) != Mathf.Sign(newSinValue))
					{
						mForceHealthBarWarningStrobeCount--;
					}
				}
			}
			else
			{
				TurnOffHealthWarnings();
			}
		}
		else //not low health
		{
			TurnOffHealthWarnings();
		}
		
		//coins
		if (FApp.Hero.Coins != mLastCoins)
		{
			mLastCoins = FApp.Hero.Coins;

			if (mCoinPinball != null)
			{
				// The elevator case passes 3.5 as SetNumber's second argument; the other case uses
				// the one-argument call.
				if (ElevatorPanel.On)
				{
					mCoinPinball.SetNumber(mLastCoins, 3.5f);
				}
				else
				{
					mCoinPinball.SetNumber(mLastCoins);
				}
			}
		}
	}

	/// <summary>
	/// Restores the colours cached in Start and clears all warning state, so the next warning
	/// restarts from HealthBarWarningStartValue with an immediate sound.
	/// </summary>
	protected void TurnOffHealthWarnings()
	{
		if (mHealthBarForeground != null)
		{
			mHealthBarForeground.color = mOriginalHealthBarColor;
		}
		if (HealthBarThumb != null)
		{
			HealthBarThumb.color = mOriginalHealthBarThumbColor;
		}

		FApp.Hero.SetTintColor(Color.white);
		mForceHealthBarWarningStrobeCount = 0;
		mWarningSoundTimer = 0.0f;
		mHealthBarWarningTimer = 0.0f;
		mHealthBarWarningActive = false;
	}

	/// <summary>
	/// Zeroes the bar directly rather than letting SmoothDamp ease down, then hides the player
	/// controls and the nuke indicators.
	/// </summary>
	public void GameOver()
	{
		HealthBar.sliderValue = 0.0f;
		TurnOffHealthWarnings();
		TurnOffMenuButton();
		TurnOffTopLeft();
		TurnOffNukePanel();
	}

	public void TurnOnMenuButton()
	{
		NGUITools.SetActive(MenuButton, true);
		mMenuButtonActive = true;
	}

	public void TurnOffMenuButton()
	{
		NGUITools.SetActive(MenuButton, false);
		mMenuButtonActive = false;
	}

	public void TurnOnTopLeft()
	{
		NGUITools.SetActive(CoinSprite.gameObject, true);
		NGUITools.SetActive(CoinLabel.gameObject, true);
		NGUITools.SetActive(HealthBar.gameObject, true);
	}

	public void TurnOffTopLeft()
	{
		NGUITools.SetActive(CoinSprite.gameObject, false);
		NGUITools.SetActive(CoinLabel.gameObject, false);
		NGUITools.SetActive(HealthBar.gameObject, false);
	}

	/// <summary>
	/// Ignored while the menu button is disabled, with no world, or during a running countdown, so
	/// Escape cannot interrupt a countdown.
	/// </summary>
	public void ButtonMenu()
	{
		if (!MenuButtonActive)
		{
			return;
		}

		if (FApp.World == null)
		{
			return;
		}

		if (CountdownPanel != null)
		{
			if (CountdownPanel.On)
			{
				return;
			}
		}

		if (FApp.World.Paused)
		{
			ButtonResumeGame();
		}
		else
		{
			ShowPause();
			FApp.World.TogglePause();
		}
	}

	/// <summary>
	/// Hides the pause bars, then unpauses at once if the elevator panel is on, or starts the
	/// countdown panel otherwise; in the countdown case the world stays paused here.
	/// </summary>
	public void ButtonResumeGame()
	{
		FApp.SoundManager.PlaySoundSet("UI_InfoMenu_Resume");
		FApp.SoundManager.PlayMusic("LevelTheme", 1.0f, 0.25f, false, 2.0f);
		
		TurnOffQuestMenuButton();

		HidePause();

		if (ElevatorPanel != null && ElevatorPanel.On)
		{
			CountdownComplete();
			ElevatorPanel.CheckForceShuffle();
		}
		else
		{
			CountdownPanel.TurnOnCountdown();
		}
	}

	/// <summary>
	/// Ends whichever pause is pending: a pregame world is started, and a paused one is resumed.
	/// </summary>
	public void CountdownComplete()
	{
		if (FApp.World == null)
		{
			return;
		}

		if (CountdownPanel != null)
		{
			if (CountdownPanel.On)
			{
				CountdownPanel.TurnOff();
			}
		}

		if (FApp.World.Pregame)
		{
			FApp.World.StartGame();
		}
		else if (FApp.World.Paused)
		{
			FApp.World.UnpauseGame();
		}
	}
	
	/// <summary>
	/// The game is finished and the last level name cleared and saved before the world object is
	/// destroyed; nulling FApp.World makes Update and ButtonMenu return early afterwards.
	/// </summary>
	public void ButtonMainMenu()
	{
		FApp.World.FinishGame(FWorld.GameOverReason.Quit);
		FApp.CurrentPlayerData.LastLevelName = string.Empty;
		FApp.CurrentPlayerData.Save();
		GameObject.Destroy(FApp.World.gameObject);
		FApp.World = null;
		FApp.HUD.AddScreen(FApp.HUD.MainMenu, true);
	}
	
	public void ButtonBonusCards()
	{
		if (FApp.HUD != null)
		{
			FApp.HUD.TurnOnBonusCardScreen();
		}
	}

	public void ButtonResourceStore()
	{
		if (FApp.HUD != null)
		{
			FApp.HUD.TurnOnBonusCardScreenResource();
		}
	}

	public void ButtonGetMoreCards()
	{
		if (FApp.HUD.BonusCardScreen != null)
		{
			FApp.HUD.AddScreen(FApp.HUD.BonusCardScreen, false);
			FApp.HUD.BonusCardScreen.DoElevatorReshuffle = true;
		}
	}

	/// <summary>
	/// Produces a bug report email with a screenshot without the HUD, the log file, and the hero's
	/// time, floor and room.
	/// </summary>
	public IEnumerator DoReportBug()
	{
		string path = Application.persistentDataPath + "/temp.png";
		
		//wait for file to be deleted before taking screenshot 
		//(target was file not being deleted until screenshot causing taken screenshot to 
		//be thrown away and the old one from before to be sent with email
		
		System.IO.File.Delete(path);	

		// The HUD camera stays off until the screenshot file can be opened or five real-time
		// seconds pass, keeping the HUD out of the capture.
		FApp.HUD.HUDCamera.enabled = false;
		ScreenCapture.CaptureScreenshot("temp.png");
		
		float startTime = Time.realtimeSinceStartup;
		while (true)
		{
			try
			{
				// Opening with FileShare.None fails while the file is missing or still being
				// written, so a successful open means the capture is complete.
				System.IO.FileStream fileStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
				if (fileStream != null)
				{
					fileStream.Close();
					break;
				}
			}
			catch
			{
				//don't do anything on exception, file not available yet
			}

			yield return null;

			// The limit uses realtimeSinceStartup, so it elapses independently of Time.timeScale;
			// after it passes, the report is sent whether or not the file was ready.
			if ((Time.realtimeSinceStartup - startTime) > 5.0f)
			{
				break;
			}
		}

		FApp.HUD.HUDCamera.enabled = true;

		string gameTime = "Game Time: " + FApp.World.GetGameTimeString();

		// The floor is formatted to two decimals, so 3.14159 becomes "3.14".
		string floorInfo = "FloorID=" + FApp.Hero.FloorID + 
			", Floor=" + string.Format("{0:0.00}", FApp.Hero.GetGranularFloor());

		GameObject room = FApp.Hero.CurrentRoom();
		string roomInfo = "";
		
		if (room != null)
		{
			string roomName = room.name;
			// Unity appends "(Clone)" to instantiated objects, so stripping it leaves the room's
			// base name.
			roomName = roomName.Replace("(Clone)", string.Empty);
			roomInfo = "RM: " + roomName + ", Seed=" + FApp.World.LevelSeed;
		}
		else
		{
			roomInfo = "Room: Invalid Room, Seed=" + FApp.World.LevelSeed;
		}

		string body = "Comments: \n\n\n";	

		body += "-------------------------------------------------------\n";
		body += gameTime + "\n";
		body += floorInfo + "\n";
		body += roomInfo + "\n";
		body += "-------------------------------------------------------\n\n";

		string subject = "Freedom Bug Report -- version: " + FVersionInfo.GetVersionString();

		// DateTime.Now.ToString uses the current culture's format.
		subject += " (" + DateTime.Now.ToString() + ")";

		FEmail.SendWithImageAndLog("support@studio.example", subject, body, path, 0.9f, FApp.LogFileName);
	}

	public void ButtonReportBug() 
	{
		StartCoroutine(DoReportBug());
	}

	public void ButtonOptions()
	{
		FApp.HUD.AddScreen(FApp.HUD.OptionScreen, false);
	}

	public void ButtonQuests()
	{
		TurnOffQuestMenuButton();
		FApp.HUD.AddScreen(FApp.HUD.QuestScreen, false);
	}

	public void ButtonStats()
	{
		FApp.HUD.TurnOnStatsScreen();
	}

	/// <summary>
	/// Prefers the saved level name and falls back to the scene currently loaded when that name is
	/// null or empty.
	/// </summary>
	public void ButtonRetryLevel()
	{
		FApp.HUD.RemoveScreen(FApp.HUD.GameScreen, false);

		if (FApp.CurrentPlayerData.LastLevelName != null)
		{
			if (FApp.CurrentPlayerData.LastLevelName.Length > 0)
			{
				FApp.LoadLevel(FApp.CurrentPlayerData.LastLevelName);
				return;
			}
		}

		FApp.LoadLevel(Application.loadedLevelName);
	}

	/// <summary>
	/// Overwrites any remaining count; UpdateNormal strobes until that many sine zero crossings
	/// have passed.
	/// </summary>
	public void ForceHealthWarning(int strobeCount)
	{
		mForceHealthBarWarningStrobeCount = strobeCount;
	}

	public void TurnOnQuestMenuButton()
	{
	}

	public void TurnOffQuestMenuButton()
	{
	}

	public void ShowQuestTaskComplete(FQuestTask task)
	{
		if (task == null 
			|| QuestBar == null)
		{
			return;
		}

		// If the bar is already showing a task, the new one is queued for Update; otherwise it is
		// shown immediately.
		if (QuestBar.On)
		{
			FQuestBarEntry entry = new FQuestBarEntry();
			entry.task = task;
			mQuestBarEntries.Add(entry);
		}
		else
		{
			QuestBar.TurnOn(task);
			TurnOnQuestMenuButton();
		}
	}

	public void ShowBossBar(GameObject boss, string bossIcon, string bossText)
	{
		if (BossBar != null)
		{
			BossBar.TurnOn(boss, bossIcon, bossText);
		}
	}

	public void ShowBossBar(GameObject boss, string bossIcon, string bossText1, string bossText2)
	{
		if (BossBar != null)
		{
			BossBar.TurnOn(boss, bossIcon, bossText1, bossText2);
		}
	}

	public void ShowBossBarAgg(FGameplayEventAggregator agg, string icon, string text)
	{
		if (BossBar != null)
		{
			BossBar.TurnOnAgg(agg, icon, text);
		}
	}

	public void HideBossBar()
	{
		if (BossBar != null)
		{
			BossBar.TurnOff();
		}
	}

	/// <summary>
	/// Closes the bar only when it is tracking the given object, so a hide for one boss leaves
	/// another boss's bar up.
	/// </summary>
	public void HideBossBar(GameObject go)
	{
		if (BossBar != null && BossBar.Boss == go)
		{
			BossBar.TurnOff();
		}
	}

	/// <summary>
	/// Holds only one announcement at a time: a second request is refused with false rather than
	/// queued, and a granted one pauses the world.
	/// </summary>
	public bool StartAnnouncement(FAnnounceObject ao)
	{
		if (mAnnouncement != null)
		{
			return false;
		}

		mAnnouncement = ao;
		FApp.World.PauseGame(false);

		return true;
	}

	/// <summary>
	/// Only the announcement that holds the slot can open the window.
	/// </summary>
	public bool ShowAnnouncement(FAnnounceObject ao)
	{
		if (mAnnouncement != ao)
		{
			return false;
		}

		ShowAnnouncementWindow(mAnnouncement);

		return true;
	}

	public void StopAnnouncement()
	{
		mAnnouncement = null;
		FApp.World.UnpauseGame();
		HideAnnounceWindow();
	}

	public void ShowAnnouncementWindow(FAnnounceObject ao)
	{
		if (AnnounceWindow == null 
			|| ao == null 
			|| ao.Target == null)
		{
			return;
		}

		NGUITools.SetActive(AnnounceWindow, true);

		if (AnnounceWindowText != null && AnnounceWindowTitle != null && AnnounceWindowSubTitle != null)
		{
			if (FUtil.StringValid(ao.Title))
			{
				AnnounceWindowTitle.text = ao.Title;
			}
			else
			{
				AnnounceWindowTitle.text = string.Empty;
			}

			if (FUtil.StringValid(ao.SubTitle))
			{
				AnnounceWindowSubTitle.text = ao.SubTitle;
			}
			else
			{
				AnnounceWindowSubTitle.text = string.Empty;
			}

			if (FUtil.StringValid(ao.Text))
			{
				AnnounceWindowText.text = ao.Text;
			}
			else
			{
				AnnounceWindowText.text = string.Empty;
			}
		}

		FApp.SoundManager.PlaySoundSetAtPoint(ao.Sound, ao.Target.transform.position);

		AnchorAnnouncementWindow(ao);
	}

	public void AnchorAnnouncementWindow(FAnnounceObject ao)
	{
		if (ao == null 
			|| ao.Target == null
			|| FApp.Hero == null)
		{
			return;
		}

		Vector3 targetPos = ao.Target.transform.position;
		// The horizontal offset is mirrored by the hero's facing, placing the window on the side
		// the hero is looking toward.
		if (FApp.Hero.HorizontalDirection.x > 0.0f)
		{
			targetPos.x += ao.AnchorOffset.x;
		}
		else
		{
			targetPos.x -= ao.AnchorOffset.x;
		}
		targetPos.y += ao.AnchorOffset.y;

		// Converts from game-camera world space through viewport coordinates into HUD-camera world
		// space; z is zeroed to keep the window on the HUD plane.
		Vector3 worldPoint = Camera.main.WorldToViewportPoint(targetPos);
		worldPoint = FApp.HUD.HUDCamera.ViewportToWorldPoint(worldPoint);
		worldPoint.z = 0.0f;
		AnnounceWindow.transform.position = worldPoint;
	}

	public void HideAnnounceWindow()
	{
		if (AnnounceWindow != null)
		{
			NGUITools.SetActive(AnnounceWindow, false);
		}
	}

	/// <summary>
	/// Pauses first, then shows a tap prompt; Recipient and RecipientMethod are stored on the panel
	/// for it to use.
	/// </summary>
	public void ShowCountdownTap(string text = "", GameObject recipient = null, string recipientMethod = "")
	{
		FApp.World.PauseGame(false);
		
		if (CountdownPanel != null)
		{
			CountdownPanel.TurnOnUserInput(text);
			CountdownPanel.Recipient = recipient;
			CountdownPanel.RecipientMethod = recipientMethod;
		}
	}

	/// <summary>
	/// A time of -1 is passed straight through to TurnOnCountdown.
	/// </summary>
	public void ShowCountdownCountdown(float time = -1.0f, GameObject recipient = null, string recipientMethod = "")
	{
		FApp.World.PauseGame(false);

		if (CountdownPanel != null)
		{
			CountdownPanel.TurnOnCountdown(time);
			CountdownPanel.Recipient = recipient;
			CountdownPanel.RecipientMethod = recipientMethod;
		}
	}

	public void ShowCountdownDelayed(float time)
	{
		StartCoroutine(ShowCountdownDelayedCoroutine(time));
	}

	/// <summary>
	/// The world is paused at once; the countdown appears only after the delay.
	/// </summary>
	public IEnumerator ShowCountdownDelayedCoroutine(float time)
	{
		FApp.World.PauseGame(false);

		yield return new WaitForSeconds(time);

		ShowCountdownCountdown(-1, null, string.Empty);
	}

	public void ShowPause()
	{
		ShowQuestSummaryBarPause();
		ShowButtonBarPause();
	}

	public void HidePause()
	{
		HideQuestSummaryBar();
		HideButtonBar();
	}

	public void ShowKilledBar()
	{
		if (KilledBar == null)
		{
			return;
		}

		if (KilledBar.Off)
		{
			KilledBar.TurnOn();
		}
	}

	public void HideKilledBar()
	{
		if (KilledBar == null)
		{
			return;
		}

		if (KilledBar.On)
		{
			KilledBar.TurnOff();
		}
	}

	public void ShowButtonBarPause()
	{
		if (ButtonBar == null)
		{
			return;
		}

		if (ButtonBar.Off)
		{
			ButtonBar.TurnOn(FButtonBar.Modes.Pause);
		}
	}

	public void ShowButtonBarDeath()
	{
		if (ButtonBar == null)
		{
			return;
		}

		if (ButtonBar.Off)
		{
			ButtonBar.TurnOn(FButtonBar.Modes.Death);
		}
	}

	public void HideButtonBar()
	{
		if (ButtonBar == null)
		{
			return;
		}

		if (ButtonBar.On)
		{
			ButtonBar.TurnOff();
		}
	}

	public void ShowQuestSummaryBarPause()
	{
		if (FApp.QuestManager.CurrentQuest == null)
		{
			return;
		}

		if (QuestSummaryBar == null)
		{
			return;
		}

		if (QuestSummaryBar.Off)
		{
			QuestSummaryBar.TurnOn(FQuestSummaryBar.Modes.Pause);
		}
	}

	public void ShowQuestSummaryBarDeath()
	{
		if (FApp.QuestManager.CurrentQuest == null)
		{
			return;
		}

		if (QuestSummaryBar == null)
		{
			return;
		}

		if (QuestSummaryBar.Off)
		{
			QuestSummaryBar.TurnOn(FQuestSummaryBar.Modes.Death);
		}
	}

	public void HideQuestSummaryBar()
	{
		if (QuestSummaryBar == null)
		{
			return;
		}

		if (QuestSummaryBar.On)
		{
			QuestSummaryBar.TurnOff();
		}
	}
	
	/// <summary>
	/// Resets the base turn-off delay and shows the countdown prompt; the boost panel opens only in
	/// pregame once the full tutorial is complete.
	/// </summary>
	public override void TurnOn()
	{
		mTurnOffDelay = 0;

		// Deactivating first makes the following SetActive(true) a real change, so enable handlers
		// run again even if the screen was already active.
		NGUITools.SetActive(gameObject, false);
		
		gameObject.SetActive(true);
		

		if (CountdownPanel != null)
		{
			if (FApp.CurrentPlayerData.IsFullTutorialComplete() == false)	//still in tutorial - use a different message
			{
				CountdownPanel.TurnOnUserInput("Tap Anywhere to Play");
			}
			else
			{
				CountdownPanel.TurnOnUserInput(" ");
			}
		}

		//Check to see if tutorial is complete
		if (FApp.World != null)
		{
			if (FApp.World.Pregame && FApp.CurrentPlayerData.IsFullTutorialComplete())	
			{
				TurnOnBoostPanel();
			}
		}

		FApp.TrackScreenView("GameScreen");
		FApp.SoundManager.PlayMusic("LevelTheme", 1.0f, 0.25f, false, 1.0f);
		FApp.SoundManager.PlayAmbientBed("CastleAmbientBed", 0.25f);
	}
	
	/// <summary>
	/// Logging and the ambient fade happen only when the screen is actually active, so turning off
	/// an inactive screen does neither.
	/// </summary>
	public override void TurnOff()
	{
		if (HealthBarParticles != null)
		{
			if (HealthBarParticles.gameObject.activeSelf)
			{
				HealthBarParticles.Stop();
				HealthBarParticles.Clear();
			}
		}

		if (gameObject.activeInHierarchy)
		{
			FFlurry.LogEvent("TurnOffGameScreen");

			FApp.SoundManager.FadeOutAmbientBed();
		}

		base.TurnOff();
	}

	/// <summary>
	/// Resets the HUD for a new run: coins display 0, the bar is full and rescaled, warnings are
	/// not forced, and the menu, fire armor and nuke indicators are synced to the hero.
	/// </summary>
	public void StartGame()
	{
		if (CountdownPanel != null)
		{
			if (CountdownPanel.On)
			{
				CountdownPanel.TurnOff();
			}
		}

		NGUITools.SetActive(CoinSprite.gameObject, true);
		NGUITools.SetActive(CoinLabel.gameObject, true);

		if (mCoinPinball != null)
		{
			mCoinPinball.SetNumber(0, 0.0f, true);
		}

		NGUITools.SetActive(HealthBar.gameObject, true);

		if (HealthBarParticles != null)
		{
			NGUITools.SetActive(HealthBarParticles.gameObject, false);
		}

		SyncHitpointBarScale();
		HealthBar.sliderValue = 1.0f;
		mForceHealthBarWarningStrobeCount = 0;

		NGUITools.SetActive(MenuButton, true);
		mMenuButtonActive = true;

		SyncFireArmorSprite();

		ElevatorPanel.ClearForNewGame();

		if (FApp.Hero != null)
		{
			if (FApp.Hero.NukeCharges > 0)
			{
				TurnOnNukePanel(100);
			}
		}

		NGUITools.SetActive(WorldLayer, true);
	}

	public void SyncHitpointBarScale()
	{
		if (FApp.Hero == null)
		{
			return;
		}

		// Bar width follows the hero's maximum relative to the default: 150 of a default 100 gives
		// x = 1.5.
		float hitpointScaleX = FApp.Hero.MaximumHitpoints / FApp.Hero.DefaultMaximumHitpoints;
		Vector3 barScale = mOriginalHealthBarScale;
		barScale.x = hitpointScaleX;
		HealthBar.gameObject.transform.localScale = barScale;
		// The cached scale is replaced too, so later calls start from the synced value.
		mOriginalHealthBarScale = barScale;
	}

	public void SyncFireArmorSprite()
	{
		if (FApp.Hero == null)
		{
			return;
		}

		if (FireArmorSprite != null && FireArmorLabel != null)
		{
			// Zero or negative armor hides both the icon and the count.
			if (FApp.Hero.FireArmor <= 0)
			{
				NGUITools.SetActive(FireArmorSprite.gameObject, false);
				NGUITools.SetActive(FireArmorLabel.gameObject, false);
			}
			else
			{
				NGUITools.SetActive(FireArmorSprite.gameObject, true);
				NGUITools.SetActive(FireArmorLabel.gameObject, true);
				FireArmorLabel.text = FApp.Hero.FireArmor.ToString();
			}
		}
	}

	public void BounceCoin()
	{
		if (mCoinThrob != null)
		{
			// The throb component is enabled on demand before each ping-pong.
			if (mCoinThrob.enabled == false)
			{
				mCoinThrob.enabled = true;
			}

			mCoinThrob.ThrobPingPong();
		}
	}

	public void TurnOnHealthBarParticles()
	{
		if (HealthBarParticles != null)
		{
			if (!HealthBarParticles.gameObject.activeSelf)
			{
				NGUITools.SetActive(HealthBarParticles.gameObject, true);
			}
			HealthBarParticles.Play();
		}
	}
	
	public void TurnOnBoostPanel()
	{
		if (BoostPanel != null)
		{
			BoostPanel.TurnOn();
		}
	}

	public void TurnOnStartingCardPanel()
	{
		if (StartingCardPanel != null)
		{
			StartingCardPanel.TurnOn();
		}
	}

	/// <summary>
	/// Below 100 percent the progress text shows briefly and hides after 2 s; at 100 or more the
	/// ready sign is shown and stays.
	/// </summary>
	public void TurnOnNukePanel(int percent)
	{
		if (NukeProgressObject == null 
			|| NukeProgressText == null || 
				NukeReadyObject == null)
		{
			return;
		}

		if (percent < 100)
		{
			NGUITools.SetActive(NukeProgressObject, true);
			NukeProgressText.text = "Bomb Power at " + percent + "%";
			FApp.SoundManager.PlaySoundSet("NukePartialPower");

			StartCoroutine(TurnOffNukePanel(2.0f));
		}
		else
		{
			FApp.SoundManager.PlaySoundSet("NukePartialPower");
			NGUITools.SetActive(NukeReadyObject, true);
		}
	}

	/// <summary>
	/// Hides both the progress text and the ready sign at once; the coroutine overload below hides
	/// the progress text only.
	/// </summary>
	public void TurnOffNukePanel()
	{
		if (NukeProgressObject != null)
		{
			if (NukeProgressObject.activeSelf)
			{
				NGUITools.SetActive(NukeProgressObject, false);
			}
		}
		if (NukeReadyObject != null)
		{
			if (NukeReadyObject.activeSelf)
			{
				NGUITools.SetActive(NukeReadyObject, false);
			}
		}
	}

	protected IEnumerator TurnOffNukePanel(float delay)
	{
		yield return new WaitForSeconds(delay);

		// the progress text only: the ready sign stays until the bomb is used
		NGUITools.SetActive(NukeProgressObject, false);
	}
}

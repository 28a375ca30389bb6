using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Death panel; can also be used for pause panel
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class FDeathPanel : FPanel
{
	public FPanel                   Dialog;
	public GameObject               QuestStuff;
	public UILabel                  PauseText;
	public UILabel                  DeathText;
	public UILabel                  NoQuestText;
	public UILabel                  QuestName;
	public UIDraggablePanel         ObjectivePanel;
	public UIGrid                   ObjectiveGrid;
	public UILabel                  DebugGameTime;
	public UILabel                  DebugFloor;
	public UILabel                  DebugRoom;
	public GameObject               DebugReportBug;
	public UILabel                  PlayAgainText;
	public GameObject               ResumeButton;
	public GameObject               QuestButtonNoQuest;
	public GameObject[]				QuestTasks;
	public GameObject				QuestReward;
	public FUIScreenFade			ScreenFade;

	protected Modes                     mMode;
	protected List<FQuestScreenTask>    mObjectives;
	protected int                       mObjectivesActive;
	protected bool                      mObjectiveAutoScroll;
	protected float                     mObjectiveAutoScrollTimer;
	protected int                       mQuestObjectiveIndex;
	protected int                       mQuestObjectiveIncrement;

	/// <summary>
	/// Seconds after the death panel is shown before an ad may be shown
	/// </summary>
	public const float                  cSecondsBeforeShowingAd = 0f;


	/// <summary>
	/// the mode for this panel; NOTE: this panel can be used for both death panel and pause panel
	/// </summary>
	public enum Modes
	{
		Death,
		Pause
	}


	/// <summary>
	/// Delay between each auto scroll of the objective panel (in seconds)
	/// </summary>
	public float        ObjectiveAutoScrollDelay    = 1;

	/// <summary>
	/// Amount to scroll the objective panel when it auto scrolls
	/// </summary>
	public float        ObjectiveAutoScrollAmount   = 110;

	/// <summary>
	/// The strength of the scroll when ObjectivePanel is auto scrolling
	/// </summary>
	public float        ObjectiveAutoScrollStrength = 10;

	/// <summary>
	/// Time (realtimeSinceStartup) the death panel was shown; negative when no ad is pending
	/// </summary>
	protected float     mAdTimer                    = -1f;


	/// <summary>
	/// The mode determined by the TurnOn function's argument; 
	/// NOTE: this panel can be used for both death panel and pause panel
	/// </summary>
	public Modes        Mode
	{
		get { return mMode; }
	}


	/// <summary>
	/// Called by unity
	/// </summary>
	private void Start()
	{
		FindGridItems();
	}

	protected void FindGridItems()
	{
		if( mObjectives == null )
		{
			mObjectives = new List<FQuestScreenTask>();
		}
		else
		{
			mObjectives.Clear();
		}

		for( int i=0; i<QuestTasks.Length; ++i )
		{
			if( QuestTasks[i] == null )
			{
				continue;
			}

			FQuestScreenTask    gridItem    = QuestTasks[i].GetComponent<FQuestScreenTask>();
			if( gridItem != null )
			{
				mObjectives.Add( gridItem );
			}
		}

		if( QuestReward != null )
		{
			FQuestScreenTask    gridItem    = QuestReward.GetComponent<FQuestScreenTask>();
			if( gridItem != null )
			{
				mObjectives.Add( gridItem );
			}
		}
	}


	/// <summary>
	/// Called by unity
	/// Determine if the objective auto-scroll view should pan
	/// </summary>
	private void Update()
	{
		// do objective panel auto scrolling
		if( ObjectivePanel != null && mObjectiveAutoScroll == true )
		{
			mObjectiveAutoScrollTimer   -= Time.deltaTime;
			if( mObjectiveAutoScrollTimer <= 0 )
			{
				mQuestObjectiveIndex    += mQuestObjectiveIncrement;

				if( mQuestObjectiveIndex >= mObjectivesActive )
				{
					mQuestObjectiveIncrement    = -1;
					mQuestObjectiveIndex        = (mObjectivesActive - 2);
				}
				else if( mQuestObjectiveIndex < 0 )
				{
					mQuestObjectiveIncrement    = 1;
					mQuestObjectiveIndex        = 1;
				}

				Vector3 panTo = new Vector3( 0, ( ObjectiveAutoScrollAmount * mQuestObjectiveIndex ), 0 );
				SpringPanel.Begin( ObjectivePanel.gameObject, panTo, ObjectiveAutoScrollStrength );
				mObjectiveAutoScrollTimer   = ObjectiveAutoScrollDelay;
			}
		}

		if( mAdTimer > 0f )
		{
			float secondsSinceCalled = (Time.realtimeSinceStartup - mAdTimer);
			if( secondsSinceCalled > cSecondsBeforeShowingAd )
			{
				FAdManager.PossiblyShowAd();
				mAdTimer = -1f;
			}
		}
	}


	/// <summary>
	/// MUST be called any time the quest changes so 
	/// -quest name is right
	/// -appropriate objectives are active (new objectives completed, removed objectives, etc)
	/// </summary>
	public void	SyncQuest()
	{
		FQuest	quest	= FApp.QuestManager.CurrentQuest;
		if( quest == null || quest.Tasks.Count <= 0 )
		{
			if( QuestStuff != null && QuestStuff.activeSelf == true )
			{
				NGUITools.SetActive( QuestStuff, false );
			}

			TurnOffObjectiveAutoScroll();

			if( NoQuestText != null && NoQuestText.gameObject.activeSelf == false )
			{
				NGUITools.SetActive( NoQuestText.gameObject, true );
			}

			if( QuestButtonNoQuest != null && QuestButtonNoQuest.activeSelf == false )
			{
				NGUITools.SetActive( QuestButtonNoQuest, true );
			}

			return;
		}

		if( QuestStuff != null && QuestStuff.activeSelf == false )
		{
			NGUITools.SetActive( QuestStuff, true );
		}

		if( NoQuestText != null && NoQuestText.gameObject.activeSelf == true )
		{
			NGUITools.SetActive( NoQuestText.gameObject, false );
		}

		if( QuestButtonNoQuest != null && QuestButtonNoQuest.activeSelf == true )
		{
			NGUITools.SetActive( QuestButtonNoQuest, false );
		}


		if( QuestName != null )
		{
			QuestName.text  = quest.ChapterName + ": " + quest.VisibleName;
		}

		mObjectivesActive = 0;
		// do objectives; limited to mObjectives.Count as that is all the grid items can accomodate
		for( int i=0; i<quest.Tasks.Count; ++i )
		{
			FQuestTask								questTask		= quest.Tasks[i];
			if( questTask == null )
			{
				continue;
			}

			FQuestScreenTask                        gridItem        = mObjectives[ mObjectivesActive ];
			if( gridItem != null )
			{
				if( gridItem.gameObject.activeSelf == false )
				{
					NGUITools.SetActive( gridItem.gameObject, true );
				}

				gridItem.SetData( questTask, true, false );
				gridItem.name   = mObjectivesActive.ToString();
			}

			mObjectivesActive++;

			if( mObjectivesActive >= mObjectives.Count )
			{
				Debug.LogError( "Death Panel Objective Grid does not have enough items to show all quest tasks; add more." );
				break;
			}
		}

		// if this quest has a reward, hide its quest task object and use it for the reward
		// this eats the last object in the list; the reward is the last object in the list if it has a reward!
		int rewardTask  = 0;
		if( quest.Rewards.Count > 0 )
		{
			FQuestReward    reward  = quest.Rewards[ 0 ];
			if( reward != null )
			{
				int                 rewardIndex = (mObjectives.Count - 1);
				FQuestScreenTask    gridItem    = mObjectives[ rewardIndex ];
				if( gridItem != null )
				{
					if( gridItem.gameObject.activeSelf == false )
					{
						NGUITools.SetActive( gridItem.gameObject, true );
					}

					gridItem.SetData( reward, "[FFFF00]" );
					gridItem.name   = rewardIndex.ToString();
				}

				rewardTask  = 1;
			}
		}

		// hide grid items that are not in use
		for( int i=mObjectivesActive; i<mObjectives.Count-rewardTask; ++i )
		{
			NGUITools.SetActive( mObjectives[i].gameObject, false );
		}

		// tell grid and scroll panel to resync
		if( ObjectiveGrid != null ){ ObjectiveGrid.Reposition(); }
		if( ObjectivePanel != null ){ ObjectivePanel.ResetPosition(); }
		
		mQuestObjectiveIndex    = 0;
		mQuestObjectiveIncrement= 1;

		if( ObjectiveAutoScrollDelay > 0.0f )
		{
			mObjectiveAutoScroll        = true;
			mObjectiveAutoScrollTimer   = ObjectiveAutoScrollDelay;
		}
		else
		{
			mObjectiveAutoScroll        = false;
		}
	}


	/// <summary>
	/// Turn this panel on
	/// </summary>
	/// <param name="mode">
	/// What type of death panel is it? This panel can display for the 'zee death panel' as well as use as a pause panel.
	/// </param>
	public void TurnOn( Modes mode )
	{
		base.TurnOn();

		if( Dialog != null )
		{
			Dialog.TurnOn();
		}

		if( ScreenFade != null )
		{
			ScreenFade.FadeIn();
		}

		if( FApp.Hero == null || FApp.World == null ){ return; }

		mMode   = mode;

		if( DeathText != null && PauseText != null )
		{
			if( mMode == Modes.Pause )
			{
				PauseText.text  = "[ff3232]Game Paused on Floor " + (FApp.Hero.FloorID + 1).ToString();
				DeathText.text  = string.Empty;
			}
			else
			{
				PauseText.text  = string.Empty;
				DeathText.text  = string.Empty;
			}
		}

		DisableDebug();

		if( ResumeButton != null )
		{
			if( mMode == Modes.Pause && ResumeButton.activeSelf == false )
			{
				NGUITools.SetActive( ResumeButton, true );
			}
			else if( mMode == Modes.Death && ResumeButton.activeSelf == true )
			{
				NGUITools.SetActive( ResumeButton, false );
			}
		}

		if( PlayAgainText != null )
		{
			if( mMode == Modes.Pause )
			{
				PlayAgainText.text  = "Resume";
			}
			else
			{
				PlayAgainText.text  = "Play Again";
			}
		}


		SyncQuest();

		// play panel music
		if( mMode == Modes.Death )
		{
			FApp.SoundManager.PlayMusic( "DeathTheme", 1f, 0.25f, false, 1f );
            FApp.TrackScreenView("DeathPanel");
			mAdTimer = Time.realtimeSinceStartup;
		}
		else
		{
			FApp.SoundManager.PlayMusic( "PauseTheme", 1f, 0.25f, false, 1f );
            FApp.TrackScreenView("PausePanel");
		}
	}


	/// <summary>
	/// Turn this panel on immediately
	/// </summary>
	public override void TurnOnImmediate()
	{
		base.TurnOnImmediate();

		if( ResumeButton != null )
		{
			if( mMode == Modes.Pause && ResumeButton.activeSelf == false )
			{
				NGUITools.SetActive( ResumeButton, true );
			}
			else if( mMode == Modes.Death && ResumeButton.activeSelf == true )
			{
				NGUITools.SetActive( ResumeButton, false );
			}
		}

		SyncQuest();
		DisableDebug();
	}


	/// <summary>
	/// Remove this panel
	/// </summary>
	public override void TurnOff()
	{
		if( Dialog != null )
		{
			Dialog.TurnOff( "DialogFadeOutFinish", this.gameObject );
		}

		if( ScreenFade != null )
		{
			ScreenFade.FadeOut();
		}

		mAdTimer = -1f;
	}

	/// <summary>
	/// Turn off debug stuff
	/// </summary>
	public void	DisableDebug()
	{
		NGUITools.SetActive( DebugGameTime.gameObject, false );
		NGUITools.SetActive( DebugFloor.gameObject, false );
		NGUITools.SetActive( DebugRoom.gameObject, false );
		NGUITools.SetActive( DebugReportBug, false );
	}

	/// <summary>
	/// Turn off this panel; called when Fadeout animation on the Dialog finishes
	/// </summary>
	public void		DialogFadeOutFinish()
	{
		base.TurnOff();
	}

	/// <summary>
	/// Turn off the objective list view's auto scroll
	/// </summary>
	public void		TurnOffObjectiveAutoScroll()
	{
		mObjectiveAutoScroll    = false;
	}


	/// <summary>
	/// Called when play again button is pressed.
	/// If the mode is 'Death', then the current room is played again, else the game is resumed
	/// </summary>
	public void		ButtonPlayAgain()
	{
		if( mMode == Modes.Pause )
		{
			FApp.SoundManager.PlaySoundSet( "UI_InfoMenu_Resume" );
			FApp.HUD.GameScreen.ButtonResumeGame();
            FApp.SoundManager.PlayMusic( "LevelTheme", 1f, 0.25f, false, 2f );
		}
		else
		{
			FApp.SoundManager.PlaySoundSet( "UI_InfoMenu_Resume" );
			FApp.HUD.GameScreen.ButtonRetryLevel();
			FApp.StatManager.Event( null, FStat.StatAction.GameStart, 1 );
            FApp.SoundManager.PlayMusic( "LevelTheme", 1f, 0.25f, false, 1f );
		}
	}


	/// <summary>
	/// Called when the pause panel 'Quests' button is pressed
	/// 
	/// Only called when mMode == Pause
	/// </summary>
	public void		ButtonQuests()
	{
		FApp.HUD.GameScreen.ButtonQuests();
	}


	/// <summary>
	/// Called when main menu button is pressed
	/// </summary>
	public void		ButtonMainMenu()
	{
		if( mMode == Modes.Pause )
		{
			FApp.HUD.TurnOnYesNoPanel( "Your Game is still ALIVE!", "You will lose your progress if you quit now. Do you really want to go to the Main Menu?", FApp.HUD.GameScreen.gameObject, "ButtonMainMenu", null, string.Empty );
		}
		else
		{
			FApp.HUD.GameScreen.ButtonMainMenu();
		}
	}
}

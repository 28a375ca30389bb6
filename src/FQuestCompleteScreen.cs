/*
 * Plays the quest-complete sequence as a state machine that moves one step at a time: a title
 * card, then a reward card, then, when a next quest exists, a story panel and an intro card
 * listing that quest's tasks and first reward. TurnOn fills the labels and queues the first step.
 * Update then applies each queued step once. Steps are queued in three ways: panel animations
 * calling StateFinished back, flourish timers running out, and ButtonTap during a wait step.
 * mState holds the applied step and mNewState the queued one, so each transition reads mState to
 * pick what follows. The Done step calls TurnOff, which stops every particle system and may
 * unpause the game.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class FQuestCompleteScreen : FScreen
{
	/// <summary>
	/// Order matters: timers and most callbacks advance by adding one to the current value, so
	/// inserting or reordering members changes the sequence.
	/// </summary>
	public enum States
	{
		None,
		QuestTitleIn,
		QuestTitleFlourish,
		QuestTitleWait,
		QuestTitleOut,
		QuestRewardIn,
		QuestRewardFlourish,
		QuestRewardWait,
		QuestRewardOut,
		StoryIntroIn,
		StoryWait,
		QuestIntroIn,
		QuestIntroFlourish,
		QuestIntroWait,
		QuestIntroOut,
		Done
	}
	
	public UISprite Fade;
	public GameObject FadeInitialPosition;
	public GameObject InputBlock;
	
	public FPanel TapContinue;
	
	public FPanel QuestCompleteTitlePanel;
	public UILabel QuestTitle;
	public UILabel QuestName;
	public ParticleSystem QuestInParticles;
	public ParticleSystem QuestFlourishParticles;
	public float QuestFlourishTime = 1;
	
	public FPanel QuestCompleteRewardPanel;
	public UILabel RewardName;
	public UISprite RewardIcon;
	public ParticleSystem RewardInParticles;
	public ParticleSystem RewardFlourishParticles;
	public float RewardFlourishTime = 1;
	
	public FPanel QuestIntroPanel;
	public UILabel QuestIntroTitle;
	public UILabel QuestIntroName;
	public ParticleSystem QuestIntroInParticles;
	public ParticleSystem QuestIntroFlourishParticles;
	public float QuestIntroFlourishTime = 1;
	
	public FStoryPanel StoryPanel;
	public UILabel StoryText;
	public UISprite StoryTextBackground;
	
	public FQuestCompleteTask[] QuestIntroTasks;
	
	public ParticleSystem ButtonFlashParticles;
	public ParticleSystem ButtonFlourishParticles;
	public float ButtonFlourishTime = 1;
	
	/// <summary>
	/// mState is the step last applied; mNewState is the step queued for the next Update, and
	/// mHasNewState says whether one is waiting.
	/// </summary>
	protected States mState = States.None;
	/// <summary>
	/// Counts down in seconds while a timed step runs; zero means no timer is active.
	/// </summary>
	protected float mTimer;
	protected bool mHasNewState = false;
	protected States mNewState = States.None;
	
	/// <summary>
	/// Captured in Start so each TurnOn can restore the fade sprite's color after an earlier run
	/// has changed it.
	/// </summary>
	protected Color mOriginalFadeColor;
	
	/// <summary>
	/// Quest whose ID is one above the completed quest's; null means the sequence ends after the
	/// reward card.
	/// </summary>
	protected FQuest mNextQuest;
	
	private void Start() 
	{
		if (Fade != null)
		{
			mOriginalFadeColor = Fade.color;
		}
	}

	public override void Update () 
	{
		if (Off) return;
		
		// A queued step is applied before any timer is checked, so a step queued by a callback or
		// a tap starts on the following frame.
		if (mHasNewState)
		{
			mHasNewState = false;
			ActivateNextState();
		}
		else if (mTimer > 0)
		{
			// The timer is set only by flourish steps and by the fallbacks in StoryIntroIn and
			// QuestIntroOut; on expiry the step after the current one is applied in this same
			// frame. For example, a QuestFlourishTime of 1 runs about 60 frames at 60 fps, then
			// QuestTitleWait starts.
			mTimer -= Time.deltaTime;
			if (mTimer <= 0)
			{
				mTimer = 0;
				mHasNewState = true;
				mNewState = mState + 1;
				ActivateNextState();
			}
		}
	}
	
	protected void ActivateNextState()
	{
		switch (mNewState)
		{
		case States.QuestTitleIn:
			// Pauses a running world so gameplay stops behind the screen; TurnOff may later
			// unpause it. The panel calls StateFinished when its show animation ends, which moves
			// on to the flourish.
			if (FApp.World != null && FApp.World.Active && !FApp.World.Paused)
			{
				FApp.World.PauseGame(false);
			}
			QuestCompleteTitlePanel.TurnOn("StateFinished", gameObject);
			
			QuestInParticles.Play();
			// Flourish particles are held inactive until the flourish step turns them on.
			NGUITools.SetActive(QuestFlourishParticles.gameObject, false);
			FApp.SoundManager.PlaySoundSet("QuestCompleteFlourish");
			break;
		case States.QuestTitleFlourish:
			NGUITools.SetActive(QuestFlourishParticles.gameObject, true);
			QuestFlourishParticles.Play();
			// Unlike panel steps, flourish steps end on this timer, not on a callback.
			mTimer = QuestFlourishTime;
			break;
		case States.QuestTitleWait:
			// Wait steps end only through ButtonTap.
			TurnOnTapContinue();
			break;
		case States.QuestTitleOut:
			// The hide animation's StateFinished callback starts the reward card.
			QuestCompleteTitlePanel.TurnOff("StateFinished", gameObject);
			FApp.SoundManager.PlaySoundSet("QuestCompleteLeave");
			break;
		case States.QuestRewardIn:
			QuestCompleteRewardPanel.TurnOn("StateFinished", gameObject);
			
			RewardInParticles.Play();
			NGUITools.SetActive(RewardFlourishParticles.gameObject, false);
			FApp.SoundManager.PlaySoundSet("QuestRewardFlourish");
			break;
		case States.QuestRewardFlourish:
			NGUITools.SetActive(RewardFlourishParticles.gameObject, true);
			RewardFlourishParticles.Play();
			mTimer = RewardFlourishTime;
			break;
		case States.QuestRewardWait:
			TurnOnTapContinue();
			break;
		case States.QuestRewardOut:
			QuestCompleteRewardPanel.TurnOff("StateFinished", gameObject);
			FApp.SoundManager.PlaySoundSet("QuestRewardLeave");
			break;
		case States.StoryIntroIn:
			// Reached only when a next quest exists, because StateFinished jumps to Done
			// otherwise. The task rows are hidden here so that only the rows StartQuestTaskIntro
			// later turns on are visible.
			if (StoryPanel != null && mNextQuest != null)
			{
				StoryPanel.TurnOn("StateFinished", gameObject);
				for (int i = 0; i < QuestIntroTasks.Length; i++)
				{
					NGUITools.SetActive(QuestIntroTasks[i].gameObject, false);
				}
				
				StoryPanel.LoadStoryImage(mNextQuest.ID);
				if (StoryText != null)
				{
					StoryText.text = mNextQuest.StoryText;
				}
			}
			else
			{
				// no story panel to call back: go on next frame
				mTimer = Time.deltaTime;
			}
			break;
		case States.StoryWait:
			// only update if quest screen on top
			if (FApp.HUD.QuestScreen == FApp.HUD.TopScreen)
			{
				FApp.HUD.QuestScreen.SyncQuest();
			}
			
			
			TurnOnTapContinue();
			break;
		case States.QuestIntroIn:
			if (StoryText != null)
			{
				NGUITools.SetActive(StoryText.gameObject, false);
			}
			if (StoryTextBackground != null)
			{
				NGUITools.SetActive(StoryTextBackground.gameObject, false);
			}
			
			// Fade is used without a null check; TurnOn refuses to start when it is missing.
			if (Fade.GetComponent<Animation>() != null)
			{
				Fade.GetComponent<Animation>().Play("Fade1ToMinus15");
			}
			
			QuestIntroPanel.TurnOn("StateFinished", gameObject);
			
			QuestIntroInParticles.Play();
			NGUITools.SetActive(QuestIntroFlourishParticles.gameObject, false);
			FApp.SoundManager.PlaySoundSet("QuestIntroFlourish");
			break;
		case States.QuestIntroFlourish:
			NGUITools.SetActive(QuestIntroFlourishParticles.gameObject, true);
			QuestIntroFlourishParticles.Play();
			mTimer = QuestIntroFlourishTime;
			
			// Task rows appear together with the intro flourish.
			StartQuestTaskIntro();
			
			break;
		case States.QuestIntroWait:
			TurnOnTapContinue();
			break;
		case States.QuestIntroOut:
			// The intro panel turns off with no callback. Advancing to Done depends on the story
			// panel's callback or, without a story panel, on a one-frame timer.
			QuestIntroPanel.TurnOff();
			
			FApp.SoundManager.PlaySoundSet("QuestIntroLeave");
			
			if (StoryPanel != null)
			{
				StoryPanel.TurnOff("StateFinished", gameObject);
			}
			else
			{
				mTimer = Time.deltaTime;
			}
			break;
		case States.Done:
			TurnOff();
			break;
		}
		// A case that neither sets a timer nor waits for a callback leaves the machine idle until
		// a tap arrives.
		mHasNewState = false;
		mState = mNewState;
	}
	
	public void TurnOn(FQuest quest)
	{
		// Returns without showing anything if the quest, its visible reward or any required
		// reference is missing, so the previous state is left untouched.
		if (quest == null) return;
		
		FQuestReward reward = quest.VisibleReward;
		if (reward == null) return;
		
		if (QuestTitle == null || QuestName == null || RewardName == null || RewardIcon == null) return;
		if (QuestCompleteTitlePanel == null || QuestCompleteRewardPanel == null) return;
		if (QuestInParticles == null || QuestFlourishParticles == null) return;
		if (RewardInParticles == null || RewardFlourishParticles == null) return;
		if (QuestIntroInParticles == null || QuestIntroFlourishParticles == null) return;
		if (ButtonFlourishParticles == null || ButtonFlashParticles == null) return;
		if (Fade == null || FadeInitialPosition == null || InputBlock == null) return;

		if (FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.On)
		{
			FApp.HUD.GameScreen.TurnOnQuestMenuButton();
		}
		
		NGUITools.SetActive(gameObject, false);
		gameObject.SetActive(true);
		
		// The fade sprite's color and position are reset on each run.
		Fade.gameObject.SetActive(true);
		Fade.color = mOriginalFadeColor;
		Fade.gameObject.transform.position = FadeInitialPosition.transform.position;
		
		InputBlock.SetActive(true);
		
		QuestTitle.text = "You've completed " + quest.ChapterName + ":";
		QuestName.text = quest.VisibleName;
		
		RewardName.text = reward.VisibleName;
		RewardIcon.spriteName = reward.Icon;
		
		// Relies on quest IDs matching list order: completing quest 3 looks up quest 4. Completing
		// the last quest yields null, so the story and intro steps are skipped.
		mNextQuest = FApp.QuestManager.GetQuest(quest.ID + 1);
		if (mNextQuest != null)
		{
			if (!mNextQuest.HideChapterName)
			{
				QuestIntroTitle.text = mNextQuest.ChapterName + ":";
			}
			else
			{
				QuestIntroTitle.text = string.Empty;
			}
			QuestIntroName.text = mNextQuest.VisibleName;
		}
		
		// Queues the first step; nothing visible happens until the next Update applies it.
		mState = States.None;
		mNewState = States.QuestTitleIn;
		mHasNewState = true;
	}
	
	public override void TurnOff()
	{
		// because these particles live in unity's weird GUI OnPostRender simulation thing
		// need to shut them down now so they don't cross over to the next screen that's started (especially StoryScreen)
		QuestInParticles.Stop();
		QuestInParticles.Clear();
		QuestFlourishParticles.Stop();
		QuestFlourishParticles.Clear();
		
		RewardInParticles.Stop();
		RewardInParticles.Clear();
		RewardFlourishParticles.Stop();
		RewardFlourishParticles.Clear();
		
		QuestIntroInParticles.Stop();
		QuestIntroInParticles.Clear();
		QuestIntroFlourishParticles.Stop();
		QuestIntroFlourishParticles.Clear();
		
		ButtonFlourishParticles.Stop();
		ButtonFlourishParticles.Clear();
		ButtonFlashParticles.Stop();
		ButtonFlashParticles.Clear();
		
		// Only rows that are currently on get turned off.
		for (int i = 0; i < QuestIntroTasks.Length; i++)
		{
			if (QuestIntroTasks[i] != null && QuestIntroTasks[i].On)
			{
				QuestIntroTasks[i].TurnOff();
			}
		}
		
		// The world is unpaused and the quest menu button hidden only when the game screen is both
		// topmost and on. The countdown call is made only when an actual unpause happens.
		if (FApp.HUD.GameScreen == FApp.HUD.TopScreen)
		{
			if (FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.On)
			{
				if (FApp.World != null && FApp.World.Paused)
				{
					FApp.World.UnpauseGame();
					FApp.HUD.GameScreen.ShowCountdownCountdown(-1, null, string.Empty);
				}
				
				FApp.HUD.GameScreen.TurnOffQuestMenuButton();
			}
		}
		
		TurnOffImmediate();
	}

	/// <summary>
	/// Called by panels when their animation ends, and by ButtonTap. After the reward card leaves
	/// with no next quest it jumps straight to Done; otherwise it queues the step after mState.
	/// </summary>
	public void StateFinished()
	{
		if (mState == States.QuestRewardOut && mNextQuest == null)
		{
			mNewState = States.Done;
		}
		else
		{
			mNewState = mState + 1;
		}
		mHasNewState = true;
	}
	
	/// <summary>
	/// Returns whether a tap prompt exists; without TapContinue the wait steps still accept
	/// ButtonTap.
	/// </summary>
	protected bool TurnOnTapContinue()
	{
		if (TapContinue == null) return false;
		TapContinue.TurnOn();
		return true;
	}
	protected void TurnOffTapContinue()
	{
		if (TapContinue != null)
		{
			TapContinue.TurnOff();
		}
	}
	/// <summary>
	/// Taps outside the four wait steps are ignored, so a tap cannot cut short an animation or a
	/// flourish.
	/// </summary>
	public void ButtonTap()
	{
		switch (mState)
		{
		case States.QuestRewardWait:
		case States.StoryWait:
		case States.QuestTitleWait:
		case States.QuestIntroWait:
			StateFinished();
			TurnOffTapContinue();
			break;
		}
	}
	
	protected void StartQuestTaskIntro()
	{
		if (mNextQuest == null) return;
		
		// One row past the tasks is reserved for the reward, so at least Tasks.Count + 1 rows are
		// needed. For example, 3 tasks need 4 rows, and with only 3 rows none is shown.
		if (QuestIntroTasks.Length < mNextQuest.Tasks.Count + 1) return;
		
		for (int i = 0; i < mNextQuest.Tasks.Count; i++)
		{
			if (QuestIntroTasks[i] != null)
			{
				NGUITools.SetActive(QuestIntroTasks[i].gameObject, true);
			}
			
			QuestIntroTasks[i].SetTask(mNextQuest.Tasks[i], true);
			QuestIntroTasks[i].TurnOn();
		}
		
		if (mNextQuest.Rewards.Count > 0)
		{
			// The reward always goes in the last row, not right after the tasks: with 3 tasks and
			// 6 rows it fills row 5 and leaves rows 3 and 4 hidden. Only the first reward is
			// shown.
			int i = QuestIntroTasks.Length - 1;
			if (QuestIntroTasks[i] != null)
			{
				NGUITools.SetActive(QuestIntroTasks[i].gameObject, true);
			}
			
			QuestIntroTasks[i].SetReward(mNextQuest.Rewards[0]);
			QuestIntroTasks[i].TurnOn();
		}
	}
}

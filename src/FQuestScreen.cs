using UnityEngine;

/// <summary>
/// Quest screen: the current quest's tasks and their progress, where a buyable task can be completed with Monster Tokens,
/// or the current quest's story (the story intro, after which the screen may leave by itself)
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class FQuestScreen : FScreen {

    public enum States
    {
        QuestList,
        StoryIntro
    }

    public UILabel QuestName;
    public UILabel NoQuestText;
    public UILabel Tokens;
    public FQuestScreenTask[] QuestTasks = new FQuestScreenTask[0];
    public FQuestScreenTask QuestReward;

    public FStoryPanel StoryPanel;
    public UILabel StoryText;

    /// <summary>
    /// What the screen shows when it is next turned on
    /// </summary>
    public States TurnOnState = States.QuestList;

    /// <summary>
    /// Leave the screen once the story has been shown, instead of going on to the quest list
    /// </summary>
    public bool TurnOffAfterStory;

    protected States mState;

    public override void Update()
    {
        base.Update();

        if(Input.GetKeyDown(KeyCode.Escape) && this == FApp.HUD.TopScreen && !FApp.HUD.PopupsOpen()) {
            ButtonBack();
        }
    }

    public override void TurnOn()
    {
        base.TurnOn();

        FApp.TrackScreenView("QuestScreen");

        if(TurnOnState == States.StoryIntro) {
            ShowStory();
        }
        else {
            ShowQuestList();
        }
        TurnOnState = States.QuestList;
    }

    public void ShowStory()
    {
        FQuest quest = FApp.QuestManager.CurrentQuest;
        if(quest == null) {
            EndStory();
            return;
        }
        mState = States.StoryIntro;

        HideQuestList();
        if(StoryPanel != null) {
            StoryPanel.TurnOn();
            StoryPanel.LoadStoryImage(quest.ID);
        }
        if(StoryText != null) {
            NGUITools.SetActive(StoryText.gameObject, true);
            StoryText.text = quest.StoryText;
        }
    }

    public void SyncQuest()
    {
        if(mState == States.StoryIntro) {
            return;
        }
        FQuest quest = FApp.QuestManager.CurrentQuest;

        if(QuestName != null) {
            NGUITools.SetActive(QuestName.gameObject, quest != null);
            if(quest != null) {
                QuestName.text = quest.ChapterName + ": " + quest.VisibleName;
            }
        }
        if(NoQuestText != null) {
            NGUITools.SetActive(NoQuestText.gameObject, quest == null);
        }
        if(Tokens != null) {
            NGUITools.SetActive(Tokens.gameObject, true);
            Tokens.text = FApp.CurrentPlayerData.Tokens.ToString();
        }
        FQuestScreenTask.SyncQuest(quest, QuestTasks, QuestReward, true);
    }

    public void ButtonBack()
    {
        if(mState == States.StoryIntro) {
            EndStory();
            return;
        }
        FApp.HUD.RemoveScreen(this, true);
    }

    /// <summary>
    /// Tap on the story: done reading
    /// </summary>
    public void ButtonContinue()
    {
        if(mState == States.StoryIntro) {
            EndStory();
        }
    }

    public void ButtonBuyTask0() { ButtonBuyTask(0); }
    public void ButtonBuyTask1() { ButtonBuyTask(1); }
    public void ButtonBuyTask2() { ButtonBuyTask(2); }
    public void ButtonBuyTask3() { ButtonBuyTask(3); }
    public void ButtonBuyTask4() { ButtonBuyTask(4); }

    /// <summary>
    /// Completes the current quest's task at that index with Monster Tokens
    /// </summary>
    protected void ButtonBuyTask(int index)
    {
        FQuest quest = FApp.QuestManager.CurrentQuest;
        if(quest == null || index < 0 || index >= quest.Tasks.Count || !quest.Tasks[index].Purchaseable) {
            return;
        }

        if(FApp.CurrentPlayerData.Tokens < quest.Tasks[index].Cost) {
            FApp.HUD.TurnOnYesNoPanel("You need Monster Tokens", "You don't have enough Monster Tokens to complete this Task.  Would you like to go to the Store to buy some Monster Tokens?", gameObject, "ButtonStore", null, string.Empty);
            return;
        }

        if(!FApp.QuestManager.BuyTask(quest, index)) {
            FApp.SoundManager.PlaySoundSet("ButtonPressFail");
            return;
        }
        FApp.SoundManager.PlaySoundSet("BuySuccess");
        FApp.CurrentPlayerData.Save();
        SyncQuest();
    }

    public void ButtonStore()
    {
        FApp.HUD.TurnOnBonusCardScreenResource();
    }

    protected void ShowQuestList()
    {
        mState = States.QuestList;

        if(StoryPanel != null) {
            StoryPanel.TurnOffImmediate();
        }
        if(StoryText != null) {
            NGUITools.SetActive(StoryText.gameObject, false);
        }
        SyncQuest();
    }

    /// <summary>
    /// Hides the quest list while the story is shown
    /// </summary>
    protected void HideQuestList()
    {
        if(QuestName != null) {
            NGUITools.SetActive(QuestName.gameObject, false);
        }
        if(NoQuestText != null) {
            NGUITools.SetActive(NoQuestText.gameObject, false);
        }
        if(Tokens != null) {
            NGUITools.SetActive(Tokens.gameObject, false);
        }
        FQuestScreenTask.SyncQuest(null, QuestTasks, QuestReward, false);
    }

    protected void EndStory()
    {
        if(TurnOffAfterStory) {
            TurnOffAfterStory = false;
            mState = States.QuestList;
            FApp.HUD.RemoveScreen(this, true);
            return;
        }
        ShowQuestList();
    }
}

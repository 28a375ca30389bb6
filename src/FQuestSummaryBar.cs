using UnityEngine;

/// <summary>
/// Bar showing the current quest and the progress of its tasks while the game is paused or over
/// (beside the button bar, whose in and out clips it follows: QuestSummaryBarIn/Out, with "Pause" appended in pause mode)
/// </summary>
public class FQuestSummaryBar : FPanel {

    public enum Modes
    {
        Pause,
        Death
    }

    public UILabel QuestName;
    public FQuestScreenTask[] QuestTasks = new FQuestScreenTask[0];
    public FQuestScreenTask QuestReward;

    protected Modes mMode;

    public void TurnOn(Modes mode)
    {
        mMode = mode;
        base.TurnOn(mMode == Modes.Pause ? "QuestSummaryBarInPause" : "QuestSummaryBarIn", string.Empty, null);
        SyncQuest();
    }

    public override void TurnOff()
    {
        base.TurnOff(mMode == Modes.Pause ? "QuestSummaryBarOutPause" : "QuestSummaryBarOut", string.Empty, null);
    }

    public void SyncQuest()
    {
        FQuest quest = FApp.QuestManager.CurrentQuest;
        if(QuestName != null) {
            QuestName.text = quest != null ? quest.ChapterName + ": " + quest.VisibleName : string.Empty;
        }
        FQuestScreenTask.SyncQuest(quest, QuestTasks, QuestReward, false);
    }
}

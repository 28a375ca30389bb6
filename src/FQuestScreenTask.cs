using UnityEngine;

/// <summary>
/// One row of a quest list: a quest task with its progress (and a buy button where tasks can be bought), or the quest's reward
/// </summary>
public class FQuestScreenTask : MonoBehaviour {

    public UILabel TaskName;
    public UISprite TaskIcon;
    public UILabel Progress;
    public GameObject CompleteMark;
    public GameObject BuyButton;
    public UILabel BuyCost;

    public void SetData(FQuestTask task, bool showProgress, bool allowBuy)
    {
        if(task == null) {
            return;
        }
        bool complete = task.State == FQuestTask.States.Complete;
        bool buyable = allowBuy && task.Purchaseable && task.State == FQuestTask.States.Incomplete;

        if(TaskName != null) {
            TaskName.text = task.GetHeader();
        }
        if(TaskIcon != null) {
            TaskIcon.spriteName = task.Icon;
        }
        if(Progress != null) {
            NGUITools.SetActive(Progress.gameObject, showProgress);
            Progress.text = complete ? "COMPLETE!" : task.GetProgressString();
        }
        if(CompleteMark != null) {
            NGUITools.SetActive(CompleteMark, complete);
        }
        if(BuyButton != null) {
            NGUITools.SetActive(BuyButton, buyable);
        }
        if(BuyCost != null) {
            NGUITools.SetActive(BuyCost.gameObject, buyable);
            BuyCost.text = task.Cost.ToString();
        }
    }

    public void SetData(FQuestReward reward, string colorPrefix)
    {
        if(reward == null) {
            return;
        }
        if(TaskName != null) {
            TaskName.text = colorPrefix + reward.GetHeader();
        }
        if(TaskIcon != null) {
            TaskIcon.spriteName = reward.Icon;
        }
        if(Progress != null) {
            NGUITools.SetActive(Progress.gameObject, false);
        }
        if(CompleteMark != null) {
            NGUITools.SetActive(CompleteMark, false);
        }
        if(BuyButton != null) {
            NGUITools.SetActive(BuyButton, false);
        }
        if(BuyCost != null) {
            NGUITools.SetActive(BuyCost.gameObject, false);
        }
    }

    /// <summary>
    /// Fills the rows with the quest's tasks and the reward row with its first reward; unused rows are hidden
    /// </summary>
    public static void SyncQuest(FQuest quest, FQuestScreenTask[] taskRows, FQuestScreenTask rewardRow, bool allowBuy)
    {
        int taskCount = quest != null ? quest.Tasks.Count : 0;
        if(taskCount > taskRows.Length) {
            Debug.LogError("Quest list does not have enough rows to show all quest tasks; add more.");
        }
        for(int i = 0; i < taskRows.Length; i++) {
            if(taskRows[i] == null) {
                continue;
            }
            NGUITools.SetActive(taskRows[i].gameObject, i < taskCount);
            if(i < taskCount) {
                taskRows[i].SetData(quest.Tasks[i], true, allowBuy);
            }
        }

        if(rewardRow != null) {
            FQuestReward reward = quest != null ? quest.VisibleReward : null;
            NGUITools.SetActive(rewardRow.gameObject, reward != null);
            rewardRow.SetData(reward, "[FFFF00]");
        }
    }
}

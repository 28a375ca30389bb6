/*
 * A quest (chapter) built from XML, holding tasks in an ordered list plus a name lookup, a reward
 * list and a three-value state. LoadXml fills it and leaves it Inactive; Enable moves it to
 * Incomplete, or straight to Complete when it has no tasks, and enables each task. UpdateState,
 * re-run as tasks change, finishes the quest once all tasks are Complete: HUD screen, rewards,
 * achievement sync, analytics, save and next-quest pick. Save and Load persist state, task
 * progress, game count and minutes in PlayerPrefs under Name-prefixed keys, so quest names must
 * differ. Most methods need LoadXml first, since only it creates the lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[Serializable]
public class FQuest
{
    public enum States
    {
        Inactive,
        Incomplete,
        Complete,
    }
    
    /// <summary>
    /// Set from outside, not by LoadXml; drives ChapterName and error messages.
    /// </summary>
    protected int mID;
    protected string mName;
    protected string mVisibleName;
    
    protected string mText;
    protected string mIcon;
    
    protected string mStoryImage;	// (optional) Unity Resources name for story panel, e.g., "Book_1_1"
    protected string mStoryText;	//            text that accompanies story image
    
    protected States mState;
    
    protected List<FQuestTask> mTasks;
    /// <summary>
    /// Indexes the same tasks as mTasks by Name, for GetTask(string).
    /// </summary>
    protected Dictionary<string, FQuestTask> mTaskDictionary;
    
    protected List<FQuestReward> mRewards;

    // Constructor
    public FQuest()
    {
    }

    // Properties
    
    public int ID
    {
        get { return mID; }
        set { mID = value; }
    }
    
    public string Name
    {
        get { return mName; }
        set { mName = value; }
    }
    
    public string VisibleName
    {
        get { return mVisibleName; }
        set { mVisibleName = value; }
    }
    
    public string ChapterName
    {
        // The zero-based ID shows one-based: ID 0 gives "Chapter 1".
        get { return "Chapter " + (mID + 1); }
    }
    
    public string Text
    {
        get { return mText; }
        set { mText = value; }
    }
    
    public string Icon
    {
        get { return mIcon; }
        set { mIcon = value; }
    }
    
    public string StoryImage
    {
        get { return mStoryImage; }
        set { mStoryImage = value; }
    }
    
    public string StoryText
    {
        get { return mStoryText; }
        set { mStoryText = value; }
    }
    
    public States State
    {
        get { return mState; }
        set { mState = value; }
    }
    
    public bool Complete
    {
        get { return mState == States.Complete; }
    }
    
    public List<FQuestTask> Tasks
    {
        get { return mTasks; }
    }
    
    public List<FQuestReward> Rewards
    {
        get { return mRewards; }
    }
    
    public FQuestReward VisibleReward
    {
        get
        {
            // The first reward in XML order, or null when there are none or nothing has been
            // loaded.
            if (mRewards == null || mRewards.Count <= 0)
            {
                return null;
            }
            
            return mRewards[0];
        }
    }
    
    /// <summary>
    /// Grown by GameOver and by completion in UpdateState, persisted by Save, and bucketed for
    /// analytics.
    /// </summary>
    public int GameCount { get; set; }
    
    public float GameTimeMinutes { get; set; }
    
    public bool HideChapterName { get; set; }

    // Methods
    
    public FQuestTask GetTask(int index)
    {
        // An out-of-range index gives null instead of throwing.
        if (index >= 0 && index < Tasks.Count)
        {
            return Tasks[index];
        }
        
        return null;
    }

    public FQuestTask GetTask(string name)
    {
        if (mTaskDictionary != null && name != null)
        {
            try
            {
                FQuestTask t;
                // A missing name returns null; the catch only logs and also falls through to null.
                if (mTaskDictionary.TryGetValue(name, out t))
                {
                    return t;
                }
            }
            catch (Exception e)
            {
                Debug.Log("FQuest GetTask exception for quest ID=" + mID);
                Debug.Log(e.Message);
            }
        }
        
        return null;
    }
    
    public bool LoadXml(XmlElement root)
    {
        // Only Name is required; VisibleName and Text fall back to Name and Icon to
        // "MinigameEmpty", so a Quest element with just Name "A" gets VisibleName "A" and Text
        // "A".
        mName = root.GetAttribute("Name");
        if (string.IsNullOrEmpty(mName))
        {
            Debug.LogError("Invalid Name specified for quest ID=" + mID);
            return false;
        }
        
        mVisibleName = root.GetAttribute("VisibleName");
        if (string.IsNullOrEmpty(mVisibleName))
        {
            mVisibleName = mName;
        }
        
        mText = root.GetAttribute("Text");
        if (string.IsNullOrEmpty(mText))
        {
            mText = mName;
        }
        
        mIcon = root.GetAttribute("Icon");
        if (string.IsNullOrEmpty(mIcon))
        {
            mIcon = "MinigameEmpty";
        }
        
        mStoryImage = root.GetAttribute("StoryImage");
        mStoryText = root.GetAttribute("StoryText");
        
        // Presence alone counts; HideChapterName="false" still hides.
        HideChapterName = root.HasAttribute("HideChapterName");
        
        // Rebuilt on each call, so reloading replaces earlier tasks and rewards instead of
        // appending.
        mTasks = new List<FQuestTask>();
        mTaskDictionary = new Dictionary<string, FQuestTask>();
        
        mRewards = new List<FQuestReward>();
        
        // Parse children (Task's and Reward's)
        foreach (XmlNode node in root.ChildNodes)
        {
            // Comments, whitespace and text nodes are skipped, and unknown element names are
            // ignored below.
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            
            if (node.Name == "Task")
            {
                FQuestTask task = new FQuestTask();
                
                // A task that fails to load is dropped quietly; two tasks sharing a Name make
                // Dictionary.Add throw, aborting LoadXml.
                if (task.LoadXml(node as XmlElement))
                {
                    task.Quest = this;
                    mTasks.Add(task);
                    mTaskDictionary.Add(task.Name, task);
                }
            }
            else if (node.Name == "Reward")
            {
                FQuestReward reward = new FQuestReward();
                if (reward.LoadXml(node as XmlElement))
                {
                    reward.Quest = this;
                    mRewards.Add(reward);
                }
            }
        }
        
        // Saved state returns only through Load.
        mState = States.Inactive;
        
        return true;
    }

    public bool AreAllQuestTasksComplete()
    {
        // A quest with no tasks counts as all complete.
        for (int i = 0; i < mTasks.Count; i++)
        {
            if (mTasks[i].State != FQuestTask.States.Complete)
            {
                return false;
            }
        }
        
        return true;
    }
    
    public void UpdateState(bool loadFixup = false)
    {
        // Only Incomplete quests are evaluated, so the completion steps below run once per quest.
        if (mState == States.Inactive || mState == States.Complete)
        {
            return;
        }
        
        for (int i = 0; i < mTasks.Count; i++)
        {
            if (mTasks[i].State != FQuestTask.States.Complete)
            {
                mState = States.Incomplete;
                
                return;
            }
        }
        
        // Not in a load method...so load HUD with confetti
        if (!loadFixup && FApp.HUD != null && FApp.HUD.QuestCompleteScreen != null)
        {
            FApp.HUD.TurnOnQuestCompleteScreen(this);
        }

        // Set before ApplyRewards, which does nothing unless the state is Complete.
        mState = States.Complete;

        // Apply any quest rewards
        ApplyRewards(true);

        // Sync progress to achievements (quests that lead to achievements)
        FAchievementManager.SyncForQuest(Name);

        if (FApp.World != null)
        {
            // The current run counts toward the totals; GameTime in seconds becomes minutes, so 90
            // seconds adds 1.5.
            GameTimeMinutes += FApp.World.GameTime / 60.0f;
            GameCount++;
        }
        
        FFlurry.LogEvent("QuestComplete(" + Name + ")", new string[]
            {
                "GameCount",
                FBucketer.Bucket("QuestGameCount", GameCount),
                "GameTimeMinutes",
                FBucketer.Bucket("QuestGameTimeMinutes", GameTimeMinutes),
                "LifetimeGamesPlayed",
                FBucketer.Bucket("QuestGameCount", FApp.StatManager.GetIntCounter("LifetimeGamesPlayed", -1)),
                "LifetimeFloors",
                FBucketer.Bucket("QuestGameCount", FApp.StatManager.GetIntCounter("LifetimeFloors", -1)),
            });
        // Minutes are rounded to the nearest whole number for the event value.
        FGoogleAnalytics.TrackEvent("Quest", "QuestComplete", Name, Mathf.RoundToInt(GameTimeMinutes));
        
        // Let's save this player's progress by the quest so that they don't
        // have to repeat it on the next visit (if they can't finish the quest in one go)
        if (!loadFixup)
        {
            // With loadFixup set, the HUD, save and quest pick are skipped, leaving only state,
            // rewards, achievements, tallies and analytics.
            FApp.CurrentPlayerData.Save();
        }
        
        // Pick the next quest for the player
        if (!loadFixup)
        {
            FApp.QuestManager.PickCurrentQuest();
        }
    }

    /// <summary>
    /// Forces every task complete and runs completion, but without the achievement sync, game tally
    /// and analytics of UpdateState.
    /// </summary>
    public void TestForceComplete()
    {
        if (mState == States.Inactive || mState == States.Complete)
        {
            return;
        }

        for (int i = 0; i < mTasks.Count; i++)
        {
            mTasks[i].TestForceComplete();
        }
        
        // Load HUD with confetti display
        if (FApp.HUD != null && FApp.HUD.QuestCompleteScreen != null)
        {
            FApp.HUD.TurnOnQuestCompleteScreen(this);
        }

        mState = States.Complete;

        // Apply any quest rewards
        ApplyRewards(true);
        
        // Save player's quest progress
        FApp.CurrentPlayerData.Save();
        
        // Pick the next quest for the player
        FApp.QuestManager.PickCurrentQuest();
    }
    
    public void Enable()
    {
        // Only Inactive quests can be enabled; any other state logs an error and stays as is.
        if (mState != States.Inactive)
        {
            Debug.LogError("Attempting to enable non-inactive quest '" + mName + "'.");
            
            return;
        }
        
        // If the quest has no tasks, this is a virtual quest
        if (mTasks.Count <= 0)
        {
            // A taskless quest becomes Complete with no HUD screen, save or reward application
            // here.
            mState = States.Complete;
            
            return;
        }
        
        mState = States.Incomplete;
        
        for (int i = 0; i < mTasks.Count; i++)
        {
            mTasks[i].Enable();
        }
    }
    
    public void Disable()
    {
        // Only Incomplete quests can be disabled, so a Complete quest stays Complete.
        if (mState != States.Incomplete)
        {
            Debug.LogError("Attempting to disable non-incomplete quest '" + mName + "'.");
            
            return;
        }
        
        mState = States.Inactive;
        
        for (int i = 0; i < mTasks.Count; i++)
        {
            mTasks[i].Disable();
        }
    }
    
    public void GetDebugState(ref string text)
    {
        // Appends rather than replaces, e.g. "Q1, State=Incomplete" followed by ", " and each
        // task's own state.
        text += mName + ", State=" + mState;
        
        for (int i = 0; i < mTasks.Count; i++)
        {
            text += ", ";
            mTasks[i].GetDebugState(ref text);
        }
    }

    public void Save()
    {
        // A quest named "Q1" stores its state under "Q1STATE".
        PlayerPrefs.SetString(mName + "STATE", mState.ToString());

        for (int i = 0; i < mTasks.Count; i++)
        {
            mTasks[i].Save();
        }

        PlayerPrefs.SetInt(mName + "GAMECOUNT", GameCount);
        PlayerPrefs.SetFloat(mName + "GAMETIMEMINUTES", GameTimeMinutes);
    }

    /// <summary>
    /// To be called after checkpoints have been loaded
    /// </summary>
    public void Load()
    {
        // A missing key keeps the state from LoadXml; Enum.Parse throws on a stored value that
        // matches no States name.
        string stateStr = PlayerPrefs.GetString(mName + "STATE", string.Empty);

        if (!string.IsNullOrEmpty(stateStr))
        {
            mState = (States)Enum.Parse(typeof(States), stateStr);
        }

        for (int i = 0; i < mTasks.Count; i++)
        {
            mTasks[i].Load();
        }

        GameCount = PlayerPrefs.GetInt(mName + "GAMECOUNT", 0);
        GameTimeMinutes = PlayerPrefs.GetFloat(mName + "GAMETIMEMINUTES", 0.0f);

        // If completed quest, apply any rewards...
        if (mState == States.Complete)
        {
            // Passes false so rewards of already-finished quests are restored on every load rather
            // than treated as new.
            ApplyRewards(false);
        }
    }

    public void ApplyRewards(bool justCompleted)
    {
        if (mState != States.Complete)
        {
            return;
        }

        // Rewards apply in XML order.
        for (int i = 0; i < mRewards.Count; i++)
        {
            mRewards[i].Apply(justCompleted);
        }
    }
    
    public void GameOver(float gametime)
    {
        // One game plus its seconds as minutes: gametime 120 adds 2.
        GameCount++;
        GameTimeMinutes += (gametime / 60.0f);
    }
}

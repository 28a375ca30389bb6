/*
 * Holds one quest task built from XML: a set of stats that must all reach Complete before the task
 * does. LoadXml fills the text fields and creates the stats through the stat manager, and each
 * stat gets a back-reference to this task. The task moves Inactive → Incomplete → Complete through
 * Enable, Disable and UpdateState. UpdateState reacts to stat changes by refreshing the HUD and,
 * on completion, logging analytics and asking the owning quest to re-evaluate. Progress methods
 * combine the counts of all stats, and Save/Load persist only the state through PlayerPrefs.
 */
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// A quest task ia a collection of one or more stats that will be completed before the task
/// is complete.
/// </summary>
public class FQuestTask
{
    public enum States
    {
        Inactive,
        Incomplete,
        Complete
    }

    protected string mName;
    protected string mVisibleName;
    protected string mText;
    protected string mDetailText;
    protected string mIcon;
    protected States mState;
    protected List<FStat> mStats;
    protected FQuest mQuest;
    /// <summary>
    /// Parsed from the Cost attribute; stays 0 when the attribute is missing or not an integer.
    /// </summary>
    protected int mCost;
    /// <summary>
    /// True only when Cost parsed as an integer, so an explicit Cost="0" still makes the task
    /// purchaseable.
    /// </summary>
    protected bool mPurchaseable;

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

    public string Text
    {
        get { return mText; }
        set { mText = value; }
    }

    public string DetailText
    {
        get { return mDetailText; }
        set { mDetailText = value;}
    }

    public string Icon
    {
        get { return mIcon; }
        set { mIcon = value; }
    }

    public States State
    {
        get { return mState; }
        set { mState = value; }
    }

    public List<FStat> Stats
    {
        get { return mStats;}
    }

    public FQuest Quest
    {
        get { return mQuest; }
        set { mQuest = value; }
    }

    public bool Purchaseable
    {
        get { return mPurchaseable; }
    }

    public int Cost
    {
        get { return mCost; }
        set { mCost = value; }
    }

    public bool Complete
    {
        get { return mState == States.Complete; }
    }

    /// <summary>
    /// Returns false only when Name is missing. A stat that fails to load is logged and skipped,
    /// and the task still loads.
    /// </summary>
    public bool LoadXml(XmlElement root)
    {
        mName = root.GetAttribute("Name");
        if(string.IsNullOrEmpty(mName))
        {
            UnityEngine.Debug.LogError("Invalid Name specified for quest task");
            return false;
        }

        mVisibleName = root.GetAttribute("VisibleName");
        if(string.IsNullOrEmpty(mVisibleName))
        {
            mVisibleName = mName;
        }

        mText = root.GetAttribute("Text");
        if(string.IsNullOrEmpty(mText))
        {
            mText = mName;
        }

        // Falls back to Text, which has already fallen back to Name, so a task with only
        // Name="Jump" gets "Jump" for all three texts.
        mDetailText = root.GetAttribute("DetailText");
        if (string.IsNullOrEmpty(mDetailText))
        {
            mDetailText = mText;
        }

        mIcon = root.GetAttribute("Icon");
        if(string.IsNullOrEmpty(mIcon))
        {
            mIcon = "MinigameEmpty";
        }

        if(!int.TryParse(root.GetAttribute("Cost"), out mCost))
        {
            mCost = 0;
            mPurchaseable = false;
        }
        else
        {
            mPurchaseable = true;
        }

        // Loading always resets state and replaces the stat list, so calling LoadXml again drops
        // earlier stats.
        mState = States.Inactive;
        mStats = new List<FStat>();
        foreach(XmlNode n in root.ChildNodes)
        {
            // Skips text, comment and whitespace nodes; element children not named Stat are
            // ignored.
            if(n.NodeType != XmlNodeType.Element) continue;
            if(n.Name == "Stat")
            {
                // Create a stat name based on the quest name and the count of stats in the stats list.
                // Remember to name them uniquely so that object managers don't return the same object
                // that the stat is referencing.
                string statName = mName + "Stat" + mStats.Count;

                // mStats.Count grows only on a successful load, so for a task "Jump" whose first
                // stat fails, the next stat is still named "JumpStat0".
                FStat stat = FApp.StatManager.LoadStat(n as XmlElement, statName);
                if(stat != null)
                {
                    stat.QuestTask = this;
                    mStats.Add(stat);
                }
                else
                {
                    UnityEngine.Debug.LogError("Stat for QuestTask '" + mName + "' did not load.");
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Update the state of the quest
    /// </summary>
    public void UpdateState()
    {
        // With an empty stat list the loop below never clears allComplete, so an Incomplete task
        // with no stats completes on its first update.
        if(mStats == null) return;
        bool allComplete = true;
        for(int i=0; i<mStats.Count; i++)
        {
            if(mStats[i].State != FStat.States.Complete)
            {
                allComplete = false;
                break;
            }
        }

        switch(mState)
        {
        case States.Inactive:
            // If something is triggering this callback when we are in the 'inactive' state then its
            // a warning.  It probably means that something is still holding a reference
            // to a stat from this quest.
            break;
        // Only an Incomplete task reacts; Inactive and Complete tasks ignore stat callbacks.
        case States.Incomplete:
            if(allComplete)
            {
                // The state is set before the quest is queried below, so this task already reports
                // Complete when AreAllQuestTasksComplete runs.
                mState = States.Complete;
                
                if(mQuest != null)
                {
                    // The per-task popup is skipped when this was the quest's last open task.
                    if((FApp.HUD != null) &&
                        (FApp.HUD.GameScreen != null) && 
                        !mQuest.AreAllQuestTasksComplete())
                    {
                        FApp.HUD.GameScreen.ShowQuestTaskComplete(this);
                    }
                    
                    // Analytics are sent only while a world exists, since the game-time value is
                    // read from FApp.World.
                    if(FApp.World != null)
                    {
                        FFlurry.LogEvent(
                            "QuestTaskComplete(" + mQuest.Name + "-" + Name + ")", 
                            "QuestGameCount", FBucketer.Bucket("QuestGameCount", this.Quest.GameCount + 1),
                            "QuestGameTimeMinutes", FBucketer.Bucket("QuestGameTimeMinutes", this.Quest.GameTimeMinutes + (FApp.World.GameTime / 60f)),
                            "LifetimeGamesPlayed", FBucketer.Bucket("QuestGameCount", FApp.StatManager.GetIntCounter("LifetimeGamesPlayed")),
                            "LifetimeFloors", FBucketer.Bucket("QuestGameCount", FApp.StatManager.GetIntCounter("LifetimeFloors")),
                            "LifetimeCards", FBucketer.Bucket("QuestGameCount", FApp.StatManager.GetIntCounter("LifetimeCards")));
                        FGoogleAnalytics.TrackEvent("Quest", "QuestTaskComplete", Name, 
                                                    UnityEngine.Mathf.RoundToInt(this.Quest.GameTimeMinutes));
                    }

                    // Exceptions from the quest update are logged and swallowed, so the task stays
                    // Complete even if the quest update fails.
                    try
                    {
                        mQuest.UpdateState(false);
                    }
                    catch(Exception e)
                    {
                        UnityEngine.Debug.Log("FQuestTask UpdateState exception for quest ID=" + mQuest.ID);
                        UnityEngine.Debug.Log(e.Message);
                    }
                }
            }
            else
            {
                // Force update the HUD when this callback occurs because it means that
                // it changed something and the old HUD value is stale
                if((FApp.HUD != null) && (FApp.HUD.GameScreen != null))
                {
                    FApp.HUD.GameScreen.ShowQuestTaskComplete(this);
                }
            }
            break;
        case States.Complete:
            break;
        }
    }

    /// <summary>
    /// Enable the task so it can be tracked
    /// </summary>
    public void Enable()
    {
        // Enable is only valid from Inactive; any other state logs an error and leaves the stats
        // untouched.
        if(mState != States.Inactive)
        {
            UnityEngine.Debug.LogError("Attempting to enable non-inactive quest task '" + mName + "'.");
            return;
        }

        mState = States.Incomplete;
        if(mStats != null)
        {
            for(int i=0; i<mStats.Count; i++)
            {
                mStats[i].Enable();
            }
        }
    }

    /// <summary>
    /// Disable the task so it doesn't count anymore
    /// </summary>
    public void Disable()
    {
        // Disable is only valid from Incomplete, so a completed task cannot be turned back to
        // Inactive here.
        if(mState != States.Incomplete)
        {
            UnityEngine.Debug.LogError("Attempting to enable non-incomplete quest task '" + mName + "'.");
            return;
        }

        mState = States.Inactive;
        if(mStats != null)
        {
            for(int i=0; i<mStats.Count; i++)
            {
                mStats[i].Disable();
            }
        }
    }

    /// <summary>
    /// Special command to pretend like this quest is now complete
    /// </summary>
    public void TestForceComplete()
    {
        // Acts only on an Incomplete task. It sets Complete directly without calling UpdateState,
        // so no HUD popup, analytics or quest update follow.
        if(mState == States.Inactive || mState == States.Complete)
        {
            return;
        }

        for(int i=0; i<mStats.Count; i++)
        {
            mStats[i].TestForceComplete();
        }
        mState = States.Complete;
    }

    /// <summary>
    /// Read the progress of this quest task for display in the quest list
    /// </summary>
    public float GetProgress()
    {
        // State is checked before the stats, so a completed task shows full progress whatever its
        // stats report.
        if(mState == States.Inactive)
        {
            return 0.0f;
        }

        if(mState == States.Complete)
        {
            return 1.0f;
        }

        if(mStats == null || mStats.Count <= 0)
        {
            return 0.0f;
        }

        // With several stats, counts are summed rather than progress fractions averaged. For
        // example, stats at 3/5 and 1/5 give 4/10 = 0.4. The first stat's type decides whether
        // integer or float counts are used for all of them.
        if(mStats.Count == 1)
        {
            return mStats[0].GetProgress();
        }

        // Compute the average progress
        // Merely an approximation, but could be good enough
        if (mStats[0].Type == FStat.StatType.CounterInt)
        {
            int count = 0, maxCount = 0;
            GetCountsInt(ref count, ref maxCount);
            if (maxCount <= 0)
            {
                return 0.0f;
            }
            else
            {
                return (float)count / (float)maxCount;
            }
        }
        else
        {
            float count = 0, maxCount = 0;
            GetCountsFloat(ref count, ref maxCount);
            // A near-zero float total is treated as no progress, which avoids dividing by almost
            // nothing.
            if (maxCount < FUtil.Epsilon)
            {
                return 0.0f;
            }
            else
            {
                return count / maxCount;
            }
        }
    }

    /// <summary>
    /// Resets both totals before summing, so the values callers pass in are never included.
    /// </summary>
    protected void GetCountsInt(ref int count, ref int maxCount)
    {
        count = 0; maxCount = 0;
        for (int i = 0; i < mStats.Count; i++)
        {
            count += mStats[i].GetCountInt();
            maxCount += mStats[i].GetMaxCountInt();
        }
    }

    protected void GetCountsFloat(ref float count, ref float maxCount)
    {
        count = 0; maxCount = 0;
        for (int i = 0; i < mStats.Count; i++)
        {
            count += mStats[i].GetCountFloat();
            maxCount += mStats[i].GetMaxCountFloat();
        }
    }

    /// <summary>
    /// Read the progress of this quest task for display in the quest list
    /// </summary>
    public string GetProgressString()
    {
        if(mStats == null || mStats.Count <= 0)
        {
            return string.Empty;
        }

        if(mStats.Count == 1)
        {
            return mStats[0].GetProgressString();
        }
        
        if (mStats[0].Type == FStat.StatType.CounterInt)
        {
            int count = 0, maxCount = 0;
            GetCountsInt(ref count, ref maxCount);
            if (maxCount <= 0)
            {
                return "0 of 0";
            }
            else
            {
                return count.ToString() + " of " + maxCount.ToString();
            }
        }
        else
        {
            float count = 0, maxCount = 0;
            GetCountsFloat(ref count, ref maxCount);
            if (maxCount < FUtil.Epsilon)
            {
                return "0.0 of 0.0";
            }
            else
            {
                // Float counts are shown with two decimals, for example 2.5 of 10 becomes "2.50 of
                // 10.00".
                return string.Format("{0:0.00}", count) + " of " + string.Format("{0:0.00}", maxCount);
            }
        }
    }

    /// <summary>
    /// Appends to the caller's string instead of returning one, so each stat can append its own
    /// details in turn.
    /// </summary>
    public void GetDebugState( ref string text)
    {
        text += mName + ", State=" + mState;
        if(mStats != null)
        {
            for(int i=0; i<mStats.Count; i++)
            {
                text += ", Stat="; mStats[i].GetDebugState(ref text);
            }
        }
        else
        {
            text += ", Stat is NULL";
        }
    }

    public void Save()
    {
        // The key is the task name plus "STATE", so task names must be unique for their saved
        // states not to collide.
        PreviewLabs.PlayerPrefs.SetString(mName + "STATE", mState.ToString());
    }

    public void Load()
    {
        string stateString = PreviewLabs.PlayerPrefs.GetString(mName + "STATE", string.Empty);
        if(!string.IsNullOrEmpty(stateString))
        {
            // An empty or missing entry leaves the current state as is. A stored name that is not
            // a States value makes Enum.Parse throw.
            mState = (States)Enum.Parse(typeof(States), stateString);
        }
    }

    public string GetHeader()
    {
		// After LoadXml, Text is never empty because it falls back to Name, so a task loaded with
		// only Name="Jump" gets the header "Jump (Jump)".
		string header = VisibleName;
		if(!string.IsNullOrEmpty(Text))
		{
			header += " (" + Text + ")";
		}
		return header;
    }
}

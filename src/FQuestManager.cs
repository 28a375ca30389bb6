/*
 * Keeps the ordered list of quests loaded from an XML resource, picks which one is current, and
 * forwards save, load, reward and game-over calls to every quest or to the current one. IDs are
 * given in load order only to quests that load, so each quest's ID equals its index in the list.
 * GetQuest(int) and the quest-complete screen's lookup of the next quest rely on this.
 * PickCurrentQuest reads each quest's state, so its choice depends on what Load and UpdateState
 * have set.
 */
using System.Collections.Generic;
using System.Xml; 
using UnityEngine;

public class FQuestManager 
{
	protected List<FQuest> mQuests = new List<FQuest>();
	protected Dictionary<string, FQuest> mQuestDictionary = new Dictionary<string, FQuest>();
	
	protected int mNextID;
	
	protected FQuest mCurrentQuest;
	protected string mFilename;
	
	public FQuest CurrentQuest { get { return mCurrentQuest; } }
	public int CurrentQuestID { get { if (mCurrentQuest != null) { return mCurrentQuest.ID; } return -1; } }
	/// <summary>
	/// Reports all complete whenever no quest is current, which is also true before
	/// PickCurrentQuest has run.
	/// </summary>
	public bool AllComplete { get { if (mCurrentQuest == null) { return true; } return false; } }
	public List<FQuest> Quests { get { return mQuests; } }
	public int NumberQuests { get { if (mQuests != null) { return mQuests.Count; } return 0; } }
	
	public static FQuestManager CreateFromXmlFile(string filename)
	{
		FQuestManager result = new FQuestManager();
		result.LoadXml(filename);
		return result;
	}
	public bool LoadXml(string filename)
	{
		mFilename = filename;

		XmlDocument doc = new XmlDocument();
		
		try
		{
			// A missing resource or malformed XML throws here and lands in the catch, so the
			// method logs and returns false rather than throwing.
			TextAsset asset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
 
            doc.LoadXml(asset.text);
			
			XmlElement root = doc.DocumentElement;
			
			if (root == null)
			{
		    	UnityEngine.Debug.LogError("Failed to parse Quests file.");
			}
			else
			{			
				return LoadXml(root);
			}
		}
		catch
		{
	    	UnityEngine.Debug.LogError("Failed during load of Quests file.");
		}
		
		return false;
	}

	public bool LoadXml(XmlElement root)
	{
		// Replaces both collections, so loading again discards the earlier quests.
		mQuests = new List<FQuest>();
		mQuestDictionary = new Dictionary<string, FQuest>();
		mNextID = 0;
		
		bool result = true;
		
		foreach (XmlNode node in root)
		{
			if (node.NodeType != XmlNodeType.Element) continue;
			
			FQuest newQuest = new FQuest();
			
			if (newQuest != null)
			{				
				// An ID is only used up when the quest is kept. If the quest at position 2 fails
				// or repeats a name, the next good quest also gets ID 2, which keeps IDs equal to
				// list indices.
				newQuest.ID = mNextID;
				
				if (newQuest.LoadXml(node as XmlElement) && !mQuestDictionary.ContainsKey(newQuest.Name))
				{
					mQuests.Add(newQuest);
					mQuestDictionary.Add(newQuest.Name, newQuest);
					
					mNextID++;
				}
				else
				{
					// A rejected quest makes the result false, but loading continues with the
					// rest.
					UnityEngine.Debug.LogError("Error loading Quest name '" + newQuest.Name + "'.");
					result = false;
				}
			}
		}
		
		return result;
	}
	
	
	
	public void ClearAll()
	{
		UnityEngine.Debug.Log("Clearing Quests and reloading with '" + mFilename + ".xml'.");
		
		mQuests.Clear();
		mQuestDictionary.Clear();
		
		mNextID = 0;
		
		mCurrentQuest = null;
		
		LoadXml(mFilename);
	}
	
	public void PickCurrentQuest()
	{
		mCurrentQuest = null;
		
		// lastIndex ends as the index of the last Complete quest; noInProgressQuest stays true
		// only if every quest is Complete.
		int lastIndex = -1;
		bool noInProgressQuest = true;
		
		for (int i = 0; i < mQuests.Count; i++)
		{
			if (mQuests[i].State == FQuest.States.Complete)
			{
				lastIndex = i;
			}
			else
			{
				noInProgressQuest = false;
				
				// Only one Incomplete quest may be current: the first one found wins and later
				// ones are disabled.
				if (mQuests[i].State == FQuest.States.Incomplete)
				{
					if (mCurrentQuest == null)
					{
						mCurrentQuest = mQuests[i];
					}
					else
					{
						UnityEngine.Debug.LogError("Too many active quests, " + mQuests[i].Name + " shouldn't be active, disabling." );
						mQuests[i].Disable();
					}
				}
			}
		}
		
		if (mCurrentQuest != null) return;
		
		// With no Incomplete quest, the quest after the last Complete one is enabled. For example,
		// states Complete, Complete, Inactive, Inactive give lastIndex 1, so quest 2 becomes
		// current. If every quest is Complete, nothing is picked and AllComplete is true.
		if (!noInProgressQuest)
		{
			lastIndex++;
			if (lastIndex >= 0 && lastIndex < mQuests.Count)
			{
				mCurrentQuest = mQuests[lastIndex];
				
				if (mCurrentQuest.State == FQuest.States.Inactive)
				{
					mCurrentQuest.Enable();
				}
				else
				{
					UnityEngine.Debug.LogError("Trying to activate a current quest that's not inactive, " + mCurrentQuest.Name);
				}
			}
		}
	}
	
	public FQuest GetQuest(string name)
	{
		if (name == null)
		{
			UnityEngine.Debug.LogError("null quest name");
			return null;
		}
		
		FQuest quest;
		if (mQuestDictionary.TryGetValue(name, out quest))
		{
			return quest;
		}
		return null;
	}
	
	public FQuest GetQuest(int id)
	{
		if (id >= 0 && id < mQuests.Count)
		{
			return mQuests[id];
		}
		return null;
	}
	
	public void DumpDebugState()
	{
		{
			string state;
			for (int i = 0; i < mQuests.Count; i++)
			{
				state = string.Empty;
				mQuests[i].GetDebugState(ref state);
				UnityEngine.Debug.Log(state);
			}
		}

		if (mCurrentQuest != null)
		{
			UnityEngine.Debug.Log("CurrentQuest: " + mCurrentQuest.Name);
		}
	}
	
	public void Save()
	{
		for (int i = 0; i < mQuests.Count; i++)
		{
			mQuests[i].Save();
		}
	}
	
	public void Load()
	{
		for (int i = 0; i < mQuests.Count; i++)
		{
			mQuests[i].Load();
		}
		
		// States are updated in a second pass, after every quest has loaded its saved data.
		for (int i = 0; i < mQuests.Count; i++)
		{
			mQuests[i].UpdateState(true);
		}
	}
	
	public void ApplyRewards()
	{
		for (int i = 0; i < mQuests.Count; i++)
		{
			mQuests[i].ApplyRewards(false);
		}
	}
	
	public bool BuyTask(int questIndex, int taskIndex)
	{
		return BuyTask(GetQuest(questIndex), taskIndex);
	}
	
	public bool BuyTask(FQuest quest, int taskIndex)
	{
		if (quest == null) return false;
		
		FQuestTask task = quest.Tasks[taskIndex];
		if (task == null) return false;
		
		// Only an Incomplete task can be bought, and only when the player holds at least its cost
		// in tokens; for example, 10 tokens and a cost of 4 leave 6.
		if (task.State != FQuestTask.States.Incomplete) return false;
		
		if (FApp.CurrentPlayerData.Tokens < task.Cost) return false;
		
		// Analytics are sent before the deduction, so they record the balance before purchase.
		FFlurry.LogEvent("BuyQuestTask", new string[]{ "QuestTask", task.Name, "TokensBeforePurchase", FApp.CurrentPlayerData.BucketedTokens });
		FGoogleAnalytics.TrackEvent("Quest", "BuyTask", task.Name, FApp.CurrentPlayerData.Tokens);
		
		FApp.CurrentPlayerData.Tokens -= task.Cost;
		
		FApp.StatManager.Event(null, FStat.StatAction.SubtractToken, task.Cost);
		
		task.State = FQuestTask.States.Complete;
		
		// Re-evaluates the quest's state now that one of its tasks is complete.
		quest.UpdateState(false);
		
		return true;
	}
	
	public void GameOver(float gametime)
	{
		if (CurrentQuest == null) return;
		CurrentQuest.GameOver(gametime);
	}
}

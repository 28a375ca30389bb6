using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// Set up for a requirement that the state of some particular quest task.
/// </summary>
[Serializable]
public class FLootRequirementQuestTaskState : FLootRequirement
{
	/// <summary>
	/// The name of the quest to check
	/// </summary>
	public string QuestName;

	/// <summary>
	/// The quest task inside that quest to check
	/// </summary>
	public string QuestTaskName;

	/// <summary>
	/// The state to check for
	/// </summary>
	public FQuestTask.States State;

	public FQuestTask QuestTask
	{
		get
		{
			FQuest quest = FApp.QuestManager.GetQuest(QuestName);
			if (quest == null)
				return null;
			return quest.GetTask(QuestTaskName);
		}
	}

	public override bool LoadXml(XmlElement root)
	{
		if (!base.LoadXml(root))
			return false;

		QuestName = root.GetAttribute("Quest");
		if(QuestName == null)
		{
			Debug.LogError("Missing quest name in loot requirement");
			return false;
		}

		FQuest quest = FApp.QuestManager.GetQuest(QuestName);
		if(quest == null)
		{
			Debug.LogError("Invalid quest name in loot requirement: " + QuestName);
			return false;
		}

		QuestTaskName = root.GetAttribute("QuestTask");
		if(QuestTaskName == null)
		{
			Debug.LogError("Missing quest task name in loot requirement");
			return false;
		}

		if(QuestTask == null)
		{
			Debug.LogError("Invalid quest taskname in loot requirement: " + QuestTaskName);
			return false;
		}
		
		string stateName = root.GetAttribute("State");
		if(stateName == null)
		{
			Debug.LogError("Missing quest task state in loot requirement");
			return false;
		}

		if(!FUtil.EnumTryParse<FQuestTask.States>(stateName, ref State))
		{
			Debug.LogError("Invalid quest task state name in loot requirement: " + stateName);
			return false;			
		}
		
		return true;
	}
	
	public override bool EvaluateCore()
	{
		if(QuestTask == null)
			return false;
		if(QuestTask.State == State)
			return true;
		return false;
	}
}

/// <summary>
/// Loot requirement that looks for being in the first half floors stat
/// </summary>
[Serializable]
public class FLootRequirementFirstHalfFloor : FLootRequirement
{
	public override bool EvaluateCore()
	{
		FHero hero = FApp.Hero;
		if(hero == null)
			return false;
		return hero.InFirstHalfFloor();
	}
}

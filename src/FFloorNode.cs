/*
 * Builds a floor's list of rooms from an XML tree of nodes. AllocateNodeForXmlNode maps each
 * element name to a node type, LoadXml reads its count, tags, requirements and name sets, and list
 * nodes recurse into their child elements. At generation time Evaluate on the root checks
 * requirements, holds the node's tags active, runs EvaluateOnce a random number of times between
 * MinCount and MaxCount, then registers its name sets. Room leaves append their FRoomInfo to the
 * shared resultRooms list, while list nodes choose children by running all of them, weighted
 * random, hero health, floor index, run direction or shuffled order. Requirements are small
 * predicates over world, player and quest state, and each can be negated.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;


[Serializable]
public abstract class FFloorNode
{
	protected FFloorNode()
	{
	}

	/// <summary>
	/// Returns an unconfigured node, and the caller must call LoadXml on it. An unknown name logs
	/// an error and returns null, which FFloorNodeList treats as an unhandled child.
	/// </summary>
	public static FFloorNode AllocateNodeForXmlNode(
		XmlNode xmlNode
		)
	{
		if (xmlNode.Name == "Room")
		{
			return new FFloorNodeRoom();
		}
		if (xmlNode.Name == "And")
		{
			return new FFloorNodeAnd();
		}
		if (xmlNode.Name == "Or")
		{
			return new FFloorNodeOr();
		}
		if (xmlNode.Name == "HeroHealth")
		{
			return new FFloorNodeHeroHealth();
		}
		if (xmlNode.Name == "Shuffle")
		{
			return new FFloorNodeShuffle();
		}
		if (xmlNode.Name == "FloorIndex")
		{
			return new FFloorNodeFloorIndex();
		}
		if (xmlNode.Name == "Include")
		{
			return new FFloorNodeInclude();
		}
		if (xmlNode.Name == "Direction")
		{
			return new FFloorNodeDirection();
		}
		
		Debug.LogError("Unknown floor node: " + xmlNode.Name);

		return null;
	}
	
	/// <summary>
	/// Every requirement must pass, and an empty list passes. The loop stops at the first failing
	/// requirement, so later ones are not evaluated.
	/// </summary>
	public virtual bool CheckRequirements()
	{
		int RequirementCount = Requirements.Count;
		for (int RequirementIndex = 0; RequirementIndex < RequirementCount; ++RequirementIndex)
		{
			if (!Requirements[RequirementIndex].Evaluate())
			{
				return false;
			}
		}

		return true;
	}

	public virtual void Evaluate(
		List<FRoomInfo> resultRooms
		)
	{
		// When a requirement fails nothing happens, not even tag activation or name set
		// registration.
		if (!CheckRequirements())
		{
			return;
		}

		// Each tag gets one reference for the duration of this node's evaluation, covering every
		// EvaluateOnce pass and anything the children evaluate. The matching RemoveRef calls come
		// last.
		foreach (int TagID in Tags)
		{
			FApp.FloorDescriptionManager.ActiveTagAddRef(TagID);
		}

		// Draws the repeat count from the bounds as normalised by LoadXml. With the defaults both
		// bounds are 1, so the node runs once.
		int Count = FApp.LevelRandom.RangeInt(MinCount, MaxCount);

		for (int Index = 0; Index < Count; ++Index)
		{
			EvaluateOnce(resultRooms);
		}

		// Name sets are offered only after this node's rooms have been produced.
		int NameSetCount = NameSets.Count;
		for (int NameSetIndex = 0; NameSetIndex < NameSetCount; ++NameSetIndex)
		{
			FApp.FloorDescriptionManager.AddPossibleNameSet(NameSets[NameSetIndex]);
		}

		foreach (int TagID in Tags)
		{
			FApp.FloorDescriptionManager.ActiveTagRemoveRef(TagID);
		}
	}

	protected abstract void EvaluateOnce(
		List<FRoomInfo> resultRooms
		);

	public virtual bool LoadXml(
		XmlElement root
		)
	{
		int Count;
		// A Count attribute fixes both bounds and takes precedence over MinCount and MaxCount.
		if (Int32.TryParse(root.GetAttribute("Count"), out Count))
		{
			MinCount = Count;
			MaxCount = Count;
		}
		else
		{
			// The parse doesn't modify MinCount/MaxCount on fail, so manually ensure that they are -1 if the parse fails.
			if (!Int32.TryParse(root.GetAttribute("MinCount"), out MinCount))
			{
				MinCount = -1;
			}
			if(!Int32.TryParse(root.GetAttribute("MaxCount"), out MaxCount))
			{
				MaxCount = -1;
			}
		}

		// Normalises the bounds. With neither given, both become 1. With only one given, the other
		// copies it, e.g. MaxCount="4" alone gives 4..4. Reversed values are swapped, e.g.
		// MinCount="5" MaxCount="2" becomes 2..5.
		if (MinCount < 0)
		{
			if (MaxCount < 0)
			{
				MaxCount = 1;
			}
			MinCount = MaxCount;
		}

		if (MaxCount < 0)
		{
			MaxCount = MinCount;
		}

		if (MaxCount < MinCount)
		{
			FUtil.Swap(ref MinCount, ref MaxCount);
		}

		bool Success = true;

		// Each element child goes to ParseXmlElement, which subclasses extend. Text, comments and
		// other non-element nodes are skipped. Whether ParseXmlElement handles the element does
		// not affect Success.
		foreach (XmlNode ChildNode in root.ChildNodes)
		{
			if (ChildNode.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			XmlElement ChildElement = ChildNode as XmlElement;
			if (ChildElement == null)
			{
				continue;
			}
			if (ParseXmlElement(ChildElement))
			{
				continue;
			}
		}

		// PostLoadXml runs after all children are parsed, so overrides can sort or inspect the
		// complete Entries list. Its result alone decides the return value.
		if (!PostLoadXml())
		{
			Success = false;
		}

		return Success;
	}

	/// <summary>
	/// Handles the child elements shared by all nodes. It returns false for any other name so that
	/// subclasses can try it.
	/// </summary>
	protected virtual bool ParseXmlElement(
		XmlElement element
		)
	{
		if (element.Name == "Tag")
		{
			// Tags is a set, so repeating a Tag element adds it only once.
			int TagID = FApp.FloorDescriptionManager.GetOrCreateTagID(element.GetAttribute("Name"));
			Tags.Add(TagID);
			return true;
		}
		if (element.Name == "Require")
		{
			// A requirement that fails to load or has an unknown Type is dropped without failing
			// the node.
			FFloorRequirement NewRequirement = FFloorRequirement.CreateFromXml(element);
			if (NewRequirement != null)
			{
				Requirements.Add(NewRequirement);
			}
			return true;
		}
		if (element.Name == "NameSet")
		{
			// A name set the manager does not return is skipped.
			FFloorNameSet NameSet = FApp.FloorDescriptionManager.GetNameSet(element.GetAttribute("Name"));
			if (NameSet != null)
			{
				NameSets.Add(NameSet);
			}
			return true;
		}
		return false;
	}

	protected virtual bool PostLoadXml()
	{
		return true;
	}

	/// <summary>
	/// Called after rooms are loaded. List nodes forward it to every child, and room nodes forward
	/// it to their FRoomInfo.
	/// </summary>
	public virtual void PostLoadRooms()
	{
	}

	public int MinCount = 1;
	public int MaxCount = 1;
	public HashSet<int> Tags = new HashSet<int>();
	public List<FFloorRequirement> Requirements = new List<FFloorRequirement>();
	public List<FFloorNameSet> NameSets = new List<FFloorNameSet>();
}

/// <summary>
/// Leaf node holding one FRoomInfo, read from the same element as the node's own count, tags and
/// requirements.
/// </summary>
[Serializable]
public class FFloorNodeRoom : FFloorNode
{
	public FFloorNodeRoom()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		// The base result is discarded, and success is decided by the room info load alone.
		base.LoadXml(root);

		RoomInfo = new FRoomInfo();
		return RoomInfo.LoadXml(root);
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// Appends the same FRoomInfo instance on each pass, so a Count of 3 adds that object three
		// times, and records its RoomID against the floor being generated. The log line is
		// indented by 3 spaces per level, e.g. IndentLevel 1 gives 6 spaces.
		FApp.Log(new string(' ', 3 * (FFloorDescription.IndentLevel + 1)) + "Added Room: " + RoomInfo.RoomObject.name);
		resultRooms.Add(RoomInfo);
		FApp.World.TrackRoom(RoomInfo.RoomID, FApp.World.FloorBeingGenerated);
	}

	public override void PostLoadRooms()
	{
		RoomInfo.PostLoadRooms();
	}

	FRoomInfo RoomInfo;
}



/// <summary>
/// Per-child wrapper in a list node. Subclasses add the value a parent uses to choose among its
/// children, read from the child's own element.
/// </summary>
[Serializable]
public class FFloorNodeListEntry
{
	public FFloorNode Node;

	public FFloorNodeListEntry()
	{
	}

	public virtual bool LoadXml(
		XmlElement root
		)
	{
		return true;
	}
}

/// <summary>
/// Base for nodes whose non-shared child elements are themselves floor nodes, kept in Entries in
/// document order.
/// </summary>
[Serializable]
public abstract class FFloorNodeList : FFloorNode
{
	protected FFloorNodeList()
		: base()
	{
	}

	protected override bool ParseXmlElement(
		XmlElement element
		)
	{
		if (base.ParseXmlElement(element))
		{
			return true;
		}

		// Anything the base does not handle becomes a child node. An unknown element name returns
		// false after AllocateNodeForXmlNode logs it.
		FFloorNode Node = AllocateNodeForXmlNode(element);
		if (Node == null)
		{
			return false;
		}

		// A child whose own LoadXml or entry LoadXml fails is dropped, but the element still
		// counts as handled. AllocateListEntry lets each subclass attach its own entry type, which
		// that subclass's EvaluateOnce later casts to.
		bool NodeSuccess = Node.LoadXml(element);
		if (NodeSuccess)
		{
			FFloorNodeListEntry ListEntry = AllocateListEntry();
			ListEntry.Node = Node;
			NodeSuccess = ListEntry.LoadXml(element);
			if (NodeSuccess)
			{
				Entries.Add(ListEntry);
			}
		}

		return true;
	}

	protected virtual FFloorNodeListEntry AllocateListEntry()
	{
		return new FFloorNodeListEntry();
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// Base class doesn't do anything.
	}
	
	public override void PostLoadRooms()
	{
		int EntryCount = Entries.Count;
		for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
		{
			Entries[EntryIndex].Node.PostLoadRooms();
		}
	}

	public List<FFloorNodeListEntry> Entries = new List<FFloorNodeListEntry>();
}



[Serializable]
public class FFloorNodeAnd : FFloorNodeList
{
	public FFloorNodeAnd()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// Nothing to do.

		return true;
	}

	/// <summary>
	/// Evaluates every child in document order on each pass. Each child still applies its own
	/// requirements and count.
	/// </summary>
	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		int EntryCount = Entries.Count;
		for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
		{
			Entries[EntryIndex].Node.Evaluate(resultRooms);
		}
	}
}



/// <summary>
/// Weight for random selection in FFloorNodeOr. A missing or unparseable Weight attribute gives 1.
/// </summary>
[Serializable]
public class FFloorNodeListEntryOr : FFloorNodeListEntry
{
	public FFloorNodeListEntryOr()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		// Try to read an optional weight value
		if (!Int32.TryParse(root.GetAttribute("Weight"), out Weight))
		{
			Weight = 1;
		}

		return true;
	}

	public int Weight = 1;
}



[Serializable]
public class FFloorNodeOr : FFloorNodeList
{
	public FFloorNodeOr()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// Nothing to do.

		return true;
	}

	/// <summary>
	/// Chooses one eligible child with probability proportional to its weight. Children whose
	/// requirements fail add no weight in either ComputeTotalWeight or the loop below, so both must
	/// see the same requirement results.
	/// </summary>
	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// Sum all of the possible choices weights
		int TotalWeight = ComputeTotalWeight();

		// When no child is eligible, or all eligible weights are zero, nothing is added.
		if (TotalWeight <= 0)
		{
			return;
		}

		// Pick a random number within the range of possible weights
		int PickWeight = FApp.LevelRandom.RangeInt(0, TotalWeight - 1);

		// Track how far we've looked in the array
		int CurrentWeight = 0;

		int EntryCount = Entries.Count;
		for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
		{
			FFloorNodeListEntryOr Entry = Entries[EntryIndex] as FFloorNodeListEntryOr;

			// Skip this entry if it's unavailable
			if (!Entry.Node.CheckRequirements())
			{
				continue;
			}

			CurrentWeight += Entry.Weight;
			if (PickWeight < CurrentWeight)
			{
				// The chosen child's Evaluate checks its requirements again and applies its own
				// count.
				Entry.Node.Evaluate(resultRooms);
				return;
			}
		}

		// shouldn't get here
		Debug.LogError("oops, failed to pick correctly for OR floor node");
	}

	protected override FFloorNodeListEntry AllocateListEntry()
	{
		return new FFloorNodeListEntryOr();
	}

	protected override bool PostLoadXml()
	{
		// Nothing to do.

		return true;
	}

	/// <summary>
	/// Sums Weight over the entries whose requirements currently pass.
	/// </summary>
	protected int ComputeTotalWeight()
	{
		int Weight = 0;

		int EntryCount = Entries.Count;
		for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
		{
			FFloorNodeListEntryOr Entry = Entries[EntryIndex] as FFloorNodeListEntryOr;

			if (!Entry.Node.CheckRequirements())
			{
				continue;
			}

			Weight += Entry.Weight;
		}

		return Weight;
	}
}



/// <summary>
/// HealthPercent is a percentage parsed with the invariant culture and stored as a ratio, so "25"
/// becomes 0.25. A missing or unparseable value gives 0.
/// </summary>
[Serializable]
public class FFloorNodeListEntryHeroHealth : FFloorNodeListEntry
{
	public FFloorNodeListEntryHeroHealth()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		float Percent;
		if(Single.TryParse(root.GetAttribute("HealthPercent"), NumberStyles.Float, CultureInfo.InvariantCulture, out Percent))
		{
			HealthRatio = Percent * 0.01f;
		}
		else
		{
			HealthRatio = 0.0f;
		}

		return true;
	}

	public float HealthRatio;
}

/// <summary>
/// Orders entries by HealthRatio from highest to lowest. Entries of other types compare as equal.
/// </summary>
public class FFloorNodeListEntryHeroHealthCompareDescending : IComparer<FFloorNodeListEntry>
{
	public FFloorNodeListEntryHeroHealthCompareDescending()
	{
	}
	
	public int Compare(FFloorNodeListEntry x, FFloorNodeListEntry y)
	{
		FFloorNodeListEntryHeroHealth Entry1 = x as FFloorNodeListEntryHeroHealth;
		FFloorNodeListEntryHeroHealth Entry2 = y as FFloorNodeListEntryHeroHealth;

		if (Entry1 == null || Entry2 == null)
		{
			return 0;
		}

		if (Entry1.HealthRatio > Entry2.HealthRatio)
		{
			return -1;
		}
		if (Entry1.HealthRatio < Entry2.HealthRatio)
		{
			return 1;
		}
		return 0;
	}
}

[Serializable]
public class FFloorNodeHeroHealth : FFloorNodeList
{
	public FFloorNodeHeroHealth()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// Nothing to do.

		return true;
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// Entries are sorted highest threshold first, so the first one at or below Health wins.
		// For example, thresholds 0.75, 0.25 and 0 with Health 0.5 choose the 0.25 entry. If every
		// threshold is above Health, nothing is added.
		float HeroHealthRatio = FApp.Hero.Health;

		foreach (FFloorNodeListEntryHeroHealth Entry in Entries)
		{
			if (HeroHealthRatio >= Entry.HealthRatio)
			{
				Entry.Node.Evaluate(resultRooms);
				return;
			}
		}
	}

	protected override FFloorNodeListEntry AllocateListEntry()
	{
		return new FFloorNodeListEntryHeroHealth();
	}

	protected override bool PostLoadXml()
	{
		// List.Sort is not stable, so entries with equal thresholds may end up in any order
		// relative to each other.
		Entries.Sort(new FFloorNodeListEntryHeroHealthCompareDescending());

		return true;
	}
}




[Serializable]
public class FFloorNodeShuffle : FFloorNodeList
{
	public FFloorNodeShuffle()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// A missing or unparseable Recursive leaves the field false, since TryParse writes false
		// on failure.
		Boolean.TryParse(root.GetAttribute("Recursive"), out Recursive);

		return true;
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		if (Recursive)
		{
			// Children run in document order, then resultRooms is shuffled starting at StartCount,
			// the index where this node's rooms begin. This lets rooms from different nested nodes
			// interleave.
			int StartCount = resultRooms.Count;

			int EntryCount = Entries.Count;
			for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
			{
				Entries[EntryIndex].Node.Evaluate(resultRooms);
			}

			FUtil.Shuffle(resultRooms, StartCount, -1);
		}
		else
		{
			// Only the order in which children run is shuffled. Each child's rooms stay together
			// in the order that child produced them.
			List<int> ShuffleIndices = new List<int>();

			int EntryCount = Entries.Count;

			for(int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
				{
				ShuffleIndices.Add(EntryIndex);
				}

			FUtil.Shuffle(ShuffleIndices, 0, -1);

			for (int EntryIndex = 0; EntryIndex < EntryCount; ++EntryIndex)
			{
				Entries[ShuffleIndices[EntryIndex]].Node.Evaluate(resultRooms);
			}
		}
	}

	public bool Recursive = false;
}




[Serializable]
public class FFloorNodeListEntryFloorIndex : FFloorNodeListEntry
{
	public FFloorNodeListEntryFloorIndex()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		// TryParse writes 0 on failure, so a missing or unparseable FloorIndex ends up 0 rather
		// than the -1 initialiser.
		Int32.TryParse(root.GetAttribute("FloorIndex"), out FloorIndex);

		return true;
	}

	public int FloorIndex = -1;
}

public class FFloorNodeListEntryFloorIndexCompareDescending : IComparer<FFloorNodeListEntry>
{
	public FFloorNodeListEntryFloorIndexCompareDescending()
	{
	}
	
	public int Compare(FFloorNodeListEntry x, FFloorNodeListEntry y)
	{
		FFloorNodeListEntryFloorIndex Entry1 = x as FFloorNodeListEntryFloorIndex;
		FFloorNodeListEntryFloorIndex Entry2 = y as FFloorNodeListEntryFloorIndex;

		if (Entry1 == null || Entry2 == null)
		{
			return 0;
		}

		if (Entry1.FloorIndex > Entry2.FloorIndex)
		{
			return -1;
		}
		if (Entry1.FloorIndex < Entry2.FloorIndex)
		{
			return 1;
		}
		return 0;
	}
}

[Serializable]
public class FFloorNodeFloorIndex : FFloorNodeList
{
	public FFloorNodeFloorIndex()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// Nothing to do.

		return true;
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// Entries are sorted highest FloorIndex first, so the first threshold the current floor
		// has reached wins. For example, thresholds 5, 2 and 0 on floor 3 choose the 2 entry. A
		// floor below every threshold adds nothing.
		int CurFloorIndex = FApp.World.FloorBeingGenerated;

		foreach (FFloorNodeListEntryFloorIndex Entry in Entries)
		{
			if (CurFloorIndex >= Entry.FloorIndex)
			{
				Entry.Node.Evaluate(resultRooms);
				return;
			}
		}
	}

	protected override FFloorNodeListEntry AllocateListEntry()
	{
		return new FFloorNodeListEntryFloorIndex();
	}

	protected override bool PostLoadXml()
	{
		Entries.Sort(new FFloorNodeListEntryFloorIndexCompareDescending());

		return true;
	}
}


/// <summary>
/// Evaluates another named floor description in place, appending its rooms to the same list.
/// </summary>
[Serializable]
public class FFloorNodeInclude : FFloorNode
{
	public FFloorNodeInclude() 
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		IncludeName = root.GetAttribute("Floor");

		// An empty or missing Floor attribute fails the load, and a parent FFloorNodeList then
		// drops this node.
		if (string.IsNullOrEmpty(IncludeName))
		{
			Debug.LogError("no floor specified to include");
			return false;
		}

		return true;
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		// IndentLevel is raised for the nested description's log lines and lowered on both exit
		// paths, so it returns to its prior value.
		FFloorDescription.IndentLevel++;

		// The description is looked up by name on every evaluation, not at load time, so an
		// unknown name is only reported during generation.
		FFloorDescription Description = FApp.FloorDescriptionManager.GetFloorDescription(IncludeName);
		if (Description == null)
		{
			Debug.LogError("Tried to include '" + IncludeName + "' which is not a valid floor name");
			FFloorDescription.IndentLevel--;
			return;
		}

		Description.Evaluate(resultRooms);

		FFloorDescription.IndentLevel--;
	}

	public string IncludeName;
}




[Serializable]
public class FFloorNodeListEntryDirection : FFloorNodeListEntry
{
	public FFloorNodeListEntryDirection()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		// Rightward defaults to true when the attribute is missing or not a valid boolean.
		if (!Boolean.TryParse(root.GetAttribute("Rightward"), out Rightward))
		{
			Rightward = true;
		}

		return true;
	}

	public bool Rightward = true;
}
   
[Serializable]
public class FFloorNodeDirection : FFloorNodeList
{
	public FFloorNodeDirection()
		: base()
	{
	}

	public override bool LoadXml(
		XmlElement root
		)
	{
		base.LoadXml(root);

		// Nothing to do.

		return true;
	}

	protected override void EvaluateOnce(List<FRoomInfo> resultRooms)
	{
		int CurFloorIndex = FApp.World.FloorBeingGenerated;

		// The floor runs right when its DefaultRunDirection has a positive x. Entries are tried in
		// document order and the first with a matching Rightward wins. If none matches, nothing is
		// added.
		bool RunningRight = FApp.World.Floors[CurFloorIndex].DefaultRunDirection.x > 0.0f;

		foreach (FFloorNodeListEntryDirection Entry in Entries)
		{
			if (RunningRight == Entry.Rightward)
			{
				Entry.Node.Evaluate(resultRooms);
				return;
			}
		}
	}

	protected override FFloorNodeListEntry AllocateListEntry()
	{
		return new FFloorNodeListEntryDirection();
	}
}




/// <summary>
/// Predicate checked before a node evaluates. CreateFromXml allocates by the Type attribute and
/// loads it, returning null if either step fails. The Not variants are the same classes with Negate
/// set.
/// </summary>
[Serializable]
public class FFloorRequirement
{
	public FFloorRequirement()
	{
	}

	public static FFloorRequirement CreateFromXml(XmlElement element)
	{
		FFloorRequirement Result = AllocateRequirementForXmlElement(element);
		if (Result == null)
		{
			return null;
		}
		if (!Result.LoadXml(element))
		{
			return null;
		}
		return Result;
	}

	public static FFloorRequirement AllocateRequirementForXmlElement(
		XmlElement element
		)
	{
		string Type = element.GetAttribute("Type");

		if (Type == "InLevel")
		{
			return new FFloorRequirementInLevel();
		}
		if (Type == "NotInLevel")
		{
			FFloorRequirement Result = new FFloorRequirementInLevel();
			Result.Negate = true;
			return Result;
		}
		if (Type == "InPreviousFloors")
		{
			return new FFloorRequirementInPreviousFloors();
		}
		if (Type == "NotInPreviousFloors")
		{
			FFloorRequirement Result = new FFloorRequirementInPreviousFloors();
			Result.Negate = true;
			return Result;
		}
		if (Type == "InPreviousRooms")
		{
			return new FFloorRequirementInPreviousRooms();
		}
		if (Type == "NotInPreviousRooms")
		{
			FFloorRequirement Result = new FFloorRequirementInPreviousRooms();
			Result.Negate = true;
			return Result;
		}
		if (Type == "Direction")
		{
			return new FFloorRequirementDirection();
		}
		if (Type == "FloorIndexGreaterThanOrEqualTo")
		{
			return new FFloorRequirementFloorIndex();
		}
		if (Type == "FloorIndexLessThan")
		{
			return new FFloorRequirementFloorIndex()
			{
				Negate = true
			};
		}
		if (Type == "FirstGameTutorial")
		{
			return new FFloorRequirementFirstGameTutorial();
		}
		if (Type == "NotFirstGameTutorial")
		{
			return new FFloorRequirementFirstGameTutorial()
			{
				Negate = true
			};
		}
		if (Type == "PlayerDataKey")
		{
			return new FFloorRequirementPlayerDataKey();
		}
		if (Type == "NotPlayerDataKey")
		{
			return new FFloorRequirementPlayerDataKey()
			{
				Negate = true
			};
		}
		if (Type == "QuestState")
		{
			return new FFloorRequirementQuestState();
		}
		if (Type == "NotQuestState")
		{
			return new FFloorRequirementQuestState()
			{
				Negate = true
			};
		}
		if (Type == "QuestTaskState")
		{
			return new FFloorRequirementQuestTaskState();
		}
		if (Type == "NotQuestTaskState")
		{
			return new FFloorRequirementQuestTaskState()
			{
				Negate = true
			};
		}

		Debug.LogError("Unknown floor requirement: " + Type);

		return null;
	}

	public virtual bool LoadXml(XmlElement root)
	{
		// Count is the threshold that the counting requirements compare against, and it is 1 when
		// absent or unparseable.
		if (!Int32.TryParse(root.GetAttribute("Count"), out Count))
		{
			Count = 1;
		}

		// Tag and Room names become integer IDs through the floor description manager. The
		// counting subclasses skip a check whose ID is negative.
		string TagName = root.GetAttribute("Tag");
		if (TagName != null)
		{
			TagID = FApp.FloorDescriptionManager.GetOrCreateTagID(TagName);
		}

		string RoomName = root.GetAttribute("Room");
		if (RoomName != null)
		{
			RoomID = FApp.FloorDescriptionManager.GetOrCreateRoomID(RoomName);
		}

		return true;
	}

	/// <summary>
	/// Negate inverts whatever EvaluateCore returns, including the false returned for a missing
	/// world. A negated requirement therefore passes when FApp.World is null.
	/// </summary>
	public bool Evaluate()
	{
		bool Result = EvaluateCore();
		if (Negate)
		{
			Result = !Result;
		}

		return Result;
	}

	public virtual bool EvaluateCore()
	{
		return true;
	}

	public bool Negate = false;
	public int Count = 1;
	public int TagID = -1;
	public int RoomID = -1;
}

[Serializable]
public class FFloorRequirementInLevel : FFloorRequirement
{
	public FFloorRequirementInLevel()
	{
	}

	/// <summary>
	/// Passes when either the room or the tag occurs at least Count times in the level. For
	/// example, with Count 2, a room seen once and a tag seen twice passes through the tag check.
	/// </summary>
	public override bool EvaluateCore()
	{
		// Level isn't valid yet
		if (FApp.World == null)
		{
			return false;
		}

		if (RoomID >= 0)
		{
			int RoomCount = FApp.World.CountOfRoomIDInLevel(RoomID);
			if (RoomCount >= Count)
			{
				return true;
			}
		}

		if (TagID >= 0)
		{
			int TagCount = FApp.World.CountOfTagIDInLevel(TagID);
			if (TagCount >= Count)
			{
				return true;
			}
		}

		return false;
	}
}

[Serializable]
public class FFloorRequirementInPreviousFloors : FFloorRequirement
{
	public FFloorRequirementInPreviousFloors()
	{
	}

	public override bool LoadXml(XmlElement root)
	{
		if (!base.LoadXml(root))
		{
			return false;
		}

		// A missing or unparseable Floors gives 0, which is passed unchanged to the world's
		// previous-floor counts.
		Int32.TryParse(root.GetAttribute("Floors"), out Floors);

		return true;
	}

	public override bool EvaluateCore()
	{
		// Level isn't valid yet
		if (FApp.World == null)
		{
			return false;
		}

		if (RoomID >= 0)
		{
			// Same room-or-tag test as the in-level requirement, but counted with the Floors value
			// over previous floors.
			int RoomCount = FApp.World.CountOfRoomIDInPreviousFloors(RoomID, Floors);
			if (RoomCount >= Count)
			{
				return true;
			}
		}
		
		if (TagID >= 0)
		{
			int TagCount = FApp.World.CountOfTagIDInPreviousFloors(TagID, Floors);
			if (TagCount >= Count)
			{
				return true;
			}
		}

		return false;
	}

	public int Floors = 0;
}

[Serializable]
public class FFloorRequirementInPreviousRooms : FFloorRequirement
{
	public FFloorRequirementInPreviousRooms()
	{
	}

	public override bool LoadXml(XmlElement root)
	{
		if (!base.LoadXml(root))
		{
			return false;
		}
		
		// Rooms defaults to 1 and CrossFloor to true. Both are passed to the world's counting
		// methods together with RoomID or TagID.
		if (!Int32.TryParse(root.GetAttribute("Rooms"), out Rooms))
		{
			Rooms = 1;
		}

		if (!Boolean.TryParse(root.GetAttribute("CrossFloor"), out CrossFloor))
		{
			CrossFloor = true;
		}

		return true;
	}

	public override bool EvaluateCore()
	{
		// Level isn't valid yet
		if (FApp.World == null)
		{
			return false;
		}
		
		if (RoomID >= 0)
		{
			int RoomCount = FApp.World.CountOfRoomIDInPrevious(RoomID, Rooms, CrossFloor);
			if (RoomCount >= Count)
			{
				return true;
			}
		}
		
		if (TagID >= 0)
		{
			int TagCount = FApp.World.CountOfTagIDInPrevious(TagID, Rooms, CrossFloor);
			if (TagCount >= Count)
			{
				return true;
			}
		}
		
		return false;
	}

	public int Rooms = 1;
	public bool CrossFloor = true;
}

[Serializable]
public class FFloorRequirementDirection : FFloorRequirement
{
	public FFloorRequirementDirection()
	{
	}

	public override bool LoadXml(XmlElement root)
	{
		bool Success = base.LoadXml(root);
		if (!Success)
		{
			return false;
		}

		Boolean Rightward;
		// Parsing into a local keeps the default of true when the value is invalid.
		if (Boolean.TryParse(root.GetAttribute("Rightward"), out Rightward))
		{
			this.Rightward = Rightward;
		}
		return Success;
	}

	public override bool EvaluateCore()
	{
		// Level isn't valid yet
		if (FApp.World == null)
		{
			return false;
		}

		int CurFloorIndex = FApp.World.FloorBeingGenerated;
		
		// Uses the same rightward test as FFloorNodeDirection: a positive x in the floor's
		// DefaultRunDirection.
		bool RunningRight = FApp.World.Floors[CurFloorIndex].DefaultRunDirection.x > 0.0f;

		if (RunningRight == Rightward)
		{
			return true;
		}

		return false;
	}

	public bool Rightward = true;
}

[Serializable]
public class FFloorRequirementFloorIndex : FFloorRequirement
{
	public FFloorRequirementFloorIndex()
	{
	}

	public override bool LoadXml(XmlElement root)
	{
		bool Success = base.LoadXml(root);
		if (!Success)
		{
			return false;
		}

		Int32 FloorIndex;
		// Parsing into a local keeps FloorIndex at 0 when the value is invalid.
		if (Int32.TryParse(root.GetAttribute("FloorIndex"), out FloorIndex))
		{
			this.FloorIndex = FloorIndex;
		}
		return Success;
	}

	public override bool EvaluateCore()
	{
		// Level isn't valid yet
		if (FApp.World == null)
		{
			return false;
		}

		int CurFloorIndex = FApp.World.FloorBeingGenerated;
		
		// Passes on floors at or beyond FloorIndex, e.g. FloorIndex 3 passes on floors 3 and up.
		// With Negate this becomes the FloorIndexLessThan type.
		if (CurFloorIndex >= FloorIndex)
		{
			return true;
		}
		
		return false;
	}

	public int FloorIndex = 0;
}

[Serializable]
public class FFloorRequirementFirstGameTutorial : FFloorRequirement
{
	public FFloorRequirementFirstGameTutorial()
	{
	}

	public override bool EvaluateCore()
	{
		// Reads the flag at evaluation time and, unlike the world-based requirements, does not
		// check FApp.World.
		return FApp.CurrentPlayerData.FirstGameTutorial;
	}
}

[Serializable]
public class FFloorRequirementPlayerDataKey : FFloorRequirement
{
	public FFloorRequirementPlayerDataKey()
	{
	}

	public override bool LoadXml(XmlElement root)
	{
		bool Success = base.LoadXml(root);
		if (!Success)
		{
			return false;
		}

		// Key must be non-empty. Value only has to be present, so an empty Value attribute is
		// accepted.
		KeyName = root.GetAttribute("Key");
		if (string.IsNullOrEmpty(KeyName))
		{
			Debug.LogError("Missing key name in floor requirement");
			return false;
		}

		KeyValue = root.GetAttribute("Value");
		if (!root.HasAttribute("Value"))
		{
			Debug.LogError("Missing key value in floor requirement");
			return false;
		}
	
		return Success;
	}

	public override bool EvaluateCore()
	{
		string KeyValueInPlayerData = FApp.CurrentPlayerData.LoadGenericKey(KeyName, string.Empty);

		// Exact, case-sensitive comparison with the stored string.
		return KeyValueInPlayerData == KeyValue;
	}

	public string KeyName;
	public string KeyValue;
}

[Serializable]
public class FFloorRequirementQuestState : FFloorRequirement
{
	public FFloorRequirementQuestState()
	{
	}

	public FQuest Quest
	{
		get
		{
			// Looked up by name on every access rather than cached.
			return FApp.QuestManager.GetQuest(QuestName);
		}
	}

	public override bool LoadXml(XmlElement root)
	{
		if (!base.LoadXml(root))
		{
			return false;
		}

		QuestName = root.GetAttribute("Quest");
		if (QuestName == null)
		{
			Debug.LogError("Missing quest name in floor requirement");
			return false;
		}
		else if (Quest == null)
		{
			// The load fails unless the named quest already exists, so quests must be available to
			// the quest manager before this requirement loads.
			Debug.LogError("Invalid quest name in floor requirement: " + QuestName);
			return false;
		}

		string StateName = root.GetAttribute("State");
		if (StateName == null)
		{
			Debug.LogError("Missing quest state in floor requirement");
			return false;
		}

		// The State attribute is converted to FQuest.States, and a failed conversion fails the
		// load.
		if(!FUtil.EnumTryParse(StateName, ref State))
		{
			Debug.LogError("Invalid quest state name in floor requirement: " + StateName);
			return false;
		}
	
		return true;
	}

	public override bool EvaluateCore()
	{
		FQuest Quest = this.Quest;
		if (Quest == null)
		{
			// A quest that no longer resolves makes the requirement fail, or pass when negated.
			return false;
		}
		
		if (Quest.State == State)
		{
			return true;
		}

		return false;
	}

	public string QuestName;
	public FQuest.States State;
}

[Serializable]
public class FFloorRequirementQuestTaskState : FFloorRequirement
{
	public FFloorRequirementQuestTaskState()
	{
	}

	public FQuestTask QuestTask
	{
		get
		{
			// Resolves the quest and then the task by name on each access, returning null when the
			// quest is unknown.
			FQuest Quest = FApp.QuestManager.GetQuest(QuestName);
			if (Quest == null)
			{
				return null;
			}
			return Quest.GetTask(QuestTaskName);
		}
	}

	public override bool LoadXml(XmlElement root)
	{
		if (!base.LoadXml(root))
		{
			return false;
		}

		QuestName = root.GetAttribute("Quest");
		if (QuestName == null)
		{
			Debug.LogError("Missing quest name in floor requirement");
			return false;
		}

		QuestTaskName = root.GetAttribute("QuestTask");
		if (QuestTaskName == null)
		{
			Debug.LogError("Missing quest task name in floor requirement");
			return false;
		}
		else if (QuestTask == null)
		{
			// The load fails unless both the quest and its task exist.
			Debug.LogError("Invalid quest taskname in floor requirement: " + QuestTaskName);
			return false;
		}

		string StateName = root.GetAttribute("State");
		if (StateName == null)
		{
			Debug.LogError("Missing quest task state in floor requirement");
			return false;
		}

		if(!FUtil.EnumTryParse(StateName, ref State))
		{
			Debug.LogError("Invalid quest task state name in floor requirement: " + StateName);
			return false;
		}
	
		return true;
	}

	public override bool EvaluateCore()
	{
		FQuestTask QuestTask = this.QuestTask;
		if (QuestTask == null)
		{
			return false;
		}
		
		if (QuestTask.State == State)
		{
			return true;
		}

		return false;
	}

	public string QuestName;
	public string QuestTaskName;
	public FQuestTask.States State;
}

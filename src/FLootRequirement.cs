/*
 * Defines the conditions that gate loot-table nodes: each requirement is built from a Require
 * element by its Type attribute, reads its own attributes in LoadXml, and answers from current
 * game state such as the current floor, the tutorial flag, the hero's piggy bank and buffs, world
 * loot spawn counts and quest states. Evaluate calls the subclass EvaluateCore and flips the
 * result when Negate is set, which is how every Not and opposite-comparison type is built. Loot
 * nodes call Evaluate through CheckRequirements, so a node is used only when all its requirements
 * pass.
 */
using UnityEngine;
using System.Xml;

[System.Serializable]
public class FLootRequirement {
  public bool Negate = false;

  /// <summary>
  /// Returns null both for an unknown Type and for a failed LoadXml; the Require parsing in loot
  /// nodes then adds nothing, so the node is left without that condition.
  /// </summary>
  public static FLootRequirement CreateFromXml(XmlElement element) {
    // factory this object
    FLootRequirement requirement = AllocateRequirementForXmlElement(element);

    // have requirement load xml
    if (requirement != null) {
      if (!requirement.LoadXml(element)) {
        // didn't load right, should never happen, handle it
        return null;
      }
    }

		return requirement;
  }

  /// <summary>
  /// Type names are matched case-sensitively; each Not or opposite-comparison name reuses the same
  /// class with Negate set, e.g. FloorIndexLessThan is FloorIndexGreaterThanOrEqualTo inverted.
  /// Unknown names are logged and return null.
  /// </summary>
  public static FLootRequirement AllocateRequirementForXmlElement(XmlElement element) {
    string requirementType = element.GetAttribute("Type");

    if (requirementType == "Direction") {
      return new FLootRequirementDirection();
    }
    if (requirementType == "FloorIndexGreaterThanOrEqualTo") {
      return new FLootRequirementFloorIndex();
    }
    if (requirementType == "FloorIndexLessThan") {
      return new FLootRequirementFloorIndex() { Negate = true };
    }
    if (requirementType == "FirstGameTutorial") {
      return new FLootRequirementFirstGameTutorial();
    }
    if (requirementType == "NotFirstGameTutorial") {
      return new FLootRequirementFirstGameTutorial() { Negate = true };
    }
    if (requirementType == "AllowPiggyBank") {
      return new FLootRequirementAllowPiggyBank();
    }
    if (requirementType == "NotAllowPiggyBank") {
      return new FLootRequirementAllowPiggyBank() { Negate = true };
    }
    if (requirementType == "GlobalSpawnCountLessThan") {
      return new FLootRequirementGlobalSpawnCount();
    }
    if (requirementType == "GlobalSpawnCountGreaterThanOrEqualTo") {
      return new FLootRequirementGlobalSpawnCount() { Negate = true };
    }
    if (requirementType == "QuestState") {
      return new FLootRequirementQuestState();
    }
    if (requirementType == "NotQuestState") {
      return new FLootRequirementQuestState() { Negate = true };
    }
    if (requirementType == "HeroBuff") {
      return new FLootRequirementHeroBuff();
    }
    if (requirementType == "NotHeroBuff") {
      return new FLootRequirementHeroBuff() { Negate = true };
    }
    if (requirementType == "QuestTaskState") {
      return new FLootRequirementQuestTaskState();
    }
    if (requirementType == "NotQuestTaskState") {
      return new FLootRequirementQuestTaskState() { Negate = true };
    }
    if (requirementType == "FirstHalfFloor") {
      return new FLootRequirementFirstHalfFloor();
    }
    if (requirementType == "NotFirstHalfFloor") {
      return new FLootRequirementFirstHalfFloor() { Negate = true };
    }

    Debug.LogError("Unknown loot requirement: " + requirementType);

    return null;
  }

  /// <summary>
  /// Subclasses call this first and abort if it fails; it accepts any element.
  /// </summary>
  public virtual bool LoadXml(XmlElement root) {
    return true;
  }

  /// <summary>
  /// Negation applies to every EvaluateCore outcome, including its false results for a missing
  /// world, hero, quest or buff, so a negated requirement passes in those cases: NotHeroBuff with
  /// no hero evaluates true.
  /// </summary>
  public bool Evaluate() {
    bool returnValue = EvaluateCore();
    if (Negate) {
      returnValue = !returnValue;
    }

    return returnValue;
  }

  public virtual bool EvaluateCore() {
    // default implementation just passes through to child
    return true;
  }

  /// <summary>
  /// A floor under generation takes precedence; only a negative FloorBeingGenerated falls back to
  /// the hero's FloorID. FApp.World must be non-null here.
  /// </summary>
  protected int GetCurrentFloor() {
    int checkFloorIndex = FApp.World.FloorBeingGenerated;
    if (checkFloorIndex < 0) {
      checkFloorIndex = FApp.Hero.FloorID;
    }

    return checkFloorIndex;
  }
}

[System.Serializable]
public class FLootRequirementDirection : FLootRequirement {
  /// <summary>
  /// Stays true when the Rightward attribute is missing or not a boolean.
  /// </summary>
  public bool Rightward = true;

  public override bool LoadXml(XmlElement root) {
    if (!base.LoadXml(root)) {
      return false;
    }

    bool newRightward;
    if (bool.TryParse(root.GetAttribute("Rightward"), out newRightward)) {
      Rightward = newRightward;
    }

    return true;
  }

  public override bool EvaluateCore() {
    if (FApp.World == null) {
      return false;
    }

    int checkFloorIndex = GetCurrentFloor();

    // A negative floor index leaves no floor to inspect, so the requirement passes.
    if (checkFloorIndex < 0) {
      return true;
    }

    // A run direction with x exactly 0 counts as leftward, so it matches only Rightward false.
    bool floorRightward = (FApp.World.Floors[checkFloorIndex].DefaultRunDirection.x > 0.0f);
    if (floorRightward == Rightward) {
      return true;
    }

    return false;
  }
}

[System.Serializable]
public class FLootRequirementFloorIndex : FLootRequirement {
  /// <summary>
  /// Stays 0 when the attribute is missing or not an integer, so the unnegated test then passes on
  /// floor 0 and above.
  /// </summary>
  public int FloorIndex;

  public override bool LoadXml(XmlElement root) {
    if (!base.LoadXml(root)) {
      return false;
    }

    int newFloorIndex;
    if (int.TryParse(root.GetAttribute("FloorIndex"), out newFloorIndex)) {
      FloorIndex = newFloorIndex;
    }

    return true;
  }

  public override bool EvaluateCore() {
    if (FApp.World == null) {
      return false;
    }

    int checkFloorIndex = GetCurrentFloor();

    // With FloorIndex 3, floors 3 and 5 pass and floor 2 fails; FloorIndexLessThan inverts each of
    // these.
    if (checkFloorIndex >= FloorIndex) {
      return true;
    }

    return false;
  }
}

[System.Serializable]
public class FLootRequirementFirstGameTutorial : FLootRequirement {
  public override bool EvaluateCore() {
    // Needs no world or hero, only the current player's data.
    return FApp.CurrentPlayerData.FirstGameTutorial;
  }
}

[System.Serializable]
public class FLootRequirementAllowPiggyBank : FLootRequirement {
  public override bool EvaluateCore() {
    FHero hero = FApp.Hero;
    if (hero == null) {
      return false;
    }

    // Passes only when the hero has the piggy bank and PiggyBankCount is zero or less; a count of
    // 1 fails.
    if (!hero.PiggyBank || hero.PiggyBankCount > 0) {
      return false;
    }

    return true;
  }
}

[System.Serializable]
public class FLootRequirementGlobalSpawnCount : FLootRequirement {
  public int Count;
  public string PrefabName;

  public override bool LoadXml(XmlElement root) {
    if (!base.LoadXml(root)) {
      return false;
    }

    int newCount;
    if (int.TryParse(root.GetAttribute("Count"), out newCount)) {
      Count = newCount;
    }

    PrefabName = root.GetAttribute("Prefab");

    return true;
  }

  // early break, don't ever spawn when a requirement is hit
  public override bool EvaluateCore() {
    if (FApp.World == null) {
      return false;
    }

    int matchCount = FApp.World.GetLootSpawnCount(PrefabName);

    // With Count 3 this passes while the world reports 0 to 2 spawns of PrefabName and fails from
    // 3 on; prefab nodes report each emission to the world through TrackLootSpawn.
    if (matchCount < Count) {
      return true;
    }

    return false;
  }
}

// spawn loot when the specified quest is in the specified state
[System.Serializable]
public class FLootRequirementQuestState : FLootRequirement {
  public string QuestName;
  public FQuest.States State;

  /// <summary>
  /// Looked up by name through the quest manager on every access, so the result follows the
  /// manager's current contents.
  /// </summary>
  public FQuest Quest { get { return FApp.QuestManager.GetQuest(QuestName); } }

  public override bool LoadXml(XmlElement root) {
    if (!base.LoadXml(root)) {
      return false;
    }

    // look up the quest
    QuestName = root.GetAttribute("Quest");
    if (QuestName == null) {
      Debug.LogError("Missing quest name in loot requirement");
      return false;
    }
    // The quest manager must already know the quest when this loads; otherwise loading fails,
    // CreateFromXml returns null and the Require element is dropped.
    if (Quest == null) {
      Debug.LogError("Invalid quest name in loot requirement: " + QuestName);
      return false;
    }

    // get the desired states
    string stateString = root.GetAttribute("State");
    if (stateString == null) {
      Debug.LogError("Missing quest state in loot requirement");
      return false;
    }
    if (!FUtil.EnumTryParse<FQuest.States>(stateString, ref State)) {
      Debug.LogError("Invalid quest state name in loot requirement: " + stateString);
      return false;
    }

    return true;
  }

  public override bool EvaluateCore() {
    if (Quest == null) {
      return false;
    }

    if (Quest.State == State) {
      return true;
    }

    return false;
  }
}

// spawn loot when the hero has a buff active or not
[System.Serializable]
public class FLootRequirementHeroBuff : FLootRequirement {
  public enum CompareTypes {
    On, // buff is on (has a value)
    GreaterThanBase, // buff is a number and above the base value
    LessThanBase, // buff is a number and below the base value
    EqualToBase, // buff is a number and equal to the base value
  }

  string BuffName;
  public CompareTypes CompareType;

  public override bool LoadXml(XmlElement root) {
    if (!base.LoadXml(root)) {
      return false;
    }

    // get the buff name
    BuffName = root.GetAttribute("Buff");
    if (string.IsNullOrEmpty(BuffName)) {
      Debug.LogError("Missing buff name in hero buff requirement");
      return false;
    }
    string compareTypeString = root.GetAttribute("CompareType");
    if (compareTypeString == null) {
      Debug.LogError("Missing type in hero buff requirement");
      return false;
    }
    if (!FUtil.EnumTryParse<CompareTypes>(compareTypeString, ref CompareType)) {
      Debug.LogError("Invalid type name in hero buff requirement: " + compareTypeString);
      return false;
    }

    return true;
  }

  public override bool EvaluateCore() {
    FHero hero = FApp.Hero;
    if (hero == null) {
      return false;
    }

    // The buff is looked up by name on each evaluation; an unknown name logs an error every time
    // and counts as false, which NotHeroBuff turns into a pass.
    FBuffFloat buff = hero.GetBuff(BuffName);
    if (buff == null) {
      Debug.LogError("Unknown hero buff in loot requirement: " + BuffName);
      return false;
    }

    // Each compare type returns the buff's own test; the final false is reached only for a value
    // outside the enum.
    switch (CompareType) {
      case CompareTypes.On: {
        return buff.On;
      }

      case CompareTypes.GreaterThanBase: {
        return buff.IsGreaterThanBase();
      }

      case CompareTypes.LessThanBase: {
        return buff.IsLessThanBase();
      }

      case CompareTypes.EqualToBase: {
        // pass on an epsilon comparison, but pretty close to zero
        return buff.IsEqualToBase(0.0001f);
      }
    }

    return false;
  }
}

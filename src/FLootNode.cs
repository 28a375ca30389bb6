using UnityEngine;
using UnityEngine.Audio;

using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

// base loot node
[System.Serializable]
public abstract class FLootNode {
  // number of prefabs to emit
  // if they have a range of values, pick a random number at load time to get a solid number
  public int MinCount = 1;
  public int MaxCount = 1;

  // list all the requirements for this node
  // realistically, we probably never want more than 2 or 3
  public List<FLootRequirement> Requirements = new List<FLootRequirement>();

  // Factory function
  public static FLootNode AllocateNodeForXmlNode(XmlNode xmlNode) {
    if (xmlNode.Name == "Prefab") {
      return new FLootNodePrefab();
    }
    if (xmlNode.Name == "Empty") {
      return new FLootNodeEmpty();
    }
    if (xmlNode.Name == "And") {
      return new FLootNodeAnd();
    }
    if (xmlNode.Name == "Or") {
      return new FLootNodeOr();
    }
    if (xmlNode.Name == "HeroHealth") {
      return new FLootNodeHeroHealth();
    }
    if (xmlNode.Name == "FloorIndex") {
      return new FLootNodeFloorIndex();
    }
    if (xmlNode.Name == "Include") {
      return new FLootNodeInclude();
    }

    // anything else is not understood at this time
    return null;
  }

  // return true if all requirements are valid for this node
  public virtual bool CheckRequirements() {
    // check all the requirements
    int requirementCount = Requirements.Count;
    for (int i = 0;i < requirementCount;i++) {
      if (!Requirements[i].Evaluate()) {
        // early exit
        return false;
      }
    }

    return true;
  }

  // after requirements are all met, we select possible prefabs and count
  // this will add 0 or more candidates to the result set
  public virtual void Evaluate(List<GameObject> resultPrefabs, FRandom random) {
    // see which possiblilities are legal candidates
    if (!CheckRequirements()) {
      return;
    }

    // emit the selection into the result-set the number of requested times
    int selectionCount = random.RangeInt(MinCount, MaxCount);
    for (int i = 0;i < selectionCount;i++) {
      EvaluateOnce(resultPrefabs, random);
    }
  }

  protected abstract void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random);

  // load the contents of the node from xml
  public virtual bool LoadXml(XmlElement root) {
    // pull off the count, if specified
    int count;
    if (int.TryParse(root.GetAttribute("Count"), out count)) {
      MinCount = count;
      MaxCount = count;
    } else {
      if (!int.TryParse(root.GetAttribute("MinCount"), out MinCount)) {
        MinCount = -1;
      }
      if (!int.TryParse(root.GetAttribute("MaxCount"), out MaxCount)) {
        MaxCount = -1;
      }
    }

    // only one of min/max were specified, set the other one to the one that was specified
    // both unspecified set them to 1
    if (MinCount < 0) {
      if (MaxCount < 0) {
        MaxCount = 1;
      }

      MinCount = MaxCount;
    }

    if (MaxCount < 0) {
      MaxCount = MinCount;
    }

    if (MaxCount < MinCount) {
      FUtil.Swap(ref MinCount, ref MaxCount);
    }

    // flag that indicates if this node and all children have been initialized properly
    bool success = true;

    // walk over child nodes
    foreach (XmlNode childNode in root.ChildNodes) {
      // ignore non-element nodes
      if (childNode.NodeType != XmlNodeType.Element) {
        continue;
      }
      XmlElement childElement = childNode as XmlElement;
      if (childElement == null) {
        continue;
      }

      // check if derived class wants to parse this element
      if (ParseXmlElement(childElement)) {
        continue;
      }
    }

    // allow post-processing of all the data
    if (!PostLoadXml()) {
      success = false;
    }

    return success;
  }
  protected virtual bool ParseXmlElement(XmlElement element) {
    // check generic requirements
    if (element.Name == "Require") {
      FLootRequirement requirement = FLootRequirement.CreateFromXml(element);
      if (requirement != null) {
        Requirements.Add(requirement);
      }
      return true;
    }

    // this element tag is not handled by the base class
    return false;
  }

  protected virtual bool PostLoadXml() {
    return true;
  }
}

// prefab node
[System.Serializable]
public class FLootNodePrefab : FLootNode {
  public GameObject Prefab;

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    string prefabName = root.GetAttribute("Name");
    Prefab = FUtil.SearchForPrefab(prefabName);

    if (Prefab != null) {
      return true;
    }

    Debug.LogError("Could not load prefab: " + prefabName);
    return false;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // track loot spawn
    FApp.World.TrackLootSpawn(Prefab.name, 1);

    GameObject replacementPrefab = FApp.LootTableManager.GetReplacement(Prefab);

    resultPrefabs.Add(replacementPrefab);
  }
}

[System.Serializable]
public class FLootNodeEmpty : FLootNode {
  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // add a null prefab to the list
    resultPrefabs.Add(null);
  }
}

[System.Serializable]
public class FLootNodeListEntry {
  public FLootNode Node;

  public virtual bool LoadXml(XmlElement root) {
    return true;
  }
}

// node that has a list of other nodes as children
[System.Serializable]
public abstract class FLootNodeList : FLootNode {
  public List<FLootNodeListEntry> Entries = new List<FLootNodeListEntry>();

  protected FLootNodeList() {
  }

  protected override bool ParseXmlElement(XmlElement element) {
    if (base.ParseXmlElement(element)) {
      return true;
    }

    FLootNode node = FLootNode.AllocateNodeForXmlNode(element);
    if (node == null) {
      return false;
    }

    bool success = node.LoadXml(element);
    if (success) {
      FLootNodeListEntry entry = AllocateListEntry();
      entry.Node = node;

      success = entry.LoadXml(element);
      if (success) {
        Entries.Add(entry);
      }
    }

    return true;
  }

  protected virtual FLootNodeListEntry AllocateListEntry() {
    return new FLootNodeListEntry();
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // do nothing, this is a noop, childs have no prefab associated
  }
}

// loot node that includes all children in the resultset
[System.Serializable]
public class FLootNodeAnd : FLootNodeList {
  public FLootNodeAnd() {
  }

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    return true;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // walk over each child and evaluate all of them
    int childCount = Entries.Count;
    for (int i = 0;i < childCount;i++) {
      Entries[i].Node.Evaluate(resultPrefabs, random);
    }
  }
}

// node entry that includes a weight
[System.Serializable]
public class FLootNodeListEntryOr : FLootNodeListEntry {
  public int Weight = 1;

  public override bool LoadXml(XmlElement root) {
    if (!int.TryParse(root.GetAttribute("Weight"), out Weight)) {
      Weight = 1;
    }

    return true;
  }
}

// loot node that picks one child based on weights
[System.Serializable]
public class FLootNodeOr : FLootNodeList {
  public FLootNodeOr() {
  }

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    return true;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    int totalWeight = ComputeTotalWeight();
    if (totalWeight <= 0) {
      return;
    }

    // pick a random number in the range of the total weight
    int pick = random.RangeInt(0, totalWeight - 1);

    // run through the nodes based on weights
    int runningSum = 0;
    int childCount = Entries.Count;
    for (int i = 0;i < childCount;i++) {
      FLootNodeListEntryOr listEntry = (Entries[i] as FLootNodeListEntryOr);

      // skip when requirements are not met
      if (!listEntry.Node.CheckRequirements()) {
        continue;
      }

      // keep a running total of where we are relative to the weights
      runningSum += listEntry.Weight;

      // did we land in the range of this child?
      if (pick < runningSum) {
        listEntry.Node.Evaluate(resultPrefabs, random);
        return;
      }
    }

    // total weights were wrong, no return was hit
    Debug.LogError("oops, failed to pick correctly for OR loot node");
  }

  protected override FLootNodeListEntry AllocateListEntry() {
    return new FLootNodeListEntryOr();
  }

  protected int ComputeTotalWeight() {
    int totalWeight = 0;

    int childCount = Entries.Count;
    for (int i = 0;i < childCount;i++) {
      FLootNodeListEntryOr listEntry = (Entries[i] as FLootNodeListEntryOr);
      if (!listEntry.Node.CheckRequirements()) {
        continue;
      }

      totalWeight += listEntry.Weight;
    }

    return totalWeight;
  }
}

// entry in the HeroHealth node
[System.Serializable]
public class FLootNodeListEntryHeroHealth : FLootNodeListEntry {
  // in the range 0-1
  public float HealthRatio;

  public override bool LoadXml(XmlElement root) {
    // read as percentage
    float healthPercent = 0.0f;
    if (float.TryParse(root.GetAttribute("HealthPercent"), NumberStyles.Float, CultureInfo.InvariantCulture, out healthPercent)) {
      // convert from a percentage into a 0-1 range number
      HealthRatio = healthPercent * 0.01f;
    } else {
      // 0% is the default
      HealthRatio = 0.0f;
    }

    return true;
  }
}

// simple helper to compare FLootNodeListEntryHeroHealth nodes
public class FLootNodeListEntryHeroHealthCompareDescending : IComparer<FLootNodeListEntry> {
  public int Compare(FLootNodeListEntry x, FLootNodeListEntry y) {
    FLootNodeListEntryHeroHealth xHealth = (x as FLootNodeListEntryHeroHealth);
    FLootNodeListEntryHeroHealth yHealth = (y as FLootNodeListEntryHeroHealth);
    if (xHealth == null || yHealth == null) {
      return 0;
    }

    // invert comparison to sort descending
    if (xHealth.HealthRatio > yHealth.HealthRatio) {
      return -1;
    } else if (xHealth.HealthRatio < yHealth.HealthRatio) {
      return 1;
    }

    return 0;
  }
}

// node that picks one of its children based on hero health thresholds
// health thresholds are listed as HealthPercent attributes on child nodes
// they should be listed in descending order
[System.Serializable]
public class FLootNodeHeroHealth : FLootNodeList {
  public FLootNodeHeroHealth() {
  }

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    return true;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    float heroHealthRatio = FApp.Hero.Health;

    foreach (FLootNodeListEntryHeroHealth listEntry in Entries) {
      if (heroHealthRatio >= listEntry.HealthRatio) {
        listEntry.Node.Evaluate(resultPrefabs, random);
        return;
      }
    }
  }

  protected override FLootNodeListEntry AllocateListEntry() {
    return new FLootNodeListEntryHeroHealth();
  }

  protected override bool PostLoadXml() {
    Entries.Sort(new FLootNodeListEntryHeroHealthCompareDescending());

    return true;
  }
}

// entry in the FloorIndex node
[System.Serializable]
public class FLootNodeListEntryFloorIndex : FLootNodeListEntry {
  public int FloorIndex = -1;

  public override bool LoadXml(XmlElement root) {
    int.TryParse(root.GetAttribute("FloorIndex"), out FloorIndex);

    return true;
  }
}

// simple helper to compare FLootNodeListEntryFloorIndex nodes
public class FLootNodeListEntryFloorIndexCompareDescending : IComparer<FLootNodeListEntry> {
  public int Compare(FLootNodeListEntry x, FLootNodeListEntry y) {
    FLootNodeListEntryFloorIndex xIndex = (x as FLootNodeListEntryFloorIndex);
    FLootNodeListEntryFloorIndex yIndex = (y as FLootNodeListEntryFloorIndex);
    if (xIndex == null || yIndex == null) {
      return 0;
    }

    if (xIndex.FloorIndex > yIndex.FloorIndex) {
      return -1;
    } else if (xIndex.FloorIndex < yIndex.FloorIndex) {
      return 1;
    }

    return 0;
  }
}

// node that picks one of its children based on what floor the hero is currently on
// floor indices are listed as FloorIndex attributes on child nodes
// they should be listed in descending order
[System.Serializable]
public class FLootNodeFloorIndex : FLootNodeList {
  public FLootNodeFloorIndex() {
  }

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    return true;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // get the hero's current floor
    float checkFloorIndex = 0.0f;

    if (FApp.World.FloorBeingGenerated >= 0) {
      checkFloorIndex = FApp.World.FloorBeingGenerated;
    } else {
      checkFloorIndex = FApp.Hero.FloorID;
    }

    foreach (FLootNodeListEntryFloorIndex listEntry in Entries) {
      if (checkFloorIndex >= listEntry.FloorIndex) {
        listEntry.Node.Evaluate(resultPrefabs, random);
        return;
      }
    }
  }

  protected override FLootNodeListEntry AllocateListEntry() {
    return new FLootNodeListEntryFloorIndex();
  }

  protected override bool PostLoadXml() {
    Entries.Sort(new FLootNodeListEntryFloorIndexCompareDescending());

    return true;
  }
}

// node that includes another loot table
[System.Serializable]
public class FLootNodeInclude : FLootNode {
  public string IncludeName;

  public override bool LoadXml(XmlElement root) {
    base.LoadXml(root);

    IncludeName = root.GetAttribute("LootTable");
    if (string.IsNullOrEmpty(IncludeName)) {
      Debug.LogError("no loot table specified to include");
      return false;
    }

    return true;
  }

  protected override void EvaluateOnce(List<GameObject> resultPrefabs, FRandom random) {
    // look up the loot table
    FLootTable include = FApp.LootTableManager.GetLootTable(IncludeName);
    if (include == null) {
      Debug.LogError("Tried to include '" + IncludeName + "' which is not a valid loot table");
      return;
    }

    include.Evaluate(resultPrefabs, random);
  }
}

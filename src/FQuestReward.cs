/*
 * Describes one quest reward read from an XML element: display strings, an icon and a list of buff
 * effects. Apply either hands the reward to the hero on every call or, for one-time rewards, adds
 * its effects to the player data only when the quest has just been completed.
 */
using System.Collections.Generic;
using System.Xml;

public class FQuestReward 
{
	protected string mName;
	protected string mVisibleName;
	protected string mText;
	protected string mDetailText;
	protected string mIcon;
	
	protected List<FBuffEffect> mEffects;
	
	protected bool mApplyEachGame;

	protected FQuest mQuest;
	
	public string Name { get { return mName; } set { mName = value; } }
	public string VisibleName { get { return mVisibleName; } set { mVisibleName = value; } }
	public string Text { get { return mText; } set { mText = value; } }
	public string DetailText { get { return mDetailText; } set { mDetailText = value; } }
	public string Icon { get { return mIcon; } set { mIcon = value; } }
	public List<FBuffEffect> Effects { get { return mEffects; } }
	public bool ApplyEachGame { get { return mApplyEachGame; } set { mApplyEachGame = value; } }
	public FQuest Quest { get { return mQuest; } set { mQuest = value; } }
	
	public bool LoadXml(System.Xml.XmlElement root)
	{
		mName = root.GetAttribute("Name");
		// Name is the only required attribute; VisibleName falls back to it, and Icon falls back
		// to a fixed sprite name.
		if (string.IsNullOrEmpty(mName))
		{
			UnityEngine.Debug.LogError("Invalid Name specified for quest reward.");
			return false;
		}
		
		mVisibleName = root.GetAttribute("VisibleName");
		if (string.IsNullOrEmpty(mVisibleName))
		{
			mVisibleName = mName;
		}
		
		mText = root.GetAttribute("Text");
		mDetailText = root.GetAttribute("DetailText");
		
		mIcon = root.GetAttribute("Icon");
		if (string.IsNullOrEmpty(mIcon))
		{
			mIcon = "MinigameEmpty";
		}
		
		// The attribute's presence alone turns this on; its value is not read.
		if (root.HasAttribute("ApplyEachGame"))
		{
			mApplyEachGame = true;
		}
		else
		{
			mApplyEachGame = false;
		}
		
		mEffects = new List<FBuffEffect>();
		
		foreach (XmlNode node in root)
		{
			if (node.NodeType != XmlNodeType.Element) continue;
			
			if (node.Name == "Effect")
			{
				FBuffEffect effect = new FBuffEffect();
				// Effect elements that fail to parse are dropped without failing the reward; other
				// child elements are ignored.
				if (effect.ParseEffectNode(node as XmlElement))
				{
					mEffects.Add(effect);
				}
			}
		}
		
		return true;
	}
	
	public void Apply(bool questJustCompleted)
	{
		// Each-game rewards go to the hero on every call, whatever questJustCompleted says, and
		// never touch the player-data effects.
		if (mApplyEachGame)
		{
			if (FApp.Hero != null)
			{
				FApp.Hero.ApplyQuestReward(this);
			}
			return;
		}
		
		if (!questJustCompleted) return;
		
		if (FApp.CurrentPlayerData == null) return;
		
		foreach (FBuffEffect effect in mEffects)
		{
			FApp.CurrentPlayerData.ApplyEffect(effect);
		}
	}
	
	public string GetHeader()
	{
		string header = VisibleName;
		
		// For example, VisibleName "Boost" with Text "x2" gives "Boost (x2)"; with empty Text the
		// header is just "Boost".
		if (!string.IsNullOrEmpty(Text))
		{
			header += " (" + Text + ")";
		}
		
		return header;
	}
}

/*
 * Holds a named buff definition read from XML: its display name, its stacking and refresh flags,
 * and the FBuffEffect entries parsed from its Effect children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FBuff
{
	protected int mID;
	protected string mName;
	protected string mVisibleName;
	protected bool mStackable;
	protected bool mRefreshable;
	protected List<FBuffEffect> mEffects;

	public int ID					{ get { return mID; } set { mID = value; } }
	public string Name				{ get { return mName; } set { mName = value; } }
	public string VisibleName		{ get { return mVisibleName; } set { mVisibleName = value; } }
	public List<FBuffEffect> Effects	{ get { return mEffects; } }
	public bool Stackable			{ get { return mStackable; } set { mStackable = value; } }
	public bool Refreshable			{ get { return mRefreshable; } set { mRefreshable = value; } }

	/// <summary>
	/// Each call starts a fresh effect list. A missing or unparsable Stackable or Refreshable reads
	/// as false. Effects that fail to parse are logged and dropped. The method returns true even
	/// when no effect survives, so its result does not reveal an empty buff.
	/// </summary>
	public bool LoadXml(XmlElement root)
	{
		mEffects = new List<FBuffEffect>();

		mName = root.GetAttribute("Name");
		mVisibleName = root.GetAttribute("VisibleName");

		if(bool.TryParse(root.GetAttribute("Stackable"), out mStackable) == false)
			mStackable = false;
		if(bool.TryParse(root.GetAttribute("Refreshable"), out mRefreshable) == false)
			mRefreshable = false;

		foreach(XmlNode node in root.ChildNodes)
		{
			if(node.NodeType != XmlNodeType.Element)
				continue;

			if(node.Name == "Effect")
			{
				FBuffEffect effect = new FBuffEffect();
				if(effect.ParseEffectNode(node as XmlElement))
					mEffects.Add(effect);
				else
					Debug.Log("Error processing effect for Buff '" + mName + "'.");
			}
		}

		if(mEffects.Count <= 0)
			Debug.Log("Buff '" + mName + "' has no valid effects.");

		return true;
	}
}

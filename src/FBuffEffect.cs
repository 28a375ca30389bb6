/*
 * Parses one buff effect from an XML element into a type plus its parameters. ParseEffectNode
 * checks attributes in a fixed order, and the first one found sets the type, so an element
 * carrying several type attributes takes the earliest. An element with none of them falls through
 * to the Variable form. That form needs a variable name, an operation and an amount, and may carry
 * a duration. The Op values are what FBuffInstance and FBuffFloat use to combine values, with Ceil
 * and Floor kept after the others as caps.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

[System.Serializable]
public class FBuffEffect
{
	public enum EffectType
	{
		Variable			= 0,
		Loot,
		PiggyBank,
		Coin,
		Token,
		AddUpgrade,
		ReplaceObject,
		ExtraLife,
		FireArmor,
		OpenPiggyBank,
		ReplaceHeroPart,
		Hitpoints,
		ExtraLifeConsumable,
		HealthPotionConsumable,
		ReplaceLoot,
		BoostRetaliate,
		BoostNuke,
		BoostStartingCard,
	};

	public enum Op
	{
		cNone = 0,
		cAdd,
		cMultiply,
		cCeil,
		cFloor,
		cBaseAdd,
	}

	protected EffectType mType;
	protected string mVariable;
	protected string mLootTable;
	protected string mOldObject;
	protected string mNewObject;
	protected string mUpgrade;

	protected Op mOperation;
	protected float mAmount;
	protected float mLength;
	protected bool mFloor;

	protected bool mReplaceExistingObjects;
	protected float mReplaceYOffset;

	public EffectType Type			{ get { return mType; } }
	public string Variable			{ get { return mVariable; } set { mVariable = value; } }
	public string LootTable			{ get { return mLootTable;} set { mLootTable = value; } }
	public string OldObject			{ get { return mOldObject;} set { mOldObject = value; } }
	public string NewObject			{ get { return mNewObject;} set { mNewObject = value; } }
	public Op Operation				{ get { return mOperation; } set { mOperation = value; } }
	public float Amount				{ get { return mAmount; } set { mAmount = value; } }
	public float Length				{ get { return mLength; } set { mLength = value; } }
	public float ReplaceYOffset		{ get { return mReplaceYOffset; } set { mReplaceYOffset = value; } }
	/// <summary>
	/// A length of zero or less, which is what a missing Length gives, means the effect has no time
	/// limit.
	/// </summary>
	public bool Indefinite			{ get { return mLength <= 0.0f; } }
	public bool Floor				{ get { return mFloor; } }
	public string Upgrade			{ get { return mUpgrade; } set { mUpgrade = value; } }

	public bool ReplaceExistingObjects	{ get { return mReplaceExistingObjects; } set { mReplaceExistingObjects = value; } }

	public bool ParseEffectNode(XmlElement root)
	{
		// Floor is set by the attribute's presence alone, whatever its value. It is read before
		// any type check, so every type records it.
		mFloor = root.HasAttribute("Floor");

		// Loot needs only a non-empty table name and reads no amount.
		mLootTable = root.GetAttribute("Loot");
		if(mLootTable != null && mLootTable.Length > 0)
		{
			mType = EffectType.Loot;
			return true;
		}

		if(root.HasAttribute("PiggyBank"))
		{
			mType = EffectType.PiggyBank;
			// For the amount-based types, a missing or unparsable Amount fails the parse, even
			// though mType has already been set.
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("OpenPiggyBank"))
		{
			mType = EffectType.OpenPiggyBank;
			return true;
		}

		if(root.HasAttribute("Coin"))
		{
			mType = EffectType.Coin;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("Token"))
		{
			mType = EffectType.Token;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("BoostRetaliate"))
		{
			mType = EffectType.BoostRetaliate;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("BoostNuke"))
		{
			mType = EffectType.BoostNuke;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("BoostStartingCard"))
		{
			mType = EffectType.BoostStartingCard;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("Hitpoints"))
		{
			mType = EffectType.Hitpoints;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		// ReplaceObject requires a non-empty NewObject, and YOffset defaults to 0 when absent.
		mOldObject = root.GetAttribute("ReplaceObject");
		if(mOldObject != null && mOldObject.Length > 0)
		{
			mNewObject = root.GetAttribute("NewObject");
			if(mNewObject == null || mNewObject.Length <= 0)
				return false;

			mType = EffectType.ReplaceObject;
			if(float.TryParse(root.GetAttribute("YOffset"), NumberStyles.Float, CultureInfo.InvariantCulture, out mReplaceYOffset) == false)
				mReplaceYOffset = 0.0f;

			return true;
		}

		// AddUpgrade defaults its amount to 1 when Amount is missing or unparsable.
		mUpgrade = root.GetAttribute("AddUpgrade");
		if(String.IsNullOrEmpty(mUpgrade) == false)
		{
			mType = EffectType.AddUpgrade;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				mAmount = 1.0f;
			return true;
		}

		if(root.HasAttribute("ExtraLife"))
		{
			mType = EffectType.ExtraLife;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("ExtraLifeConsumable"))
		{
			mType = EffectType.ExtraLifeConsumable;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("HealthPotionConsumable"))
		{
			mType = EffectType.HealthPotionConsumable;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		if(root.HasAttribute("FireArmor"))
		{
			mType = EffectType.FireArmor;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				return false;
			return true;
		}

		// ReplaceHeroPart reuses the old and new object fields, reads the replacement from the
		// Replacement attribute, and takes no amount.
		mOldObject = root.GetAttribute("ReplaceHeroPart");
		if(mOldObject != null && mOldObject.Length > 0)
		{
			mNewObject = root.GetAttribute("Replacement");
			if(mNewObject == null || mNewObject.Length <= 0)
				return false;

			mType = EffectType.ReplaceHeroPart;

			return true;
		}

		// ReplaceLoot requires NewObject, and its amount defaults to 1.
		mOldObject = root.GetAttribute("ReplaceLoot");
		if(mOldObject != null && mOldObject.Length > 0)
		{
			mNewObject = root.GetAttribute("NewObject");
			if(mNewObject == null || mNewObject.Length <= 0)
				return false;
			if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
				mAmount = 1.0f;

			mType = EffectType.ReplaceLoot;

			return true;
		}

		// Only the Variable form sets ReplaceExistingObjects; the earlier returns leave it at its
		// previous value.
		if(root.HasAttribute("ReplaceExistingObjects"))
			mReplaceExistingObjects = true;
		else
			mReplaceExistingObjects = false;

		mVariable = root.GetAttribute("Variable");
		if(mVariable == null || mVariable.Length <= 0)
			return false;

		mType = EffectType.Variable;

		// Op names are matched case-sensitively, and both "Mul" and "Multiply" map to multiply. A
		// missing or unknown Op fails the parse.
		string operationCriteria = root.GetAttribute("Op");
		if(operationCriteria == null || operationCriteria.Length <= 0)
			return false;

		if(operationCriteria == "Add")
			mOperation = Op.cAdd;
		else if(operationCriteria == "Mul" || operationCriteria == "Multiply")
			mOperation = Op.cMultiply;
		else if(operationCriteria == "Ceil")
			mOperation = Op.cCeil;
		else if(operationCriteria == "Floor")
			mOperation = Op.cFloor;
		else if(operationCriteria == "BaseAdd" || operationCriteria == "BaseAdd")
			mOperation = Op.cBaseAdd;
		else 
			return false;
		// Amount is required here, while Length defaults to 0, which makes the effect indefinite.
		if(float.TryParse(root.GetAttribute("Amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out mAmount) == false)
			return false;
		if(float.TryParse(root.GetAttribute("Length"), NumberStyles.Float, CultureInfo.InvariantCulture, out mLength) == false)
			mLength = 0.0f;

		return true;
	}
}

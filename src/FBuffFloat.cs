/*
 * Computes a float stat as a base value run through a list of FBuffInstance modifiers each frame.
 * AddBuff keeps Ceil and Floor caps at the end of the list, so adds and multiplies apply first.
 * Update feeds the base through the list in order, then clamps the result to the min and max given
 * to Init. It also removes instances that report they are finished, calling Unapply on each. Init
 * creates the list, so it must run before any other call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class FBuffFloat
{
	protected GameObject mOwner;
	protected float mBaseValue;
	protected float mValue;
	protected float mLastValue;
	protected float mMinValue;
	protected float mMaxValue;
	protected List<FBuffInstance> mBuffs;

	public GameObject Owner				{ get { return mOwner; } set { mOwner = value; } }
	public float BaseValue				{ get { return mBaseValue; } set { mBaseValue =  value; } }
	public float Value					{ get { return mValue; } }
	public float LastValue				{ get { return mLastValue; } }
	/// <summary>
	/// Changed compares the current value with the one held before the last Update, within
	/// FUtil.Epsilon.
	/// </summary>
	public bool Changed					{ get { return Mathf.Abs(mLastValue - mValue) > FUtil.Epsilon; } }
	/// <summary>
	/// On means the value is nonzero, by exact comparison.
	/// </summary>
	public bool On						{ get { return (mValue < 0.0f || mValue > 0.0f); } }
	public bool Off						{ get { return !On; } }

	public bool IsGreaterThanBase()
	{
		return mValue > mBaseValue;
	}

	public bool IsLessThanBase()
	{
		return mValue < mBaseValue;
	}

	public bool IsEqualToBase(float epsilon = FUtil.Epsilon)
	{
		return Mathf.Abs(mValue - mBaseValue) < epsilon;
	}

	public void Init(GameObject owner, float baseValue, float min, float max)
	{
		mOwner = owner;
		mBaseValue = baseValue;
		mValue = baseValue;
		mLastValue = baseValue;
		mMinValue = min;
		mMaxValue = max;

		mBuffs = new List<FBuffInstance>();
	}

	/// <summary>
	/// Non-cap buffs are inserted before the first Ceil or Floor entry. With [add 5, ceil 25],
	/// adding multiply 2 gives [add, multiply, ceil], so base 10 becomes 25 after the cap instead
	/// of 30. Caps are appended, so earlier caps apply first. Names are not checked for duplicates
	/// here, and Apply marks the instance active.
	/// </summary>
	public bool AddBuff(FBuffInstance buff)
	{
		// NOTE:  Need to handle the ceil buff...Order is important!!!
		if(buff.Op == FBuffEffect.Op.cCeil || buff.Op == FBuffEffect.Op.cFloor)
		{
			mBuffs.Add(buff);
		}
		else
		{
			// find spot before first ceil
			int ceilIndex = 0;
			for(ceilIndex = 0; ceilIndex < mBuffs.Count; ++ceilIndex)
			{
				if(mBuffs[ceilIndex].Op == FBuffEffect.Op.cCeil || mBuffs[ceilIndex].Op == FBuffEffect.Op.cFloor)
					break;
			}
			if(ceilIndex >= mBuffs.Count)
				mBuffs.Add(buff);
			else
				mBuffs.Insert(ceilIndex, buff);
		}

		buff.Apply(mOwner);

		return true;
	}

	/// <summary>
	/// Matching is by name only.
	/// </summary>
	public bool HasBuff(FBuff buff)
	{
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			if(mBuffs[i].Name == buff.Name)
				return true;
		}
		return false;
	}

	public bool RemoveBuff(FBuff buff)
	{
		return RemoveBuff(buff.Name);
	}

	/// <summary>
	/// Every instance with the name is unapplied and removed. The index steps back after each
	/// removal so the next entry is not skipped.
	/// </summary>
	public bool RemoveBuff(string name)
	{
		int numRemoved = 0;
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			if(mBuffs[i].Name == name)
			{
				mBuffs[i].Unapply(mOwner);
				mBuffs.RemoveAt(i);
				--i;
				++numRemoved;
			}
		}

		return numRemoved > 0;
	}

	public void RemoveAllBuffs()
	{
		for(int i = 0; i < mBuffs.Count; ++i)
			mBuffs[i].Unapply(mOwner);
		mBuffs.Clear();

	}

	public FBuffInstance GetBuff(string name)
	{
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			if(mBuffs[i].Name == name)
				return mBuffs[i];
		}
		return null;
	}

	/// <summary>
	/// The value is rebuilt from the base on every call, so buffs never compound across frames. An
	/// instance that expires this frame returns its input unchanged, so it already has no effect
	/// before being removed. Returns whether any instance finished.
	/// </summary>
	public bool Update(float deltaTime)
	{
		mLastValue = mValue;
		float newVal = mBaseValue;
		bool finished = false;

		// apply all buffs
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			newVal = mBuffs[i].Update(newVal, deltaTime);

			if(mBuffs[i].State == FBuffInstance.BuffState.cReadyToGoInactive)
				finished = true;
		}

		// clamp it
		if(newVal < mMinValue)
			newVal = mMinValue;
		if(newVal > mMaxValue)
			newVal = mMaxValue;

		// set value
		mValue = newVal;

		// remove finished buffs
		if(finished)
		{
			for(int i = 0; i < mBuffs.Count; ++i)
			{
				if(mBuffs[i].State == FBuffInstance.BuffState.cReadyToGoInactive)
				{
					mBuffs[i].Unapply(mOwner);
					mBuffs.RemoveAt(i);
					--i;
				}
			}
		}

		return finished;
	}

	/// <summary>
	/// Returns the longest timer among instances that are not inactive. Any untimed one returns
	/// 10000 at once, and -1 means there are none.
	/// </summary>
	public float GetRemainingTime()
	{
		float ret = -1.0f;
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			if(mBuffs[i].State == FBuffInstance.BuffState.cInactive)
				continue;
			if(!mBuffs[i].Timed)
				return 10000.0f;
			if(mBuffs[i].Timer > ret)
				ret = mBuffs[i].Timer;
		}

		return ret;
	}
}

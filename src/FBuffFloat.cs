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
	public bool Changed					{ get { return Mathf.Abs(mLastValue - mValue) > FUtil.Epsilon; } }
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

	public bool IsEqualToBase(float epsilon = 1e-4f)
	{
		return Mathf.Abs(mValue - mBaseValue) < epsilon;
	}

	public void Init(GameObject o, float b, float min, float max)
	{
		mOwner = o;
		mBaseValue = b;
		mValue = b;
		mLastValue = b;
		mMinValue = min;
		mMaxValue = max;

		mBuffs = new List<FBuffInstance>();
	}

	public bool AddBuff(FBuffInstance b)
	{
		// NOTE:  Need to handle the ceil buff...Order is important!!!
		if(b.Op == FBuffEffect.Op.cCeil || b.Op == FBuffEffect.Op.cFloor)
		{
			mBuffs.Add(b);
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
				mBuffs.Add(b);
			else
				mBuffs.Insert(ceilIndex, b);
		}

		b.Apply(mOwner);

		return true;
	}

	public bool HasBuff(FBuff b)
	{
		for(int i = 0; i < mBuffs.Count; ++i)
		{
			if(mBuffs[i].Name == b.Name)
				return true;
		}
		return false;
	}

	public bool RemoveBuff(FBuff b)
	{
		return RemoveBuff(b.Name);
	}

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

/*
 * Represents one modifier on a value: a name, an amount, an operation and a state, with an
 * optional countdown. Apply makes it active and Unapply inactive. Update transforms its input only
 * while active. A timed instance marks itself ready to go inactive when its timer runs out, so the
 * owning FBuffFloat can remove it. Subclasses override Update to add other end conditions before
 * calling this one.
 */
using UnityEngine;


public class FBuffInstance
{
	public enum BuffState
	{
		cNone = 0,
		cReadyToGoActive,
		cActive,
		cReadyToGoInactive,
		cInactive,
	}

	protected string mName;
	protected float mValue;
	protected FBuffEffect.Op mOp;

	protected BuffState mState;
	protected float mTimer;
	protected bool mTimed;

	public string Name			{ get { return mName; } set { mName = value; } }
	public float Value			{ get { return mValue; } set { mValue = value; } }
	public FBuffEffect.Op Op	{ get { return mOp; } set { mOp = value; } }

	public BuffState State		{ get { return mState; } set { mState = value; } }
	public bool Timed			{ get { return mTimed; } set { mTimed = value; } }
	public float Timer			{ get { return mTimer; } set { mTimer = value; } }

	public FBuffInstance()
	{
		mName = "None";
		mValue = 0.0f;
		mOp = FBuffEffect.Op.cNone;

		mState = BuffState.cNone;
		mTimer = 0.0f;
		mTimed = false;
	}

	/// <summary>
	/// Init does not touch the timer, so call SetTimer afterwards for a timed buff.
	/// </summary>
	public FBuffInstance(string name, float value, FBuffEffect.Op op)
	{
		Init (name, value, op);
	}

	public virtual void Init(string name, float value, FBuffEffect.Op op)
	{
		mName = name;
		mValue = value;
		mOp = op;
		mState = BuffState.cNone;
	}

	public void SetTimer(float time)
	{
		mTimer = time;
		mTimed = true;
	}

	/// <summary>
	/// Take an active, timed instance with 0.5 left and Add 3. A delta of 0.2 leaves 0.3 on the
	/// timer and returns input plus 3. A following delta of 0.4 clamps the timer to 0, sets
	/// ready-to-go-inactive and returns the input unchanged.
	/// </summary>
	public virtual float Update(float input, float deltaTime)
	{
		if(mState != BuffState.cActive)
			return input;

		if(mTimed)
		{
			mTimer -= deltaTime;
			if(mTimer <= 0.0f)
			{
				mTimer = 0.0f;
				mState = BuffState.cReadyToGoInactive;
				return input;
			}			
		}

		switch(mOp)
		{
		case FBuffEffect.Op.cAdd:
			return input + mValue;
		case FBuffEffect.Op.cMultiply:
			return input * mValue;
		// Ceil lowers the input to mValue, and Floor raises it to mValue.
		case FBuffEffect.Op.cCeil:
			if(input > mValue)
				return mValue;
			return input;
		case FBuffEffect.Op.cFloor:
			if(input < mValue)
				return mValue;
			return input;
		default:
			return input;
		}
	}

	public virtual void Apply(GameObject owner)
	{
		mState = BuffState.cActive;
	}

	public virtual void Unapply(GameObject owner)
	{
		mState = BuffState.cInactive;
	}


}

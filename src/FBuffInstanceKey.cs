/*
 * Modifier tied to a keyboard key. Each Update reads the key with Input.GetKey and ends the buff
 * when its condition fails; otherwise it defers to the base timer and operation.
 */
using UnityEngine;

public class FBuffInstanceKey : FBuffInstance
{
	protected KeyCode mKey;
	protected bool mActiveWhileDown;
	protected bool mActiveWhileUp;

	public FBuffInstanceKey() : base()
	{

	}

	public FBuffInstanceKey(string name, float value, FBuffEffect.Op op, KeyCode key, bool activeWhileDown, bool activeWhileUp)
	{
		Init(name, value, op, key, activeWhileDown, activeWhileUp);
	}

	public KeyCode Key
	{
		get	{ return mKey; }
		set	{ mKey = value; }
	}

	public bool ActiveWhileDown
	{
		get	{ return mActiveWhileDown; }
		set	{ mActiveWhileDown = value; }
	}

	public bool ActiveWhileUp
	{
		get	{ return mActiveWhileUp; }
		set	{ mActiveWhileUp = value; }
	}

	public virtual void Init(string name, float value, FBuffEffect.Op op, KeyCode key, bool activeWhileDown, bool activeWhileUp)
	{
		base.Init(name, value, op);
		mKey = key;
		mActiveWhileDown = activeWhileDown;
		mActiveWhileUp = activeWhileUp;
	}

	public override float Update(float input, float deltaTime)
	{
		if(mState != BuffState.cActive)
			return input;

		// With ActiveWhileDown, the buff ends on the first update where the key is up; with
		// ActiveWhileUp, it ends once the key is held. If both flags are set it ends on the first
		// update; if neither is set the key is ignored.
		if((mActiveWhileDown == true && Input.GetKey(mKey) == false) ||
			(mActiveWhileUp == true && Input.GetKey(mKey) == true )
			)
		{
			mState = BuffState.cReadyToGoInactive;
			return input;
		}

		return base.Update(input, deltaTime);
	}

	public override void Apply(GameObject owner)
	{
		base.Apply(owner);
	}

	public override void Unapply(GameObject owner)
	{
		base.Unapply(owner);
	}
}

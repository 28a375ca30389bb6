/*
 * Modifier that ends once the hero reaches a floor beyond the one recorded at creation. This is
 * checked on each Update before the base timer and operation run.
 */
using UnityEngine;

public class FBuffInstanceFloor : FBuffInstance
{
	protected int mFloorID;

	public FBuffInstanceFloor() : base()
	{

	}

	public FBuffInstanceFloor(string name, float value, FBuffEffect.Op op, int floorID)
	{
		Init(name, value, op, floorID);
	}

	public int FloorID
	{
		get { return mFloorID; }
		set { mFloorID = value; }
	}

	public virtual void Init(string name, float value, FBuffEffect.Op op, int floorID)
	{
		base.Init(name, value, op);
		mFloorID = floorID;
	}

	public override float Update(float input, float deltaTime)
	{
		if(mState != BuffState.cActive)
			return input;

		// see if we have moved onto the next floor in our game
		if(FApp.Hero.FloorID > mFloorID)
		{
			mState = BuffState.cReadyToGoInactive;
			return input;
		}

		return base.Update(input, deltaTime);
	}
}

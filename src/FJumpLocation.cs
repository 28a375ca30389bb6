using System;
using UnityEngine;

[Serializable]
public class FJumpLocation
{	
	// Editor Members
	public GameObject Location;					// The trigger object
	public GameObject LeftTarget;				// The target location if jumping from the right
	public float LeftJumpFlightTime;			// Time of jump (controls the distance of the jump)
	public float LeftJumpMaxHeight;				// Total height gained (controls the height of the jump, obviously)
	public GameObject RightTarget;				// The target location if jumping from the left
	public float RightJumpFlightTime;			// Time of jump
	public float RightJumpMaxHeight;			// Total height gained
	public bool GroundTargets = true;			// Snap the height of the targets to the ground
	
	// The original location of the location object
	protected Vector3 mLocationPos;
	// The original locations of the target objects
	protected Vector3 mLeftTargetPos;
	protected Vector3 mRightTargetPos;
	// Determines whether the object was to the right last update or not
	protected bool mOnRight;
	
	/// <summary>
	/// Initialized the jump location object
	/// </summary>
	/// <param name="mob">The object to jump (almost certainly a mob)</param>
	public void Start(GameObject mob)
	{
		mLocationPos = Location.transform.position;
		Location.SetActive(false);

		FMobController mobController = mob.GetComponent<FMobController>();
		
		if (LeftTarget != null)
		{
			mLeftTargetPos = LeftTarget.transform.position;
			LeftTarget.SetActive(false);
			
			if (GroundTargets == true && mobController)
			{
				float groundedHeight;
				Vector3 normal;
				if (mobController.GetGroundedHeight(mLeftTargetPos, out groundedHeight, out normal))
				{
					mLeftTargetPos.y = groundedHeight;
				}
			}
		}

		if (RightTarget != null)
		{
			mRightTargetPos = RightTarget.transform.position;
			RightTarget.SetActive(false);

			if (GroundTargets == true && mobController)
			{
				float groundedHeight;
				Vector3 normal;
				if (mobController.GetGroundedHeight(mRightTargetPos, out groundedHeight, out normal))
				{
					mRightTargetPos.y = groundedHeight;
				}
			}
		}

		mOnRight = IsPointToRight(mob.transform.position);
	}
	
	/// <summary>
	/// Determines whether the object has moved from one side of the activator to the other
	/// </summary>
	/// <param name="mob">The object to check (biggest surprise)</param>
	/// <returns>Whether we initiated a jump</returns>
	public bool Update(GameObject mob)
	{
		bool oldOnRight = mOnRight;
		mOnRight = IsPointToRight(mob.transform.position);
		
		if (oldOnRight == true)
		{
			if (mOnRight == false && LeftTarget != null)
			{
				StartJump(mob, mLeftTargetPos, LeftJumpFlightTime, LeftJumpMaxHeight);
				return true;
			}
		}
		else
		{
			if (mOnRight == true && RightTarget != null)
			{
				StartJump(mob, mRightTargetPos, RightJumpFlightTime, RightJumpMaxHeight);
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Adds the jump component to the object to execute the jump
	/// </summary>
	/// <param name="mob">The object to jump</param>
	/// <param name="targetPos">The location to jump to</param>
	/// <param name="flightTime">The time of flight of the jump</param>
	/// <param name="maxHeight">The total height gained through the jump</param>
	protected void StartJump(GameObject mob, Vector3 targetPos, float flightTime, float maxHeight)
	{
		FParabolicMotion motion = mob.AddComponent<FParabolicMotion>();
		motion.FinalPosition = targetPos;
		motion.FlightTime = flightTime;
		motion.MaxHeight = mLocationPos.y + maxHeight;
		motion.MobMode = true;
	}
	
	/// <summary>
	/// Determines if an arbitrary point is to the left or right of the activator
	/// </summary>
	/// <param name="point">The point in question</param>
	/// <returns>Whether it's to the right</returns>
	public bool IsPointToRight(Vector3 point)
	{
		if (point.x - mLocationPos.x > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}

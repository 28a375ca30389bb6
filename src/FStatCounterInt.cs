/*
 * An integer counter stat that follows the same rules as the float counter. It completes when the
 * count reaches MaxCount, as long as MaxCount is not -1. It also accepts string events, which the
 * base class matches only for HaveCard stats whose Object equals the given string. PlayerPrefs
 * holds the count under the stat name plus "COUNT".
 */
using UnityEngine;
using System;
using System.Xml;

[System.Serializable]
public class FStatCounterInt : FStat
{
	protected int mCount;
	protected int mMaxCount;
	protected bool mMaxOnly;

	public FStatCounterInt()
	{
	}

	public int Count
	{
		get { return mCount; }
		set { mCount = value; }
	}

	public int MaxCount
	{
		get { return mMaxCount; }
		set { mMaxCount = value; }
	}

	public bool MaxOnly
	{
		get { return mMaxOnly; }
		set { mMaxOnly = value; }
	}

	override public bool LoadXml( XmlElement root, string nameOverride = "" )
	{
		if( ! base.LoadXml( root, nameOverride ) )
		{
			return false;
		}

		// Type
		mType = StatType.CounterInt;
		
		// StartCount
		if( ! int.TryParse( root.GetAttribute( "StartCount" ), out mCount ) )
		{
			mCount = 0;
		}

		// MaxCount
		if( ! int.TryParse( root.GetAttribute( "MaxCount" ), out mMaxCount ) )
		{
			// -1 means no maximum, so UpdateState never completes the stat and progress stays 0.
			mMaxCount = -1;
		}

		// MaxOnly
		if( root.HasAttribute( "MaxOnly" ) )
		{
			mMaxOnly = true;
		}
		else
		{
			mMaxOnly = false;
		}
		
		return true;
	}

	public override void Enable()
	{
		if( mState != States.Disabled )
		{
			// Already enabled.
			return;
		}

		// Zeroed before the base Enable because, for HaveCard, that call applies the player's
		// current upgrade count through StringApply. The count then starts from that number rather
		// than being wiped.
		mCount = 0;

		base.Enable();
	}

	public override void Disable()
	{
		if( mState == States.Disabled )
		{
			// Already disabled.
			return;
		}

		base.Disable();

		mCount = 0;
	}

	override public bool Apply( GameObject o, StatAction a, int count )
	{
		// Cleared on every call so StateChanged only reports a completion caused by this event.
		mStateChanged = false;
		
		if( mState != States.Active )
		{
			// Inactive doesn't process events.
			return false;
		}
		
		if( ! Applies( o, a ) )
		{
			return false;
		}

		int oldCount = mCount;
		
		// Example: count 5 plus an event of 3 gives 8. With MaxOnly, the count only changes when
		// the event value is larger, so 3 leaves 5.
		if (!mMaxOnly)
		{
			mCount += count;
		}
		else if (count > mCount)
		{
			mCount = count;
		}

		UpdateState( oldCount );

		return true;
	}
	
	override public bool StringApply( string s, StatAction a, int count )
	{
		mStateChanged = false;
		
		if( mState != States.Active )
		{
			// Inactive doesn't process events.
			return false;
		}
		
		// StringApplies only matches HaveCard stats whose object type equals s, so every other
		// string event is ignored.
		if( ! StringApplies( s, a ) )
		{
			return false;
		}
		
		int oldCount = mCount;
		
		if (!mMaxOnly)
		{
			mCount += count;
		}
		else if (count > mCount)
		{
			mCount = count;
		}
		
		UpdateState( oldCount );
		
		return true;
	}

	protected void UpdateState( int oldCount )
	{
		// Example: max 3 with count 2 plus 1 completes. A max of 0 completes on the first applied
		// event.
		if( mMaxCount > -1  &&  mCount >= mMaxCount )
		{
			mState = States.Complete;
			mStateChanged = true;

			UpdateState();
		}
		else
		{
			// Quest updated more hence progress made.
			
			// Check for progress notifications.
			if( mProgressThresholds.Count > 0 )
			{
				for( int i = 0; i < mProgressThresholds.Count; i++ )
				{
					int thresh = mProgressThresholds[i];
					
					// Only the first threshold crossed by this event notifies the quest task, even
					// if one event passes several.
					if( oldCount < thresh &&
					    mCount >= thresh )
					{
						// Crossed a threshold!
						
						// Notify quest that it's being updated.
						mQuestTask.UpdateState();
					
						break;
					}
				}
			}
		}

		// Inform the achievement system
		if( NotifyAchievementManager )
		{
			FAchievementManager.SyncForStat( mName );
		}
	}

	public override float GetProgress()
	{
		if( mMaxCount > 0 )
		{
			// The casts avoid integer division: 1 of 4 gives 0.25, not 0.
			return (float)mCount / (float)mMaxCount;
		}

		return 0f;
	}

	public override string GetProgressString()
	{
		if( mMaxCount > 0 )
		{
			return mCount.ToString() + " of " + mMaxCount.ToString();
		}

		return base.GetProgressString();
	}

	public override void GetDebugState( ref string text )
	{
		base.GetDebugState ( ref text );

		text += ", Count=" + mCount;
		text += ", (Max=" + mMaxCount;
		text += "), MaxOnly=" + mMaxOnly;
	}

	public override void GetValue( ref string text )
	{
		text += mCount.ToString();
	}

	public override int GetCountInt()
	{
		return mCount;
	}

	public override int GetMaxCountInt()
	{
		return mMaxCount;
	}

	public override void Save()
	{
		base.Save();
		
		PreviewLabs.PlayerPrefs.SetInt( mName + "COUNT", mCount );
	}
	
	public override void Load()
	{
		base.Load();
		
		// The -1 default marks a count never saved, which keeps the current count.
		int newCount = PreviewLabs.PlayerPrefs.GetInt( mName + "COUNT", -1 );
		if( newCount >= 0 )
		{
			mCount = newCount;
		}
	}
	
	public override void ResetSingleFloor() {
		// Only stats flagged SingleFloor restart their count for a new floor.
		if (SingleFloor) {
			mCount = 0;
		}
	}
}

/*
 * A floating-point counter stat. Matching events either add to the count or, with MaxOnly, replace
 * it only when larger. The stat becomes Complete once the count passes MaxCount or comes within
 * FUtil.Epsilon of it. XML supplies the start count, max and MaxOnly flag. Enable and Disable zero
 * the count only when the state actually changes. Save and Load keep the count in PlayerPrefs
 * under the stat name plus "COUNT", next to the base state.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

[System.Serializable]
public class FStatCounterFloat : FStat
{
	protected float mCount;
	protected float mMaxCount;
	protected bool mMaxOnly;

	public FStatCounterFloat()
	{
	}

	public float Count
	{
		get { return mCount; }
		set { mCount = value; }
	}

	public float MaxCount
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
		mType = StatType.CounterFloat;
		
		// StartCount
		if( ! float.TryParse( root.GetAttribute( "StartCount" ), NumberStyles.Float, CultureInfo.InvariantCulture, out mCount ) )
		{
			// A missing or unparsable StartCount gives 0. The invariant culture makes "2.5" parse
			// the same under every device locale.
			mCount = 0f;
		}

		// MaxCount
		if( ! float.TryParse( root.GetAttribute( "MaxCount" ), NumberStyles.Float, CultureInfo.InvariantCulture, out mMaxCount ) )
		{
			// -1 means no maximum: UpdateState skips completion for any negative max, and
			// GetProgress returns 0 unless the max is positive.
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

		// The base Enable sets Active first. The count is zeroed afterwards, so an enabled float
		// counter always starts from 0.
		base.Enable();

		mCount = 0f;
	}

	public override void Disable()
	{
		if( mState == States.Disabled )
		{
			// Already disabled.
			return;
		}

		base.Disable();

		mCount = 0f;
	}

	override public bool Apply( GameObject o, StatAction a, float count )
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

		float oldCount = mCount;
		
		// Example: with count 5, an event of 3 makes 8 normally. With MaxOnly, the count stays 5,
		// and only an event of 8 would raise it to 8.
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

	protected void UpdateState( float oldCount )
	{
		if( mMaxCount >= 0f )
		{
			float epsMax = mMaxCount - mCount;
			
			// Float sums can land just under the max through rounding, so a gap smaller than
			// FUtil.Epsilon still counts as reaching it.
			if( mCount > mMaxCount  ||  Mathf.Abs( epsMax ) < FUtil.Epsilon )
			{
				mState = States.Complete;
				mStateChanged = true;

				// The base UpdateState tells the quest task, because mStateChanged is now true and
				// the state is Complete.
				UpdateState();
			}
			else
			{
				// Quest updated more hence progress made.
				
				// Check for progress notifications.
				if( mProgressThresholds.Count > 0 )
				{
					// Only the first threshold crossed by this event notifies the quest. With
					// thresholds 5 and 8 and a jump from 4 to 9, the quest task is updated once.
					for( int i = 0; i < mProgressThresholds.Count; i++ )
					{
						float thresh = mProgressThresholds[i];
						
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
		}
		
		// Runs for every applied event, whether or not the stat completed.
		if( NotifyAchievementManager )
		{
			FAchievementManager.SyncForStat( mName );
		}
	}

	public override float GetProgress() {
		if (mMaxCount > 0) {
			// Example: count 3 of max 10 gives 0.3. A count above the max gives more than 1.
			return mCount / mMaxCount;
		}
		
		return 0f;
	}

	public override string GetProgressString() {
		if( mMaxCount > 0 ) {
			// Both values are truncated: 2.7 of 10 shows as "2 of 10".
			return ( (int)Count ).ToString() + " of " + ( (int)mMaxCount ).ToString();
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
		if( FormatAsTime )
		{
			text += FUtil.TimeIntervalToString( mCount );
		}
		else
		{
			text += string.Format( "{0:0.00}", mCount );
		}
	}

	public override float GetCountFloat()
	{
		return mCount;
	}
	
	public override float GetMaxCountFloat()
	{
		return mMaxCount;
	}

	public override void Save()
	{
		base.Save();
		
		PreviewLabs.PlayerPrefs.SetFloat( mName + "COUNT", mCount );
	}
	
	public override void Load()
	{
		base.Load();
		
		float newCount = PreviewLabs.PlayerPrefs.GetFloat( mName + "COUNT", -1f );
		// The -1 default marks a count never saved, and a negative value leaves the current count
		// unchanged.
		if( newCount >= 0 )
		{
			mCount = newCount;
		}
	}
	
	public override void ResetSingleFloor() {
		// Only stats flagged SingleFloor restart their count. FStatManager.ResetFloorStats calls
		// this for Active stats.
		if (SingleFloor) {
			mCount = 0f;
		}
	}
}

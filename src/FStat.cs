using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

[System.Serializable]
public class FStat
{
	public enum StatType
	{
		None,

		CounterInt,
		CounterFloat,
	};

	public enum States
	{
		None,

		Active,		// Waiting to process incoming events.
		Disabled,	// Ignoring incoming events. Can be reset and put into Active state.

		Failed,		// Finished but unsuccessfully.
		Complete,	// Finished successfully.
	};

	public enum StatAction
	{
		None,

		Kill,			// Count is enemies killed.
		Collect,		// Count is items collected.

		AddCoin,		// Count is coins added.
		SubtractCoin,
		AddToken,		// Count is tokens added.
		SubtractToken,

		AddDistance,	// Count is distance, in meters.
		AddTime,
		AddFloor,		// Count is floor reached.
		MaxFloor,
	
		BreakPiggyBank,	// Count is number of times it is busted.

		BuyCard,		// Count will be <1 when a starting card is purchased.

		GameStart,		// Beginning of a game, before doing any work. Count is ignored.

		PlayCard,
		ShuffleCards,	// A wildcard that repeats.

		BuyUpgrade,

		AddHeadGrindDistance, // New distance tracking.

		// Added for ObstacleDrive
		AddSpiderFloor,
		AddSkeletonFloor,
		AddFullHealthFloor,

		HaveCard,
		BecomeMechaFrank,
	
		UseExtraLife,

		AddAlmostDeathFloorStart,
		AddNoDamageFloor,

		SuperKill,

		UseHealthPotion,
		
		PiggyBankAmount, //current piggybank amount
	};

	protected int mID;

	protected string mName;
	protected string mVisibleName;
	protected string mIcon;

	protected StatType mType;
	protected States mState;
	protected StatAction mAction;
	protected string mObjectType;
	protected FType mCachedType;
	protected bool mObjectTypeValid;
	protected bool mStateChanged;
	protected FQuestTask mQuestTask;

	protected bool mVisible;
	protected string mVisibleUnits;
	protected bool mPrependVisibleUnits;

	protected List<int> mProgressThresholds;

	public FStat()
	{
	}

	public int ID
	{
		get { return mID; }
		set { mID = value; }
	}

	public string Name
	{
		get { return mName; }
		set { mName = value; }
	}
	
	public string VisibleName
	{
		get { return mVisibleName; }
		set { mVisibleName = value; }
	}
	
	public string Icon
	{
		get { return mIcon; }
		set { mIcon = value; }
	}
	
	public StatType Type
	{
		get { return mType; }
		set { mType = value; }
	}

	public States State
	{
		get { return mState; }
		set { mState = value; }
	}

	public StatAction Action
	{
		get { return mAction; }
		set { mAction = value; }
	}

	public bool StateChanged
	{
		get { return mStateChanged; }
	}

	public string ObjectType
	{
		get { return mObjectType; }
		set { mObjectType = value; }
	}

	public FQuestTask QuestTask
	{
		get { return mQuestTask; }
		set { mQuestTask = value; }
	}

	public bool Visible
	{
		get { return mVisible; }
		set { mVisible = value; }
	}

	public string VisibleUnits
	{
		get { return mVisibleUnits; }
		set { mVisibleUnits = value; }
	}

	public bool PrependVisibleUnits
	{
		get { return mPrependVisibleUnits; }
		set { mPrependVisibleUnits = value; }
	}

	public bool FormatAsTime {
		get;
		set;
	}
	
	public bool NotifyAchievementManager {
		get;
		set;
	}
	
	public bool SingleFloor {
		get;
		set;
	}

	public string SortKey {
		get;
		set;
	}

	public virtual bool LoadXml( XmlElement root, string nameOverride = "" )
	{
		mName = nameOverride;
		if( string.IsNullOrEmpty( mName ) )
		{
			// Name
			mName = root.GetAttribute( "Name" );
			if( ! FUtil.StringValid( mName ) )
			{
				Debug.LogError( "Invalid name specified for stat nextID=" + mID );
				return false;
			}
		}
		
		// VisibleName
		mVisibleName = root.GetAttribute( "VisibleName" );
		if( string.IsNullOrEmpty( mVisibleName ) )
		{
			// Visible name is name if one isn't specified.
			mVisibleName = mName;
		}
	
		// Visible
		mVisible = root.HasAttribute( "Visible" );
	
		// VisibleUnits
		mVisibleUnits = root.GetAttribute( "VisibleUnits" );
		
		// Flag that we prepend the visible units.
		mPrependVisibleUnits = root.HasAttribute( "PrependVisibleUnits" );

		// FormatAsTime
		FormatAsTime = root.HasAttribute( "FormatAsTime" );
		
		// SingleFloor
		SingleFloor = root.HasAttribute( "SingleFloor" );

		// Icon
		mIcon = root.GetAttribute( "Icon" );
		if( string.IsNullOrEmpty( mIcon ) )
		{
			// No icon specified, so use default.
			mIcon = "MinigameEmpty";
		}

		// Type; cannot be done here.
		mType = StatType.None;

		// State
		String stateString = root.GetAttribute( "State" );
		if( ! String.IsNullOrEmpty( stateString ) )
		{
			if( Enum.IsDefined( typeof( States ), stateString ) )
			{
				mState = (States) Enum.Parse( typeof( States ), stateString );
			}
			else
			{
				Debug.LogError( "Invalid state specified for stat '" + mName + "'." );
				return false;
			}
		}
		else
		{
			// If not specified, start in disabled state.
			mState = States.Disabled;
		}

		// Action
		String actionString = root.GetAttribute( "Action" );
		if( String.IsNullOrEmpty( actionString ) )
		{
			Debug.LogError( "Invalid action specified for stat '" + mName + "'." );
			return false;
		}

		if( Enum.IsDefined( typeof( StatAction ), actionString ) )
		{
			mAction = (StatAction)Enum.Parse( typeof( StatAction ), actionString );
		}
		else
		{
			Debug.LogError( "Invalid action specified for stat '" + mName + "'." );
			return false;
		}

		// Object
		mObjectType = root.GetAttribute( "Object" );
		mObjectTypeValid = FUtil.StringValid( mObjectType );
		if( mObjectTypeValid )
		{
			mCachedType = FTypeManager.GetTypeByName( mObjectType );
		}
		else
		{
			mCachedType = FType.Unknown;
		}

		// QuestTask
		mQuestTask = null;		// This is set later by quest manager after quests are loaded and bound.
		
		// Progress tracking.
		mProgressThresholds = new List<int>();
		foreach( XmlNode node in root.ChildNodes )
		{		
			if( node.NodeType == XmlNodeType.Element )
			{
				// Node is an object.
				XmlElement element = (XmlElement)node;

				int thresh;
				if( element.Name == "ShowProgress" && int.TryParse( element.GetAttribute( "Threshold" ), out thresh ) )
				{
					mProgressThresholds.Add( thresh );
				}
			}
		}
		
		// SortKey
		int sortKey;
		if( int.TryParse( root.GetAttribute( "SortKey" ), out sortKey ) )
		{
			SortKey = string.Format( "{0:000000000}", sortKey );
		}
		else
		{
			// Use the visible name if no sort key has been defined.
			// Already stored in .Net as utf-16 which sorts correctly (A-Z by case).
			SortKey = mVisibleName;
		}
		
		if( FAchievementManager.StatHasAchievements( mName ) )
		{
			NotifyAchievementManager = true;
		}
		
		return true;
	}

	public virtual void Enable()
	{
		if( mState != States.Disabled )
		{
			// Already enabled.
			return;
		}

		mState = States.Active;

		if( mAction == StatAction.HaveCard )
		{
			int count = FApp.UpgradeManager.GetUpgradeCount( mObjectType );
			if( count > 0 )
			{
				StringApply( mObjectType, mAction, count );
			}
		}
	}

	public virtual void Disable()
	{
		if( mState == States.Disabled )
		{
			// Already disabled.
			return;
		}

		mState = States.Disabled;
	}

	public void TestForceComplete()
	{
		if( mState != States.Active )
		{
			return;
		}
		
		mState = States.Complete;
	}

	public virtual bool Applies( GameObject o, StatAction a )
	{
		
		// First filter if we can't apply this action.
		if( mAction != a )
		{
			return false;
		}

		// Filter if object type is set.
		if( mCachedType != FType.Unknown )
		{
			if( o == null )
			{
				return false;
			}
			
			return FTypeManager.IsType( o, mCachedType );
		}
		else if( mObjectTypeValid )
		{
			if( o == null )
			{
				return false;
			}
			
			return o.name == mObjectType;
		}
		
		return true;
	}
	
	public virtual bool StringApplies( string s, StatAction a )
	{
		
		// First filter if we can't apply this action.
		if( mAction != a )
		{
			return false;
		}
		
		// Custom string check
		if( mAction == StatAction.HaveCard )
		{
			if( s == mObjectType )
			{
				return true;
			}
		}
		
		return false;
	}

	public virtual bool Apply( GameObject o, StatAction a, int count )
	{
		return false;
	}
	
	public virtual bool StringApply( string s, StatAction a, int count )
	{
		return false;
	}

	public virtual bool Apply( GameObject o, StatAction a, float count )
	{
		return false;
	}

	protected void UpdateState()
	{
		if( mStateChanged && mState == States.Complete )
		{
			if( mQuestTask != null )
			{
				mQuestTask.UpdateState();
			}
		}
	}

	public virtual float GetProgress()
	{
		return 0f;
	}

	public virtual string GetProgressString()
	{
		return "No Progress";
	}

	public virtual void GetDebugState( ref string text )
	{
		text += mName;
		text += ", ID=" + mID;
		text += ", Type=" + mType;
		text += ", State=" + mState;
		text += ", Action=" + mAction;
		if( mObjectTypeValid )
		{
			text += ", Object=" + mObjectType;
		}
		else
		{
			text += ", No Object";
		}
		text += ", Progress=" + ( GetProgress() * 100f ).ToString() + "%";
	}

	public virtual void GetValue( ref string text )
	{
		GetDebugState( ref text );
	}

	public virtual int GetCountInt()
	{
		return 0;
	}

	public virtual int GetMaxCountInt()
	{
		return 0;
	}

	public virtual float GetCountFloat()
	{
		return 0f;
	}

	public virtual float GetMaxCountFloat()
	{
		return 0f;
	}

	public virtual void Save()
	{
		PreviewLabs.PlayerPrefs.SetString( mName + "STATE", mState.ToString() );
	}

	public virtual void Load()
	{
		string stateName = PreviewLabs.PlayerPrefs.GetString( mName + "STATE", string.Empty );
		if( ! string.IsNullOrEmpty( stateName ) )
		{
			mState = (States)Enum.Parse( typeof( States ), stateName );
		}
	}
	
	public virtual void ResetSingleFloor() {
	}
}

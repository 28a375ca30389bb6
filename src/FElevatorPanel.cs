/*
 * Runs the elevator bonus-card screen. TurnOn resets the panel and deals a hand of upgrade cards
 * to the hero, and new cards then play entry animations one after another. The player picks a card
 * by touch or click, and ButtonConfirm or ButtonSkip records the outcome as Result. Cards are
 * dealt from mValidBonuses, which holds the hero's valid upgrades minus those already owned, while
 * cards left unplayed are kept in mNextBonuses for the next visit. The Sync methods refresh the
 * side controls: the piggy bank, the paid shuffle, health potions, coin and potion counters, and
 * one-time teaching pop-ups that are remembered as saved player keys. ButtonConfirm and ButtonSkip
 * both end in Finish, which calls the elevator's ElevatorButtonPressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( UIPanel ) )]
public class FElevatorPanel : FPanel
{
	/// <summary>
	/// Lifecycle of one visit: None after Init, Idle after Reset, Filled once FillSlots has dealt
	/// the cards, and Done after ButtonConfirm or ButtonSkip. ButtonConfirm and ButtonSkip do
	/// nothing unless the state is Filled.
	/// </summary>
	public enum States
	{
		None = 0,
		Idle,
		Filled,
		Done
	};
	
	public UISprite BackgroundFade;
	
	public UILabel PiggyBankCoins;
	public UISprite PiggyBankCoinSprite;
	public GameObject PiggyBankButton;
	public UISprite PiggyBankSprite;
	public string PiggyBankFillSoundSet;
	
	public GameObject LeftFloorNamePosition;
	public GameObject RightFloorNamePosition;
	
	public GameObject ShuffleButton;
	public UISprite ShuffleButtonSprite;
	public UISprite ShuffleCurrencyIcon;
	public UILabel ShuffleCurrencyCost;
	
	public UILabel FloorName;
	
	public UISprite HealthPotionButtonSprite;
	public UILabel HealthPotionButtonLabel;
	
	public UILabel CardDetails;
	public UILabel CardName;
	public UILabel NoCardText;
	public UILabel ConfirmButtonText;
	
	public GameObject CardConfirmButton;
	public GameObject BuyCardsButton;
	public GameObject SkipButton;
	
	public UIPanel[]			BonusCardPanels;
	public FElevatorBonusCard[]	BonusCards;
	public GameObject[]			BonusCardZPositions;
	
	public GameObject	LeftPosition;
	public GameObject	RightPosition;
	public UIPanel		CardPanel;
	public FPanel		ButtonPanel;
	public GameObject	BonusCardStartPosition;
	
	public GameObject	PiggyBankTeach;
	
	public GameObject	ShuffleTeach;
	
	public GameObject	HealthTeach;
	
	public UISprite		BankCoinSprite;
	public UILabel		BankCoinValue;
	
	public UISprite		GummieSprite;
	public UILabel		GummieValue;
	
	public FGibInfo		PiggyBankGibs;
	
	public TweenColor					HealthTweenColor;
	public UISprite						HealthTweenColorSprite;
	public ParticleSystem				HealthFlourishParticles;

    public AnimationClip				TransitionInRightClip;
    public AnimationClip				TransitionInLeftClip;
    
	/// <summary>
	/// Filled card panels in draw order, with the selected panel moved to the front. SelectCard
	/// gives each panel the z of the BonusCardZPositions entry at the same list index, so list
	/// order decides depth.
	/// </summary>
	protected List< UIPanel >	mZSortedPanels;
	
	/// <summary>
	/// Pool that new cards are drawn from. Reset builds it from the hero's valid upgrades, then
	/// removes owned bonuses and carried-over cards, and FillBonus removes each card it deals so
	/// one hand holds no repeats.
	/// </summary>
	protected List< String > mValidBonuses;
	
	protected string								mResult;
	/// <summary>
	/// Names of cards that were shown but not played. ButtonConfirm and ButtonSkip refill it, and
	/// ClearForNewGame and Reshuffle empty it. FillBonus deals these into slots that are not given
	/// a new card.
	/// </summary>
	protected List< String >						mNextBonuses;
    
    protected FElevator.ElevatorSide				mSide;
    /// <summary>
    /// Size of the pool after owned bonuses are removed but before carried-over cards are removed.
    /// When it is no greater than the hero's slot count, ButtonShuffle refuses to shuffle and
    /// SyncShuffle hides the shuffle teach.
    /// </summary>
    protected int									mNumberUpgradesPossible;
    /// <summary>
    /// Cursor for the chain of card entry animations. ElevatorPanelAnimationComplete sets it to the
    /// array length, and each call to PlayNextCardAnimation moves it down to the card it just
    /// started.
    /// </summary>
    protected int									mAnimatingCardIndex;
    
    protected States								mState;
    
    protected int									mFloorID;
    
    protected FElevator								mElevator;
    
    protected int									mHealthPotionCount;
    
    protected FIAPPack								mHealthPotionPOP;
    
    protected bool									mInit;
    /// <summary>
    /// -2 means nothing has been chosen yet, -1 means no card is available, and 0 or more is a card
    /// slot. Keeping -2 apart from -1 stops the early return in SelectCard from swallowing
    /// FillSlots' SelectCard(-1).
    /// </summary>
    protected int									mSelectedIndex;
    
    protected RaycastHit							mTempRaycastHit;
    protected Vector3								mTempVector3;
    /// <summary>
    /// Set while the elevator teaching pop-up is open. ElevatorPanelAnimationComplete stops before
    /// the card animations while it is set, and ElevatorTeachDone starts them later.
    /// </summary>
    protected bool									mTeachingElevator;
    protected bool									mForceShuffle;
    /// <summary>
    /// Upgrade names added through AddNewCard. Reshuffle(true) puts them into the pool and then
    /// empties this list.
    /// </summary>
    protected List< string >						mNewCards;
    
    /// <summary>
    /// Scratch list reused by GetRandomValidMechaCard, so a new list is not allocated on each draw.
    /// </summary>
    protected List< string >						mTempStringList;
    
    protected FThrob								mPiggyBankThrob;
    protected Vector3								mPiggyBankScale;
    
    protected FThrob								mPiggyBankCoinThrob;
    protected Vector3								mPiggyBankCoinScale;
    
    protected FPinballText							mPiggyBankPinball;
    
    protected FThrob								mBankCoinThrob;
    protected Vector3								mBankCoinScale;
    
    protected FPinballText							mBankPinball;
    
    public FElevatorPanel()
    {
    	
    }

	public States State
	{
		get
		{
			return mState;
		}
	}
	
	/// <summary>
	/// Gives the played card's name only once the state is Done. Before that it returns "NoResult",
	/// and after a skip it returns an empty string.
	/// </summary>
	public string Result
	{
		get
		{
			if ( mState == States.Done )
			{
				return mResult;
			}
			
			return "NoResult";
		}
	}
	
	public bool ForceShuffle
	{
		set
		{
			mForceShuffle = value;
		}
		
		get
		{
			return mForceShuffle;
		}
	}

	/// <summary>
	/// TurnOn reaches Init through SetSide, which can happen before Unity calls Start. The mInit
	/// check keeps the lists and cached components from being built twice.
	/// </summary>
	private void Start()
    {
		if ( mInit == false )
    	{
    		Init();
    	}
    }

	/// <summary>
	/// Creates the working lists and caches the throb and pinball components used by the Sync and
	/// Bounce methods. Every lookup is guarded, so any sprite or label left unassigned in the
	/// Inspector just leaves its cached reference null.
	/// </summary>
	protected void Init()
	{
    	mFloorID = -1;

		mHealthPotionCount = 0;
		
		for ( int i = 0; i < BonusCards.Length; i++ )
		{
			BonusCards[ i ].Init();
		}
		
		mState = States.None;
		
		mValidBonuses		= new List< string >();
		mNextBonuses		= new List< string >();
		mZSortedPanels		= new List< UIPanel >();
		mNewCards			= new List< string >();
		mTempStringList		= new List< string >();
		
		if ( PiggyBankSprite != null )
		{
			mPiggyBankThrob = PiggyBankSprite.GetComponent< FThrob >();
		}
		
		if ( PiggyBankCoinSprite != null )
		{
			mPiggyBankCoinThrob = PiggyBankCoinSprite.GetComponent< FThrob >();
		}
		
		if ( PiggyBankCoins != null )
		{
			mPiggyBankPinball = PiggyBankCoins.GetComponent< FPinballText >();
		}
		
		if ( BankCoinSprite != null )
		{
			mBankCoinThrob = BankCoinSprite.GetComponent< FThrob >();
		}
		
		if ( BankCoinValue != null )
		{
			mBankPinball = BankCoinValue.GetComponent< FPinballText >();
		}
		
		mInit = true;
	}

	/// <summary>
	/// Prepares one elevator visit. It refills the draw pool, clears the selection and result, and
	/// empties mNewCards. It leaves mNextBonuses and mHealthPotionCount alone, so carried-over
	/// cards and the per-game potion count survive from one elevator to the next.
	/// </summary>
	public void Reset()
	{
		if ( mInit == false )
    	{
    		Init();
    	}
		
		mState = States.Idle;
		
		for ( int i = 0; i < BonusCards.Length; i++ )
		{
			BonusCards[ i ].Reset();
		}
		
		mValidBonuses.Clear();
		
		FApp.UpgradeManager.GetValidUpgrades( FApp.Hero, mValidBonuses );
		
		for ( int i = 0; i < FApp.Hero.Bonuses.Count; i++ )
		{
			mValidBonuses.Remove( FApp.Hero.Bonuses[ i ] );
		}
		
		// Taken before the carried-over cards are removed, so cards waiting in mNextBonuses still
		// count as possible upgrades.
		mNumberUpgradesPossible = mValidBonuses.Count;
		
		for ( int j = 0; j < mNextBonuses.Count; j++ )
		{
			mValidBonuses.Remove( mNextBonuses[ j ] );
		}
		
		mSelectedIndex		= -2;
		mAnimatingCardIndex	= -1;
		
		mResult = string.Empty;
		
		mForceShuffle = false;

		mNewCards.Clear();
	}
	
	/// <summary>
	/// Fills one slot. While new cards are allowed and the pool is not empty, it deals a random
	/// pool card marked new, moves its panel to the start position for the entry animation, and
	/// removes it from the pool. Failing that, it deals the first carried-over card, marked not
	/// new. If neither works, the slot is reset and hidden and the method returns false.
	/// usedNewBonus tells FillSlots whether to spend one of its new-card allowance.
	/// </summary>
	protected bool FillBonus( int index, bool canUseNewBonus, bool forceMechaCard, out bool usedNewBonus )
	{
		usedNewBonus = false;

		if ( index < 0 || index >= BonusCards.Length )
		{
			return false;
		}
		
		FUpgrade u = null;
		
		if ( canUseNewBonus && mValidBonuses.Count > 0 )
		{
			if ( forceMechaCard )
			{
				u = GetRandomValidMechaCard();
			}

			// A null result covers both a draw that was not forced and a forced draw that found no
			// Mecha card, so both fall back to a random pick from the whole pool.
			if ( u == null )
			{
				int bonusIndex = FApp.Random.RangeInt( 0, mValidBonuses.Count - 1 );
			
				u = FApp.UpgradeManager.GetUpgrade( mValidBonuses[ bonusIndex ] );
			}
			
			if ( u != null )
			{
				if ( !BonusCardPanels[ index ].gameObject.activeSelf )
				{
					NGUITools.SetActive( BonusCardPanels[ index ].gameObject, true );
				}
				
				usedNewBonus = true;
				
				BonusCards[ index ].SetData( u, true );
				
				mValidBonuses.Remove( u.Name );
				
				// Only newly dealt cards are moved to BonusCardStartPosition. Carried-over cards
				// keep their position and PlayNextCardAnimation skips them because they are not
				// new.
				BonusCardPanels[ index ].gameObject.transform.position = BonusCardStartPosition.transform.position;
				return true;
			}
		}
		
		if ( mNextBonuses.Count > 0 )
		{
			u = FApp.UpgradeManager.GetUpgrade( mNextBonuses[ 0 ] );
			
			if ( u != null )
			{
				if ( !BonusCardPanels[ index ].gameObject.activeSelf )
				{
					NGUITools.SetActive( BonusCardPanels[ index ].gameObject, true );
				}
				
				BonusCards[ index ].SetData( u, false );
				
				mNextBonuses.RemoveAt( 0 );
				return true;
			}
		}


		BonusCards[ index ].Reset();
		
		if ( BonusCardPanels[ index ].gameObject.activeSelf )
			{
				NGUITools.SetActive( BonusCardPanels[ index ].gameObject, false );
			}
		
		return false;

	}
	
	/// <summary>
	/// Collects the pool names whose first five characters are "Mecha" and returns one of them at
	/// random. It returns null when none match, and FillBonus then draws from the whole pool.
	/// </summary>
	protected FUpgrade GetRandomValidMechaCard()
	{
		if ( mTempStringList == null )
		{
			return null;
		}
		
		mTempStringList.Clear();
		
		for ( int i = 0; i < mValidBonuses.Count; i++ )
		{
			if ( String.Compare( mValidBonuses[ i ], 0, "Mecha", 0, 5 ) == 0 )
			{
				mTempStringList.Add( mValidBonuses[ i ] );
			}
		}
		
		if ( mTempStringList.Count <= 0 )
		{
			return null;
		}
		
		int bonusIndex = FApp.Random.RangeInt( 0, mTempStringList.Count - 1 );
	
		return FApp.UpgradeManager.GetUpgrade( mTempStringList[ bonusIndex ] );
	}

    /// <summary>
    /// Each frame, the first touch, or the mouse while its left button is held, is raycast through
    /// the UI camera. If the hit collider belongs to a filled card, that card is selected with
    /// sound and details. SelectCard returns at once when the card is already selected, so holding
    /// the press does not select it again and again.
    /// </summary>
    private void Update()
    {
    	bool checkTouch = false;
    	
    	if ( Input.touchCount > 0 )
    	{
    		mTempVector3 = Input.GetTouch( 0 ).position;
    		checkTouch = true;
    	}
    	else if ( Input.GetMouseButtonDown( 0 ) || Input.GetMouseButton( 0 ) )
    	{
    		mTempVector3 = Input.mousePosition;
    		checkTouch = true;
    	}
    	
    	if ( checkTouch )
    	{
			mTempVector3.z = -100;
			
    		if ( UICamera.Raycast( mTempVector3, ref mTempRaycastHit ) )
    		{
    			for ( int i = 0; i < BonusCards.Length; i++ )
    			{
    				if ( BonusCards[ i ].Upgrade == null )
    				{
    					continue;
    				}
    				
    				if ( BonusCards[ i ].gameObject == mTempRaycastHit.collider.gameObject )
    				{
						SelectCard( i, true, true );
    					
    					break;
    				}
    			}
    		}
    	}
    	
    	// Flashes the health button while a potion would help. Potions must remain under the
    	// per-game limit, and health must be below 0.2, or below 0.5 with at least one potion
    	// owned. For example, at health 0.3 it flashes with 2 potions but not with 0. Turning the
    	// tween off resets the sprite to white so it does not stay on a mid-tween color.
    	if ( HealthTweenColor != null && FApp.Hero != null )
    	{
    		bool turnOn = false;
    		
    		float health = FApp.Hero.Health;
    		
    		if ( mHealthPotionCount < FApp.CurrentPlayerData.HealthPotionLimit )
    		{
    			if ( health < 0.2f )
    			{
    				turnOn = true;
    			}
	    		else if ( health < 0.5f && FApp.CurrentPlayerData.HealthPotions > 0 )
	    		{
	    			turnOn = true;
	    		}
    		}
    		
    		if ( turnOn && !HealthTweenColor.enabled )
    		{
    			HealthTweenColor.enabled = true;
    		}
    		else if ( !turnOn && HealthTweenColor.enabled )
    		{
    			HealthTweenColor.enabled = false;
    			
    			if ( HealthTweenColorSprite != null )
    			{
    				HealthTweenColorSprite.color = Color.white;
    			}
    		}
    	}
    	
    }
    
    /// <summary>
    /// Clears what Reset deliberately keeps between elevators: carried-over cards, the per-game
    /// potion count and the piggy bank display.
    /// </summary>
    public void ClearForNewGame()
    {
    	if ( mNextBonuses != null )
    	{
    		mNextBonuses.Clear();
    	}
    		
    	mNumberUpgradesPossible = 0;
    	
    	mHealthPotionCount = 0;
    	
    	if ( mPiggyBankPinball != null )
    	{
    		mPiggyBankPinball.SetNumber( 0, 0, true, string.Empty );
    	}
    }

    /// <summary>
    /// Opens the panel for one elevator. SetSide must run before FillSlots, because SetSide calls
    /// Reset, which rebuilds the pool that FillSlots draws from. The transition clip depends on the
    /// elevator's side, and when it ends it calls ElevatorPanelAnimationComplete. The FrankFanClub
    /// flag decides whether the first slot may be forced to a Mecha card.
    /// </summary>
    public void TurnOn( GameObject elevator, int floorID )
    {
    	if ( elevator == null )
    	{
    		return;
    	}
    	
    	mElevator = elevator.GetComponent< FElevator >();
    	
    	if ( mElevator == null )
    	{
    		return;
    	}
    	
    	mHealthPotionPOP = FApp.IAPManager.GetPack( "HealthPotionPOP" );
    	
    	mFloorID = floorID;
    	
    	SetSide();
    	
    	if ( mElevator.Side == FElevator.ElevatorSide.Left )
    	{
    		base.TurnOn( TransitionInLeftClip, "ElevatorPanelAnimationComplete", null );
    	}
    	else
    	{
    		base.TurnOn( TransitionInRightClip, "ElevatorPanelAnimationComplete", null );
    	}
    	
    	FApp.SoundManager.PlaySoundSet( "ElevatorPanelAnimationStart" );
    	
    	FillSlots( FApp.CurrentPlayerData.FrankFanClub );
    			
    	SyncStuff( true );


		// Make sure particles are turned off
  		if ( HealthFlourishParticles != null )
		{
			NGUITools.SetActive( HealthFlourishParticles.gameObject, false );
		}
    }
    
    /// <summary>
    /// Called from ButtonConfirm and ButtonSkip after the state becomes Done. It completes any
    /// running piggy bank count-up before telling the elevator the panel is finished.
    /// </summary>
    protected void Finish()
    {
    	if ( mPiggyBankPinball != null && mPiggyBankPinball.Done == false )
    	{
    		mPiggyBankPinball.Finish();
    	}

		// Let the elevator know we're out of here :)
		mElevator.ElevatorButtonPressed();
   		
		// Make sure particles are turned off
  		if ( HealthFlourishParticles != null )
		{
			HealthFlourishParticles.Stop();
			HealthFlourishParticles.Clear();
		}
    }
    
    /// <summary>
    /// Shows the button panel and refreshes the shuffle and potion controls. The health particle
    /// flourish is judged, with the same rule as the flash in Update, only when the panel goes from
    /// hidden to shown, so repeated selections do not restart it.
    /// </summary>
    protected void TurnOnButtonPanel()
    {
    	if ( ButtonPanel != null )
    	{
    		bool isAlreadyOn = true;
    		
    		if ( !ButtonPanel.gameObject.activeSelf )
    		{
    			isAlreadyOn = false;
    		}
    		
    		NGUITools.SetActive( ButtonPanel.gameObject, true );
    		
    		SyncShuffle( true );
    		
    		SyncHealthPotions();
    		
    		if ( isAlreadyOn == false )
    		{
		    		bool turnOn = false;
		    		
		    		float health = FApp.Hero.Health;
		    		
		    		if ( mHealthPotionCount < FApp.CurrentPlayerData.HealthPotionLimit )
		    		{
		    			if ( health < 0.2f )
		    			{
		    				turnOn = true;
		    			}
			    		else if ( health < 0.5f && FApp.CurrentPlayerData.HealthPotions > 0 )
			    		{
			    			turnOn = true;
			    		}
		    		}
    		
      				if ( HealthFlourishParticles != null )
      				{
 	    				if ( turnOn )
						{
							NGUITools.SetActive( HealthFlourishParticles.gameObject, true );
							HealthFlourishParticles.Play();
						}
						else
						{
							NGUITools.SetActive( HealthFlourishParticles.gameObject, false );
						}

      				}

    		
    		}
    	}
    }
    
    protected void TurnOffButtonPanel()
    {
    	if ( ButtonPanel != null && ButtonPanel.gameObject.activeSelf )
    	{
    		NGUITools.SetActive( ButtonPanel.gameObject, false );
    	}
    }
    
    /// <summary>
    /// Runs when the panel's transition animation ends. It switches the world to this floor and
    /// starts the card entry chain from the top slot. If the elevator teach pop-up is open, it
    /// stops before the chain, and ElevatorTeachDone resumes it. When no new card needs animating
    /// and a card is selected, the details and buttons appear at once.
    /// </summary>
    public void ElevatorPanelAnimationComplete()
    {
    	FApp.World.ChangeActiveFloors( mFloorID );
    	
    	mAnimatingCardIndex = BonusCards.Length;
    	
    	if ( mTeachingElevator )
    	{
    		return;
    	}
    	
    	if ( !PlayNextCardAnimation() )
    	{
    		if ( mSelectedIndex >= 0 )
    		{
	    		if ( CardDetails != null && !CardDetails.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardDetails.gameObject, true );
	    		}
	    		
	    		if ( CardName != null && !CardName.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardName.gameObject, true );
	    		}
	    		
	    		TurnOnButtonPanel();
    		}
    	}
    }
    
    /// <summary>
    /// Looks downward from the slot below mAnimatingCardIndex for the next filled, new card and
    /// plays its entry clip. The clip is "BonusCard" plus the slot index, with "B" added when the
    /// hero has more than 3 slots. For example, with new cards in slots 2 and 0, the calls play
    /// slot 2, then slot 0, then return false. Each clip calls BonusCardAnimationComplete, which
    /// asks for the next one.
    /// </summary>
    protected bool PlayNextCardAnimation()
    {
    	for ( int i = mAnimatingCardIndex - 1; i >= 0; i-- )
    	{
    		if ( BonusCards[ i ].Upgrade == null )
    		{
    			continue;
    		}
    		
    		if ( !BonusCards[ i ].IsNew )
    		{
    			continue;
    		}
    		
    		string animationName = "BonusCard" + i;
    		
    		if ( FApp.Hero.NumberBonusCards > 3 )
    		{
    			animationName += "B";
    		}
    		
    		ActiveAnimation anim = ActiveAnimation.Play( BonusCardPanels[ i ].gameObject.GetComponent< Animation >(),  animationName, AnimationOrTween.Direction.Forward );
			
			if ( anim != null )
    		{
	    		anim.callWhenFinished = "BonusCardAnimationComplete";
	    		anim.eventReceiver = base.gameObject;
    		}
    		
    		mAnimatingCardIndex = i;
    		
    		return true;
    	}
    	
    	return false;
    }

    /// <summary>
    /// Callback at the end of each card clip. It either starts the next new card or, once the chain
    /// ends, shows the selected card's details and the button panel. ElevatorTeachDone also calls
    /// it directly when no card needs animating.
    /// </summary>
    public void BonusCardAnimationComplete()
    {
    	FApp.SoundManager.PlaySoundSet( "BonusCardAnimationComplete" );
    	
   		if ( PlayNextCardAnimation() )
   		{
   			return;
   		}
   		
   		
   			
    	if ( mSelectedIndex >= 0 )
    	{
    		if ( CardDetails != null && !CardDetails.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( CardDetails.gameObject, true );
    		}
    		
    		if ( CardName != null && !CardName.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( CardName.gameObject, true );
    		}
    		
    		TurnOnButtonPanel();
    	}
    }
    
    /// <summary>
    /// Resets the visit, then moves the card panel, button panel, background fade and floor name to
    /// the elevator's side. The button panel is hidden here and only comes back once a card is
    /// selected with details shown.
    /// </summary>
    protected void SetSide()
    {
		if ( mInit == false )
    	{
    		Init();
    	}
    	
    	Reset();
    	
    	Vector3 v;
    	
    	if ( CardPanel != null )
    	{
    		v = CardPanel.gameObject.transform.position;
    		
    		if ( mElevator.Side == FElevator.ElevatorSide.Left )
    		{
    			v.x 		= LeftPosition.transform.position.x;
    		}
    		else
    		{
    			v.x 		= RightPosition.transform.position.x;
    		}
    		
    		CardPanel.gameObject.transform.position 	= v;
    	}
    	
    	if ( ButtonPanel != null )
    	{
    		v = ButtonPanel.gameObject.transform.position;
    		
    		if ( mElevator.Side == FElevator.ElevatorSide.Left )
    		{
    			v.x 		= LeftPosition.transform.position.x;
    		}
    		else
    		{
    			v.x 		= RightPosition.transform.position.x;
    		}
    		
    		ButtonPanel.gameObject.transform.position 	= v;
    		
    		if ( ButtonPanel.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( ButtonPanel.gameObject, false );
    		}
    	}
    	
    	if ( FloorName != null )
    	{
    		if ( mElevator.Side == FElevator.ElevatorSide.Left )
    		{
    			FloorName.transform.position = LeftFloorNamePosition.transform.position;
    		}
    		else
    		{
    			FloorName.transform.position = RightFloorNamePosition.transform.position;
    		}
    	}
    }
    
    /// <summary>
    /// immediate is passed to the coin counter, so it jumps rather than counts up on open. Shuffle
    /// and potion controls are refreshed here only when no card is selected, because
    /// TurnOnButtonPanel refreshes them when a selection shows the buttons.
    /// </summary>
    protected void SyncStuff( bool immediate )
    {
    	SyncFade();
    	
    	SyncElevatorTeach();
    	
    	SyncPiggyBank();
    	
    	if ( mSelectedIndex < 0 )
    	{
    		SyncShuffle( true );
    		
    		SyncHealthPotions();
    	}
    	
    	SyncFloorName();
    	
    	SyncBankCoins( immediate );
    	
    	SyncGummieBank();
    }
    
    /// <summary>
    /// Refresh of the currency-related controls, without the layout, teach or floor work that
    /// SyncStuff also does.
    /// </summary>
    public void SyncStoreStuff()
    {
    	SyncHealthPotions();
    	
    	SyncBankCoins( true );
    	
    	SyncShuffle( true );
    	
    	SyncGummieBank();
    }
    
    /// <summary>
    /// Mirrors the background fade for the left side by making the UIStretch relative width
    /// negative, and makes it positive again for the right. Taking the absolute value first makes
    /// repeat calls give the same result whatever the current sign.
    /// </summary>
    protected void SyncFade()
    {
    	if ( mElevator == null || BackgroundFade == null )
    	{
    		return;
    	}
    	
    	UIStretch uiStretch = BackgroundFade.GetComponent< UIStretch >();
    	
    	if ( uiStretch == null )
    	{
    		return;
    	}
    	
    	Vector3 v = BackgroundFade.gameObject.transform.position;
    	
    	if ( mElevator.Side == FElevator.ElevatorSide.Left )
    	{
    		uiStretch.relativeSize.x = -Mathf.Abs( uiStretch.relativeSize.x );
    			
    		v.x			= LeftPosition.transform.position.x;
    	}
    	else
    	{
    		uiStretch.relativeSize.x = Mathf.Abs( uiStretch.relativeSize.x );
    			
    		v.x			= RightPosition.transform.position.x;
    	}
    	
    	BackgroundFade.gameObject.transform.position 	= v;
    }

    /// <summary>
    /// Any saved value other than "true", including the "false" default, shows the pop-up. The key
    /// is written only in ElevatorTeachDone, so the pop-up comes back on every open until it is
    /// dismissed.
    /// </summary>
    protected void SyncElevatorTeach()
    {
    	bool showTeach = false;
    	
    	string s = FApp.CurrentPlayerData.LoadGenericKey( "TeachElevator", "false" );
    	
    	if ( s != "true" )
    	{
    		showTeach = true;
    	}
    	
    	if ( showTeach == true )
    	{
    		FApp.HUD.TurnOnOkPanel( "New Feature: Elevators", "After each Elevator, you can play a Bonus Card to gain a powerful ability.  Use Coins to buy new Bonus Cards for even more options!", base.gameObject, "ElevatorTeachDone" );
    		
    		mTeachingElevator = true;
    	}
    	else
    	{
    		mTeachingElevator = false;
    	}
    }
    
    /// <summary>
    /// Saves the teach flag and resumes the card entry chain that ElevatorPanelAnimationComplete
    /// held back. It relies on that method having already set mAnimatingCardIndex.
    /// </summary>
    public void ElevatorTeachDone()
    {
    	FApp.CurrentPlayerData.SaveGenericKey( "TeachElevator", "true" );
    	
    	mTeachingElevator = false;
    	
    	if ( !PlayNextCardAnimation() )
    	{
    		BonusCardAnimationComplete();
    	}
    }
    
    /// <summary>
    /// The piggy bank button is shown only while the hero owns a piggy bank that has not been
    /// broken (PiggyBankCount below 1). The coin count counts up with the fill sound rather than
    /// jumping.
    /// </summary>
    public void SyncPiggyBank()
    {
    	if ( PiggyBankButton == null )
    	{
    		return;
    	}
    	
    	if ( FApp.Hero.PiggyBank == true && FApp.Hero.PiggyBankCount < 1 )
    	{
    		NGUITools.SetActive( PiggyBankButton, true );
    		
    		if ( mPiggyBankPinball != null )
    		{
    			mPiggyBankPinball.SetNumber( FApp.Hero.PiggyBankCoins, 3, false, PiggyBankFillSoundSet );
    		}
    		
    		if ( PiggyBankTeach != null )
    		{
    			bool showTeach = false;
    			
    			string s = FApp.CurrentPlayerData.LoadGenericKey( "TeachPiggyBank", "false" );
    			
    			if ( s != "true" )
    			{
    				showTeach = true;
    			}
    			
    			if ( showTeach == true )
    			{
    				FApp.HUD.TurnOnOkPanel( "New Feature: Mr. Piggles", "Coins are added to Mr. Piggles after each Floor.  Break him to collect those Coins.  Mr. Piggles pays interest, so you'll get more Coins the longer you wait.  Just don't wait too long...  You might die before you can cash in!", base.gameObject, "PiggyBankTeachDone" );
    			}
    			else
    			{
    				NGUITools.SetActive( PiggyBankTeach, false );
    			}
    		}
    	}
    	else
    	{
    		NGUITools.SetActive( PiggyBankButton, false );
    	}
    }
    
    public void PiggyBankTeachDone()
    {
    	if ( PiggyBankTeach != null )
    	{
    		NGUITools.SetActive( PiggyBankTeach, false );
    	
    		FApp.CurrentPlayerData.SaveGenericKey( "TeachPiggyBank", "true" );
    	}
    }
    
    /// <summary>
    /// The button is shown only when the hero has the shuffle ability. Pass false to refresh the
    /// price and colors without activating a button that is currently hidden. The price comes from
    /// CalculateShuffleCost with the hero's shuffle count, so it changes after each paid shuffle.
    /// The teach appears only when a shuffle could change the hand, using the same test as
    /// ButtonShuffle.
    /// </summary>
    protected void SyncShuffle( bool activateButton )
    {
    	if ( ShuffleButton == null )
    	{
    		return;
    	}
    	
    	if ( FApp.Hero.Shuffle == true )
    	{
    		if ( activateButton == true )
    		{
    			NGUITools.SetActive( ShuffleButton, true );
    		}
    		
			if ( ShuffleButtonSprite != null && ShuffleCurrencyCost != null && ShuffleCurrencyIcon != null )
			{
				int price = FApp.CurrentPlayerData.CalculateShuffleCost( FApp.Hero.ShuffleCount );
			
				ShuffleButtonSprite.color = Color.white;
				
				ShuffleCurrencyIcon.color = Color.white;
				ShuffleCurrencyCost.color = Color.white;
				
				ShuffleCurrencyCost.text = price.ToString();
				
				if ( mNumberUpgradesPossible <= FApp.Hero.NumberBonusCards )
				{
					if ( ShuffleTeach != null )
					{
						NGUITools.SetActive( ShuffleTeach, false );
					}
				}
				else if ( ShuffleTeach != null )
				{
					bool showTeach = false;
			
					string s = FApp.CurrentPlayerData.LoadGenericKey( "TeachShuffle", "false" );
					
					if ( s != "true" )
					{
						showTeach = true;
					}
					
					if ( showTeach == true )
					{
						FApp.HUD.TurnOnOkPanel( "New Feature: The Shuffler", "If you don't get the exact Bonus Card you want, you can have the Shuffler re-deal your Cards.  Shuffles cost a few more Coins each time.", base.gameObject, "ShuffleTeachDone" );
					}
					else
					{
						NGUITools.SetActive( ShuffleTeach, false );
					}
				}
			}
    	}
    	else
    	{
    		NGUITools.SetActive( ShuffleButton, false );
    	}
    }
    
    public void ShuffleTeachDone()
    {
    	if ( ShuffleTeach != null )
    	{
    		NGUITools.SetActive( ShuffleTeach, false );
    	
    		FApp.CurrentPlayerData.SaveGenericKey( "TeachShuffle", "true" );
    	}
    }
    
    /// <summary>
    /// Handles only the potion teaching overlay, and the potion count is shown by SyncGummieBank.
    /// The teach appears when it has not been dismissed, the player owns at least one potion, and
    /// quest 2 is complete. Both label and sprite must be assigned before anything happens.
    /// </summary>
    protected void SyncHealthPotions()
    {
    	if ( HealthPotionButtonSprite != null && HealthPotionButtonLabel != null )
		{
			int numHealthPotions = FApp.CurrentPlayerData.HealthPotions;
			
 			if ( HealthTeach != null )
    		{
    			bool showTeach = false;
    			
    			string s = FApp.CurrentPlayerData.LoadGenericKey( "TeachHealthPotion", string.Empty );
    			
    			FQuest quest = FApp.QuestManager.GetQuest( 2 );
    			
    			if ( s != "true" && numHealthPotions > 0 && quest != null && quest.Complete == true )
    			{
    				showTeach = true;
    			}
    			
    			if ( showTeach == true )
    			{
    				NGUITools.SetActive( HealthTeach, true );
    				FApp.HUD.TurnOnOkPanel( "New Feature: Gummie Packs", "Gummie Packs restore you to Full Health. Plus, they taste delicious! You may eat up to 3 Gummie Packs per game.", base.gameObject, "HealthTeachDone" );
    			}
    			else
    			{
    				NGUITools.SetActive( HealthTeach, false );
    			}
    		}
		}
    }
    
    public void HealthTeachDone()
    {
    	if ( HealthTeach != null )
    	{
    		NGUITools.SetActive( HealthTeach, false );
    	
    		FApp.CurrentPlayerData.SaveGenericKey( "TeachHealthPotion", "true" );
    	}
    }
    
    protected void SyncFloorName()
    {
    	if ( FloorName != null )
    	{
    		FFloor f = FApp.World.GetFloor( mFloorID );
    		
    		if ( f != null )
    		{
    			FloorName.text = f.Name;
    		}
    	}
    }
    
    protected void SyncBankCoins( bool immediate )
    {
    	if ( mBankPinball != null )
    	{
    		mBankPinball.SetNumber( FApp.CurrentPlayerData.Coins, 3, immediate, string.Empty );
    	}
    }
    
    protected void SyncGummieBank()
    {
    	if ( GummieValue != null )
    	{
    		GummieValue.text = FApp.CurrentPlayerData.HealthPotions.ToString();
    	}
    }
    
    /// <summary>
    /// Deals the hand. The new-card allowance is the slot count minus the carried-over cards. For
    /// example, 4 slots with 1 card carried over gives 3 new draws, so slots 0 to 2 get new cards
    /// and slot 3 gets the carried card. If the pool runs dry, carried cards move into earlier
    /// slots. A Mecha card is forced into slot 0 only when canForceMechaFrank is set and at least 3
    /// new cards will be dealt. Slots past the hero's count are hidden.
    /// </summary>
    protected void FillSlots( bool canForceMechaFrank )
    {
    	mZSortedPanels.Clear();
    	
    	mSelectedIndex = -2;
    	
    	int firstFilled = -1;
    	
    	int numberCards = FApp.Hero.NumberBonusCards;
    	
    	int newCardsLeft = numberCards - mNextBonuses.Count;
    	
    	bool forceMechaCard = false;
    	
    	if ( canForceMechaFrank && newCardsLeft >= 3 )
    	{
    		forceMechaCard = true;
    	}
    	
    	for ( int i = 0; i < numberCards; i++ )
    	{
    		bool usedNewBonus;
    		
    		bool canUseNewBonus = newCardsLeft > 0;
    		
    		if ( FillBonus( i, canUseNewBonus, forceMechaCard && i == 0, out usedNewBonus ) )
    		{
    			if ( usedNewBonus )
    			{
    				newCardsLeft--;
    			}
    			
    			if ( firstFilled < 0 )
    			{
    				firstFilled = i;
    			}
    			
    			mZSortedPanels.Add( BonusCardPanels[ i ] );
    		}
    	}
    	
    	for ( int i = numberCards; i < BonusCards.Length; i++ )
    	{
    		if ( BonusCardPanels[ i ].gameObject.activeSelf )
    		{
    			NGUITools.SetActive( BonusCardPanels[ i ].gameObject, false );
    		}
    	}
    	
    	// Selects the first filled slot without showing details, since the details appear once the
    	// entry animations end. If nothing was filled, firstFilled is -1, and that puts the panel
    	// into its no-card state.
    	SelectCard( firstFilled, false, false );
    	
    	mState = States.Filled;
    }
    
    /// <summary>
    /// Breaking the piggy bank is allowed once: PiggyBankCount goes up before SyncPiggyBank runs,
    /// so that sync hides the button. A running count-up is completed first so the displayed value
    /// is final before the bank is emptied.
    /// </summary>
    public void ButtonPiggyBank( GameObject sender )
    {
    	if ( FApp.Hero.PiggyBank == false || FApp.Hero.PiggyBankCount > 0 )
    	{
    		FApp.SoundManager.PlaySoundSet( "PiggyBankFail" );
    		return;
    	}
    	
    	if ( mPiggyBankPinball != null && mPiggyBankPinball.Done == false )
    	{
    		mPiggyBankPinball.Finish();
    	}
    	
    	if ( PiggyBankGibs != null )
    	{
    		PiggyBankGibs.SpawnGibs( PiggyBankButton.transform.position, false );
    	}
    	
    	Dictionary< string, string >	flurryParams = new Dictionary< string, string >();
		flurryParams[ "FloorID" ] = ( FApp.Hero.FloorID + 1 ).ToString();
		flurryParams[ "PiggyBankCoinCount" ] = FApp.Hero.BucketedPiggyBankCoins;
		flurryParams[ "PiggyBankCurrentInterest" ] = FApp.Hero.BucketedPiggyBankInterest;
		flurryParams[ "HeroHealth" ] = FApp.Hero.BucketedHealth;
		FFlurry.LogEvent( "PickPiggyBank", flurryParams );
		FGoogleAnalytics.TrackEvent( "uncategorized", "BreakPiggyBank", "", FApp.Hero.PiggyBankCoins );
		
    	FApp.Hero.PiggyBankCount++;
    	
    	FApp.Hero.EmptyPiggyBank();

    	SyncPiggyBank();
    	
    	FApp.SoundManager.PlaySoundSet( "PiggyBankSuccess" );
    	
    	SyncBankCoins( false );
    	
    	FApp.StatManager.Event( null, FStat.StatAction.BreakPiggyBank, 1 );
    }
    
    /// <summary>
    /// Shuffling is refused when the possible upgrades are no more than the slots, since a new deal
    /// cannot show different cards. The message depends on the count being 0, 1 or more. Otherwise
    /// the coin cost is charged and, if payment succeeds, the shuffle count goes up before
    /// Reshuffle, which raises the next price.
    /// </summary>
    public void ButtonShuffle()
    {
    	if ( mNumberUpgradesPossible <= FApp.Hero.NumberBonusCards )
    	{
    		if ( mNumberUpgradesPossible == 0 )
    		{
    			FApp.HUD.TurnOnOkPanel( string.Empty, "There isn't anything to shuffle!\nBuy more Bonus Cards.", null, string.Empty );    			
    		}
    		else if ( mNumberUpgradesPossible == 1 )
    		{
    			FApp.HUD.TurnOnOkPanel( string.Empty, "There is only one Bonus Card left.  Shuffling won't do any good.  You should buy some additional Bonus Cards for more options!", null, string.Empty );
    		}
    		else
    		{
    			FApp.HUD.TurnOnOkPanel( string.Empty, "There are only " + mNumberUpgradesPossible + " Bonus Cards.  Shuffling won't do any good.  You should buy some additional Bonus Cards for more options!", null, string.Empty );
    		}
    		
    		FApp.SoundManager.PlaySoundSet( "ButtonPress" );
    	}
    	else
    	{
    		int price = FApp.CurrentPlayerData.CalculateShuffleCost( FApp.Hero.ShuffleCount );
    	
    		if ( FApp.CurrentPlayerData.PayCost( FPlayerData.Currency.Coin, price, true ) )
			{
				FApp.SoundManager.PlaySoundSet( "BuySuccess" );
				
				FApp.Hero.ShuffleCount++;

				Reshuffle();
				
				FApp.StatManager.Event( null, FStat.StatAction.ShuffleCards, 1 );
				
				FApp.SoundManager.PlaySoundSet( "ShuffleSuccess" );
				
				FApp.TrackEvent( "UseShuffle" );

		    	// false keeps the shuffle button's current activity while the new price is shown.
		    	// The bank counter counts down rather than jumping.
		    	SyncShuffle( false );
		    	
		    	SyncBankCoins( false );
			}
			else
			{
				FApp.HUD.TurnOnYesNoPanel( "You need more Coins", "You don't have enough Coins to Shuffle the Bonus Cards.  Would you like to go to the Store to buy some Coins?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", base.gameObject, string.Empty );
			
				FApp.SoundManager.PlaySoundSet( "ButtonPress" );
			}
		}
    }
    
    /// <summary>
    /// Returns every dealt card to the pool and drops the carried-over list, so the whole hand is
    /// dealt again from the pool. With checkForNewCards, each name in mNewCards removes from the
    /// pool any upgrade it has as an ancestor and is then added itself. Calling
    /// ElevatorPanelAnimationComplete afterwards restarts the entry chain for the new hand.
    /// </summary>
    protected void Reshuffle( bool checkForNewCards = false )
    {
    	int numberCards = FApp.Hero.NumberBonusCards;
    	
		for ( int i = 0; i < numberCards; i++ )
		{
			if ( BonusCards[ i ] != null && BonusCards[ i ].Upgrade != null )
			{
				mValidBonuses.Add( BonusCards[ i ].Upgrade.Name );
			}
		}
		
		mNextBonuses.Clear();
		
		if ( checkForNewCards && mNewCards.Count > 0 )
		{
			for ( int i = 0; i < mNewCards.Count; i++ )
			{
				FUpgrade newUpgrade = FApp.UpgradeManager.GetUpgrade( mNewCards[ i ] );
				
				if ( newUpgrade == null )
				{
					continue;
				}
				
				for ( int j = 0; j < mValidBonuses.Count; j++ )
				{
					FUpgrade ancestorUpgrade = FApp.UpgradeManager.GetUpgrade( mValidBonuses[ j ] );
					
					if ( ancestorUpgrade == null )
					{
						continue;
					}
					
					if ( newUpgrade.HasAncestor( ancestorUpgrade ) )
					{
						mValidBonuses.RemoveAt( j );
						
						// Steps back one because RemoveAt shifts the next name into index j, which
						// would otherwise be skipped.
						j--;
					}
				}

				mValidBonuses.Add( mNewCards[ i ] );
			}
		}

		mNewCards.Clear();
		
		FillSlots( FApp.CurrentPlayerData.FrankFanClub );
    	
    	ElevatorPanelAnimationComplete();
    }
    
    /// <summary>
    /// Checks are in order: full health, meaning within FUtil.Epsilon of 1, then the per-game
    /// limit, then owning none. When none is owned, a coin-purchase offer appears if the pack can
    /// be bought without an in-app purchase, and a store prompt appears otherwise. A successful use
    /// saves the lower potion count before restoring health to 100%.
    /// </summary>
    public void ButtonHealthPotion()
    {
    	if ( FApp.Hero.Health >= 1 - FUtil.Epsilon )
    	{
    		FApp.HUD.TurnOnOkPanel( "You're At Full Health", "You are currently at full Health.  There's no reason to eat a Gummie Pack right now.\nSave it until you really need it.", null, string.Empty );
    		
    		FApp.SoundManager.PlaySoundSet( "ButtonPress" );
    		return;
    	}
    	
    	// mHealthPotionCount is cleared only by Init and ClearForNewGame, not by Reset, so the
    	// limit applies across all elevators in one game.
    	if ( mHealthPotionCount >= FApp.CurrentPlayerData.HealthPotionLimit )
    	{
    		FApp.HUD.TurnOnOkPanel( string.Empty, "You've already used " + FApp.CurrentPlayerData.HealthPotionLimit + " Gummie Packs this game. You cannot use more than "+FApp.CurrentPlayerData.HealthPotionLimit+" in a single game.", null, string.Empty );
    		
    		FApp.SoundManager.PlaySoundSet( "ButtonPress" );
    		return;
    	}
    	
    	if ( FApp.CurrentPlayerData.HealthPotions <= 0 )
    	{
    		if ( mHealthPotionPOP != null )
			{
				if ( mHealthPotionPOP.CanBuyWithoutIAP() )
				{
					FApp.HUD.TurnOnPOPPanel( "Gummie Packs fully restore your Health.\nBut, you don't have any.", mHealthPotionPOP, base.gameObject, "CallbackPOPHealthPotionsBuy", string.Empty, string.Empty );
				}
				else
				{
					FApp.HUD.TurnOnYesNoPanel( "You need a Gummie Pack", "You don't have enough Monster Tokens to purchase a Gummie Pack.  Would you like to go to the Store to buy some Monster Tokens?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", base.gameObject, string.Empty );
				}
			}
			
			FApp.SoundManager.PlaySoundSet( "ButtonPress" );
			return;
    	}
    	
    	FApp.CurrentPlayerData.HealthPotions--;
    	FApp.CurrentPlayerData.Save();
    	
    	FApp.Hero.RefillHealthPercentage( 1.0f );
    	
    	mHealthPotionCount++;

		FApp.TrackEvent( "UseHealthPotion" );

		FApp.StatManager.Event( null, FStat.StatAction.UseHealthPotion, 1 );

		FApp.HUD.GameScreen.TurnOnHealthBarParticles();

    	FApp.SoundManager.PlaySoundSet( "ButtonPress" );

		FApp.SoundManager.PlaySoundSet( "HealthPotionSuccess" );
		
	
		
   		SyncHealthPotions();
   		
   		SyncGummieBank();
    }
    
    /// <summary>
    /// Called from the offer panel. A failed BuyPack leads to the store prompt, and a success
    /// refreshes the potion teach and the count.
    /// </summary>
    public void CallbackPOPHealthPotionsBuy()
    {
    	if ( FApp.IAPManager.BuyPack( mHealthPotionPOP.Name ) == false )
    	{
    		FApp.HUD.TurnOnYesNoPanel( "Not Enough Monster Tokens!", "You don't have enough Monster Tokens to purchase a Gummie Pack.  Would you like to go to the Store to buy some Monster Tokens?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", base.gameObject, string.Empty );
    	
    		FApp.SoundManager.PlaySoundSet( "ButtonPress" );
    		
    		return;
    	}
    	
    	FApp.TrackEvent( "BuyHealthPotions" );
    	
    	FApp.SoundManager.PlaySoundSet( "BuySuccess" );
    	
    	SyncHealthPotions();
    	
    	SyncGummieBank();
    }
    
    public void ButtonBonusCard( GameObject sender )
    {
    }
    
    /// <summary>
    /// Moves the selection to index. Passing the current index does nothing. If the old selection
    /// was valid, only that card is deselected and the texts cleared; otherwise every other card is
    /// deselected. A valid index with an upgrade shows its name, details and "Play Card", and
    /// showCardDetails decides whether the labels and button panel appear now. Any other index
    /// switches to the no-card state, with "Go!", the buy-cards button and NoCardText shown.
    /// </summary>
    public void SelectCard( int index, bool playSound, bool showCardDetails )
    {
    	if ( index == mSelectedIndex )
    	{
    		return;
    	}
    	
    	if ( mSelectedIndex >= 0 && mSelectedIndex < BonusCards.Length )
    	{
    		BonusCards[ mSelectedIndex ].SetSelected( false );
    		
    		if ( CardName != null )
    		{
    			CardName.text = string.Empty;
    		}
    		
    		if ( CardDetails != null )
    		{
    			CardDetails.text = string.Empty;
    		}
    	}
    	else
    	{
    		for ( int i = 0; i < BonusCards.Length; i++ )
    		{
    			if ( i != index )
    			{
    				BonusCards[ i ].SetSelected( false );
    			}
    		}
    	}
    	
    	mSelectedIndex = index;
    	
    	if ( mSelectedIndex >= 0 && mSelectedIndex < BonusCards.Length && BonusCards[ mSelectedIndex ].Upgrade != null )
    	{
    		if ( showCardDetails )
    		{
	    		if ( CardDetails != null && !CardDetails.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardDetails.gameObject, true );
	    		}
	    		if ( CardName != null && !CardName.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardName.gameObject, true );
	    		}
	    		TurnOnButtonPanel();
	    	}
	    	else
    		{
	    		if ( CardDetails != null && CardDetails.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardDetails.gameObject, false );
	    		}
	    		if ( CardName != null && CardName.gameObject.activeSelf )
	    		{
	    			NGUITools.SetActive( CardName.gameObject, false );
	    		}
	    		TurnOffButtonPanel();
    		}
    		
    		if ( NoCardText != null && NoCardText.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( NoCardText.gameObject, false );
    		}
    		
			if ( ConfirmButtonText != null )
			{
				ConfirmButtonText.text = "Play Card";
			}
			if ( BuyCardsButton != null && BuyCardsButton.activeSelf )
			{
				NGUITools.SetActive( BuyCardsButton, false );
			}
			
    		BonusCards[ mSelectedIndex ].SetSelected( true );
    		
    		if ( CardName != null )
    		{
    			CardName.text = BonusCards[ mSelectedIndex ].Upgrade.VisibleName;
    		}
    		
    		if ( CardDetails != null )
    		{
    			CardDetails.text = BonusCards[ mSelectedIndex ].Upgrade.ShortDetails;
    		}
    		
    		// Moves the selected panel to the front of the depth list before the z values are
    		// assigned. For example, [P0, P1, P2] with slot 2 selected becomes [P2, P0, P1], and
    		// P2 takes the z of BonusCardZPositions[0].
    		mZSortedPanels.Remove( BonusCardPanels[ mSelectedIndex ] );
    	
    		mZSortedPanels.Insert( 0, BonusCardPanels[ mSelectedIndex ] );
    		
    		for ( int i = mZSortedPanels.Count - 1; i >= 0; i-- )
    		{
    			Vector3 v = mZSortedPanels[ i ].transform.position;
    			
    			v.z = BonusCardZPositions[ i ].transform.position.z;
    			
    			mZSortedPanels[ i ].transform.position = v;
    		}
    		
   			if ( playSound )
   			{
    			FApp.SoundManager.PlaySoundSet( "BonusCardAnimationComplete" );
   			}
    	}
    	else
    	{
    		if ( CardDetails != null && CardDetails.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( CardDetails.gameObject, false );
    		}
    		
    		if ( CardName != null && CardName.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( CardName.gameObject, false );
    		}
    		
    		if ( NoCardText != null && !NoCardText.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( NoCardText.gameObject, true );
    		}
    		
    		if ( SkipButton != null && SkipButton.gameObject.activeSelf )
    		{
    			NGUITools.SetActive( SkipButton.gameObject, false );
    		}
    		
    		if ( ConfirmButtonText != null )
    		{
    			ConfirmButtonText.text = "Go!";
    		}
    		
    		if ( BuyCardsButton != null && !BuyCardsButton.activeSelf )
    		{
    			NGUITools.SetActive( BuyCardsButton, true );
    		}
    	}
    }
    
    /// <summary>
    /// With a selected card, its name becomes the result and every other dealt card is carried into
    /// mNextBonuses for the next elevator. Analytics list those cards as UnpickedBonus1,
    /// UnpickedBonus2 and so on. With no valid selection, a NoBonus event is logged instead. Either
    /// way the state becomes Done before Finish, so Result is readable as the elevator finishes.
    /// </summary>
    public void ButtonConfirm()
    {    
    	if ( mState != States.Filled )
    	{
    		return;
    	}

    		
    	if ( mSelectedIndex >= 0 && mSelectedIndex < BonusCards.Length )
    	{
    		FUpgrade u = BonusCards[ mSelectedIndex ].Upgrade;
    		
    		if ( u != null )
    		{
    			mResult = u.Name;
    			
    			mNextBonuses.Clear();
    			
    			for ( int i = 0; i < BonusCards.Length; i++ )
    			{
    				if ( i != mSelectedIndex && BonusCards[ i ].Upgrade != null )
    				{
						mNextBonuses.Add( BonusCards[ i ].Upgrade.Name );
    				}
    			}
			
				FApp.StatManager.Event( null, FStat.StatAction.PlayCard, 1 );
    			
				Dictionary< string, string >	flurryParams = new Dictionary< string, string >();
				flurryParams[ "Bonus" ] = mResult;
				flurryParams[ "FloorID" ] = ( FApp.Hero.FloorID + 1 ).ToString();
				flurryParams[ "PiggyBankCoinCount" ] = FApp.Hero.BucketedPiggyBankCoins;
				flurryParams[ "PiggyBankCurrentInterest" ] = FApp.Hero.BucketedPiggyBankInterest;
				flurryParams[ "HeroHealth" ] = FApp.Hero.BucketedHealth;
				
				int numDidntPick = 0;
				
				foreach ( string didntPick in mNextBonuses )
				{
					numDidntPick++;
					
					flurryParams[ "UnpickedBonus" + numDidntPick ] = didntPick;
				}
				
				FFlurry.LogEvent( "PickBonus", flurryParams );
				FGoogleAnalytics.TrackEvent( "Elevator", "PickBonus", mResult, -1 );
    		}
    	}
    	else
    	{
			Dictionary< string, string >	flurryParams = new Dictionary< string, string >();
			flurryParams[ "FloorID" ] = ( FApp.Hero.FloorID + 1 ).ToString();
			flurryParams[ "PiggyBankCoinCount" ] = FApp.Hero.BucketedPiggyBankCoins;
			flurryParams[ "PiggyBankCurrentInterest" ] = FApp.Hero.BucketedPiggyBankInterest;
			flurryParams[ "HeroHealth" ] = FApp.Hero.BucketedHealth;
			FFlurry.LogEvent( "NoBonus", flurryParams );
			FGoogleAnalytics.TrackEvent( "Elevator", "NoBonus", "", -1 );	
    	}
    	
    	mState = States.Done;
    	Finish();
    	
		FApp.SoundManager.PlaySoundSet( "UI_Card_Use" );
    }
    
    /// <summary>
    /// Plays nothing: the result is left empty and every dealt card, the selected one included, is
    /// carried into the next elevator.
    /// </summary>
    public void ButtonSkip()
    {
    	if ( mState != States.Filled )
    	{
    		return;
    	}
    	
    		mResult = string.Empty;
			
			mNextBonuses.Clear();
			
 			for ( int i = 0; i < BonusCards.Length; i++ )
    			{
    					if ( BonusCards[ i ].Upgrade != null )
    					{
							mNextBonuses.Add( BonusCards[ i ].Upgrade.Name );
    					}
    				}

			
			Dictionary< string, string >	flurryParams = new Dictionary< string, string >();
			flurryParams[ "FloorID" ] = ( FApp.Hero.FloorID + 1 ).ToString();
			
			flurryParams[ "PiggyBankCoinCount" ] = FApp.Hero.BucketedPiggyBankCoins;
			flurryParams[ "PiggyBankCurrentInterest" ] = FApp.Hero.BucketedPiggyBankInterest;
			flurryParams[ "HeroHealth" ] = FApp.Hero.BucketedHealth;
			
			FFlurry.LogEvent( "SkipBonus", flurryParams );
			FGoogleAnalytics.TrackEvent( "Elevator", "SkipBonus", "", -1 );

   
    	mState = States.Done;
    	Finish();
    	
    	FApp.SoundManager.PlaySoundSet( "ButtonPress" );
    }
    
    /// <summary>
    /// Runs a shuffle that brings in cards queued by AddNewCard, free of charge. The flag is
    /// cleared first.
    /// </summary>
    public void CheckForceShuffle()
    {
    	if ( ForceShuffle )
    	{
    		ForceShuffle = false;
    		Reshuffle( true );
    	}
    }
    
    /// <summary>
    /// Queues a card for the next forced shuffle, ignoring a name already queued.
    /// </summary>
    public void AddNewCard( string u )
    {
    	if ( !mNewCards.Contains( u ) )
    	{
    		mNewCards.Add( u );
    		ForceShuffle = true;
    	}
    }
    
    /// <summary>
    /// Enables each throb component if needed before starting its ping-pong, so a bounce works even
    /// when the component was left disabled.
    /// </summary>
    public void BouncePiggyBankBoth()
    {
		if ( mPiggyBankCoinThrob != null )
		{
			if ( mPiggyBankCoinThrob.enabled == false )
			{
				mPiggyBankCoinThrob.enabled = true;
			}

			mPiggyBankCoinThrob.ThrobPingPong();
		}
		
		if ( mPiggyBankThrob != null )
		{
			if ( mPiggyBankThrob.enabled == false )
			{
				mPiggyBankThrob.enabled = true;
			}

			mPiggyBankThrob.ThrobPingPong();
		}
    }
    
    public void BounceBankCoin()
    {
		if ( mBankCoinThrob != null )
		{
			if ( mBankCoinThrob.enabled == false )
			{
				mBankCoinThrob.enabled = true;
			}
			
			mBankCoinThrob.ThrobPingPong();
		}
    }
}

/*
 * Controls the player hero as a Unity MonoBehaviour. Each frame, Update advances timers and buffs,
 * then consumes the commands other code queued through the Queue methods: a stop or direction
 * change first, then at most one of move, jump or stun, then accumulated damage. It then moves the
 * CharacterController by the per-frame displacement it computed. Every tunable stat is a named
 * FBuffFloat entry built by InitVariables, so upgrades, quest rewards and timed bonuses all change
 * the hero by adding instances to those entries. Jumping, stomping, stunning and wall collisions
 * all write the same velocity fields, and the recorded animation state lets UpdateAnim chain jump,
 * land and pain clips back to idle or run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a CharacterController on the same object and an assigned AnimationObject. Init must have
/// run before any buff-backed property is read, because those properties dereference entries that
/// only InitVariables creates.
/// </summary>
public class FHero : MonoBehaviour
{
	/// <summary>
	/// Each Play*Anim helper records one of these values in mAnimState. UpdateAnim reads it to
	/// decide when a jump clip becomes the airborne loop, when a landing or pain clip hands back to
	/// idle or run, and when to rescale the run clip.
	/// </summary>
	public enum AnimStates
	{
		Idle,
		Run,
		Jump,
		JumpIdle,
		JumpLand,
		Death,
		Knockback,
		Pain
	};
	/// <summary>
	/// UpdateJump arms a stomp (Waiting) once the hero is falling, or once the tap is released
	/// during the secondary lift. It starts the stomp (Stomping) when a tap is in progress while
	/// armed. DoJump and StopJump put it back to None.
	/// </summary>
	public enum StompState
	{
		None,
		Waiting,
		Stomping,
		Done
	};
	
	protected CharacterController mCharacterController;
	
	/// <summary>
	/// Floor index returned by World.CalculateHeroFloor; it is also used to tag floor-bound buff
	/// instances and to pick floors for replacements and stomp reactions.
	/// </summary>
	protected int mFloorID;
	
	public bool CanFly;
	
	/// <summary>
	/// Base of the InitialJumpVelocity buff. A first jump sets vertical velocity to that value, and
	/// a double jump adds it to the current vertical velocity.
	/// </summary>
	public float DefaultInitialJumpVelocity = 1.0f;
	/// <summary>
	/// Extra upward acceleration applied while the tap is held during the secondary jump window,
	/// scaled down linearly as the secondary timer runs out.
	/// </summary>
	public float SecondaryJumpVelocity = 1.0f;
	/// <summary>
	/// Base of the MaximumJumpHeight buff, which is bounded by 0 and 10. Once the hero has risen
	/// this far above the jump start height, holding the tap stops adding lift.
	/// </summary>
	public float DefaultMaximumJumpHeight = 6.5f;
	public float HorizontalAcceleration = 1.0f;
	public float DefaultMaximumHorizontalVelocity = 10.0f;
	/// <summary>
	/// Seeds the MaximumHitpoints buff, whose upper bound is ten times this value. The
	/// StartingHitpoints and HitpointDecay bounds are also derived from it.
	/// </summary>
	public float DefaultMaximumHitpoints = 1.0f;
	public float DefaultStartingHitpoints = 1.0f;
	/// <summary>
	/// Hitpoints removed per second by UpdateHitpointDecay while the level clock is counting; that
	/// decay never takes hitpoints below 1.
	/// </summary>
	public float DefaultHitpointDecay = 1.0f;
	public float WallBounceMagnitude = 3.0f;
	/// <summary>
	/// Horizontal speed at which the run clip plays at normal rate. With a base of 3 and a velocity
	/// of 6, UpdateAnim sets the run clip speed to 2.
	/// </summary>
	public float RunAnimationBaseSpeed = 3.0f;

	/// <summary>
	/// Starting value of mSecondaryJumpTimer for each jump. Its buff is initialised with bounds 0
	/// and 1.
	/// </summary>
	public float DefaultSecondaryJumpTime = 1.0f;
	public bool CanStomp = true;
	/// <summary>
	/// Subtracted once from vertical velocity at the moment a stomp starts; the Super variant
	/// replaces it while MechaFrankOn is true.
	/// </summary>
	public float StompInitialVelocity;
	public float SuperStompInitialVelocity;
	/// <summary>
	/// Further downward velocity, per second, that UpdateJump removes for as long as the stomp
	/// lasts.
	/// </summary>
	public float StompAcceleration = 100.0f;
	/// <summary>
	/// Passed to the HUD health warning each time positive damage lands.
	/// </summary>
	public int DamageStrobeCount = 1;
	public float RechargeAmountMultiplier = 1.0f;

	public float FlyDefaultTime = 1.0f;
	public float FlyDefaultMaximumVelocity = 12.0f;
	public float FlyAcceleration = 6.0f;
	public bool FlyStopCamera = true;
	public Vector3 FlyCameraOffset;
	
	/// <summary>
	/// Spawn offset for loot from upgrades and quest rewards. The whole vector is negated when the
	/// hero faces left, so from position (10,0,0) facing left, loot spawns at (7,-1,0).
	/// </summary>
	public Vector3 LootUpgradeEffectOffset = new Vector3(3.0f, 1.0f, 0.0f);
	/// <summary>
	/// Base of the ProjectileBuffer buff, the cooldown that ShootAt starts after each granted shot.
	/// </summary>
	public float DefaultProjectileBuffer = 2.0f;
	
	public GameObject StompTrail;
	public ParticleSystem OnFireParticle;
	public ParticleSystem ResurrectParticle;
	public ParticleSystem MechaFrankAnnounceParticle;
	public ParticleSystem NukeParticle;
	public GameObject MagnetParticle;
	public GameObject MagnetBirthDeathParticle;
	public GameObject InvulnerableParticle;
	/// <summary>
	/// Effect objects that were told to stop wait here until their time runs out, and then
	/// UpdateDeactivateList deactivates them. AddToDeactivateList keeps at most one entry per
	/// target.
	/// </summary>
	protected List<FDeactivateListEntry> mDeactivateList = new List<FDeactivateListEntry>();

	/// <summary>
	/// Lets DoJump fire while already jumping, adding to vertical velocity instead of replacing it.
	/// A second jump still needs ground within reach, and it is refused while doubleJumping is set.
	/// </summary>
	public bool AllowDoubleJump;
	public string FootstepSoundSetName;
	public string SlimeFootstepSoundSetName;
	public string MechaFootstepSoundSetName;
	public string JumpStartSoundSetName;
	public string JumpFinishSoundSetName;
	public string MechaJumpFinishSoundSetName;
	public string StompLandSoundSetName;
	public string HurtSoundSetName;
	public string PlatformImpactSoundSetName;
	public string DeathSoundSetName;
	public string StompLandEffect;
	public string MechaStompLandEffect;
	/// <summary>
	/// Its capsule radius is raised to cMechaFrankStompRadius when MechaFrank turns on, or to
	/// cStompBoostRadius by BoostStompCollider.
	/// </summary>
	public GameObject StompCollider;
	public GameObject MobCollider;

	//  ANIMISSIMO!
	public GameObject AnimationObject;
	public string IdleAnim;
	public string RunAnim;
	public string JumpAnim;
	public string JumpIdleAnim;
	public string JumpLandAnim;
	/// <summary>
	/// When a stomp lands and FConfig.UseStompAnims is set, one of these clips is chosen through
	/// FApp.Random instead of JumpLandAnim.
	/// </summary>
	public List<string> StompLandAnims;
	public string KnockbackAnim;
	public string PainAnim;
	public string DeathAnim;
	/// <summary>
	/// Duration of the stun applied when the hero hits a wall while jumping or falling. That stun
	/// also ends once the hero has been grounded for more than 0.1 seconds.
	/// </summary>
	public float WallJumpStunTime = 1.0f;
	public float WallJumpStunKnockbackAnimSpeed = 1.5f;
	/// <summary>
	/// Multiplies the current horizontal velocity to form the horizontal part of the wall-jump stun
	/// velocity; WallJumpStunVerticalVelocity is the vertical part.
	/// </summary>
	public float WallJumpStunHorizontalVelocityFactor = 1.0f;
	public float WallJumpStunVerticalVelocity = -10.0f;

	// Settings
	public float LowHealthWarning = 0.1f;
	/// <summary>
	/// First nuke target. Init resets NukeStompTarget to it, and each earned charge raises the
	/// target by NukeStompTargetIncrement.
	/// </summary>
	public int DefaultNukeStompTarget = 10;
	public int NukeStompTargetIncrement;

	//
	// Variables
	//
	
	protected int mHDID;
	
	//  Runtime Position
	protected Vector3 movementAmount;
	/// <summary>
	/// Speed along horizontalDirection. CalculateHorizontalVelocity clamps it to plus or minus the
	/// MaximumVelocity buff, and during a stun a negative value moves the hero backwards because
	/// CalculateMovementAmount multiplies it by the direction. Its sign also drives facing through
	/// SyncFacingWithMovementDirection.
	/// </summary>
	protected float horizontalVelocity;
	protected Vector3 horizontalDirection;
	
	/// <summary>
	/// Vertical velocity in units per second. Jumps, stomps, stuns and gravity all write it, and
	/// CalculateMovementAmount turns it into this frame's y displacement.
	/// </summary>
	protected float mVerticalVelocity;
	protected float mDesiredHorizontalVelocity;
	
	/// <summary>
	/// Running sum of the absolute x displacement applied each frame, whichever way the hero moves.
	/// </summary>
	protected float horizontalDistanceTravelled;
	
	//  Hitpoints
	protected float mHitpoints;
	
	//  Stun
	protected float stunTimer;
	/// <summary>
	/// Full length of the current stun. CalculateHorizontalVelocity divides stunTimer by it to find
	/// how far through the stun the hero is.
	/// </summary>
	protected float mStunLength;
	protected bool stunCancelOnLand;
	protected bool stunResetVelocityOnCancel;
	/// <summary>
	/// Knockback velocity of the current stun. Its x drives the blended horizontal speed, and
	/// DoStun merges its y into the vertical velocity once, when the stun is applied.
	/// </summary>
	protected Vector3 stunVelocity;
	/// <summary>
	/// Collider that caused the current stun. OnControllerColliderHit ignores further wall contacts
	/// with this object, so repeated contact frames do not restart the stun.
	/// </summary>
	protected GameObject stunObject;
	
	//  Bonuses!
	protected FBuffFloat mVelocityBuff;
	/// <summary>
	/// Each buff field is created in InitVariables and registered under a string name; effect
	/// Variable names and GetBuff look entries up by that name.
	/// </summary>
	protected FBuffFloat mInvincibleBuff;
	protected FBuffFloat mBreaksWallsBuff;
	protected FBuffFloat mSlimedBuff;
	protected FBuffFloat mMechaLegsBuff;
	protected FBuffFloat mCollectionRadiusBuff;
	protected FBuffFloat mMaximumHitpointsBuff;
	protected FBuffFloat mMaximumJumpHeightBuff;
	protected FBuffFloat mInitialJumpVelocityBuff;
	protected FBuffFloat mSecondaryJumpTimeBuff;
	protected FBuffFloat mStartingHitpointsBuff;
	protected FBuffFloat mHitpointDecayBuff;
	protected FBuffFloat mFlyTime;
	protected FBuffFloat mFlyMaximumVelocity;
	protected FBuffFloat mCoinMultiplier;

	// Phat Loot
	protected FBuffFloat mPiggyBank;
	/// <summary>
	/// Interest defaults to 0.05 with an upper bound of 2; the increment defaults to 50 with an
	/// upper bound of 500.
	/// </summary>
	protected FBuffFloat mPiggyBankInterest;
	protected FBuffFloat mPiggyBankIncrement;

	// Spoils of Battle
	protected FBuffFloat mLootRatModifier;
	protected FBuffFloat mSpiderSpeedModifier;
	protected FBuffFloat mDamageBuff;
	protected FBuffFloat mGhostResist;
	protected FBuffFloat mMobTimeFactor;
	protected FBuffFloat mLuckTalisman;
	protected FBuffFloat mProjectileBuffer;
	protected FBuffFloat mHealthRefill;
	protected FBuffFloat mNumberBonusCards;
	protected FBuffFloat mCoinHealthReplacePercent;
	protected FBuffFloat mCrateReplacePercent;
	protected FBuffFloat mGhostEnvyCookieReplacePercent;
	protected FBuffFloat mGhostGluttonCookieReplacePercent;
	protected FBuffFloat mGhostRageCookieReplacePercent;
	protected FBuffFloat mFireCandyReplacePercent;
	protected FBuffFloat mSpiderCupcakeReplacePercent;
	protected FBuffFloat mSkeletonPretzelReplacePercent;
	protected FBuffFloat mMechaFrankBonusPercent;
	protected FBuffFloat mShuffle;
	protected FBuffFloat mNukeStompModifier;
	/// <summary>
	/// Stomp collider radius once MechaFrank is on. ProcessStompAffected also uses it as the
	/// overlap radius for every stomp landing.
	/// </summary>
	private const float cMechaFrankStompRadius = 3f;
	private const float cStompBoostRadius = 2f;
	/// <summary>
	/// Latches true the first time MechaFrankOn is seen, so the collider, damage, sound and
	/// announce work in UpdateBuffs runs once per Init.
	/// </summary>
	protected bool mMechaFrankBonusEnabled = false;
	/// <summary>
	/// The dictionary and list hold the same FBuffFloat objects. The dictionary serves lookups by
	/// name, and the list serves the per-frame Update and the HasBuff and RemoveBuff sweeps.
	/// </summary>
	protected Dictionary<string, FBuffFloat> mBuffDictionary;
	protected List<FBuffFloat> mBuffList;
	
	//  Big Mouth
	protected FBuffFloat mBetterSpiderLoot;
	protected FBuffFloat mBetterSkeletonLoot;
	protected FBuffFloat mBetterGhostLoot;
	
	//  Queued Commands
	protected bool queueJump;
	/// <summary>
	/// The queue fields are set by the public Queue methods, possibly from input or collision
	/// callbacks, and Update consumes them on the next frame so that all state changes happen in
	/// one place.
	/// </summary>
	protected Vector3 queueJumpDirection;
	protected bool queueMove;
	protected Vector3 queueMoveDirection;
	protected bool queueDamage;
	/// <summary>
	/// Damage queued in one frame accumulates here. Two hits of 0.2 become one 0.4 subtraction in
	/// DoDamage, and negative amounts heal.
	/// </summary>
	protected float queueDamageAmount;
	protected bool queueStun;
	protected float queueStunLength;
	protected bool queueStunCancelOnLand;
	protected bool queueStunResetVelocityOnCancel;
	protected Vector3 queueStunVelocity;
	protected bool queueStop;
	protected bool queueDirectionChange;
	protected GameObject queueExternalController;
	
	//  Internal Timers
	protected float mSecondaryJumpTimer;
	
	//  State variables
	protected bool jumping;
	/// <summary>
	/// Set by a second jump and cleared by StopJump, so a third jump in the same air time is
	/// refused.
	/// </summary>
	protected bool doubleJumping;
	protected bool stunned;
	protected bool moving;
	protected bool alive;
	
	/// <summary>
	/// While set, Update returns right after the projectile timer, so no gravity, input or movement
	/// is applied until the controller calls ReleaseExternalControl.
	/// </summary>
	protected GameObject mExternalController;
	
	public bool Initialized
	{
		get { return mInitialized; }
	}
	public int HDID
	{
		get { return mHDID; }
		set { mHDID = value; }
	}
	public int FloorID
	{
		get { return mFloorID; }
	}
	public bool Grounded
	{
		// Reflects the result of the most recent CharacterController.Move, so it lags the current
		// frame's movement.
		get { return (mCharacterController.isGrounded); }
	}
	public bool Jumping
	{
		get { return jumping; }
	}
	public bool Falling
	{
		// True only when airborne without an active jump and moving down, for example after
		// running off a ledge or after StopJump has cleared jumping in the air.
		get
		{
			if (!Grounded &&
				!Jumping &&
				mVerticalVelocity < 0.0f)
			{
				return true;
			}
			return false;
		}
	}
	public bool Flying
	{
		// The hero counts as flying only while the current action reports the Fly state.
		get { return mCurrentAction != null && mCurrentAction.State == FHeroAction.ActionState.Fly; }
	}
	public bool Moving
	{
		get { return moving; }
	}
	public bool Stunned
	{
		get { return stunned; }
	}
	public bool Alive 
	{
		get { return alive; }
	}
	
	//  State variables
	protected int mCoins;
	protected int mFloorCoins;
	protected int mTokens;
	protected int mPiggyBankCoins;
	
	public bool IsStomping {
		get { return mStompState == FHero.StompState.Stomping; }
	}
	public bool Idle {
		get { return !Jumping && !Moving && !Stunned; }
	}
	
	public float Hitpoints {
		get { return mHitpoints; }
	}
	
	public float MaximumHitpoints {
		get { return mMaximumHitpointsBuff.Value; }
	}
	
	public float StartingHitpoints {
		get { return mStartingHitpointsBuff.Value; }
	}
	
	public float HitpointDecay {
		get { return mHitpointDecayBuff.Value; }
	}
	
	public float Health {
		// Fraction of maximum, for example 3 of 4 gives 0.75; it is not clamped here.
		get { return mHitpoints / MaximumHitpoints; }
	}
	public bool LowHealth
	{
		// With a maximum of 10 and 0.5 hitpoints left, Health is 0.05, which is below the default
		// warning of 0.1.
		get { return (Health < LowHealthWarning); }
	}
	public string BucketedHealth
	{
		// FBucketer receives a percentage, so a Health of 0.42 is passed as 42.
		get { return FBucketer.Bucket("HealthPercent", 100.0f * Health); }
	}
	public float HorizontalDistanceTravelled {
		get { return horizontalDistanceTravelled; }
	}
	
	public Vector3 HorizontalDirection {
		get { return horizontalDirection; }
	}
	
	public float HorizontalVelocity {
		get { return horizontalVelocity; }
	}
	
	public bool ExternallyControlled {
		get { return mExternalController != null; }
	}
	
	public bool Invincible {
		get { return mInvincibleBuff.On; }
	}
	public bool BreaksWallsBuff {
		get { return mBreaksWallsBuff.On; }
	}
	public bool Slimed {
		get { return mSlimedBuff.On; }
	}
	
	public bool MechaLegs {
		get { return mMechaLegsBuff.On; }
	}
	
	public int Coins {
		get { return mCoins; }
	}
	public string BucketedCoins
	{
		get { return FBucketer.Bucket("PlayerGameCoins", Coins); }
	}
	public int FloorCoins {
		get { return mFloorCoins; }
	}
	public int Tokens {
		get { return mTokens; }
	}
	
	public float MaximumJumpHeight {
		get { return mMaximumJumpHeightBuff.Value; }
	}
	
	public float InitialJumpVelocity {
		get { return mInitialJumpVelocityBuff.Value; }
	}
	
	public float SecondaryJumpTime {
		get { return mSecondaryJumpTimeBuff.Value; }
	}
	
	public float FlyTime {
		get { return mFlyTime.Value; }
	}
	
	public float FlyMaximumVelocity {
		get { return mFlyMaximumVelocity.Value; }
	}
	
	protected FHeroAction mCurrentAction;
	public FHeroAction CurrentAction {
		get { return mCurrentAction; }
	}
	
	protected List<string> mBonuses;
	public List<string> Bonuses {
		get { return mBonuses; }
	}
	protected int mElevatorCount;
	
	public float CoinMultiplier {
		get { return mCoinMultiplier.Value; }
	}
	
	public int PiggyBankCoins {
		get { return mPiggyBankCoins;  }
		set { mPiggyBankCoins = value;  }
	}
	public string BucketedPiggyBankCoins
	{
		get { return FBucketer.Bucket("PiggyBankCoins", PiggyBankCoins); }
	}
	public bool PiggyBank {
		get { return mPiggyBank.On; }
	}
	public float PiggyBankInterest {
		get { return mPiggyBankInterest.Value; }
	}
	public string BucketedPiggyBankInterest
	{
		get { return FBucketer.Bucket("PiggyBankInterest", PiggyBankInterest); }
	}
	public float PiggyBankIncrement {
		get { return mPiggyBankIncrement.Value; }
	}
	protected int mPiggyBankCount;
	protected int mShuffleCount;
	
	public float LootRatModifier {
		get { return mLootRatModifier.Value; }
	}
	public float SpiderSpeedModifier {
		get { return mSpiderSpeedModifier.Value; }
	}
	public float Damage {
		get { return mDamageBuff.Value; }
	}
	public float GhostResist {
		get { return mGhostResist.Value; }
	}
	public bool LuckTalisman {
		get { return mLuckTalisman.On; }
	}
	public float ProjectileBuffer
	{
		get { return mProjectileBuffer.Value; }
	}
	public float MobTimeFactor
	{
		get
		{
			// Falls back to 1 when InitVariables has not yet created the entry, so callers may
			// read it before Init.
			if (mMobTimeFactor == null)
			{
				return 1.0f;
			}
			return mMobTimeFactor.Value;
		}
	}
	protected int mExtraLivesUsed = 0;
	protected int mFireArmor = 0;
	protected int mStompID = 0;
	
	public int ElevatorCount {
		get { return mElevatorCount; }
		set { mElevatorCount = value; }
	}
	
	public int PiggyBankCount {
		get { return mPiggyBankCount; }
		set { mPiggyBankCount = value; }
	}
	
	public int ShuffleCount {
		get { return mShuffleCount; }
		set { mShuffleCount = value; }
	}
	
	public int ExtraLivesUsed {
		get { return mExtraLivesUsed; }
		set { mExtraLivesUsed = value; }
	}
	
	public int FireArmor {
		get { return mFireArmor; }
		set 
		{ 
			// The HUD fire armor sprite is synced only when the value actually changes, and only
			// if the HUD and game screen exist.
			bool changed = (mFireArmor != value);
			mFireArmor = value;
			if (changed)
			{
				if (FApp.HUD != null &&
					FApp.HUD.GameScreen != null)
				{
					FApp.HUD.GameScreen.SyncFireArmorSprite();
				}
			}
		}
	}
	public int StompID
	{
		get { return mStompID; }
	}
	public float HealthRefill {
		get { return mHealthRefill.Value; }
	}
	
	public int NumberBonusCards {
		// The buff lies between 3 and 4 and is floored, so 3.7 gives 3 cards.
		get { return Mathf.FloorToInt(mNumberBonusCards.Value); }
	}
	
	public float CoinHealthReplacePercent {
		get { return mCoinHealthReplacePercent.Value; }
	}
	
	public float CrateReplacePercent {
		get { return mCrateReplacePercent.Value; }
	}
	
	public float GhostEnvyCookieReplacePercent {
		get { return mGhostEnvyCookieReplacePercent.Value; }
	}
	
	public float GhostGluttonCookieReplacePercent {
		get { return mGhostGluttonCookieReplacePercent.Value; }
	}
	
	public float GhostRageCookieReplacePercent {
		get { return mGhostRageCookieReplacePercent.Value; }
	}
	
	public float FireCandyReplacePercent {
		get { return mFireCandyReplacePercent.Value; }
	}
	
	public float SpiderCupcakeReplacePercent {
		get { return mSpiderCupcakeReplacePercent.Value; }
	}
	
	public float MechaFrankBonusPercent {
		get { return mMechaFrankBonusPercent.Value; }
	}
	public bool MechaFrankOn
	{
		// The 0.99 threshold lets an accumulated value that falls just short of 1 still count as
		// on.
		get { return mMechaFrankBonusPercent.Value > 0.99f; }
	}
	public float SkeletonPretzelReplacePercent {
		get { return mSkeletonPretzelReplacePercent.Value; }
	}
	public bool Shuffle {
		get { return mShuffle.On; }
	}
	
	public bool BetterSpiderLoot {
		get { return mBetterSpiderLoot.On; }
	}
	
	public bool BetterSkeletonLoot {
		get { return mBetterSkeletonLoot.On; }
	}
	
	public bool BetterGhostLoot {
		get { return mBetterGhostLoot.On; }
	}
	protected float mProjectileBufferTimer = 0.0f;
	public float ProjectileBufferTimer
	{
		get { return mProjectileBufferTimer; }
	}
	/// <summary>
	/// Mobs registered through AddStompContact. A HashSet ignores duplicate registrations, and
	/// ProcessStompContacts stomps every member when a stomp lands.
	/// </summary>
	protected HashSet<FMob> mStompContacts = new HashSet<FMob>();
	protected bool mInitialized = false;
	protected string mLastDamagingName;
	public string LastDamagingName {
		get { return mLastDamagingName; }
		set { mLastDamagingName = value; }
	}
	protected string mLastDamagingArticle;
	public string LastDamagingArticle {
		get { return mLastDamagingArticle; }
		set { mLastDamagingArticle = value; }
	}
	protected bool mTookDamageOnFloor = false;
	public bool TookDamageOnFloor {
		get { return mTookDamageOnFloor; }
		set { mTookDamageOnFloor = value; }
	}
	protected bool mPlayedEndMagnetEffect = false;
	protected FSoundSet mFootstepSoundSet;
	protected FSoundSet mSlimeFootstepSoundSet;
	protected FSoundSet mMechaFootstepSoundSet;
	protected StompState mStompState = StompState.None;
	/// <summary>
	/// Jump bookkeeping reset by DoJump. mJumpHeight tracks the highest y reached and
	/// mJumpStartHeight the y at takeoff, and their difference is checked against
	/// MaximumJumpHeight.
	/// </summary>
	protected float mJumpHeight;
	protected float mLastJumpHeight;
	protected float mJumpTime;
	protected float mTotalJumpTime;
	protected float mJumpStartHeight;
	
	/// <summary>
	/// The Nuke Stomp target, starts at DefaultNukeStompTarget and increases by NukeStompTargetIncrement each time a Nuke charge is earned.
	/// </summary>
	public int NukeStompTarget { get; set; }
	
	/// <summary>
	/// The current number of nuke stomps.
	/// </summary>
	protected float mNumberNukeStomps;
	/// <summary>
	/// Stored as a float because AddNukeStomp scales each increment by the NukeStompModifier buff,
	/// which may be fractional.
	/// </summary>
	public float NumberNukeStomps
	{
		get { return mNumberNukeStomps; }
	}
	protected FHero.AnimStates mAnimState;
	protected string mLastPlayedAnim;
	
	/// <summary>
	/// AddNukeStomp stops accumulating while any charge is held, and DoNuke consumes one charge
	/// only when something on the floor can be nuked.
	/// </summary>
	public int NukeCharges { get; set; }
	public bool Retaliate { get; set; }

	/// <summary>
	/// Init(true) runs here only if nothing called Init earlier, so a caller that ran Init(false)
	/// first does not get a second initialisation.
	/// </summary>
	void Start()
	{
		if (!mInitialized)
		{
			Init (true);
		}
	}

	/// <summary>
	/// Rebuilds every buff, applies the chosen quest's rewards, bakes the hitpoint entries, places
	/// the hero on a floor when initFloor is true, and then resets effects and nuke counters. The
	/// order matters: rewards need the buff entries to exist, and mHitpoints must be read from the
	/// starting hitpoints entry only after it has been updated.
	/// </summary>
	public void Init(bool initFloor)
	{
		//  Cache off getting the character controller as that is a little slow.
		mCharacterController = GetComponent<CharacterController>();
		// Cached once for SetTintColor; renderers added to children later are not included.
		mSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		
		InitVariables();

		//  Pick a quest
		FApp.QuestManager.PickCurrentQuest();
		// ApplyRewards runs after InitVariables because reward effects are added to the buff
		// entries that InitVariables has just rebuilt.
		FApp.QuestManager.ApplyRewards();

		// Can't change the base for max hitpoints or starting hitpoints after that.
		// Must call update before changing starting hitpoints.
		mMaximumHitpointsBuff.Update(0.0f);
		mStartingHitpointsBuff.Update(0.0f);
		
		// This replaces the placeholder of 1.0 set in InitVariables with the baked starting
		// hitpoints.
		mHitpoints = mStartingHitpointsBuff.Value;
		
		// Required for buff effect initialization, should be after quests are read in but before power bonuses are set.
		if (initFloor)
		{
			//  Make sure the character is on the correct floor.
			UpdateFloor(0.0f, true);
			// UpdateFloor with changeDirectionAndFacing set aligns the direction and facing with
			// the floor before the world activates its first floors.
			FApp.World.ActivateInitialFloors();
		}
		
		mCurrentAction = null;
		
		mBonuses = new List<string>();
		mFootstepSoundSet = FApp.SoundManager.GetSoundSet(FootstepSoundSetName);
		mSlimeFootstepSoundSet = FApp.SoundManager.GetSoundSet(SlimeFootstepSoundSetName);
		mMechaFootstepSoundSet = FApp.SoundManager.GetSoundSet(MechaFootstepSoundSetName);

		// EnableEffectObject with false only stops and schedules objects that are currently
		// active, so effects that are already hidden stay untouched.
		if (OnFireParticle != null)
		{
			EnableEffectObject(OnFireParticle.gameObject, false);
		}
		if (ResurrectParticle != null)
		{
			EnableEffectObject(ResurrectParticle.gameObject, false);
		}
		if (NukeParticle != null)
		{
			EnableEffectObject(NukeParticle.gameObject, false);
		}
		if (MechaFrankAnnounceParticle != null)
		{
			EnableEffectObject(MechaFrankAnnounceParticle.gameObject, false);
		}
		EnableMagnetEffects(false);
		EnableInvulnerableEffects(false);
		if (MagnetBirthDeathParticle != null)
		{
			EnableEffectObject(MagnetBirthDeathParticle.gameObject, false);
		}
		// The nuke progress restarts from the default target on every Init.
		NukeStompTarget = DefaultNukeStompTarget;
		mNumberNukeStomps = 0;
		NukeCharges = 0;
		
		mInitialized = true;
	}
	
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each name can be registered only once per
	/// InitVariables call. InitVariables recreates both collections first, so calling Init again
	/// does not collide with the earlier entries.
	/// </summary>
	protected void AddToBuffList(string name, FBuffFloat buff)
	{
		mBuffDictionary.Add(name, buff);
		mBuffList.Add(buff);
	}
	/// <summary>
	/// Creates every buff entry with its default and bounds, then resets all runtime position,
	/// stun, queue, state and counter fields. Init depends on this running before quests and
	/// rewards touch the buffs.
	/// </summary>
	private void InitVariables()
	{
		mBuffDictionary = new Dictionary<string, FBuffFloat>();
		mBuffList = new List<FBuffFloat>();

		mVelocityBuff = new FBuffFloat();
		// The upper bound of 11.9 is fixed and does not follow DefaultMaximumHorizontalVelocity.
		mVelocityBuff.Init(gameObject, DefaultMaximumHorizontalVelocity, 0.0f, 11.9f);
		AddToBuffList("MaximumVelocity",mVelocityBuff);

		mInvincibleBuff = new FBuffFloat();
		mInvincibleBuff.Init(gameObject, 0.0f, 0.0f, 1.0f);
		AddToBuffList("Invincible", mInvincibleBuff);
		
		mBreaksWallsBuff = new FBuffFloat();
		mBreaksWallsBuff.Init(gameObject, 0.0f, 0.0f, 1.0f);
		AddToBuffList("BreaksWalls", mBreaksWallsBuff);
		
		mSlimedBuff = new FBuffFloat();
		mSlimedBuff.Init(gameObject, 0.0f, 0.0f, 1.0f);
		AddToBuffList("Slimed", mSlimedBuff);

		mMechaLegsBuff = new FBuffFloat();
		mMechaLegsBuff.Init(gameObject, 0.0f, 0.0f, 1.0f);
		AddToBuffList("MechaLegs", mMechaLegsBuff);

		mCollectionRadiusBuff = new FBuffFloat();
		// The collection radius starts at 1 unless a child named Collector carries a
		// CapsuleCollider. Its bounds run from that radius up to six times it, so a radius of 0.5
		// can grow to 3.
		float collectionRadius = 1.0f;
		Transform tr = this.transform.Find("Collector");
		if (tr != null)
		{
			CapsuleCollider cc = tr.gameObject.GetComponent<Collider>() as CapsuleCollider;
			if (cc != null)
			{
				collectionRadius = cc.radius;
			}
		}
		mCollectionRadiusBuff.Init(gameObject, collectionRadius, collectionRadius, collectionRadius * 6.0f);
		AddToBuffList("CollectionRadius", mCollectionRadiusBuff);
		
		mMaximumHitpointsBuff = new FBuffFloat();
		mMaximumHitpointsBuff.Init(gameObject, DefaultMaximumHitpoints, 0.0f, DefaultMaximumHitpoints * 10.0f);
		AddToBuffList("MaximumHitpoints", mMaximumHitpointsBuff);
		
		mMaximumJumpHeightBuff = new FBuffFloat();
		mMaximumJumpHeightBuff.Init(gameObject, DefaultMaximumJumpHeight, 0.0f, 10.0f);
		AddToBuffList("MaximumJumpHeight", mMaximumJumpHeightBuff);
		
		mInitialJumpVelocityBuff = new FBuffFloat();
		mInitialJumpVelocityBuff.Init(gameObject, DefaultInitialJumpVelocity, 0.0f, 10000.0f);
		AddToBuffList("InitialJumpVelocity", mInitialJumpVelocityBuff);
		
		mSecondaryJumpTimeBuff = new FBuffFloat();
		mSecondaryJumpTimeBuff.Init(gameObject, DefaultSecondaryJumpTime, 0.0f, 1.0f);
		AddToBuffList("SecondaryJumpTime", mSecondaryJumpTimeBuff);
		
		mStartingHitpointsBuff = new FBuffFloat();
		mStartingHitpointsBuff.Init(gameObject, DefaultStartingHitpoints, 0.0f, DefaultMaximumHitpoints * 10.0f);
		AddToBuffList("StartingHitpoints", mStartingHitpointsBuff);
		
		mHitpointDecayBuff = new FBuffFloat();
		// The decay bounds are symmetric around zero, so buffs can push the decay negative, which
		// makes UpdateHitpointDecay add hitpoints.
		mHitpointDecayBuff.Init(gameObject, DefaultHitpointDecay, -DefaultMaximumHitpoints * 10.0f, DefaultMaximumHitpoints * 10.0f);
		AddToBuffList("HitpointDecay", mHitpointDecayBuff);
		
		mFlyMaximumVelocity = new FBuffFloat();
		mFlyMaximumVelocity.Init(gameObject, FlyDefaultMaximumVelocity, 0.0f, FlyDefaultMaximumVelocity * 2.0f);
		AddToBuffList("FlyMaximumVelocity", mFlyMaximumVelocity);
		
		mFlyTime = new FBuffFloat();
		// The lower bound equals the default, so buffs can lengthen flight up to four times but
		// never shorten it.
		mFlyTime.Init(gameObject, FlyDefaultTime, FlyDefaultTime, FlyDefaultTime * 4.0f);
		AddToBuffList("FlyTime", mFlyTime);
		
		mCoinMultiplier = new FBuffFloat();
		mCoinMultiplier.Init(gameObject, 1.0f, 1.0f, 4.0f);
		AddToBuffList("CoinMultiplier", mCoinMultiplier);
		
		
		mPiggyBank = new FBuffFloat();
		mPiggyBank.Init(gameObject, 0, 0, 1);
		AddToBuffList("PiggyBank", mPiggyBank);
		
		mPiggyBankInterest = new FBuffFloat();
		mPiggyBankInterest.Init(gameObject, 0.05f, 0, 2); // Start at 5% interest, max at 200%
		AddToBuffList("PiggyBankInterest", mPiggyBankInterest);
		
		mPiggyBankIncrement = new FBuffFloat();
		mPiggyBankIncrement.Init(gameObject, 50, 0, 500); // Start at 50, max out at 500 in bonus increments
		AddToBuffList("PiggyBankIncrement", mPiggyBankIncrement);
		
		mLootRatModifier = new FBuffFloat();
		mLootRatModifier.Init(gameObject, 1, 0, 2);
		AddToBuffList("LootRatModifier", mLootRatModifier);
		
		mSpiderSpeedModifier = new FBuffFloat();
		mSpiderSpeedModifier.Init(gameObject, 1, 0, 2);
		AddToBuffList("SpiderSpeedModifier", mSpiderSpeedModifier);
		
		mDamageBuff = new FBuffFloat();
		mDamageBuff.Init(gameObject, 1, 1, 100);
		AddToBuffList("Damage", mDamageBuff);
		
		mGhostResist = new FBuffFloat();
		mGhostResist.Init(gameObject, 0, 0, 1);
		AddToBuffList("GhostResist", mGhostResist);
		
		mMobTimeFactor = new FBuffFloat();
		mMobTimeFactor.Init(gameObject, 1, 0, 1);
		AddToBuffList("MobTimeFactor", mMobTimeFactor);
		
		mLuckTalisman = new FBuffFloat();
		mLuckTalisman.Init(gameObject, 0, 0, 1);
		AddToBuffList("LuckTalisman", mLuckTalisman);
		
		mProjectileBuffer = new FBuffFloat();
		mProjectileBuffer.Init(gameObject, DefaultProjectileBuffer, 0, 4);
		AddToBuffList("ProjectileBuffer", mProjectileBuffer);
		
		mHealthRefill = new FBuffFloat();
		mHealthRefill.Init(gameObject, 0, 0, 1);
		AddToBuffList("HealthRefill", mHealthRefill);
		
		mNumberBonusCards = new FBuffFloat();
		// The card count is bounded between 3 and 4; NumberBonusCards floors it.
		mNumberBonusCards.Init(gameObject, 3, 3, 4);
		AddToBuffList("NumberBonusCards", mNumberBonusCards);
		
		mCoinHealthReplacePercent = new FBuffFloat();
		mCoinHealthReplacePercent.Init(gameObject, 0.0f, 0.0f, 1.0f);
		AddToBuffList("CoinHealthReplacePercent", mCoinHealthReplacePercent);
		
		mCrateReplacePercent = new FBuffFloat();
		mCrateReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("CrateReplacePercent", mCrateReplacePercent);
		
		mGhostEnvyCookieReplacePercent = new FBuffFloat();
		mGhostEnvyCookieReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("GhostEnvyCookieReplacePercent", mGhostEnvyCookieReplacePercent);
		
		mGhostGluttonCookieReplacePercent = new FBuffFloat();
		mGhostGluttonCookieReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("GhostGluttonCookieReplacePercent", mGhostGluttonCookieReplacePercent);
		
		mGhostRageCookieReplacePercent = new FBuffFloat();
		mGhostRageCookieReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("GhostRageCookieReplacePercent", mGhostRageCookieReplacePercent);
		
		mFireCandyReplacePercent = new FBuffFloat();
		mFireCandyReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("FireCandyReplacePercent", mFireCandyReplacePercent);
		
		mSpiderCupcakeReplacePercent = new FBuffFloat();
		mSpiderCupcakeReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("SpiderCupcakeReplacePercent", mSpiderCupcakeReplacePercent);
		
		mMechaFrankBonusPercent = new FBuffFloat();
		mMechaFrankBonusPercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("MechaFrankBonusPercent", mMechaFrankBonusPercent);
		
		mSkeletonPretzelReplacePercent = new FBuffFloat();
		mSkeletonPretzelReplacePercent.Init(gameObject, 0, 0, 1);
		AddToBuffList("SkeletonPretzelReplacePercent", mSkeletonPretzelReplacePercent);
		
		mShuffle = new FBuffFloat();
		mShuffle.Init(gameObject, 0, 0, 1);
		AddToBuffList("Shuffle", mShuffle);
		
		mBetterSpiderLoot = new FBuffFloat();
		mBetterSpiderLoot.Init(gameObject, 0, 0, 1);
		AddToBuffList("BetterSpiderLoot", mBetterSpiderLoot);
		
		mBetterSkeletonLoot = new FBuffFloat();
		mBetterSkeletonLoot.Init(gameObject, 0, 0, 1);
		AddToBuffList("BetterSkeletonLoot", mBetterSkeletonLoot);
		
		mBetterGhostLoot = new FBuffFloat();
		mBetterGhostLoot.Init(gameObject, 0, 0, 1);
		AddToBuffList("BetterGhostLoot", mBetterGhostLoot);
		
		mNukeStompModifier = new FBuffFloat();
		// The default of 1 leaves nuke stomp increments unscaled; the bounds allow scaling from 0
		// up to 1.5.
		mNukeStompModifier.Init(gameObject, 1.0f, 0f, 1.5f);
		AddToBuffList("NukeStompModifier", mNukeStompModifier);
		
		mFloorID = 0;
		
		movementAmount = Vector3.zero;
		horizontalVelocity = 0.0f;		//  Runtime Position
		horizontalDirection = Vector3.right;
		mVerticalVelocity = 0.0f;			//  Vertical velocity of the hero, used during jumps.
		horizontalDistanceTravelled = 0.0f;
		
		// Placeholder until Init reads the starting hitpoints buff.
		mHitpoints = 1.0f;
		
		//  Stun
		stunTimer = 0.0f;
		// The stun fields are cleared here. ClearStun and UpdateStun clear the same set when a
		// stun ends.
		mStunLength = 0.0f;
		stunCancelOnLand = false;
		stunResetVelocityOnCancel = false;
		stunVelocity = Vector3.zero;
		stunObject = null;
	
		//  Queued Commands
		queueJump = false;
		queueJumpDirection = Vector3.zero;
		queueMove = false;
		queueMoveDirection = Vector3.zero;
		queueDamage = false;
		queueDamageAmount = 0.0f;
		queueStun = false;
		queueStunLength = 0.0f;
		queueStunCancelOnLand = false;
		queueStunResetVelocityOnCancel = false;
		queueStunVelocity = Vector3.zero;
		queueStop = false;
		queueDirectionChange = false;
		queueExternalController = null;
		moving = false;	

		jumping = false;
		doubleJumping = false;
		mSecondaryJumpTimer = 0.0f;
		
		stunned = false;
		
		alive = true;
		
		mStompState = StompState.None;
		
		mExternalController = null;
		
		mCoins = 0;
		mFloorCoins = 0;

		mTokens = 0;
		mPiggyBankCoins = 0;

		mElevatorCount = 0;
		mPiggyBankCount = 0;
		mShuffleCount = 0;
		
		// Resetting this keeps a previous run's grounded time from ending a new stun early.
		mGroundedForSecondsSinceStun = 0.0f;
		mExtraLivesUsed = 0;
		mFireArmor = 0;
		mStompID = 0;
		mTookDamageOnFloor = false;
		mPlayedEndMagnetEffect = false;
	}

	//
	//  ANIMSSIMO!
	//
	protected SkinnedMeshRenderer[] mSkinnedMeshRenderers;
	/// <summary>
	/// Empty or null clip names are ignored, so unassigned animation fields are harmless. The name
	/// is remembered so UpdateAnim can test whether the landing clip actually played, including a
	/// randomly chosen stomp clip, has ended.
	/// </summary>
	public void PlayAnim(string animName, float speed = 1.0f)
	{
		if (string.IsNullOrEmpty(animName))
		{
			return;
		}
		AnimationObject.PlayAnim(animName, speed);
		mLastPlayedAnim = animName;
	}
	
	/// <summary>
	/// A stunned hero shows idle even while moving, because knockback motion should not play the
	/// run cycle.
	/// </summary>
	protected void PlayDefaultAnim()
	{
		if (!moving || stunned)
		{
			PlayIdleAnim();
		}
		else
		{
			PlayRunAnim();
		}
	}
	protected void PlayIdleAnim(float speed = 1.0f)
	{
		PlayAnim(IdleAnim, speed);
		mAnimState = FHero.AnimStates.Idle;
	}
	protected void PlayRunAnim(float speed = 1.0f)
	{
		PlayAnim(RunAnim, speed);
		mAnimState = FHero.AnimStates.Run;
	}
	protected void PlayDeathAnim(float speed = 1.0f)
	{
		PlayAnim(DeathAnim, speed);
		mAnimState = FHero.AnimStates.Death;

		// The death sound plays from this helper, so every death path through DoDeath gets it.
		FApp.SoundManager.PlaySoundSetAtPoint(DeathSoundSetName, transform.position, 1.0f, 1.0f, false);
	}
	protected void PlayJumpAnim(float speed = 1.0f)
	{
		PlayAnim(JumpAnim, speed);
		mAnimState = FHero.AnimStates.Jump;
	}	
	protected void PlayJumpIdleAnim(float speed = 1.0f)
	{
		PlayAnim(JumpIdleAnim, speed);
		mAnimState = FHero.AnimStates.JumpIdle;
	}
	/// <summary>
	/// The state is recorded as JumpLand whichever clip plays, and UpdateAnim waits on
	/// mLastPlayedAnim, so a stomp clip of any length hands back to the default animation when it
	/// finishes.
	/// </summary>
	protected void PlayJumpLandAnim(float speed = 1.0f)
	{
		if (IsStomping &&
			StompLandAnims.Count > 0 &&
			FConfig.UseStompAnims)
		{
			int stompAnimIndex = FApp.Random.RangeInt(0, StompLandAnims.Count - 1);
			PlayAnim(StompLandAnims[stompAnimIndex], speed);
		}
		else
		{
			PlayAnim(JumpLandAnim, speed);
		}
		mAnimState = FHero.AnimStates.JumpLand;
	}
	protected void PlayPainAnim(float speed = 1.0f)
	{
		PlayAnim(PainAnim, speed);
		mAnimState = FHero.AnimStates.Pain;
	}
	protected void PlayKnockbackAnim(float speed = 1.0f)
	{
		PlayAnim(KnockbackAnim, speed);
		mAnimState = FHero.AnimStates.Knockback;
	}
	
	private void SetRunAnimationSpeed(float speed)
	{
		// Indexing the Animation component by RunAnim yields that clip's state, or null when no
		// such clip exists, which the null check tolerates.
		AnimationState state = AnimationObject.GetComponent<Animation>()[RunAnim];
		if (state != null)
		{
			state.speed = speed;
		}
	}
	
	private bool IsPlayingAnimation(string anim)
	{
		Animation anyAnim = AnimationObject.GetComponent<Animation>();
		return anyAnim.IsPlaying(anim);
	}

	/// <summary>
	/// Non-stackable buffs are either refreshed, by removing the old instances before adding new
	/// ones, or rejected when already present. Each effect becomes an instance, tied to the current
	/// floor when Floor is set and timed when Length is positive. The result is false if any effect
	/// was refused, yet the effects that were accepted stay applied.
	/// </summary>
	public bool AddBuff(FBuff buff)
	{
		if (buff == null)
		{
			return false;
		}
		if (!buff.Stackable)
		{
			if (buff.Refreshable)
			{
				RemoveBuff(buff);
			}
			else if (HasBuff(buff))
			{
				return false;
			}
		}
		bool wasSuccessful = true;
		foreach (FBuffEffect e in buff.Effects)
		{
			FBuffInstance bi;
			if (e.Floor)
			{
				bi = new FBuffInstanceFloor();
				((bi as FBuffInstanceFloor)).Init(buff.Name, e.Amount, e.Operation, mFloorID);
			}
			else
			{
				bi = new FBuffInstance();
				bi.Init(buff.Name, e.Amount, e.Operation);
			}
			if (e.Length > 0)
			{
				bi.SetTimer(e.Length);
			}
			if (!AddBuffInstance(e.Variable, bi))
			{
				//  We don't care about this, this just means that we cannot apply that bonus for 
				//	any reason (ex. Invincibility is already on).
				wasSuccessful = false;
			}
		}
		return wasSuccessful;
	}
	/// <summary>
	/// Asks every registered entry, so a buff counts as present if any one of its effects is still
	/// on any variable.
	/// </summary>
	public bool HasBuff(FBuff buff)
	{
		for (int i = 0; i < mBuffList.Count; i++)
		{
			if (mBuffList[i].HasBuff(buff))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns null for an unknown name, since TryGetValue leaves its out value at the default.
	/// </summary>
	public FBuffFloat GetBuff(string name)
	{
		FBuffFloat bonus = null;
		mBuffDictionary.TryGetValue(name, out bonus);
		return bonus;
	}
	
	/// <summary>
	/// Logs an error and returns false for an unknown variable name, and also returns false when
	/// the entry refuses the instance. With forceUpdate the entry is updated at once with zero
	/// elapsed time, as Init does for the hitpoint entries, instead of waiting for the next
	/// UpdateBuffs.
	/// </summary>
	public bool AddBuffInstance(string variable, FBuffInstance buff, bool forceUpdate = false)
	{
		FBuffFloat bonus = null;
		if (!mBuffDictionary.TryGetValue(variable, out bonus))
		{
			Debug.LogError("Hero::AddBuff:  Invalid variable=" + variable);
			return false;
		}
		
		if (!bonus.AddBuff(buff))
		{
			return false;
		}

		if (forceUpdate)
		{
			//  This is primarilty intended for "BaseAdd" types of Buffs.
			bonus.Update(0.0f);
		}
		return true;
	}
	
	/// <summary>
	/// Raises the entry's base value directly rather than adding an instance, so RemoveBuff cannot
	/// take it back and the change lasts until InitVariables rebuilds the entry.
	/// </summary>
	public bool AddBuffBaseAdd(string variable, float baseAdd)
	{
		FBuffFloat bonus = null;
		if (!mBuffDictionary.TryGetValue(variable, out bonus))
		{
			Debug.LogError("Hero::AddBuff:  Invalid variable=" + variable);
			return false;
		}
		
		bonus.BaseValue = bonus.BaseValue + baseAdd;
		return true;
	}
	
	/// <summary>
	/// Every entry is asked to drop instances of the buff, because one buff can spread effects
	/// across several variables.
	/// </summary>
	public void RemoveBuff(FBuff b)
	{
		for (int i = 0; i < mBuffList.Count; i++)
		{
			mBuffList[i].RemoveBuff(b);
		}
	}
	
	public void LogBuffs()
	{
		foreach(KeyValuePair<string,FBuffFloat> pair in mBuffDictionary)
		{
			Debug.Log("Buff:  " + pair.Key + 
				", Base=" + pair.Value.BaseValue +
				", Value=" + pair.Value.Value + ".");
		}
	}

	/// <summary>
	/// Uses the hero's position, facing and floor, mirroring the spawn offset to the left when
	/// horizontalDirection.x is negative.
	/// </summary>
	public bool ApplyUpgrade(FUpgrade u)
	{
		Vector3 spawnPoint = LootUpgradeEffectOffset;
		if (horizontalDirection.x < 0)
		{
			spawnPoint = -spawnPoint;
		}
		spawnPoint = spawnPoint + transform.position;
		return ApplyUpgrade(u, spawnPoint, horizontalDirection, mFloorID);
	}
	
	/// <summary>
	/// Returns false without a current hero definition or when the upgrade is not valid for that
	/// hero's ID; otherwise it returns the result of ApplyBuffEffects.
	/// </summary>
	public bool ApplyUpgrade(FUpgrade u, Vector3 spawnPoint, Vector3 spawnDirection, int floorIDToUse)
	{
		FHeroDefinition heroDefinition = FApp.CurrentPlayerData.HeroDefinition;
		if (heroDefinition == null)
		{
			return false;
		}
		if (!u.ValidForHero(heroDefinition.ID))
		{
			return false;
		}
		return ApplyBuffEffects(u.Name, u.Effects, spawnPoint, spawnDirection, floorIDToUse);
	}

	/// <summary>
	/// Mirrors the upgrade path, but has no hero validity check, and it names buff instances after
	/// the reward.
	/// </summary>
	public bool ApplyQuestReward(FQuestReward reward)
	{
		Vector3 spawnPoint = LootUpgradeEffectOffset;
		if (horizontalDirection.x < 0)
		{
			spawnPoint = -spawnPoint;
		}
		spawnPoint = spawnPoint + transform.position;
		return ApplyBuffEffects(reward.Name, reward.Effects, spawnPoint, horizontalDirection, mFloorID);
	}

	/// <summary>
	/// Dispatches each effect by its type, and always returns true even when a lookup finds nothing
	/// to do. Floor-bound variable and replacement effects use floorIDToUse rather than the hero's
	/// current floor.
	/// </summary>
	protected bool ApplyBuffEffects(string applyName, 
		List<FBuffEffect> effects, 
		Vector3 spawnPoint, 
		Vector3 spawnDirection, 
		int floorIDToUse)
	{
		foreach (FBuffEffect e in effects)
		{
			if (e.Type == FBuffEffect.EffectType.Loot)
			{
				FLootTable table = FApp.LootTableManager.GetLootTable(e.LootTable);
				if (table != null)
				{
					// A loot table that cannot be found is skipped without error.
					FUtil.SpawnAutoMagnetLoot(spawnPoint, gameObject, table, spawnDirection);
				}
			}
			else if (e.Type == FBuffEffect.EffectType.PiggyBank)
			{
				// The amount is floored, so an effect of 2.9 adds 2 coins to the bank.
				mPiggyBankCoins += Mathf.FloorToInt(e.Amount);
			}
			else if (e.Type == FBuffEffect.EffectType.OpenPiggyBank)
			{
				// Opening the bank pays out every banked coin without the coin multiplier, counts
				// the opening, and plays the success sound.
				EmptyPiggyBank();
				mPiggyBankCount++;
				FApp.SoundManager.PlaySoundSet("PiggyBankSuccess");
			}
			else if (e.Type == FBuffEffect.EffectType.ReplaceObject)
			{
				// ReplaceObject acts only when the effect is floor-bound and that floor exists.
				if (e.Floor)
				{
					FFloor floor = FApp.World.GetFloor(floorIDToUse);
					if (floor != null)
					{
						floor.ReplaceObject(e.OldObject, e.NewObject, e.ReplaceYOffset);
					}
				}
			}
			else if (e.Type == FBuffEffect.EffectType.Hitpoints)
			{
				// The result is clamped between 0 and MaximumHitpoints. Reaching 0 here does not
				// call DoDeath; death comes from DoDamage or from dropping below the death floor.
				mHitpoints += e.Amount;
				if (mHitpoints < 0)
				{
					mHitpoints = 0;
				}
				else if (mHitpoints > MaximumHitpoints)
				{
					mHitpoints = MaximumHitpoints;
				}
			}
			else if (e.Type == FBuffEffect.EffectType.FireArmor)
			{
				FireArmor += Mathf.FloorToInt(e.Amount);
			}
			else if (e.Type == FBuffEffect.EffectType.Variable)
			{
				// A cBaseAdd effect changes the entry's base value permanently; every other
				// operation becomes a buff instance, which can be timed and removed.
				if (e.Operation == FBuffEffect.Op.cBaseAdd)
				{
					AddBuffBaseAdd(e.Variable, e.Amount);
				}
				else
				{
					FBuffInstance bi;
					if (e.Floor)
					{
						bi = new FBuffInstanceFloor();
						((bi as FBuffInstanceFloor)).Init(applyName, e.Amount, e.Operation, floorIDToUse);
					}
					else
					{
						bi = new FBuffInstance();
						bi.Init(applyName, e.Amount, e.Operation);
					}
					if (e.Length > 0)
					{
						bi.SetTimer(e.Length);
					}
				
					// When existing objects are to be replaced, the entry is recalculated
					// immediately so that World.ReplaceExistingObjects below sees the new value.
					bool forceUpdate = false;
					if (e.ReplaceExistingObjects)
					{
						forceUpdate = true;
					}
				
					AddBuffInstance(e.Variable, bi, forceUpdate);
				}
				// The replacement pass runs for base-add effects as well as for instance effects.
				if (e.ReplaceExistingObjects)
				{
					FApp.World.ReplaceExistingObjects();
				}
			}
			else if (e.Type == FBuffEffect.EffectType.ReplaceHeroPart)
			{
				FHeroDefinition hd = FApp.CurrentPlayerData.HeroDefinition;
				hd.SetHeroPart(this, e.OldObject, e.NewObject);
			}
			else if (e.Type == FBuffEffect.EffectType.ReplaceLoot)
			{
				// -1 is passed when the effect is not floor-bound; otherwise the replacement is
				// registered for floorIDToUse.
				int floor = -1;
				if (e.Floor)
				{
					floor = floorIDToUse;
				}
				FApp.LootTableManager.AddLootReplacement(FUtil.SearchForPrefab(e.OldObject), 
					FUtil.SearchForPrefab(e.NewObject), 
					e.Amount,
					floor);
			}
		}
		return true;
	}
	
	public void TrackBonus(string bonus)
	{
		mBonuses.Add(bonus);
	}
	
	/// <summary>
	/// With the multiplier the amount is floored, so 7 coins at 1.5 give 10. The same amount goes
	/// to the run total, the saved player total, the floor total when floorCoins is true, and a
	/// stat event.
	/// </summary>
	public void AddCoins(int coins, bool useMultiplier, bool floorCoins)
	{
		int toAdd = coins;
		if (useMultiplier)
		{
			float newCoins = coins * CoinMultiplier;
			toAdd = Mathf.FloorToInt(newCoins);
		}
		
		mCoins += toAdd;
		FApp.CurrentPlayerData.Coins += toAdd;
		if (floorCoins)
		{
			mFloorCoins += toAdd;
		}
		FApp.StatManager.Event(null, FStat.StatAction.AddCoin, toAdd);
	}
	
	/// <summary>
	/// Tokens are added to both the run and the saved player totals without any multiplier.
	/// </summary>
	public void AddTokens(int tokens)
	{
		mTokens += tokens;
		FApp.CurrentPlayerData.Tokens += tokens;
		FApp.StatManager.Event(null, FStat.StatAction.AddToken, (float)tokens);
	}
	public void AddHealthPotions(int p)
	{
		FApp.CurrentPlayerData.HealthPotions += p;
	}
	public void AddExtraLives(int e)
	{
		FApp.CurrentPlayerData.ExtraLives += e;
	}
	/// <summary>
	/// Coins go in without the multiplier and are not counted toward the current floor.
	/// </summary>
	public void EmptyPiggyBank()
	{
		AddCoins(mPiggyBankCoins, false, false);
		mPiggyBankCoins = 0;
		
	}
	
	/// <summary>
	/// Every clip state is frozen at speed 0. Unpause sets them all to 1, which also overrides the
	/// run clip speed until UpdateAnim next sets it.
	/// </summary>
	public void Pause() 
	{
		Animation anim = AnimationObject.GetComponent<Animation>();
		foreach (AnimationState state in anim)
		{
			state.speed = 0.0f;
		}
	}

	public void Unpause()
	{
		Animation anim = AnimationObject.GetComponent<Animation>();
		foreach (AnimationState state in anim)
		{
			state.speed = 1.0f;
		}
	}

	/// <summary>
	/// Applies the upgrade named FloorIncrease when the upgrade manager has one.
	/// </summary>
	public void DoFloorIncreases()
	{
		FUpgrade floorIncrease = FApp.UpgradeManager.GetUpgrade("FloorIncrease");
		if (floorIncrease != null)
		{
			ApplyUpgrade(floorIncrease);
		}
	}

	/// <summary>
	/// Brings the hero back with full health, no stun, the default clip and 2 seconds of damage
	/// invulnerability. It also restores the HUD elements when a game screen exists and plays the
	/// resurrect particles.
	/// </summary>
	public void Resurrect()
	{
		alive = true;
		RefillHealthPercentage(1.0f);
		ClearStun();
		PlayDefaultAnim();
		AddDamageInvulnerability();
		FApp.SoundManager.PlaySoundSetAtPoint("FrankResurrect", transform.position, 1.0f, 1.0f, false);
		
		if (FApp.HUD != null &&
			FApp.HUD.GameScreen != null)
		{
			FApp.HUD.GameScreen.TurnOnTopLeft();
			FApp.HUD.GameScreen.TurnOnHealthBarParticles();
			FApp.HUD.GameScreen.TurnOnMenuButton();
		}
		StartCoroutine(PlayResurrectEffect());
	}
	
	/// <summary>
	/// Shows the resurrect particles for one second, then hands them to EnableEffectObject to stop
	/// and deactivate later.
	/// </summary>
	public IEnumerator PlayResurrectEffect()
	{
		if (ResurrectParticle != null)
		{
			EnableEffectObject(ResurrectParticle.gameObject, true);
			yield return new WaitForSeconds(1.0f);
			EnableEffectObject(ResurrectParticle.gameObject, false);
		}
	}
	/// <summary>
	/// The nuke particles stay on for 6 seconds of scaled time, so any slow motion started by
	/// DoNuke stretches the real duration.
	/// </summary>
	public IEnumerator PlayNukeEffect()
	{
		if (NukeParticle != null)
		{
			EnableEffectObject(NukeParticle.gameObject, true);
			yield return new WaitForSeconds(6f);
			EnableEffectObject(NukeParticle.gameObject, false);
		}
	}
	public IEnumerator PlayMechaFrankAnnounceEffect()
	{
		if (MechaFrankAnnounceParticle != null)
		{
			EnableEffectObject(MechaFrankAnnounceParticle.gameObject, true);
			yield return new WaitForSeconds(3.5f);
			EnableEffectObject(MechaFrankAnnounceParticle.gameObject, false);
		}
	}

	/// <summary>
	/// Runs one frame of the hero. Pause and external control stop most of it, a dead hero only
	/// falls, and buffs and hitpoint decay tick only while the level clock counts. Queued commands
	/// are then consumed in a fixed order, velocities or the current action set movementAmount, and
	/// the controller moves.
	/// </summary>
	private void Update()
	{
		if (FApp.World == null)
			return;
		if (FApp.World.Paused)
			return;
			
		float deltaTime = Time.deltaTime; //  NOTE:  Must use unity time so the timing works out with physics.
		// The projectile cooldown keeps counting even during external control. Once it reaches or
		// passes zero it is snapped to exactly zero on the next frame.
		if (mProjectileBufferTimer > 0.0f)
		{
			mProjectileBufferTimer = mProjectileBufferTimer - deltaTime;
		}
		else
		{
			mProjectileBufferTimer = 0.0f;
		}

		if (mExternalController != null)
		{
			return;
		}
		
		//  Always fall down
		if (!alive)
		{
			// A dead hero only falls under gravity with no horizontal motion until grounded, and
			// nothing else in this method runs.
			if (!Grounded)
			{
				mVerticalVelocity -= FApp.World.Gravity * deltaTime;
				mCharacterController.Move(new Vector3(0.0f, mVerticalVelocity * deltaTime, 0.0f));
			}
			return;
		}

		// Dropping below the world's death floor kills the hero at once, whatever the hitpoints.
		if (transform.position.y < FApp.World.DeathFloor)
		{
			DoDeath();
			return;
		}

		//  Bonusing...
		if (!FApp.World.Pregame && FApp.World.CountingTime)
		{
			// Buff timers and decay are frozen during the pregame and whenever the level clock is
			// stopped.
			UpdateBuffs(deltaTime);
			UpdateHitpointDecay(deltaTime);
		}

		// Possible to die during buff updates by hitting deactivating objects.
		// e.g. loot table with magnet, followed by loot bird.
		if (!alive)
		{
			return;
		}

		// Floor, jump and stun are updated before commands are consumed, so a landing or stun
		// ending this frame is already reflected when the queued inputs are processed.
		UpdateFloor(deltaTime, false);
		
		//  Update the jump.
		UpdateJump(deltaTime);
		
		//  Update the stun.
		UpdateStun(deltaTime);
		
		//  Figure out state for the external controller flag.
		if (queueExternalController != null)
		{
			// When control passes to an external controller, the rest of the frame is skipped.
			// When it fails because another controller already holds the hero, the queue entry is
			// still cleared and processing goes on.
			if (DoExternalControl(queueExternalController))
			{
				return;
			}
		}
		
		// A stop wins over a direction change queued in the same frame, and the direction change
		// stays queued until a frame without a stop.
		if (queueStop)
		{
			DoStop();
		}
		else if (queueDirectionChange)
		{
			DoDirectionChange();
		}
		
		// At most one of move, jump and stun runs per frame. A jump queued alongside a move waits
		// in its flag for a later frame.
		if (queueMove)
		{
			DoMove(queueMoveDirection);
		}
		else if (queueJump)
		{
			DoJump(queueJumpDirection);
		}
		else if (queueStun)
		{
			DoStun(queueStunLength, queueStunCancelOnLand, queueStunResetVelocityOnCancel, queueStunVelocity, null, true);
		}
		
		// Damage is applied after the motion commands. If it kills the hero, the frame ends before
		// movement, so the death pose is not moved.
		if (queueDamage)
		{
			DoDamage();
			if (!alive)
			{
				return;
			}
		}
		
		//  Apply on-going action
		if (mCurrentAction != null)
		{
			// While an action runs, the velocity calculations are skipped, and movementAmount
			// keeps whatever value it holds, including any value set through SetMovementAmount.
			mCurrentAction.Update(Time.deltaTime);
			if (mCurrentAction.Done)
			{
				RemoveCurrentAction();
			}
		}
		else
		{
			//  Update velocity
			CalculateVerticalVelocity(deltaTime);
			//  Update Horiztonal Velocity
			CalculateHorizontalVelocity(deltaTime);
			//  Update vertical velocity
			CalculateMovementAmount(out movementAmount, deltaTime);
		}

		// Distance is measured from this frame's intended displacement, before collisions can
		// shorten it.
		horizontalDistanceTravelled += Mathf.Abs(movementAmount.x);
		FApp.StatManager.Event(null, FStat.StatAction.AddDistance, Mathf.Abs(movementAmount.x));

		UpdateAnim();
		
		// With the controller disabled, the transform is moved directly, which skips collision and
		// leaves Grounded at its last value.
		if (mCharacterController.enabled)
		{
			mCharacterController.Move(movementAmount);
		}
		else
		{
			Vector3 npos = transform.position + movementAmount;
			transform.position = npos;
		}
		// Effects scheduled for deactivation are aged last in the frame, and only when Update gets
		// this far.
		UpdateDeactivateList();
	}

	/// <summary>
	/// On the ground, a finished landing clip returns to idle or run, and an airborne loop becomes
	/// a landing. In the air, a finished jump clip becomes the airborne loop. A finished pain clip
	/// returns to the default anywhere, and the run clip speed follows horizontal speed.
	/// </summary>
	protected void UpdateAnim()
	{
		if (Grounded)
		{
			if (mAnimState == AnimStates.JumpLand)
			{
				if (AnimationObject.HasAnimEnded(mLastPlayedAnim, 0.01f))
				{
					PlayDefaultAnim();
				}
			}
			else if (mAnimState == AnimStates.JumpIdle)
			{
				PlayJumpLandAnim();
			}
		}
		else
		{
			if (mAnimState == AnimStates.Jump)
			{
				// Without an Animation component the jump clip can never report an end, so the
				// airborne loop is entered at once.
				if (AnimationObject.GetComponent<Animation>() == null ||
					AnimationObject.HasAnimEnded(JumpAnim, 0.01f))
				{
					PlayJumpIdleAnim();
				}
			}	
		}
		
		// Pain is higher priority because we can Pain in mid-air.
		// Thus we don't play default anim unless it is pain.
		if (mAnimState == AnimStates.Pain)
		{
			if (AnimationObject.HasAnimEnded(PainAnim, 0.01f))
			{
				PlayDefaultAnim();
			}
		}
		
		if (Moving &&
			mAnimState == AnimStates.Run)
		{
			// With a horizontal velocity of 4.5 and a base speed of 3, the run clip plays at 1.5
			// times its normal rate.
			float animSpeed = System.Math.Abs(horizontalVelocity) / RunAnimationBaseSpeed;
			SetRunAnimationSpeed(animSpeed);
		}
	}
	
	/// <summary>
	/// An entry whose remaining time is less than one frame's delta is deactivated and removed by
	/// moving the last entry into its slot. The index then steps back so the moved entry is checked
	/// in the same pass, which means list order is not preserved.
	/// </summary>
	protected void UpdateDeactivateList()
	{
		for (int i = 0; i < mDeactivateList.Count; i++)
		{
			FDeactivateListEntry entry = mDeactivateList[i];
			if (entry.RemainingTime < Time.deltaTime)
			{
				entry.Target.SetActive(false);
				int last = mDeactivateList.Count - 1;
				if (last > 0)
				{
					mDeactivateList[i] = mDeactivateList[last];
				}
				mDeactivateList.RemoveAt(last);
				i--;
			}
			else
			{
				entry.RemainingTime -= Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when the target has no entry.
	/// </summary>
	protected int FindInDeactivateList(GameObject target)
	{
		return mDeactivateList.FindIndex(entry => entry.Target == target);
	}
	
	/// <summary>
	/// A target already waiting keeps the shorter of its remaining time and the new time, so
	/// rescheduling can bring a deactivation forward but never push it back.
	/// </summary>
	protected void AddToDeactivateList(GameObject target, float t)
	{
		int index = FindInDeactivateList(target);
		if (index < 0)
		{
			mDeactivateList.Add(new FDeactivateListEntry(target, t));
		}
		else
		{
			mDeactivateList[index].RemainingTime = Mathf.Min(t, mDeactivateList[index].RemainingTime);
		}
	}
	
	/// <summary>
	/// Removes the entry by swapping it with the last one, which is enough because the list order
	/// carries no meaning.
	/// </summary>
	protected void RemoveFromDeactivateList(GameObject target)
	{
		int index = FindInDeactivateList(target);
		if (index < 0)
		{
			return;
		}
		int last = mDeactivateList.Count - 1;
		if (last > 0)
		{
			mDeactivateList[index] = mDeactivateList[last];
		}
		mDeactivateList.RemoveAt(last);
	}
	
	/// <summary>
	/// Ticks every buff entry, then syncs the visuals and side effects that depend on buff values:
	/// magnet and invulnerable particles, collector radius, the HUD hitpoint bar, the on-fire
	/// timer, the wall-breaking type flag, and the one-time MechaFrank upgrade.
	/// </summary>
	private void UpdateBuffs(float dt)
	{
		//  Update all of our buffs.
		for (int i = 0; i < mBuffList.Count; i++)
		{
			mBuffList[i].Update(dt);
		}
		
		// The magnet loop shows only while the collection radius is above its base and more than a
		// second remains. In that final second the birth and death burst is started once, and it
		// is switched off after the buff has ended.
		bool canEnableMagnetBuff = mCollectionRadiusBuff.IsGreaterThanBase();
		if (canEnableMagnetBuff)
		{
			// Magnet effect violently disappears when buff is < 1 second
			float timeRemaining = mCollectionRadiusBuff.GetRemainingTime();
			if (timeRemaining < 1.0f)
			{
				canEnableMagnetBuff = false;
				if (!mPlayedEndMagnetEffect)
				{
					mPlayedEndMagnetEffect = true;
					if (MagnetBirthDeathParticle != null)
					{
						EnableEffectObject(MagnetBirthDeathParticle, true);
					}
				}
			}
		}
		else if (mPlayedEndMagnetEffect)
		{
			mPlayedEndMagnetEffect = false;
			if (MagnetBirthDeathParticle != null)
			{
				EnableEffectObject(MagnetBirthDeathParticle, false);
			}
		}
		EnableMagnetEffects(canEnableMagnetBuff);
		
		// The invulnerability effect is hidden during the last second, as the magnet one is.
		bool canEnableInvulnerableBuff = mInvincibleBuff.IsGreaterThanBase();
		if (canEnableInvulnerableBuff)
		{
			float timeRemaining = mInvincibleBuff.GetRemainingTime();
			if (timeRemaining < 1.0f)
			{
				canEnableInvulnerableBuff = false;
			}
		}
		EnableInvulnerableEffects(canEnableInvulnerableBuff);

		// Update collection radius.
		if (mCollectionRadiusBuff.Changed)
		{
			// The Collector capsule is resized only on frames when the collection radius entry
			// reports a change.
			Transform tr = this.transform.Find("Collector");
			if (tr != null)
			{
				CapsuleCollider cc = tr.gameObject.GetComponent<Collider>() as CapsuleCollider;
				if (cc != null)
				{
					cc.radius = mCollectionRadiusBuff.Value;
				}
			}
		}
		
		if (mMaximumHitpointsBuff.Changed)
		{
			FApp.HUD.GameScreen.SyncHitpointBarScale();
		}
		// -1 marks the on-fire timer as idle. PlayOnFireEffect sets 2 seconds, and the particles
		// are stopped when less than one frame remains.
		if (mOnFireEffectTimeRemaining > 0.0f)
		{
			if (mOnFireEffectTimeRemaining < Time.deltaTime)
			{
				if (OnFireParticle != null)
				{
					EnableEffectObject(OnFireParticle.gameObject, false);
				}
				mOnFireEffectTimeRemaining = -1.0f;
			}
			else
			{
				mOnFireEffectTimeRemaining -= Time.deltaTime;
			}
		}
		
		// The wall-breaking type is set or cleared every frame, so it follows the buff as soon as
		// the buff ends.
		if (mBreaksWallsBuff.On)
		{
			FTypeManager.SetType(gameObject, FType.BreaksWalls);
		}
		else
		{
			FTypeManager.UnsetType(gameObject, FType.BreaksWalls);
		}

		// The first time MechaFrankOn is seen, the stomp capsule grows to radius 3 and a permanent
		// +1 damage instance is added. The bonus is also announced through a stat event, a sound
		// and a 3.5 second effect.
		if ((!mMechaFrankBonusEnabled) &&
			(MechaFrankOn))
		{
			CapsuleCollider cc = StompCollider.GetComponent<Collider>() as CapsuleCollider;
			if (cc != null)
			{
				cc.radius = cMechaFrankStompRadius;
			}
			mMechaFrankBonusEnabled = true;
			FBuffInstance mechaFrankDamageBuffInstance = new FBuffInstance("MechaFrankDamageBuff", 1.0f, FBuffEffect.Op.cAdd);
			mDamageBuff.AddBuff(mechaFrankDamageBuffInstance);
			FApp.StatManager.Event(null, FStat.StatAction.BecomeMechaFrank, 1);
			FApp.SoundManager.PlaySoundSetAtPoint("MechaFrankAssemble", transform.position, 1.0f, 1.0f, false);
			StartCoroutine(PlayMechaFrankAnnounceEffect());
		}
	}
	
	/// <summary>
	/// At a decay of 0.5 per second and a 0.02 second frame, 0.01 hitpoints are lost. Any value
	/// under 1 is raised back to 1, so decay alone can never kill, and damage that leaves less than
	/// 1 is topped up on the next counting frame.
	/// </summary>
	private void UpdateHitpointDecay(float dt)
	{
		float damage = dt * HitpointDecay;
		mHitpoints -= damage;
		if (mHitpoints < 1.0f)
		{
			mHitpoints = 1.0f;
		}
	}
	
	/// <summary>
	/// A negative floor is stored without realigning the direction. Direction and facing are reset
	/// from the floor only when changeDirectionAndFacing is requested, which Init does.
	/// </summary>
	private void UpdateFloor(float dt, bool changeDirectionAndFacing)
	{
		//  Check if we are still on the correct floor.
		//  FloorID of -1 means we are dead or passed out of the world.
		int floorID = FApp.World.CalculateHeroFloor(transform.position.y);
		if (floorID < 0)
		{
			mFloorID = floorID;
			return;
		}
		
		if (changeDirectionAndFacing)
		{
			// Align to the floor direction
			SetDirectionForFloor(floorID);
		}
		mFloorID = floorID; 
	}
	
	/// <summary>
	/// Out-of-range IDs are ignored. Otherwise the hero takes the floor's default run direction,
	/// loses its horizontal speed and flips its facing to match.
	/// </summary>
	public void SetDirectionForFloor(int floorID)
	{
		if (floorID < 0 ||
			floorID >= FApp.World.Floors.Count)
		{
			return;
		}
		
		FFloor currentFloor = FApp.World.Floors[floorID];
		horizontalDirection = currentFloor.DefaultRunDirection;
		horizontalVelocity = 0.0f;
		
		SyncFacingWithMovementDirection();
	}
		  
	/// <summary>
	/// Returns at once unless the hero is jumping, falling or stomping. On landing, it finishes any
	/// stomp or plays the landing sound, and may jump again. In the air, it applies held-tap lift
	/// until the secondary timer or height limit ends it, then arms and triggers stomps from the
	/// tap state.
	/// </summary>
	private void UpdateJump(float dt)
	{
		//  If not currently jumping, but is falling, check for stomping.
		if (!Jumping &&
		    !Falling &&
		    !IsStomping)
		{
			return;
		}
		
		//  While falling
		if (!Jumping &&
			Falling &&
			!Stunned)
		{
			// Walking off a ledge arms a stomp only when no tap is already held, so a tap still
			// down from earlier does not start a stomp by itself.
			if (mStompState == StompState.None &&
				!FApp.HUD.TapInProgress)
			{
				mStompState = StompState.Waiting;
			}
		}

		mTotalJumpTime += dt;
		
		if (Grounded)
		{
			// A stomp landing plays its effects and then stomps every registered contact and every
			// stomp-affected object nearby on this floor.
			if (mStompState == StompState.Stomping)
			{
				PlayStompEffects();
				ProcessStompContacts();
				ProcessStompAffected();
			}
			else
			{
				string soundSetName;
				if (MechaLegs)
				{
					soundSetName = MechaJumpFinishSoundSetName;
				}
				else
				{
					soundSetName = JumpFinishSoundSetName;
				}
				FApp.SoundManager.PlaySoundSetAtPoint(soundSetName, transform.position, 1.0f, 1.0f, false);
			}
			PlayJumpLandAnim();
			StopJump();
			// A tap inside the rejump window chains straight into a new jump, unless it is the
			// same tap that started the stomp.
			if ((FApp.HUD.TapID != mStompID) &&
				(FApp.HUD.IsTapInRejumpWindow()))
			{
				DoJump();
			}
			return;
		}
		// With SecondaryJumpVelocity 20, SecondaryJumpTime 1, a timer of 0.5 and a 0.02 second
		// frame, the velocity rises by 0.2, and the boost shrinks linearly to zero as the timer
		// runs out.
		if (mSecondaryJumpTimer > 0.0f)
		{
			mJumpTime += dt;
			mLastJumpHeight = mJumpHeight;
			// mJumpHeight holds the highest y reached so far, and the height check uses that peak,
			// not the current position.
			if (transform.position.y > mJumpHeight)
			{
				mJumpHeight = transform.position.y;
			}
			float height = mJumpHeight - mJumpStartHeight;
			if (height > MaximumJumpHeight)
			{
				mSecondaryJumpTimer = 0.0f;
			}
			else if (FApp.HUD.TapInProgress)
			{
				mSecondaryJumpTimer -= dt;
				mVerticalVelocity += dt * SecondaryJumpVelocity * mSecondaryJumpTimer / SecondaryJumpTime;
			}
			else
			{
				// Releasing the tap ends the lift for the rest of the jump and arms a stomp.
				mSecondaryJumpTimer = 0.0f;
				if (mStompState == StompState.None)
				{
					mStompState = StompState.Waiting;
				}
			}
		}
		else
		{
			if (FApp.HUD.TapInProgress)
			{
				if (CanStomp)
				{
					if (mStompState == StompState.Waiting)
					{
						// The tap ID is stored so the landing code can tell this stomp's tap apart
						// from a fresh one.
						mStompState = StompState.Stomping;
						mStompID = FApp.HUD.TapID;
						EnableStompEffects(true);
						if (MechaFrankOn)
						{
							mVerticalVelocity -= SuperStompInitialVelocity;
						}
						else
						{
							mVerticalVelocity -= StompInitialVelocity;
						}
					}
				}
			}
			else
			{
				// A stomp is armed only when CanStomp is set and the tap has been released, so a
				// tap held from the jump itself cannot trigger the stomp.
				if (CanStomp && mStompState == StompState.None)
				{
					mStompState = StompState.Waiting;
				}
			}

			if (mStompState == StompState.Stomping)
			{
				// Stomp speed keeps growing for as long as the stomp lasts, with no cap in this
				// method.
				mVerticalVelocity -= StompAcceleration * dt;
			}
		}
	}
	
	/// <summary>
	/// Ends a stun at once: it clears every stun field, zeroes horizontal speed when the stun asked
	/// for that, and restores the default clip. It does nothing when the hero is not stunned.
	/// </summary>
	private void ClearStun()
	{
		if (!Stunned)
		{
			return;
		}
		stunned = false;
		stunTimer = 0.0f;
		mStunLength = 0.0f;
		stunVelocity = Vector3.zero;
		if (stunResetVelocityOnCancel)
		{
			horizontalVelocity = 0.0f;
		}
		stunObject = null;
		stunCancelOnLand = false;
		stunResetVelocityOnCancel = false;
		PlayDefaultAnim();
	}
	
	/// <summary>
	/// Seconds grounded without a break while stunned; UpdateStun resets it whenever the hero
	/// leaves the ground, and DoStun resets it for each new stun.
	/// </summary>
	private float mGroundedForSecondsSinceStun = 0.0f;
	
	/// <summary>
	/// A stun ends when its timer runs out, or, when it was set to cancel on landing, once the hero
	/// has been grounded for more than 0.1 seconds. Only a landing ending plays the landing sound.
	/// </summary>
	private void UpdateStun(float dt)
	{
		if (!Stunned)
		{
			return;
		}
		
		//  There is a way to be stuck forever in the stunned state where if you are landing very
		//	slightly in the red, you will ground after you die.
		//	So if we have been grounded for a short while, go ahead and cancel the stun.
		if (Grounded)
		{
			mGroundedForSecondsSinceStun += dt;
		}
		else
		{
			mGroundedForSecondsSinceStun = 0.0f;
		}
		
		stunTimer -= dt;
		bool landed = stunCancelOnLand && mGroundedForSecondsSinceStun > 0.1f;
		if (stunTimer <= 0.0f || landed)
		{
			// Don't always play jump finish, just when landing
			if (landed)
			{
				FApp.SoundManager.PlaySoundSetAtPoint(JumpFinishSoundSetName, transform.position, 1.0f, 1.0f, false);
			}
			// Common resume play code
			stunned = false;
			stunTimer = 0.0f;
			mStunLength = 0.0f;
			stunVelocity = Vector3.zero;
			if (stunResetVelocityOnCancel)
			{
				horizontalVelocity = 0.0f;
			}
			stunObject = null;
			stunCancelOnLand = false;
			stunResetVelocityOnCancel = false;
			PlayDefaultAnim();
		}
	}
	
	/// <summary>
	/// Facing right means a negative local x scale. The sign flips only when it disagrees with the
	/// direction, so repeated calls leave the scale unchanged.
	/// </summary>
	private void SyncFacingWithMovementDirection()
	{
		if (horizontalDirection.x > 0)
		{
			if (gameObject.transform.localScale.x > 0)
			{
				gameObject.transform.localScale = new Vector3(-gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
			}
		}
		else
		{
			if (gameObject.transform.localScale.x < 0)
			{
				gameObject.transform.localScale = new Vector3(-gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
			}
		}
	}
	
	/// <summary>
	/// Vertical velocity is zeroed while the hero stands on the ground outside a jump or stun;
	/// otherwise gravity lowers it by Gravity times dt each frame.
	/// </summary>
	private void CalculateVerticalVelocity(float dt)
	{
		if (!Jumping &&
			!Stunned &&
			Grounded)
		{
			mVerticalVelocity = 0.0f;
			return;
		}
		mVerticalVelocity -= FApp.World.Gravity * dt;
	}
	
	/// <summary>
	/// A hero that is not moving has no horizontal speed. While stunned, the speed follows the stun
	/// velocity through a blend. Otherwise it accelerates by HorizontalAcceleration times dt up to
	/// the MaximumVelocity buff.
	/// </summary>
	private void CalculateHorizontalVelocity(float dt)
	{
		if (!Moving)
		{
			horizontalVelocity = 0.0f;
			return;
		}
		if (Stunned)
		{
			//  Stun Changes
			float u = 1.0f - stunTimer / mStunLength;
			// u measures how far through the stun the hero is, from 0 to 1. b1 ramps up over the
			// first 20 percent and b2 ramps down from 30 percent to the end, so the knockback
			// speed is fullest between 20 and 30 percent and falls to zero as the stun ends.
			float b1 = FUtil.smoothstep(0.0f, 0.2f, u);
			float b2 = 1.0f  - FUtil.smoothstep(0.3f, 1.0f, u);
			float blend = b1 * b2;
			horizontalVelocity = blend * stunVelocity.x;
		}
		else
		{
			//  Increase Velocity
			float accel = HorizontalAcceleration * dt;
			// Acceleration is added whatever the direction, because direction is carried
			// separately in horizontalDirection.
			horizontalVelocity += accel;
			float maxmove = mVelocityBuff.Value;
			if (horizontalVelocity > maxmove)
			{
				horizontalVelocity = maxmove;
			}
			else if (horizontalVelocity < -maxmove)
			{
				horizontalVelocity = -maxmove;
			}
		}
	}

	/// <summary>
	/// Scales the horizontal velocity down by the given fraction.
	/// </summary>
	/// <param name="percent">Fraction of the velocity to remove.</param>
	public void ReduceHorizontalVelocityBy(float percent)
	{
		// A percent of 0.25 turns a speed of 8 into 6, and a percent of 1.5 sets the speed to 0.
		float p = 1f - percent;
		if (p < 0)
		{
			// It should not be negative so avoid a bounceback
			horizontalVelocity = 0;
		}
		else
		{
			horizontalVelocity *= p;
		}
	}
	
	/// <summary>
	/// Clears both velocities without touching the state flags.
	/// </summary>
	public void ZeroMovementValues()
	{
		horizontalVelocity = 0.0f;
		mVerticalVelocity = 0.0f;
	}
	
	/// <summary>
	/// Lets outside code set the displacement that Update applies; Update recalculates it whenever
	/// no action is running.
	/// </summary>
	public void SetMovementAmount(Vector3 v)
	{
		movementAmount = v;
	}
	
	/// <summary>
	/// The horizontal direction is scaled by speed, vertical velocity is added to y, and the whole
	/// vector is multiplied by dt. For example, direction (1,0,0), speed 10, vertical velocity -5
	/// and a 0.02 second frame give (0.2,-0.1,0).
	/// </summary>
	private void CalculateMovementAmount(out Vector3 r, float dt)
	{
		r = horizontalDirection;
		r = r * horizontalVelocity;
		r.y = r.y + mVerticalVelocity;
		
		r = r * dt;
	}
	
	/// <summary>
	/// Only one controller can be held or queued at a time; a second request returns false until
	/// the first is released.
	/// </summary>
	public bool QueueExternalControl(GameObject controller)
	{
		if (ExternallyControlled || queueExternalController != null)
		{
			return false;
		}
		queueExternalController = controller;
		return true;
	}

	/// <summary>
	/// Only the controller that currently holds the hero can release it; any other object gets
	/// false.
	/// </summary>
	public bool ReleaseExternalControl(GameObject controller)
	{
		if (mExternalController != controller)
		{
			return false;
		}
		mExternalController = null;
		return true;
	}

	/// <summary>
	/// Clears the queue slot first, so a failed takeover is not retried every frame. On success it
	/// notifies the controller with a HeroControlTaken message and stops the hero.
	/// </summary>
	private bool DoExternalControl(GameObject controller)
	{
		//  Clear this out in case we never managed to do external control.
		queueExternalController = null;
		if (ExternallyControlled)
		{
			return false;
		}
		mExternalController = controller;
		mExternalController.SendMessage("HeroControlTaken");
		DoStop();
		return true;
	}
	
	/// <summary>
	/// A zero direction keeps the current heading, because DoMove replaces the direction only when
	/// x is non-zero.
	/// </summary>
	public void QueueMove()
	{
		queueMove = true;
		queueMoveDirection = Vector3.zero;
	}
	
	public void QueueMove(Vector3 direction)
	{
		queueMove = true;
		queueMoveDirection = direction;
	}
	
	/// <summary>
	/// Ignored while already moving, so a repeated move request cannot reset the direction mid-run.
	/// The queue flag is cleared either way.
	/// </summary>
	private void DoMove(Vector3 direction)
	{
		queueMove = false;
		if (moving)
			return;

		if (Mathf.Abs(direction.x) > 0.0f)
		{
			horizontalDirection = direction;
		}
		SyncFacingWithMovementDirection();
		moving = true;
		PlayRunAnim();
	}
	
	public void QueueJump()
	{
		queueJump = true;
	}
	/// <summary>
	/// A zero direction here makes DoJump keep the current heading.
	/// </summary>
	public void QueueJumpDirection(Vector3 direction)
	{
		queueJump = true;
		queueJumpDirection = direction;
	}
	/// <summary>
	/// Casts a sphere of radius 0.3 down from the collider centre over half the height plus 0.25,
	/// and accepts the jump when the hit lies within 0.25 below the collider bottom. With a bottom
	/// at y 0, a hit at -0.2 allows a jump and a hit at -0.3 does not.
	/// </summary>
	public bool CheckForJumpableDistanceFromGround()
	{
		int collisionMask = FPhysicsLayers.GetLayerCollisionMaskByIndex(gameObject.layer);
		RaycastHit hitInfo;
		float characterHalfHeight = 0.5f * mCharacterController.height;
		Vector3 colliderCenter = mCharacterController.center + transform.position;
		Vector3 bottomOfCollider = colliderCenter;
		bottomOfCollider.y -= characterHalfHeight;
		float radius = 0.3f;
		bool hitSomething = FUtil.SphereCastWithoutTriggers(colliderCenter,
			Vector3.down,
			radius,
			out hitInfo,
			characterHalfHeight + 0.25f,
			collisionMask);
		if (!hitSomething)
		{
			return false;
		}
		float dist = bottomOfCollider.y - hitInfo.point.y;
		if (dist > 0.25f)
		{
			return false;
		}
		return true;
	}
	
	//  Jump!
	private void DoJump(Vector3 direction)
	{
		// A jump is refused and dropped while stunned, during a double jump, without ground within
		// reach, or while already jumping unless double jumps are allowed. An accepted jump sets
		// or adds vertical velocity, starts the secondary lift timer, cancels any stomp and resets
		// the jump bookkeeping.
		if (Stunned)
		{
			ClearQueueJump();
			return;
		}
		if (direction.magnitude <= 0.0f)
		{
			direction = horizontalDirection;
		}
		bool jumpableDistanceFromGround = CheckForJumpableDistanceFromGround();
		if ((doubleJumping ||
			!jumpableDistanceFromGround))
		{
			ClearQueueJump();
			return;
		}
		if (jumping)
		{
			if (!AllowDoubleJump)
			{
				ClearQueueJump();
				return;
			}
			doubleJumping = true;
		}
		horizontalDirection = direction;
		if (!doubleJumping)
		{
			// A first jump replaces vertical velocity, while a double jump adds to it, so a jump
			// taken while still rising goes higher.
			mVerticalVelocity = InitialJumpVelocity;
		}
		else
		{
			mVerticalVelocity += InitialJumpVelocity;
		}
		jumping = true;
		moving = true;
		// The secondary lift window restarts with each jump, including a double jump.
		mSecondaryJumpTimer = SecondaryJumpTime;
		if (mStompState == StompState.Stomping)
		{
			EnableStompEffects(false);
		}
		// Any stomp in progress is cancelled, and its trail is switched off before the state
		// resets.
		mStompState = StompState.None;
		
		mDesiredHorizontalVelocity = horizontalVelocity;
		/// reset for stat tracking
		mJumpTime = 0.0f;
		mTotalJumpTime = 0.0f;
		mJumpHeight = 0.0f;
		mLastJumpHeight = 0.0f;
		mJumpStartHeight = transform.position.y;
		PlayJumpAnim();
		FApp.SoundManager.PlaySoundSetAtPoint(JumpStartSoundSetName, transform.position, 1.0f, 1.0f, false);
		
		ClearQueueJump();
	}
	private void ClearQueueJump()
	{
		queueJump = false;
		queueJumpDirection = Vector3.zero;
	}
	private void DoJump()
	{
		DoJump(horizontalDirection);
	}
	
	/// <summary>
	/// Does nothing unless a jump or stomp is active. It clears both jump flags, removes any
	/// remaining upward speed, stops the stomp trail and disarms the stomp, so landings and bonks
	/// never carry the hero upward.
	/// </summary>
	private void StopJump()
	{
		if (!jumping &&
			!IsStomping)
		{
			return;
		}
		jumping = false;
		doubleJumping = false;
		if (mVerticalVelocity > 0.0f)
		{
			mVerticalVelocity = 0.0f;
		}
		//  If we cancel out on a trail, gotta update it properly.
		EnableStompEffects(false);
		mStompState = StompState.None;
	}
	
	/// <summary>
	/// Damage from a projectile is judged by the mob that fired it. Fire damage is absorbed by one
	/// point of fire armor, and ghost damage is scaled by GhostResist; a resist of 0.25 turns 4
	/// into 3. Absorbed or negligible hits return false, and everything else accumulates for
	/// DoDamage on the next Update.
	/// </summary>
	public bool QueueDamage(float damage, 
		GameObject damagingObject = null,
		string damagingName = "", 
		string damagingArticle = "")
	{
		if (damagingObject != null)
		{
			GameObject dObj = damagingObject;
			FProjectile p = damagingObject.GetComponent<FProjectile>();
			if (p != null && p.Mob != null)
			{
				dObj = p.Mob.gameObject;
			}
			if (FTypeManager.IsType(dObj, FType.TypeFire) &&
				FireArmor > 0)
			{
				FApp.SoundManager.PlaySoundSetAtPoint("FireArmor", transform.position, 1.0f, 1.0f, false);
				FireArmor--;
				return false;
			}
			if (FTypeManager.IsType(dObj, FType.TypeGhost))
			{
				//  Check our ghost resist buff and apply..
				float reduction = (1.0f - GhostResist);
				damage = damage * reduction;
				if (damage < FUtil.Epsilon)
				{
					return false;
				}
			}
		}
		mLastDamagingName = damagingName;
		mLastDamagingArticle = damagingArticle;
		queueDamageAmount += damage;
		queueDamage = true;
		
		return true;
	}
	
	/// <summary>
	/// Positive damage is discarded entirely while invincible. Otherwise it plays the hurt sound,
	/// HUD warning and pain clip, marks the floor as damaged, and kills the hero at zero. A net
	/// negative amount heals even while invincible, capped at the maximum.
	/// </summary>
	private void DoDamage()
	{
		queueDamage = false;
		if (queueDamageAmount > 0.0f &&
			Invincible)
		{
			queueDamageAmount = 0.0f;
			return;
		}
		if (queueDamageAmount > 0.0f)
		{
			//  It is a little weird creating a new source for 
			//  each playback, but there shouldn't be that many
			//  of these per second...
			FApp.SoundManager.PlaySoundSetAtPoint(HurtSoundSetName, transform.position, 1.0f, 1.0f, false);
			FApp.HUD.GameScreen.ForceHealthWarning(DamageStrobeCount);
			PlayPainAnim();
		}
		mHitpoints -= queueDamageAmount;
		if (queueDamageAmount > 0.0f)
		{
			mTookDamageOnFloor = true;
		}
		queueDamageAmount = 0.0f;
		if (mHitpoints <= 0.0f)
		{
			DoDeath();			
		}
		else if (mHitpoints > MaximumHitpoints)
		{
			mHitpoints = MaximumHitpoints;
		}
	}
	/// <summary>
	/// The invincibility instance lasts 2 seconds, so damage queued during that time is thrown away
	/// by DoDamage.
	/// </summary>
	protected void AddDamageInvulnerability()
	{
		FBuffInstance damageInvulnerability = new FBuffInstance("DamageInvulnerability", 1.0f, FBuffEffect.Op.cAdd);
		damageInvulnerability.SetTimer(2.0f);
		mInvincibleBuff.AddBuff(damageInvulnerability);
	}
	/// <summary>
	/// Hitpoints are forced to zero and alive is cleared, so Update only lets the body fall from
	/// the next frame on.
	/// </summary>
	private void DoDeath()
	{
		alive = false;
		mHitpoints = 0.0f;
		PlayDeathAnim();
	}
	
	/// <summary>
	/// A later call in the same frame overwrites the earlier stun parameters rather than combining
	/// them.
	/// </summary>
	public void QueueStun(float length, bool cancelOnLand, bool resetVelocityOnCancel, Vector3 velocity)
	{
		queueStun = true;
		queueStunLength = length;
		queueStunCancelOnLand = cancelOnLand;
		queueStunResetVelocityOnCancel = resetVelocityOnCancel;
		queueStunVelocity = velocity;
	}
	
	/// <summary>
	/// Restarting a stun while already stunned keeps the current clip but replaces the timer,
	/// length and knockback. A vertical knockback is merged with the current velocity without
	/// exceeding it: -3 plus an upward 5 gives 2, 4 plus 5 is capped at 5, and 2 plus a downward
	/// -10 gives -8.
	/// </summary>
	private void DoStun(float length, bool cancelOnLand, bool resetVelocityOnCancel, Vector3 velocity, GameObject stunner, bool resetMultiplier, float knockbackAnimSpeed = 1.0f)
	{
		queueStun = false;
		//	Make sure that we aren't already in the stunned state.
		//	Otherwise, we can clobber the knockback multiplier and such.
		if (!stunned)
		{
			if (mAnimState != FHero.AnimStates.Knockback &&
				mAnimState != FHero.AnimStates.Pain)
			{
				PlayKnockbackAnim(knockbackAnimSpeed);
			}
			stunned = true;
		}
		stunTimer = length;
		mStunLength = length;
		stunCancelOnLand = cancelOnLand;
		stunResetVelocityOnCancel = resetVelocityOnCancel;
		stunVelocity = velocity; 
		stunObject = stunner;
		if (Mathf.Abs(stunVelocity.y) > 0)
		{
			float y = mVerticalVelocity + stunVelocity.y;
			if (stunVelocity.y > 0)
			{
				mVerticalVelocity = Mathf.Min(y, stunVelocity.y);
			}
			else
			{
				mVerticalVelocity = Mathf.Max(y, stunVelocity.y);
			}
		}
		mGroundedForSecondsSinceStun = 0.0f;
	}
	
	public void QueueStop()
	{
		queueStop = true;
	}
	
	/// <summary>
	/// Halts all motion at once: movement, any jump or stomp, horizontal speed and the current
	/// action. It also plays the idle clip and clears the stop queue flag.
	/// </summary>
	public void DoStop()
	{
		queueStop = false;
		moving = false;
		StopJump();
		PlayIdleAnim();
		horizontalVelocity = 0.0f;
		RemoveCurrentAction();
	}
	/// <summary>
	/// The action is told to stop before the reference is dropped, so it can undo its own changes.
	/// </summary>
	private void RemoveCurrentAction()
	{
		if (mCurrentAction != null)
		{
			mCurrentAction.Stop();
			mCurrentAction = null;
		}
	}
	
	public void QueueDirectionChange()
	{
		queueDirectionChange = true;
	}
	
	/// <summary>
	/// In the air, a direction change ends the jump, stuns the hero for up to 2 seconds (the stun
	/// ends on landing and then zeroes horizontal speed) and flips the direction. On the ground it
	/// stops and starts running the other way.
	/// </summary>
	private void DoDirectionChange()
	{
		queueDirectionChange = false;
		
		if (jumping)
		{
			StopJump();
			DoStun(2.0f, true, true, Vector3.zero, null, false);
			horizontalDirection = -horizontalDirection;
		}
		else
		{
			Vector3 switchDirection = -horizontalDirection;
			DoStop();
			DoMove(switchDirection);
		}
		SyncFacingWithMovementDirection();
	}

	/// <summary>
	/// Flips direction and facing at once without stopping, stunning or touching velocity.
	/// </summary>
	public void ImmediateLowLeveDirectionChange()
	{
		horizontalDirection = -horizontalDirection;
		SyncFacingWithMovementDirection();
	}

	/// <summary>
	/// Does nothing when CanFly is false. The horizontal speed is saved before DoStop zeroes it, so
	/// the flight action starts with the hero's running speed.
	/// </summary>
	public void DoFly()
	{
		if (!CanFly)
		{
			return;
		}
		float curhorvel = horizontalVelocity;
		DoStop();
		mCurrentAction = new FHeroActionFly();
		if (mCurrentAction != null)
		{
			mCurrentAction.Init(this, Time.deltaTime);
			(mCurrentAction as FHeroActionFly).SetInitialVelocity(curhorvel);
		}
	}
	
	///  Collider stuff
	private bool VectorsWithinAngle(Vector3 a, Vector3 b, float tolerance)
	{
		// Vector3.Angle already returns an unsigned angle between 0 and 180 degrees, which is
		// compared to the tolerance.
		float angle = Mathf.Abs(Vector3.Angle(a, b));
		if (angle <= tolerance)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Debris contacts kick loose rigidbodies. A wall facing the direction of travel ends any jump
	/// and stuns the hero, with a short knockback on the ground and a falling stun in the air. A
	/// ceiling contact head-butts a mob that allows it, or otherwise ends upward motion.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (hit.gameObject.layer == FPhysicsLayers.DebrisIndex)
		{
			//  Not an object destroyer! : )
	        Rigidbody body = hit.collider.attachedRigidbody;

	        // Bodies without a rigidbody, or with a kinematic one, are left alone.
	        if (body == null || body.isKinematic)
	            return;
			
			// Debris is kicked at 1.2 times the hero's horizontal controller speed along the
			// contact direction, with z kept at zero.
			float kickSpeed = 1.2f * Mathf.Abs(mCharacterController.velocity.x);
			Vector3 velocity = new Vector3(kickSpeed * hit.moveDirection.x, kickSpeed * hit.moveDirection.y, 0.0f);
			body.velocity = velocity;
			return;
		}
		
		// Check for running into walls 
		// Keep in mind our character controller has 0.1f skinWidth (this is the offset from the edge
		// of the object where a hit is enabled)
		// thus the angle would probably be greater than 90 degrees at times if our CC was too close to the wall.
		bool normalInlineWithLeft = VectorsWithinAngle(hit.normal, Vector3.left, 40.0f);
		// A normal within 40 degrees of left while heading right, or of right while heading left,
		// counts as running into a wall.
		bool normalInlineWithRight = VectorsWithinAngle(hit.normal, Vector3.right, 40.0f);
		if ((normalInlineWithLeft && horizontalDirection.x > 0) ||
			(normalInlineWithRight && horizontalDirection.x < 0))
		{
			bool wasJumping = false;
			if (Jumping)
			{
				StopJump();
				wasJumping = true;
			}
			
			if (hit.collider.gameObject != stunObject)
			{
				float bounceAngle = -WallBounceMagnitude;
				if (normalInlineWithRight)
				{
					bounceAngle = WallBounceMagnitude;
				}
				bounceAngle = bounceAngle * horizontalDirection.x;
				
				// Hitting a wall in the air starts the longer wall-jump stun, which ends on
				// landing and pushes down by WallJumpStunVerticalVelocity.
				if (wasJumping || Falling)
				{
					DoStun(WallJumpStunTime, true, false, new Vector3(horizontalVelocity * WallJumpStunHorizontalVelocityFactor, WallJumpStunVerticalVelocity, 0.0f), hit.collider.gameObject, true, WallJumpStunKnockbackAnimSpeed);
					FApp.SoundManager.PlaySoundSetAtPoint("FrankSigh", transform.position, 1.0f, 1.0f, false);
				}
				else
				{
					// On the ground, a stun applies only when the contact point lies within 89
					// degrees of the heading. The stun velocity's -25 on x is multiplied by the
					// direction in CalculateMovementAmount, which pushes the hero back from the
					// wall.
					Vector3 hitPosition = hit.point - transform.position;
					hitPosition.z = 0.0f;
					float angle = Vector3.Angle(horizontalDirection, hitPosition);
					if (angle < 89.0f && angle > -89.0f)
					{
						DoStun(0.25f, false, true, new Vector3(-25.0f, 5.0f, 0), hit.collider.gameObject, true);
					}
				}
				FApp.SoundManager.PlaySoundSetAtPoint(PlatformImpactSoundSetName, transform.position, 1.0f, 1.0f, false);
			}
			
			return;
		}
		
		//  Check for head bonks.
		bool normalInlineWithDown = VectorsWithinAngle(hit.normal, Vector3.down, 45.0f);
		// A normal within 45 degrees of down means something overhead was struck; the mob
		// component is looked for on the hit object and then on its parent.
		if (normalInlineWithDown)
		{
			FMob mob = hit.gameObject.GetComponent<FMob>();
			if (mob == null)
			{
				if (hit.gameObject.transform.parent != null)
				{
					mob = hit.gameObject.transform.parent.gameObject.GetComponent<FMob>();
				}
			}
			if (mob != null &&
				mob.HeadButtable)
			{
				mob.HeadButt(gameObject);
			}
			else if (Jumping)
			{
				//  If we are jumping and hit our heads, turn around the vertical velocity so we come down now.
				if (mVerticalVelocity > 0.0f)
				{
					// Only upward speed is removed, so gravity then brings the hero down; the
					// head-grind stat adds this frame's horizontal travel.
					mVerticalVelocity = 0.0f;
				}
				FApp.StatManager.Event(null, FStat.StatAction.AddHeadGrindDistance, Mathf.Abs(movementAmount.x));
			}
			return;						
		}
	}
	
	
	/// <summary>
	/// Predicts where the hero will be, with separate horizontal and vertical times taken from the
	/// x and y of timespan. A stunned hero reports its current position. Vertical motion is ignored
	/// on the ground or when neither jumping nor falling, and otherwise limited to 2 units either
	/// way.
	/// </summary>
	public Vector3 ProjectPosition(Vector3 timespan)
	{
		if (Stunned)
		{
			//  We need to take the stun position variance out
			//  for lightning projectile tracking.
			return transform.position;
		}
		
		Vector3 p = Vector3.zero;
		p.x = horizontalDirection.x * horizontalVelocity * timespan.x;
		p.y = mVerticalVelocity * timespan.y;
		//	Limit only for hitpoint checking. 
		//	We don't want this to interfere with projectiling.
		if (Grounded ||
			(!Jumping &&
			!Falling))
		{
			p.y = 0.0f;
		}
		else
		{
			p.y = Mathf.Clamp(p.y, -2.0f, 2.0f);
		}
		p = p + transform.position;
		return p;
	}
	
	/// <summary>
	/// The slime step plays in addition to a normal or mecha step. The mecha step replaces the
	/// normal step when it has a sound set.
	/// </summary>
	public void PlayFootstepSound()
	{
		if (Slimed && mSlimeFootstepSoundSet != null)
		{
			mSlimeFootstepSoundSet.PlayAtPoint(transform.position, 1.0f, 1.0f, false);
		}
		if (MechaLegs && mMechaFootstepSoundSet != null)
		{
			mMechaFootstepSoundSet.PlayAtPoint(transform.position, 1.0f, 1.0f, false);
		}
		else if (mFootstepSoundSet != null)
		{
			mFootstepSoundSet.PlayAtPoint(transform.position, 1.0f, 1.0f, false);
		}
	}
	
	/// <summary>
	/// Only switches trail emission, so trail segments already drawn fade out on their own.
	/// </summary>
	public void EnableStompEffects(bool enable)
	{
		if (StompTrail != null)
		{
			TimedTrailRenderer tr = StompTrail.GetComponent<TimedTrailRenderer>();
			if (tr != null)
			{
				tr.emit = enable;
			}
		}
	}
	
	/// <summary>
	/// Switching the magnet loop on from inactive also restarts the birth and death burst and
	/// clears the end-effect flag, so the next expiry plays its burst again.
	/// </summary>
	public void EnableMagnetEffects(bool enable)
	{
		if (MagnetParticle != null)
		{
			if (enable == true &&
				!MagnetParticle.activeSelf)
			{
				mPlayedEndMagnetEffect = false;
				if (MagnetBirthDeathParticle != null)
				{
					EnableEffectObject(MagnetBirthDeathParticle, true);
				}
			}
			EnableEffectObject(MagnetParticle, enable);
		}
	}
	
	public void EnableInvulnerableEffects(bool enable)
	{
		if (InvulnerableParticle != null)
		{
			EnableEffectObject(InvulnerableParticle, enable);
		}
	}

	/// <summary>
	/// Enabling activates the object, cancels any pending deactivation and restarts its particles
	/// and trails. Disabling an active object stops its particles and deactivates it 2 seconds
	/// later so they can fade.
	/// </summary>
	protected void EnableEffectObject(GameObject obj, bool enable)
	{
		if (obj == null)
		{
			return;
		}
		if (enable)
		{
			if (!obj.activeSelf)
			{
				obj.SetActive(true);
			}
			RemoveFromDeactivateList(obj);
			obj.PlayParticleSystemsAndTrailsRecursive();
		}
		else
		{
			if (obj.activeSelf)
			{
				obj.StopParticleSystemsAndTrailsRecursive();
				// Give it time to stop.
				AddToDeactivateList(obj, 2.0f);
			}
		}
	}
	
	/// <summary>
	/// Every stomp landing checks a radius of 3 for stomp-affected objects, mecha or not. Only
	/// objects under the current floor's floor object react.
	/// </summary>
	protected void ProcessStompAffected()
	{
		//  Get nearby stomp-affected objects and let them react to the stomp.
		Collider[] colliders = Physics.OverlapSphere(gameObject.transform.position, cMechaFrankStompRadius);
		foreach (Collider c in colliders)
		{
			if (c.gameObject.layer != FPhysicsLayers.StompAffectedIndex)
				continue;
			
			FStompAffected s = c.gameObject.GetComponent<FStompAffected>();
			if (s == null)
			{
				continue;
			}
			
			//  Only do something on our current floor.
			FFloor currentFloor = FApp.World.GetFloor(FloorID);
			if (currentFloor != null &&
				s.gameObject.HasAncestor(currentFloor.FloorObject))
			{
				s.StompNearby();
			}
		}
	}
	
	/// <summary>
	/// The first tap starts the hero running in the world hero's current direction. Later taps
	/// queue a jump only when not already jumping.
	/// </summary>
	public void StartTap()
	{
		if (!Moving)
		{
			QueueMove(FApp.World.Hero.HorizontalDirection);
		}
		else if (!Jumping)
		{
			QueueJump();
		}
	}
	
	/// <summary>
	/// Adds a flat amount, capped at the maximum. A negative value lowers hitpoints without
	/// triggering death.
	/// </summary>
	public void RefillHealth(float v)
	{
		mHitpoints += v;
		if (mHitpoints > MaximumHitpoints)
		{
			mHitpoints = MaximumHitpoints;
		}
	}
	
	/// <summary>
	/// The fraction is taken of the maximum, so 0.25 with a maximum of 8 adds 2 hitpoints, capped
	/// at the maximum.
	/// </summary>
	public void RefillHealthPercentage(float v)
	{
		float amount = v * MaximumHitpoints;
		mHitpoints += amount;
		if (mHitpoints > MaximumHitpoints)
		{
			mHitpoints = MaximumHitpoints;
		}
	}
	
	/// <summary>
	/// Each renderer's materials array is read, recoloured and assigned back. Unity's materials
	/// property works on per-renderer material instances, so other objects sharing the material are
	/// not recoloured.
	/// </summary>
	public void SetTintColor(Color color)
	{
		if (mSkinnedMeshRenderers == null)
		{
			return;
		}
		foreach (SkinnedMeshRenderer renderer in mSkinnedMeshRenderers)
		{
			Material[] mats = renderer.materials;
			foreach (Material mat in mats)
			{
				mat.color = color;
			}
			renderer.materials = mats;
		}
	}
	
	public void PlayStompEffects()
	{
		StartCoroutine(PlayStompEffectsCoroutine());
	}
	
	/// <summary>
	/// Plays the stomp land sound at once. It then takes a pooled particle object, the mecha one
	/// once MechaFrank is enabled, plays it at the hero for 2 seconds of scaled time and hands it
	/// back to the pool.
	/// </summary>
	public IEnumerator PlayStompEffectsCoroutine()
	{
		FApp.SoundManager.PlaySoundSetAtPoint(StompLandSoundSetName, transform.position, 1.0f, 1.0f, false);
		string effect;
		if (mMechaFrankBonusEnabled)
		{
			effect = MechaStompLandEffect;
		}
		else
		{
			effect = StompLandEffect;
		}
		if (effect != null)
		{
			GameObject particle = FObjectManager.GetObject(effect);
			if (particle != null)
			{
				particle.transform.position = gameObject.transform.position;
				ParticleSystem system = particle.GetComponent<ParticleSystem>();
				system.Play();
				yield return new WaitForSeconds(2.0f);
				system.Stop();
				FObjectManager.ReleaseObject(particle);
			}
		}
	}
	
	/// <summary>
	/// The first child room is taken whatever its side. A later child replaces it only if it lies
	/// at or left of the hero and closer. With rooms at x 0, 50 and 100 and the hero at 70, the
	/// room at 50 is returned.
	/// </summary>
	public GameObject CurrentRoom()
	{
		FFloor floor = FApp.World.GetFloor(FloorID);
		if (floor == null ||
			floor.FloorObject == null)
		{
			return null;
		}
		GameObject closestRoom = null;
		float closestRoomDistance = 0.0f;
		for (int i=0; i < floor.FloorObject.gameObject.transform.childCount; i++)
		{
			GameObject room = floor.FloorObject.gameObject.transform.GetChild(i).gameObject;
			if (room == null)
			{
				continue;
			}
			if (closestRoom == null)
			{
				closestRoom = room;
				closestRoomDistance = transform.position.x - room.transform.position.x;
			}
			else
			{
				float roomDistance = transform.position.x - room.transform.position.x;
				if (roomDistance < 0.0f)
				{
					//  Room should always be to our left.
					continue;
				}
				if (roomDistance < closestRoomDistance)
				{
					closestRoom = room;
					closestRoomDistance = roomDistance;
				}
			}
		}
		return closestRoom;
	}
	
	//  This is a rough estimate because this doesn't take into account your floor direction.
	public float GetGranularFloor()
	{
		//  Floor 0, x position == 0 :  0.0f
		//  Floor 0, x position = 110 : (110 / 336) + 1 = 1.32738095238f
		//  Floor 0, x position = 132 : (132 / 336) + 1 = 1.39285714286f
		//  Floor 1, x position = 168 : 1 + 1 = 2.0f
		//  Floor 2, x position = 336 : 2 + 1 = 3.0f
		
		FFloor floor = FApp.World.GetFloor(mFloorID);
		// Without a valid floor, the estimate is zero.
		if (floor == null)
		{
			return 0.0f;
		}
	
		float floorDistance = FWorld.cFloorCoreWidth;
		float result = 0.0f;
		// A floor ID of 2 starts the estimate at 3, and the position across the floor adds a
		// fraction on top.
		result = mFloorID + 1;

		float xPart = 0.0f;
		if (floor.DefaultRunDirection.x < 0)
		{
			//  Going right to left.
			//  Slices to:  [336, 0]
			float xDelta = floorDistance - transform.position.x;
			xPart = xDelta / floorDistance;
		}
		else
		{
			//  Going left to right
			//  Slices to:  [0, 336]
			float xDelta = transform.position.x;
			xPart = xDelta / floorDistance;
		}

		// A fraction of zero or less adds nothing, and a fraction past 1 adds exactly 1, so a
		// position outside the core width never adds more than a whole floor.
		if (xPart > 0)
		{
			if (xPart > 1)
			{
				++result;
			}
			else
			{
				result += xPart;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Plays the on fire effect.
	/// </summary>
	public void PlayOnFireEffect()
	{
		// The timer is restarted to 2 seconds on every call; UpdateBuffs stops the particles when
		// it runs out.
		mOnFireEffectTimeRemaining = 2.0f;
		if (OnFireParticle != null)
		{
			EnableEffectObject(OnFireParticle.gameObject, true);
		}
	}
	
	protected float mOnFireEffectTimeRemaining = -1.0f;
	/// <summary>
	/// Clears the per-floor coin count and the damaged-on-floor flag, which AddCoins and DoDamage
	/// set during the floor.
	/// </summary>
	public void ResetFloorCounters()
	{
		mFloorCoins = 0;
		mTookDamageOnFloor = false;
	}
	
	/// <summary>
	/// Tells whether the projectile cooldown has run out, without starting a new one.
	/// </summary>
	public bool CanShootAt()
	{
		if (mProjectileBufferTimer > 0.0f)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Grants a shot only after the cooldown has run out, and restarts the cooldown from the
	/// ProjectileBuffer buff. With a buffer of 2, the next shot is refused for 2 seconds.
	/// </summary>
	public bool ShootAt()
	{
		if (mProjectileBufferTimer > 0.0f)
		{
			return false;
		}

		mProjectileBufferTimer = ProjectileBuffer;
		return true;
	}
	
	public void AddStompContact(FMob mob)
	{
		mStompContacts.Add(mob);
	}
	
	public void RemoveStompContact(FMob mob)
	{
		mStompContacts.Remove(mob);
	}

	/// <summary>
	/// The set is copied into a list first, because Stomp callbacks may add to or remove from
	/// mStompContacts while they run.
	/// </summary>
	protected void ProcessStompContacts()
	{
		//  Because the callback to Stomp may well remove mobs from mStompContacts, we need to 
		//  iterate over a copy rather than the given hashset.
		List<FMob> listOfMobContacts = new List<FMob>(mStompContacts.Count);
		foreach(FMob mob in mStompContacts)
		{
			listOfMobContacts.Add(mob);
		}
		for (int i = 0; i < listOfMobContacts.Count; i++)
		{
			listOfMobContacts[i].Stomp(mStompID);
		}
	}
	
	/// <summary>
	/// Logs the direction and position, then compares x against the floor's half width. Heading
	/// left, the first half is the right-hand side; heading right, it is the left-hand side.
	/// </summary>
	public bool InFirstHalfFloor()
	{
		FApp.Log("InFirstHalfFloor: hd.x=" + horizontalDirection.x + ", x=" + transform.position.x);
		if (horizontalDirection.x < 0)
		{
			if (transform.position.x >= FWorld.cFloorCoreHalfWidth)
			{
				return true;
			}
			return false;
		}
		else
		{
			if (transform.position.x <= FWorld.cFloorCoreHalfWidth)
			{
				return true;
			}
			return false;
		}
	}
			
	/// <summary>
	/// Returns false when the stomp collider is not a capsule; otherwise the radius becomes 2.
	/// </summary>
	public bool BoostStompCollider()
	{
		CapsuleCollider cc = StompCollider.GetComponent<Collider>() as CapsuleCollider;
		if (cc == null)
		{
			return false;
		}
		cc.radius = cStompBoostRadius;
		return true;
	}
	
	public bool BoostRetaliate()
	{
		Retaliate = true;
		return true;
	}
		
	/// <summary>
	/// Needs at least one charge, and spends it only when the floor returns nukeables in range.
	/// Projectiles are destroyed at once, and mobs are sorted by x distance and nuked in turn with
	/// growing delays under a slow-motion time scale. The progress toward the next charge is zeroed
	/// and the HUD nuke panel is hidden.
	/// </summary>
	public void DoNuke(float forwardLimit, float rearLimit, float delayInterval)
	{
		if (NukeCharges <= 0)
		{
			return;
		}
		
		List<GameObject> nukeables = FApp.World.GetHeroFloor()
			.GetNukeables(transform.position, horizontalDirection, forwardLimit, rearLimit);
		
		if (nukeables.Count <= 0)
		{
			FApp.SoundManager.PlaySoundSetAtPoint("NukeFail", transform.position, 1.0f, 1.0f, false);
			return;
		}
		
		NukeCharges--;
		FApp.SoundManager.PlaySoundSetAtPoint("NukeLaunch", transform.position, 1.0f, 1.0f, false);
		StartCoroutine (PlayNukeEffect());
		
		List<FMobDistanceSortEntry> sortedNukeables = new List<FMobDistanceSortEntry>();
		for (int i = 0; i < nukeables.Count; i++)
		{
			FMob mob = nukeables[i].GetComponent<FMob>();
			if (mob != null)
			{
				float dist = Mathf.Abs(mob.transform.position.x - transform.position.x);
				int j = 0;
				// Insertion keeps the list sorted by distance; the strict comparison places ties
				// after existing entries.
				for (; j < sortedNukeables.Count; j++)
				{
					if (dist < sortedNukeables[j].Distance)
					{
						sortedNukeables.Insert(j, new FMobDistanceSortEntry(mob, dist));
						break;
					}
				}
				if (j >= sortedNukeables.Count)
				{
					sortedNukeables.Add(new FMobDistanceSortEntry(mob, dist));
				}
			}
			else
			{
				FProjectile proj = nukeables[i].GetComponent<FProjectile>();
				if (proj != null)
				{
					proj.KillSelf();
				}
			}
		}
		
		// The progress is zeroed and the panel hidden even when only projectiles were destroyed.
		mNumberNukeStomps = 0;
		FApp.HUD.GameScreen.TurnOffNukePanel();
		
		if (sortedNukeables.Count <= 0)
		{
			return;
		}
		
		float delay = 0.2f;
		// With an interval of 0.3, mobs are nuked at 0.2, 0.5 and 0.8 seconds, and delay ends at
		// 1.1.
		for (int i = 0; i < sortedNukeables.Count; i++)
		{
			StartCoroutine(NukeMob(sortedNukeables[i].Mob, delay));
			delay += delayInterval;
		}
		
		// Slow mo logic
		float slowTimeScale = 0.25f;
		float slowDownTime = 0.2f;
		// Continuing that example, the extra time is 1.1 plus 0.3 minus 0.2, or 1.2. Time slows
		// over 0.2 seconds, holds for 0.24 and recovers over 0.96; the extra time is never less
		// than 0.5.
		float extraTime = delay + delayInterval - slowDownTime;
		extraTime = Mathf.Max (0.5f, extraTime); // make sure there is at least 0.5s of slow down time
		StartCoroutine(SlowAndResetTimeScale(slowTimeScale, slowDownTime, 0.2f * extraTime, 0.8f * extraTime));
	}
	
	/// <summary>
	/// The mob is marked at once so other code can see it is doomed. WaitForSeconds runs on scaled
	/// time, so slow motion stretches the delay in real time.
	/// </summary>
	public IEnumerator NukeMob(FMob mob, float delay)
	{
		mob.MarkedForNuke = true;
		yield return new WaitForSeconds(delay);
		mob.Nuke();
	}
	
	/// <summary>
	/// Ramps Time.timeScale down to the slow scale, holds it, then ramps it back, measuring phases
	/// with Time.time. Because Time.time is itself scaled, each phase lasts longer in real time
	/// while time is slowed, and the scale is set to exactly 1 when done.
	/// </summary>
	public IEnumerator SlowAndResetTimeScale(float slowTimeScale, float slowDownTime, float holdTime, float speedUpTime)
	{
		float startTime = Time.time;
		float phase2time = slowDownTime + holdTime;
		float phase3time = slowDownTime + holdTime + speedUpTime;
		while (true)
		{
			float delta = Time.time - startTime;
			if (delta < slowDownTime) // Ramp down to slow time scale
			{
				Time.timeScale = Mathf.Lerp(1f, slowTimeScale, delta / slowDownTime);
			}
			else if (delta < phase2time) // slow time scale
			{
				Time.timeScale = slowTimeScale;
			}
			else if (delta < phase3time) // ramp back up to full speed
			{
				Time.timeScale = Mathf.Lerp(slowTimeScale, 1f, (delta - phase2time) / speedUpTime);
			}
			else
			{
				break; // Done
			}
			yield return null;
		}
		
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Restores normal time after a delay in scaled seconds.
	/// </summary>
	public IEnumerator ResetTimeScale(float delay)
	{
		yield return new WaitForSeconds(delay);
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Stomps do not count while a charge is held or during the first-game tutorial. Crossing the
	/// target earns a charge, raises the target and shows a full panel. Otherwise the panel shows
	/// 25, 50 or 75 for the first quarter mark crossed.
	/// </summary>
	public void AddNukeStomp(int amount = 1)
	{
		if (NukeCharges > 0)
		{
			return;
		}
		if (FApp.CurrentPlayerData.FirstGameTutorial)
		{
			return;
		}
		// Thresholds compare floored counts. With a target of 10 and a modifier of 1.5, going from
		// 9 to 10.5 crosses the target.
		int stompsBefore = Mathf.FloorToInt(mNumberNukeStomps);
		float scaledAmount = amount * mNukeStompModifier.Value;
		mNumberNukeStomps += scaledAmount;
		int stompsAfter = Mathf.FloorToInt(mNumberNukeStomps);
		if (stompsBefore < NukeStompTarget && stompsAfter >= NukeStompTarget)
		{
			NukeCharges++;
			NukeStompTarget += NukeStompTargetIncrement; 
			FApp.HUD.GameScreen.TurnOnNukePanel(100);
		}
		else
		{
			// Integer division rounds the marks down: a target of 10 gives marks at 2, 5 and 6. A
			// single jump past several marks shows only the lowest one.
			int quarter = NukeStompTarget / 4;
			int half = NukeStompTarget / 2;
			int threequarters = quarter * 3;
			if (stompsBefore < quarter && stompsAfter >= quarter)
			{
				FApp.HUD.GameScreen.TurnOnNukePanel(25);
			}
			else if (stompsBefore < half && stompsAfter >= half)
			{
				FApp.HUD.GameScreen.TurnOnNukePanel(50);
			}
			else if (stompsBefore < threequarters && stompsAfter >= threequarters)
			{
				FApp.HUD.GameScreen.TurnOnNukePanel(75);
			}
		}
	}
}

/*
 * Drives one enemy in a Unity scene. Start copies the patrol and projectile marker positions,
 * destroys the marker objects and primes the timers. Each Update then scales Time.deltaTime by the
 * world's mob time factor and passes it to the lifespan, movement and projectile logic. Movement
 * picks a signed horizontal speed per PatrolMode, folds jump impulses and gravity into
 * mCurrentFallVelocity, and hands the frame's displacement to a CharacterController, an
 * FMobController or the transform. Trigger contacts with the hero choose between stomp, touch
 * kill, attack animation and damage. Kills by stomp, nuke, touch, head butt or leaving the world
 * bounds all go through DoDeath, which sets mIsDead so later frames stop patrolling and firing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Public fields are inspector settings. The m-prefixed fields are runtime state, and Start resets
/// several of them, such as hitpoints, stomp id and floor id.
/// </summary>
public class FMob : MonoBehaviour
{
	/// <summary>
	/// Chooses the horizontal speed rule in UpdateMovement. None leaves mDoesPatrol false in Start.
	/// Normal is handled by the final else branch, which patrols back and forth between
	/// mPatrolStart and mPatrolEnd.
	/// </summary>
	public enum PatrolModes
	{
		None,
		Normal,
		KeepGoingForward,
		RunFromHero,
		RunFromHero2,
		RunTowardHero,
	}
	
	public PatrolModes PatrolMode = PatrolModes.Normal;
	
	public string VisibleName;
	public string VisibleArticle;

	// movement
	public GameObject AnimationObject;
	/// <summary>
	/// Also used by DoDamageTaken. A value of zero or less disables the pause in both places.
	/// </summary>
	public float		PausePatrolOnDamageTime = 0.4f; // time to pause when damaged or damaging
	/// <summary>
	/// Marker objects whose positions Start copies before destroying them. When a marker is absent
	/// the mob's own position is used, so with neither marker set the path length is zero and the
	/// mob does not patrol.
	/// </summary>
	public GameObject	PatrolStart;
	public GameObject	PatrolEnd;
	/// <summary>
	/// When the mob patrols, Start places it at a uniformly random fraction of the way along the
	/// path instead of at its scene position.
	/// </summary>
	public bool			RandomizePatrolPosition;
	public float		Speed = 3.0f;
	public float		Acceleration = 1.0f;
	/// <summary>
	/// Patrol speed at which the run clip plays at its authored rate. PlayRunAnim multiplies the
	/// clip speed by |velocity| / this value. Zero or less skips that scaling.
	/// </summary>
	public float		RunAnimationBaseSpeed = 10.0f;
	public string       RunAnim = "Run";
	/// <summary>
	/// Only applied in RunFromHero2 when neither a CharacterController nor an FMobController is
	/// present. It is added upward or downward according to mVerticalState.
	/// </summary>
	public float		VerticalSpeed;
	/// <summary>
	/// Reversing mirrors the x and/or y scale relative to the scale recorded in Start. IsFacingHero
	/// and FacePatrolDirection read facing from the sign of x scale.
	/// </summary>
	public bool			FlipXOnReverse = true;
	public bool			FlipYOnReverse;
	
	// hero stun
	public string		StunSoundSetName;
	/// <summary>
	/// ApplyDamage queues this stun on the hero when damage landed or AlwaysStun is set, and only
	/// when the hero is not retaliating.
	/// </summary>
	public float		HeroStunTime = 0.5f;
	public Vector3		HeroStunVelocity = new Vector3(-1.0f, 0.0f, 0.0f);
	public bool			AlwaysStun;
	
	// damage
	public string		LootTableName;
	public string		DamageSoundSetName;
	public bool			DoesDamage = true;
	/// <summary>
	/// A negative amount makes WillDamage return false, which disables contact damage and attack
	/// animations.
	/// </summary>
	public float		DamageAmount = 1.0f;
	public bool         HeadButtable;
	public bool         Stompable = true;
	public bool         DoesDamageWhenKilledByTouch = true;
	/// <summary>
	/// Checked by IsKilledWhenTouched. With KilledWhenTouchedByTypes null, any hero touch kills;
	/// otherwise the toucher must match one of the types.
	/// </summary>
	public bool			KilledWhenTouched;
	public bool			SpawnLootWhenKilledByTouch;
	public FTypeArray	KilledWhenTouchedByTypes;
	
	// attacks
	public List<string>	AttackAnims;

	// death
	public string       IdleAnim = "Idle";
	public string       DeathAnim = "Death";
	public GameObject	DeathParticle;
	public GameObject	DeathParticleSpawnAtObject;
	public float		DeathParticleKillTime = 2.0f;
	public bool         DestroyOnKill = true;
	/// <summary>
	/// A negative value means no time limit: Start sets the remaining time to float.MaxValue. Zero
	/// or more counts down in Update, and the object is destroyed once the count drops below zero.
	/// </summary>
	public float		Lifespan = -1;
	/// <summary>
	/// Destruction waits until the mob has been on screen once (mWasVisible), so a mob spawned off
	/// screen is not removed at once.
	/// </summary>
	public bool			DestroyWhenNotVisible;

	public bool			Moveable = true;
	
	// sounds
	public string		DeathSoundSetName;
	public string		DamageTakenSoundSetName;
	public string		DamageTakenAnimation;
	public float		DamageTakenSpeedIncrease;
	
	// movement
	public bool			MovesWhenOffscreen;
	
	// runfromhero
	public string		RunFromHeroStartSoundSet;
	/// <summary>
	/// In RunFromHero both distances are multiplied by the hero's LootRatModifier. RunTowardHero
	/// uses only the start distance, as its trigger range.
	/// </summary>
	public float		RunFromHeroStopDistance = 10.0f;
	public float		RunFromHeroStartDistance = 4.0f;
	/// <summary>
	/// Horizontal-only distance inside which projectiles are held back. A value below FUtil.Epsilon
	/// disables the check.
	/// </summary>
	public float		MinimumRange;
	
	// loot
	public FGibInfo		GibInfo;

	// hitpoints
	public float		MaximumHitpoints = 1.0f;
	
	// jump
	public enum JumpModes
	{
		None,
		Timed,
		Reactive,
		RunFromHero,
		Location,
	}
	
	public JumpModes	Jump = JumpModes.None;
	public float		JumpMinTime;
	public float		JumpMaxTime;
	/// <summary>
	/// Ticked in real delta time while the jump runs. Each frame, ProcessJumping adds
	/// JumpAcceleration times the animation-scaled delta to the upward velocity.
	/// </summary>
	public float		JumpDuration = 0.2f;
	public float		JumpAcceleration = 100;
	public FJumpLocation[]	JumpLocations;

	// animations
	public string		JumpAnim = "Jump";
	public string		JumpIdleAnim;
	public string		JumpLandAnim;

	public string		JumpSoundSetName;
	public string		JumpLandSoundSetName;
	
	// projectiles
	public enum ProjectileModes
	{
		None,
		Timed,
		Location,
		Volume,
	}
	
	public ProjectileModes		ProjectileMode = ProjectileModes.None;
	public enum ProjectileTargetModes
	{
		None,
		Forward,
		Hero,
	}
	
	public ProjectileTargetModes		ProjectileTargetMode = ProjectileTargetModes.None;
	public GameObject					ProjectilePrefab;
	/// <summary>
	/// Bounds of the random delay between shots in Timed and Volume modes. ResetProjectileTimer
	/// draws a new delay after every shot.
	/// </summary>
	public float						ProjectileMinTime;
	public float						ProjectileMaxTime;
	
	/// <summary>
	/// Marker for Location mode. Start copies its position and destroys it, and the mob fires each
	/// time it crosses that point along its patrol direction.
	/// </summary>
	public GameObject ProjectileLocation;
	public GameObject ProjectileLaunchFrom;
	/// <summary>
	/// Inverts how ProjectileFacingRight reads the x scale sign when choosing a Forward shot
	/// direction.
	/// </summary>
	public bool		  ProjectileRightIsPositiveXScale;
	public string ProjectileFireAnim;
	/// <summary>
	/// Seconds into the fire animation at which the projectile spawns. DoFireProjectile divides it
	/// by the animation speed, so slowed mobs fire later.
	/// </summary>
	public float  ProjectileFireTagTime;	
	
	public GameObject ProjectileVolume;
	/// <summary>
	/// One-shot flag. The first Volume update moves ProjectileVolume to the elevation of the mob's
	/// floor plus a fixed offset, then clears the flag.
	/// </summary>
	public bool		  SetProjectileVolumePosition;
	
	/// <summary>
	/// Passed to PausePatrol when a Hero-targeted shot fires from a mob with a patrol mode, so it
	/// stops while turning to shoot.
	/// </summary>
	public float	ProjectilePatrolPauseTime;
	
	public bool		Boss;
	public string	BossIcon;
	public string	BossText;
	
	protected CharacterController 	mCharacterController;
	protected FMobController	  	mMobController;
	/// <summary>
	/// Signed speed along mPatrolDirection. Positive moves from start toward end, and negative
	/// moves back.
	/// </summary>
	protected float					mCurrentPatrolVelocity;
	/// <summary>
	/// Vertical speed, positive upward. Jump impulses add to it, gravity subtracts from it on
	/// controller-driven mobs, and a grounded frame zeroes it.
	/// </summary>
	protected float					mCurrentFallVelocity;
	protected Vector3				mPatrolStart;
	protected Vector3				mPatrolEnd;
	/// <summary>
	/// Zero when the path is shorter than 0.1. The RunFromHero modes overwrite it with the hero's
	/// horizontal direction.
	/// </summary>
	protected Vector3  				mPatrolDirection; // normalized
	protected bool					mDoesPatrol;
	protected bool					mIsDead;
	protected float					mOriginalScaleX = 1;
	protected float					mOriginalScaleY = 1;
	protected FLootTable			mLootTable;
	
	protected float					mJumpTimeLeft;
	protected bool					mIsJumping;
	
	protected Vector3				mProjectileLocation;
	protected float					mProjectileTimeLeft;
	/// <summary>
	/// Compared against the sign of GetProjectileLocationDot. A change of sign means the mob has
	/// just passed the projectile location.
	/// </summary>
	protected bool					mProjectileLocationGoingForward = true;  // tracks ability to shoot at location
	
	protected float					mRemainingLifespan;
	
	protected bool					mVisible;
	protected bool					mWasVisible;	// DestroyWhenNotVisible waits until it has been seen
	
	protected bool					mHeroInTargetVolume;
	/// <summary>
	/// Counts down in UpdateMovement. While it is positive, patrol velocity is held at zero and the
	/// stashed speed lives in mPreviousPatrolVelocity.
	/// </summary>
	protected float					mPatrolPauseTimer;
	
	protected float					mPreviousPatrolVelocity; // saved patrol velocity value while we are paused
	
	protected float					mHitpoints;
	
	/// <summary>
	/// Fraction of hitpoints left. For example, 2 of 4 gives 0.5. A maximum at or below epsilon
	/// returns 1 instead of dividing by it.
	/// </summary>
	public float Health {
		get {
			if(MaximumHitpoints <= FUtil.Epsilon)
			{
				return 1.0f;
			}
			return mHitpoints / MaximumHitpoints;
		}
	}
	
	public float Hitpoints {
		get {
			return mHitpoints;
		}
	}
	
	/// <summary>
	/// Last frame's maximum speed. A change beyond epsilon triggers a run animation refresh so the
	/// clip speed follows.
	/// </summary>
	protected float					mPreviousMaximumSpeed;
	
	// these are tracked so we don't get multiple stomps in on a mob during a single jump
	protected int					mPauseStompID = -1;
	
	protected bool					mQueuedMTFChange; // queue updates while we are off screen because sprite animations stop coming entirely and elapsed gets messed up
	
	/// <summary>
	/// Name of the clip most recently started through PlayAnim. Update and OnTriggerEnter use it to
	/// look up the AnimationState to adjust or measure.
	/// </summary>
	protected string				mLastPlayedAnim;
	
	/// <summary>
	/// RunFromHero2 switches between SpeedUp and SlowDown. RunTowardHero stays at None until the
	/// hero comes within range, then becomes Active.
	/// </summary>
	public enum RunState
	{
		None,
		Active,
		SpeedUp,
		SlowDown,
	}
	
	/// <summary>
	/// Direction of the RunFromHero2 vertical bob. It flips when the mob leaves a band measured
	/// from the hero's floor elevation.
	/// </summary>
	public enum VerticalState
	{
		GoingUp,
		GoingDown,
	}
	
	public enum AnimStates
	{
		Idle,
		Run,
		Jump,
		JumpIdle,
		JumpLand,
		Death,
		FireProjectile,
		Attack,
	}
	
	protected RunState		mRunState;
	protected VerticalState mVerticalState;
	/// <summary>
	/// Cached floor index for RunTowardHero. Start sets it to -1, which forces one
	/// CalculateHeroFloor call the first time it is needed.
	/// </summary>
	protected int			mFloorID;
	
	protected AnimStates	mAnimState;

	/// <summary>
	/// Initialisation runs once, and several steps depend on earlier ones: marker snapshots, then
	/// direction, then projectile timer, then start position, then grounding and speed.
	/// </summary>
	private void Start() 
	{
		// When rooms are not loaded, all setup is skipped and fields keep their declared defaults;
		// for example, mHitpoints stays 0.
		if(!FApp.RoomsLoaded)
		{
			return;
		}
		
		if(AnimationObject == null)
		{
			AnimationObject = gameObject;
		}
		
		AnimationObject.PrimeAnimation();
		
		// Either component may be missing. Which ones exist decides how movement is applied and
		// how isGrounded answers.
		mCharacterController = gameObject.GetComponent<CharacterController>();
		mMobController = GetComponent<FMobController>();
		
		mLootTable = FApp.LootTableManager.GetLootTable(LootTableName);
		
		if(PatrolStart != null)
		{
			// snapshop position
			mPatrolStart = PatrolStart.transform.position;
			// The marker is destroyed once its position is copied, and the field is cleared so
			// nothing later touches the destroyed object.
			DestroyObject(PatrolStart);
			PatrolStart = null;
		}
		else
		{
			mPatrolStart = gameObject.transform.position;
		}
		
		if(PatrolEnd != null)
		{
			mPatrolEnd = PatrolEnd.transform.position;
			DestroyObject(PatrolEnd);
			PatrolEnd = null;
		}
		else
		{
			mPatrolEnd = gameObject.transform.position;
		}
		
		// The direction is flattened to the XY plane. For example, start (0,0) and end (4,3) give
		// a magnitude of 5 and a direction of (0.8,0.6). Paths of 0.1 or less leave the mob
		// stationary.
		mPatrolDirection = (mPatrolEnd - mPatrolStart);
		mPatrolDirection.z = 0;
		float mag = mPatrolDirection.magnitude;
		if(mag > 0.1f)
		{
			if(PatrolMode != PatrolModes.None)
			{
				mDoesPatrol = true;
			}
			mPatrolDirection *= (1/mag);
		}
		else
		{
			mPatrolDirection = Vector3.zero;
		}
		
		if(ProjectileLocation != null)
		{
			// snapshop position
			mProjectileLocation = ProjectileLocation.transform.position;
			DestroyObject(ProjectileLocation);
			ProjectileLocation = null;
		}
		
		// Must follow the projectile-location snapshot and the direction setup, because it records
		// which side of the location the mob starts on.
		ResetProjectileTimer();
		
		// Recorded before any flipping. Every later facing decision compares the current scale
		// sign against these values.
		mOriginalScaleX = gameObject.transform.localScale.x;
		mOriginalScaleY = gameObject.transform.localScale.y;
			
		Vector3 startPosition = gameObject.transform.position;
		
		if(RandomizePatrolPosition)
		{
			if(mDoesPatrol)
			{
				// For example, a fraction of 0.25 on a path of length 8 places the mob 2 units
				// from the start along mPatrolDirection.
				float randomPosition = FApp.Random.RangeFloat(0.0f, 1.0f);
				Vector3 newPos = mPatrolDirection;
				newPos *= randomPosition*mag;
				newPos += mPatrolStart;
				startPosition = newPos;
			}
		}
		
		mQueuedMTFChange = false;
		
		foreach(FJumpLocation jumpLocation in JumpLocations)
		{
			jumpLocation.Start(gameObject);
		}
		ResetJumpTimer();
		
		gameObject.transform.position = startPosition;
		
		// Grounding happens after the final start position is applied, so the mob snaps down from
		// where it will actually begin.
		if(mMobController != null && mMobController.GroundAtStart)
		{
			mMobController.ForceToGround();
		}
		
		// Starts with a positive speed, so a normal patrol first heads from the start toward the
		// end.
		if(mDoesPatrol)
		{
			mCurrentPatrolVelocity = CalculateMaximumSpeed();
			mPreviousMaximumSpeed = mCurrentPatrolVelocity;
		}
		
		PlayDefaultAnim();

		// Fleeing modes adopt the hero's horizontal direction and mirror the sprite when the hero
		// faces left, so the mob runs the same way the hero is going.
		if(PatrolMode == PatrolModes.RunFromHero || PatrolMode == PatrolModes.RunFromHero2)
		{
			mPatrolDirection = FApp.Hero.HorizontalDirection;
			mRunState = RunState.SpeedUp;
			mVerticalState = VerticalState.GoingUp;
			if(FApp.Hero.HorizontalDirection.x < 0)
			{
				Vector3 scale = gameObject.transform.localScale;
				if(FlipXOnReverse)
				{
					scale.x = -mOriginalScaleX;
				}
				if(FlipYOnReverse)
				{
					scale.y = -mOriginalScaleY;
				}
				gameObject.transform.localScale = scale;				
			}
		}
		else if(PatrolMode == PatrolModes.RunTowardHero)
		{
			// RunTowardHero waits idle until UpdateMovement sees the hero on the same floor within
			// RunFromHeroStartDistance.
			mRunState = RunState.None;
			PlayIdleAnim();
		}
		
		// A negative Lifespan becomes float.MaxValue, so SetLifespan with protection on will
		// always accept a new value.
		if(Lifespan >= 0)
		{
			mRemainingLifespan = Lifespan;
		}
		else
		{
			mRemainingLifespan = float.MaxValue;
		}
		
		if(ProjectileLaunchFrom == null)
		{
			ProjectileLaunchFrom = gameObject;
		}
		
		FAnnounceObject announce = gameObject.GetComponent<FAnnounceObject>();
		if(announce != null)
		{
			announce.Init(true);
		}

		// Full health at start. A stomp id of -1 means none is recorded, and a floor id of -1
		// forces a floor lookup.
		mHitpoints = MaximumHitpoints;
		mPauseStompID = -1;
		mFloorID = -1;
		MarkedForNuke = false;
	}
	
	/// <summary>
	/// Per-frame driver. Every timer below uses the time-factor-scaled delta, so a factor of 0.5
	/// halves movement, countdowns and lifespan together.
	/// </summary>
	private void Update() 
	{
		FWorld world = FApp.World;
		
		// While paused, only the animation speed is reapplied when the time factor changes, so
		// clips freeze or resume with the world.
		if(world == null || world.Paused)
		{
			// world timefactor changed
			if(world != null && world.MobTimeFactorChanged)
			{
				if(AnimationObject != null && AnimationObject.GetComponent<Animation>() != null)
				{
					AnimationState state = AnimationObject.GetComponent<Animation>()[mLastPlayedAnim];
					if(state != null)
					{
						state.speed = CalculateAnimSpeed();
					}
				}
			}
			
			return;
		}
		
		// For example, a 0.02 s frame at MobTimeFactor 0.5 advances this mob by 0.01 s.
		float deltaTime = Time.deltaTime * world.MobTimeFactor;
	
		if(Lifespan >= 0)
		{
			mRemainingLifespan -= deltaTime;
			if(mRemainingLifespan < 0)
			{
				// Destroy is deferred by Unity, so the rest of this Update still runs this frame.
				Destroy(gameObject);
			}
		}
		// Removed only after it has been seen and then left view.
		if(DestroyWhenNotVisible && mWasVisible && !mVisible)
		{
			Destroy(gameObject);
		}

		if(Moveable)
		{
			Vector3 position = transform.position;
			
			// death by fall or bounds
			if(position.y < world.DeathFloor || position.x < FWorld.cDeathLeft || position.x > FWorld.cDeathRight)			
			{	
				// Falling below the death floor or leaving the horizontal bounds counts as a
				// bounds death. DoDeath(true) skips the animation, particles, stats and sound.
				DoDeath(true);
				Destroy(gameObject);
				return;
			}
			
			// Off-screen mobs freeze unless MovesWhenOffscreen is set. A time factor change seen
			// meanwhile is queued so the animation speed is refreshed once movement resumes.
			if(MovesWhenOffscreen || mVisible)
			{
				UpdateMovement(deltaTime);
			}
			else
			{
				if(world.MobTimeFactorChanged)
				{
					mQueuedMTFChange = true;
				}
			}
		}
		
		// Dead mobs never start new shots. A shot already waiting in DoFireProjectile checks
		// mIsDead itself.
		if(!mIsDead)
		{
			if(ProjectileMode != ProjectileModes.None)
			{
				UpdateProjectile(deltaTime);
			}
		}
	
	}
	
	/// <summary>
	/// Decides whether to fire this frame for the active ProjectileMode. A shot fires only when
	/// hero.ShootAt returns true, and a refused shot is tried again on a later frame.
	/// </summary>
	protected void UpdateProjectile(float deltaTime)
	{
		FWorld world = FApp.World;
		if(world == null)
		{
			return;
		}
		
		FHero hero = world.Hero;
		if(hero==null || hero.Alive == false)
		{
			return;
		}
		
		// A zero time factor, as in a hit pause, produces a zero delta and suppresses all firing.
		if(deltaTime < FUtil.Epsilon)
		{
			return;
		}
		
		// A mob queued for nuking stops shooting.
		if(MarkedForNuke)
		{
			return;
		}
			
		switch(ProjectileMode)
		{
		case ProjectileModes.Location:
			// no shooting while stunned
			if(hero.Stunned)
			{
				break;
			}

			if(InsideMinRange(hero.gameObject))
			{
				break;
			}
			
			// For example, if the location was ahead when the timer was reset (flag true), the dot
			// turns negative once the mob passes it and a shot fires. The reset then stores false,
			// so the next shot needs a crossing in the other direction.
			float dot = GetProjectileLocationDot();
			if((mProjectileLocationGoingForward && dot < 0)
			  || (!mProjectileLocationGoingForward && dot > 0))
			{
				// hero.ShootAt decides whether the shot may proceed. Only when it returns true are
				// the shot fired and the timer reset.
				if(hero.ShootAt())
				{
					FireProjectile();
					ResetProjectileTimer();
				}
			}
			break;
		case ProjectileModes.Timed:
			// The timer keeps running while the hero is stunned or too close, so the first frame
			// that allows a shot fires at once.
			mProjectileTimeLeft -= deltaTime;
			
			// no shooting while stunned
			if(hero.Stunned)
			{
				break;
			}
			
			if(InsideMinRange(hero.gameObject))
			{
				break;
			}
			
			if(mProjectileTimeLeft <= 0)
			{
				if(hero.ShootAt())
				{
					FireProjectile();
					ResetProjectileTimer();
				}
			}
			break;
		case ProjectileModes.Volume:
			// One-shot repositioning of the volume to the floor the mob stands on. Missing floor
			// data still clears the flag.
			if(ProjectileVolume != null && FApp.World != null && SetProjectileVolumePosition)
			{
				int floorID = FApp.World.CalculateHeroFloor(transform.position.y);
				FFloor floor = FApp.World.GetFloor(floorID);
				if(floor != null)
				{
					Vector3 pos = ProjectileVolume.transform.position;
					pos.y = floor.Elevation + 5.5f;
					ProjectileVolume.transform.position = pos;
				}
				SetProjectileVolumePosition = false;
			}
			// Time counts only while the hero is inside the volume. TargetVolumeTriggerEnter
			// zeroes the timer, so entry triggers an immediate shot when allowed.
			if(mHeroInTargetVolume)
			{					
				mProjectileTimeLeft -= deltaTime;
				
				// no shooting while stunned
				if(hero.Stunned)
				{
					break;
				}
				
				if(InsideMinRange(hero.gameObject))
				{
					break;
				}
				
				if(mProjectileTimeLeft <= 0)
				{
					if(hero.ShootAt())
					{
						FireProjectile();
						ResetProjectileTimer();
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Measures the x distance only. For example, with MinimumRange 3 a hero 2 units away
	/// horizontally is inside, whatever the height difference.
	/// </summary>
	protected bool InsideMinRange(GameObject go)
	{
		if(MinimumRange < FUtil.Epsilon)
		{
			return false;
		}
		
		float dist = Mathf.Abs(go.transform.position.x - transform.position.x);
		if(dist < MinimumRange)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds this frame's velocity: patrol speed by mode, animation transitions, jump impulses,
	/// then gravity, and finally a single Move call.
	/// </summary>
	protected void UpdateMovement(float deltaTime)
	{	
		// Sampled before this frame's Move, so it reflects the result of the previous move.
		bool grounded = isGrounded;

		// patrol
		Vector3 movementVelocity = Vector3.zero;
		// While a Location jump runs, patrol and gravity are skipped and the mob is left to
		// FParabolicMotion.
		bool jumpLocationJump = Jump == JumpModes.Location && mIsJumping;
		
		// we need to recalculate maximum speed each frame as spiders change speed because of the timefactor
		float maximumSpeed = CalculateMaximumSpeed();
		
		// Any change in the modifier-driven maximum speed forces the run animation to be replayed
		// at the new rate.
		bool maximumSpeedChanged = false;
		if(Mathf.Abs(maximumSpeed - mPreviousMaximumSpeed) > FUtil.Epsilon)
		{
			maximumSpeedChanged = true;
		}
		mPreviousMaximumSpeed = maximumSpeed;
		
		// Dead mobs stop horizontally, but the fall and gravity code below still moves a
		// controller-driven corpse.
		if(mIsDead)
		{
			mCurrentPatrolVelocity = 0;
		}
		else
		{
			bool wasPaused = false;
			bool isPaused = false;
			// When the pause expires, UnpausePatrol restores the stashed speed. Until then, any
			// nonzero speed set meanwhile (for example by DoDamageTaken) is stashed and zeroed.
			if(mPatrolPauseTimer > 0)
			{
				wasPaused = true;
				mPatrolPauseTimer -= deltaTime;
				if(mPatrolPauseTimer <= 0)
				{
					UnpausePatrol();
				}
				else
				{
					isPaused = true;
					if(Mathf.Abs(mCurrentPatrolVelocity) > 0)
					{
						mPreviousPatrolVelocity = mCurrentPatrolVelocity;
						mCurrentPatrolVelocity = 0;
					}
				}
			}	
			
			bool refreshAnim = false;
		
			if(mDoesPatrol && isPaused == false && jumpLocationJump == false)
			{
				// Always moves forward at full speed with the authored, unflipped scale.
				if(PatrolMode == PatrolModes.KeepGoingForward)
				{
					mCurrentPatrolVelocity = maximumSpeed;
					Vector3 scale = gameObject.transform.localScale;
					if(FlipXOnReverse)
					{
						scale.x = mOriginalScaleX;
					}
					if(FlipYOnReverse)
					{
						scale.y = mOriginalScaleY;
					}
					gameObject.transform.localScale = scale;
				}
				else if(PatrolMode == PatrolModes.RunTowardHero)
				{
					// Activation is one-shot. Once mRunState is Active the mob keeps its velocity,
					// and this branch no longer changes speed.
					if(mRunState == RunState.None)
					{
						if(mFloorID < 0)
						{
							mFloorID = FApp.World.CalculateHeroFloor(transform.position.y);
						}	
						
						if(mFloorID != FApp.Hero.FloorID)
						{
							// off the floor, don't run
							mCurrentPatrolVelocity = 0;
						}
						else
						{
							Vector3 diff = FApp.Hero.transform.position - transform.position;
							float dist = Mathf.Abs(diff.x);
							if(dist > RunFromHeroStartDistance)
							{
								mCurrentPatrolVelocity = 0;
							}
							else
							{
								mRunState = RunState.Active;
								if(IsFacingHero() == false)
								{
									FaceHero();
									// Flipping the sprite alone would not change the travel
									// direction, so the direction's x is negated too and positive
									// speed heads toward the hero.
									mPatrolDirection.x = -mPatrolDirection.x;
								}
								mCurrentPatrolVelocity = maximumSpeed; // max speed 
								refreshAnim = true;
								
								if(FApp.HUD != null && FApp.HUD.GameScreen != null)
								{
									FApp.HUD.GameScreen.ShowBossBar(gameObject, BossIcon, VisibleName, BossText);
								}
								FApp.SoundManager.PlaySoundSetAtPoint(RunFromHeroStartSoundSet, transform.position);
							}							
						}
					}
					else if(IsFacingHero() == false)
					{
						// After activation, turning away from the hero hides the boss bar without
						// changing speed.
						if(FApp.HUD != null && FApp.HUD.GameScreen != null)
						{
							FApp.HUD.GameScreen.HideBossBar(gameObject);
						}
					}
				}
				else if(PatrolMode == PatrolModes.RunFromHero)
				{
					// Distances are scaled by LootRatModifier. For example, a stop distance of 10
					// with a modifier of 1.5 stops the mob at 15 units.
					Vector3 diff = FApp.Hero.transform.position - transform.position;
					float dist = Mathf.Abs(diff.x);
					float lootRatModifier = FApp.Hero.LootRatModifier;
					// Positive speed means the mob is fleeing. It stops once far enough, and it
					// hops at a random speed when the hero stomps while the mob is grounded.
					if(mCurrentPatrolVelocity > 0)
					{
						if(dist > RunFromHeroStopDistance * lootRatModifier)
						{
							mCurrentPatrolVelocity = 0;
							refreshAnim = true;
						}
						else if(isGrounded && FApp.Hero.IsStomping)
						{
							mCurrentPatrolVelocity = FApp.Random.RangeFloat(maximumSpeed/4, maximumSpeed); // add some randomization so these guys don't line up
							SetJumping(true);
						}
					}
					else
					{
						// Idle mobs bolt at full speed when the hero is close and not jumping.
						bool playSound = false;
						if(dist < RunFromHeroStartDistance * lootRatModifier && FApp.Hero.Jumping == false)
						{
							mCurrentPatrolVelocity = maximumSpeed; // max speed 
							SetJumping(true);
							playSound = true;							
						}
						else if(isGrounded && FApp.Hero.IsStomping || dist < 0.25f || Mathf.Sign(diff.x) == Mathf.Sign(mPatrolDirection.x))
						{
							// Otherwise they start at a random speed when the hero stomps while
							// they are grounded, when the hero is within 0.25, or when the hero
							// lies on the side they face. && binds tighter than ||, so only the
							// stomp test needs grounding.
							mCurrentPatrolVelocity = FApp.Random.RangeFloat(maximumSpeed/4, maximumSpeed); // add some randomization so these guys don't line up
							SetJumping(true);
							playSound = true;
						}
						
						if(playSound)
						{
							FApp.SoundManager.PlaySoundSetAtPoint(RunFromHeroStartSoundSet, transform.position);
						}
					}
				}
				else if(PatrolMode == PatrolModes.RunFromHero2)
				{
					Vector3 diff = FApp.Hero.transform.position - transform.position;
					float dist = Mathf.Abs(diff.x);

					// Acceleration with hysteresis. SpeedUp continues until the hero is beyond the
					// stop distance, then SlowDown eases toward one sixth of maximum until the
					// hero returns within the start distance. For example, a maximum of 6 gives a
					// slow speed of 1.
					bool running = Mathf.Abs(mCurrentPatrolVelocity) > FUtil.Epsilon;
					if(running)
					{
						float slowSpeed = maximumSpeed / 6;
						
						if(mRunState == RunState.SpeedUp && dist > RunFromHeroStopDistance)
						{
							mRunState = RunState.SlowDown;
						}
						else if(mRunState == RunState.SlowDown && dist < RunFromHeroStartDistance)
						{
							mRunState = RunState.SpeedUp;
						}
						
						if(mRunState == RunState.SlowDown)
						{
							// The sign of the velocity is preserved. Magnitude is pulled toward
							// slowSpeed and clamped there, so a speed already below it jumps up to
							// it.
							if(mCurrentPatrolVelocity < 0)
							{
								mCurrentPatrolVelocity += Acceleration * deltaTime;
								if(mCurrentPatrolVelocity > -slowSpeed)
								{
									mCurrentPatrolVelocity = -slowSpeed;
								}
							}
							else
							{
								mCurrentPatrolVelocity -= Acceleration * deltaTime;
								if(mCurrentPatrolVelocity < slowSpeed)
								{
									mCurrentPatrolVelocity = slowSpeed;
								}
							}
						}
						else
						{
							if(mCurrentPatrolVelocity < 0)
							{
								mCurrentPatrolVelocity -= Acceleration * deltaTime;
								if(mCurrentPatrolVelocity < -maximumSpeed)
								{
									mCurrentPatrolVelocity = -maximumSpeed;
								}
							}
							else
							{
								mCurrentPatrolVelocity += Acceleration * deltaTime;
								if(mCurrentPatrolVelocity > maximumSpeed)
								{
									mCurrentPatrolVelocity = maximumSpeed;
								}
							}
						}
						
						// The vertical bob direction flips above the upper band edge and below the
						// lower one, both measured from the hero's floor. Nothing happens when the
						// floor lookup returns null.
						FFloor floor = FApp.World.GetFloor(FApp.Hero.FloorID);
						if(floor != null)
						{
							float floorMinY = 1.0f + floor.Elevation;
							float floorMaxY = 6.0f + floor.Elevation;
							
							if(mVerticalState == VerticalState.GoingUp)
							{
								if(transform.position.y > floorMaxY)
								{
									mVerticalState = VerticalState.GoingDown;
								}
							}
							if(mVerticalState == VerticalState.GoingDown)
							{
								if(transform.position.y < floorMinY)
								{
									mVerticalState = VerticalState.GoingUp;
								}
							}						
						}
					}
					else
					{
						if(dist < RunFromHeroStartDistance)
						{						
							// One frame of acceleration makes the speed nonzero, so next frame's
							// running test is true and the state machine takes over.
							mCurrentPatrolVelocity = Acceleration * deltaTime;
							FApp.SoundManager.PlaySoundSetAtPoint(RunFromHeroStartSoundSet, transform.position);
							
							refreshAnim = true;
						}
					}
				}
				else
				{					
					// Standard patrol. When the end lies behind the mob relative to
					// mPatrolDirection, it turns back; the same test against the start turns it
					// forward. In between, the speed is left as is.
					Vector3 curToEnd = mPatrolEnd - gameObject.transform.position;
					curToEnd.Normalize();
					float dot = Vector3.Dot(curToEnd, mPatrolDirection);
					// For example, with start x=0 and end x=10, a mob at x=11 gets a curToEnd of
					// (-1,0,0) and a dot of -1, so it reverses. Standing exactly on the end
					// normalizes a zero vector, giving a dot of 0, which also reverses.
					if(dot <= 0.0f)
					{
						mCurrentPatrolVelocity = -maximumSpeed;
						Vector3 scale = gameObject.transform.localScale;
						if(FlipXOnReverse)
						{
							scale.x = -mOriginalScaleX;
						}
						if(FlipYOnReverse)
						{
							scale.y = -mOriginalScaleY;
						}
						gameObject.transform.localScale = scale;
					}
					else
					{
						Vector3 curToStart = gameObject.transform.position - mPatrolStart;
						curToStart.Normalize();
						dot = Vector3.Dot(curToStart, mPatrolDirection);
						if(dot <= 0.0f)
						{
							mCurrentPatrolVelocity = maximumSpeed;
							Vector3 scale = gameObject.transform.localScale;
							if(FlipXOnReverse)
							{
								scale.x = mOriginalScaleX;
							}
							if(FlipYOnReverse)
							{
								scale.y = mOriginalScaleY;
							}
							gameObject.transform.localScale = scale;
						}
					}
				}
				
				// The animation is replayed only on a pause edge, a speed change, a time factor
				// change (live or queued) or a mode start.
				if(wasPaused != isPaused || maximumSpeedChanged || FApp.World.MobTimeFactorChanged || mQueuedMTFChange || refreshAnim)
				{	
					PlayDefaultAnim();
					mQueuedMTFChange = false;
				}
			}
			else
			{
				// Non-patrolling mobs only refresh their idle clip speed when the time factor
				// changes.
				if(mAnimState == AnimStates.Idle)
				{
					if(FApp.World.MobTimeFactorChanged || mQueuedMTFChange)
					{
						PlayDefaultAnim();
						mQueuedMTFChange = false;
					}
				}
			}
			
			// Landing sequence: Jump switches to JumpIdle when its clip ends in the air, JumpIdle
			// switches to JumpLand on touching ground, and JumpLand returns to default when its
			// clip ends. Without an Animation component the waits are skipped.
			if(grounded)
			{
				if(mAnimState == AnimStates.JumpLand)
				{
					if(AnimationObject.GetComponent<Animation>() == null || AnimationObject.HasAnimEnded(JumpLandAnim, 0.01f))
					{
						PlayDefaultAnim();
					}
				}
				else if(mAnimState == AnimStates.JumpIdle)
				{
					PlayJumpLandAnim();
				}
			}
			else
			{
				if(mAnimState == AnimStates.Jump)
				{
					if(AnimationObject.GetComponent<Animation>() == null || AnimationObject.HasAnimEnded(JumpAnim, 0.01f))
					{
						PlayJumpIdleAnim();
					}
				}
			}
			
			// Signed speed times unit direction. For example, -3 along (1,0,0) moves 3 units per
			// second toward -x.
			movementVelocity = mCurrentPatrolVelocity * mPatrolDirection;
			
			// With a controller the patrol adds no vertical motion, because vertical motion comes
			// only from mCurrentFallVelocity.
			if(mCharacterController != null || mMobController != null)
			{
				movementVelocity.y = 0;
			}
			else if(PatrolMode == PatrolModes.RunFromHero2)
			{
				if(mVerticalState == VerticalState.GoingUp)
				{
					movementVelocity.y = VerticalSpeed;
				}
				else
				{
					movementVelocity.y = -VerticalSpeed;
				}
			}
			
			// Zeroed before the jump code, so a jump starting this frame begins from rest.
			if(grounded)
			{
				mCurrentFallVelocity = 0;
			}
			
			switch(Jump)
			{
			// Location jumps start when any jump location reports a trigger. ProcessJumping ends
			// the jump once the FParabolicMotion component is gone.
			case JumpModes.Location:
				if(mIsJumping)
				{
					ProcessJumping(deltaTime);
				}
				else 
				{
					// More than one location reporting in the same frame calls SetJumping
					// repeatedly, restarting the jump animation each time.
					foreach(FJumpLocation jumpLocation in JumpLocations)
					{
						if(jumpLocation.Update(gameObject))
						{
							SetJumping(true);
						}
					}						
				}
				break;
			// Waits a random JumpMinTime..JumpMaxTime, then jumps for JumpDuration.
			case JumpModes.Timed:
				if(mIsJumping)
				{
					ProcessJumping(deltaTime);
				}
				else 
				{
					mJumpTimeLeft -= deltaTime;
					if(mJumpTimeLeft <= 0)
					{
						SetJumping(true);
					}
				}
				break;
			// Jumps in reaction to a hero stomp while grounded.
			case JumpModes.Reactive:
				if(mIsJumping)
				{
					ProcessJumping(deltaTime);
				}
				else 
				{
					if(FApp.Hero.IsStomping && isGrounded)
					{
						SetJumping(true);
					}
				}
				break;
			case JumpModes.RunFromHero:
				// only process jumping in RunFromHero mode
				if(mIsJumping)
				{
					ProcessJumping(deltaTime);
				}
				break;
			}
		}
		
		// Gravity applies only to controller-driven mobs. Without a controller, isGrounded is
		// always true, so a living mob's fall velocity was zeroed above.
		if(!jumpLocationJump)
		{
			if(grounded == false)
			{
				if(mCharacterController != null || mMobController != null)
				{
					mCurrentFallVelocity -= deltaTime * FApp.World.Gravity;
				}
			}
			movementVelocity.y += mCurrentFallVelocity;
		}
		
		// Displacement is velocity times delta. For example, 4 units/s over 0.02 s moves 0.08.
		Vector3 mvmt = deltaTime * movementVelocity;
		if(mCharacterController != null)
		{
			mCharacterController.Move(mvmt);	
		}
		else if(mMobController != null)
		{
			mMobController.Move(mvmt);
		}
		else if(!mIsDead && mvmt.sqrMagnitude > 0.0000001f)
		{
			// Transform-moved mobs skip negligible moves and do not move at all once dead.
			gameObject.transform.position += deltaTime * movementVelocity;			
		}
	}
	
	/// <summary>
	/// Reads whichever controller exists, CharacterController first.
	/// </summary>
	public bool isGrounded {
		get {
			if(mCharacterController != null)
			{
				return mCharacterController.isGrounded;
			}
			else if(mMobController != null)
			{
				return mMobController.isGrounded;
			}
			return true; // if no character controller, just pretend we are always grounded			
		}
	}
	
	/// <summary>
	/// One field serves two meanings: remaining jump time while jumping, or the wait before the
	/// next timed jump. Callers must set mIsJumping before calling.
	/// </summary>
	public void ResetJumpTimer()
	{
		if(mIsJumping)
		{
			mJumpTimeLeft = JumpDuration;
		}
		else
		{
			mJumpTimeLeft = FApp.Random.RangeFloat(JumpMinTime, JumpMaxTime);
		}
	}
	
	/// <summary>
	/// Draws the next shot delay and records which side of the projectile location the mob is on. A
	/// dot of exactly 0 counts as behind.
	/// </summary>
	public void ResetProjectileTimer()
	{
		mProjectileTimeLeft= FApp.Random.RangeFloat(ProjectileMinTime, ProjectileMaxTime);
		float dot = GetProjectileLocationDot();
		if(dot > 0)
		{
			mProjectileLocationGoingForward = true;
		}
		else
		{
			mProjectileLocationGoingForward = false;
		}
	}
	
	/// <summary>
	/// Applies hero.Damage as a stomp. A stompID equal to mPauseStompID is ignored, so one jump
	/// cannot stomp the same mob repeatedly.
	/// </summary>
	public void Stomp(int stompID = -1)
	{
		if(mIsDead)
		{
			// already goin to die, don't do anything
			return;
		}
		
		if(!Stompable)
		{
			return;
		}
		
		// Both defaults are -1, so a stomp without an id is ignored while no stomp id is recorded.
		if(stompID == mPauseStompID)
		{
			return;
		}
		
		FHero hero = FApp.Hero; 
		
		mHitpoints -= hero.Damage;
		// For example, 3 hitpoints hit for 1 leaves 2 and takes the DoDamageTaken path. Anything
		// below epsilon is treated as dead and clamped to 0.
		if(mHitpoints < FUtil.Epsilon)
		{
			mHitpoints = 0;
			
			DoDeath();
			
			SpawnLoot(hero.gameObject);
		
			// Only damaging mobs count toward the hero's nuke stomps.
			if(DoesDamage)
			{
				hero.AddNukeStomp(1);
			}
		}
		else
		{
			DoDamageTaken(stompID);
		}
	}
	
	/// <summary>
	/// Set externally. While true, the mob neither fires projectiles nor hurts the hero on contact.
	/// </summary>
	public bool MarkedForNuke {
		get;
		set;
	}
	
	/// <summary>
	/// Kills regardless of Stompable or hitpoints, drops loot for the hero and adds the nuke effect
	/// and sound.
	/// </summary>
	public void Nuke()
	{
		if(mIsDead)
		{
			// already goin to die, don't do anything
			return;
		}
		
		mHitpoints = 0;
		
		DoDeath();
		
		SpawnLoot(FApp.Hero.gameObject);
		
		SpawnNukeParticle();
		FApp.SoundManager.PlaySoundSetAtPoint("NukeImpact", transform.position);
	}
	
	/// <summary>
	/// Handles contact with any collider. The hero is recognised by its StompCollider or by a
	/// parent object carrying FHero, and each contact resolves to stomp, touch kill, attack or
	/// plain damage.
	/// </summary>
	private void OnTriggerEnter(Collider other) 
	{		
		if(mIsDead)
		{
			return;
		}
		
		// if we are a new stomp target, we have to ignore it for this frame
		if(FApp.HUD != null && FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.Announcement != null && gameObject == FApp.HUD.GameScreen.Announcement.Target)
		{
			return;
		}
		
		GameObject otherObject = other.gameObject;
		FHero hero = FApp.Hero;
		
		// The hero is told about every stomp-collider contact, even with unstompable mobs.
		// Processing continues only when a stomp is actually possible.
		if(hero && otherObject == hero.StompCollider)
		{
			hero.AddStompContact(this);
			
			if(!Stompable || !hero.IsStomping)
			{
				return;
			}
		}
		
		// Only colliders whose parent carries FHero count as hero hits.
		if(otherObject.transform.parent != null)
		{
			GameObject otherParent = otherObject.transform.parent.gameObject;
			if(otherParent != null && otherParent.GetComponent<FHero>() != null)
			{
				if(hero.Alive == false)
				{
					return;
				}
				
				// did he stomp us?
				bool doDamage = true;
				
				int stompID = -1;
				
				// Any stomping contact suppresses contact damage, even when this collider is not
				// the one that performs the stomp.
				bool doesStomp = Stompable && hero.IsStomping;
				if(doesStomp)
				{
					if(otherObject == FApp.Hero.StompCollider)
					{
						Stomp(hero.StompID);
					}
					doDamage = false;
				}
							
				// Stomp may already have killed the mob, in which case touch kill is skipped.
				if(!mIsDead)
				{
					// Touch-kill types and hero retaliation both kill outright. Loot drops for
					// touch kills only when configured, on a stomp, or on retaliation.
					if(IsKilledWhenTouched(hero.gameObject) || (hero.Retaliate && DoesDamage))
					{
						mHitpoints = 0;
						
						DoDeath();
						
						if(SpawnLootWhenKilledByTouch || doesStomp || hero.Retaliate)
						{
							SpawnLoot(hero.gameObject);
						}

						if(!DoesDamageWhenKilledByTouch && !hero.Retaliate)
						{
							doDamage = false;
						}
						
						if(!IsKilledWhenTouched(hero.gameObject) && hero.Retaliate && !hero.IsStomping)
						{
							FApp.SoundManager.PlaySoundSetAtPoint("Retaliate", transform.position);
							SpawnRetaliateParticle();
						}
					}
				}
				
				if(doDamage && !MarkedForNuke)
				{
					// The attack path needs animations, a time factor above 0.1 and a hit that
					// WillDamage allows. Damage then comes later through AttackTag rather than
					// here.
					bool hasAttackAnim = AttackAnims != null && AttackAnims.Count > 0 && FApp.World.MobTimeFactor > 0.1f && WillDamage();
					
					bool played = false;
					bool damaged = false;
					if(!mIsDead)
					{						
						if(hasAttackAnim)
						{
							FaceHero();
							
							PlayAttackAnim();
							
							float length = 0;
							// The clip length becomes the patrol pause, so the mob resumes moving
							// when the attack animation finishes. A missing state gives a zero
							// length, and PausePatrol ignores it.
							AnimationState state = AnimationObject.GetComponent<Animation>()[mLastPlayedAnim];
							if(state != null)
							{
								length = state.length;
							}
							
							if(mDoesPatrol)
							{
								PausePatrol(length);
							}
							
							// A short stun with a fixed knockback vector is queued immediately,
							// separate from ApplyDamage's stun.
							hero.QueueStun(0.1f, false, true, new Vector3(-25, 1, 0));
							
							played = true;
						}
						else if(mDoesPatrol && PausePatrolOnDamageTime > 0)
						{
							if(stompID >= 0)
							{
								mPauseStompID = stompID;
							}
							
							PausePatrol(PausePatrolOnDamageTime);
							PlayDefaultAnim();
						}
					}
					
					// Damage is applied here only without an attack animation. The returned flag
					// controls which sound plays.
					if(!hasAttackAnim)
					{
						damaged = ApplyDamage();
					}
					
					// so sounds don't play together
					if(!damaged && played)
					{
						FApp.SoundManager.PlaySoundSetAtPoint(StunSoundSetName, transform.position);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Paired with the AddStompContact in OnTriggerEnter.
	/// </summary>
	public void OnTriggerExit(Collider other) 
	{
		GameObject otherObject = other.gameObject;
		
		FHero hero = FApp.Hero;
		if(hero != null && otherObject == FApp.Hero.StompCollider)
		{
			hero.RemoveStompContact(this);
		}
	}
	
	/// <summary>
	/// Destroy and disable both unregister from the hero so it keeps no stale stomp contact.
	/// </summary>
	public void OnDestroy()
	{
		RemoveStompContact();
	}
	
	public void OnDisable()
	{
		RemoveStompContact();
	}
	
	/// <summary>
	/// Safe to call repeatedly, since removal happens whether or not this mob is still registered.
	/// </summary>
	protected void RemoveStompContact()
	{
		FHero hero = FApp.Hero;
		if(hero != null)
		{
			hero.RemoveStompContact(this);
		}
	}	
	
	/// <summary>
	/// Restores the stashed speed and turns the sprite to match it. Clearing the stomp id lets a
	/// later jump stomp again.
	/// </summary>
	protected void UnpausePatrol()
	{
		mPatrolPauseTimer = 0.0f;
		mCurrentPatrolVelocity = mPreviousPatrolVelocity;
		mPauseStompID = -1;
		
		FacePatrolDirection();
	}
	
	/// <summary>
	/// Zero or negative durations are ignored.
	/// </summary>
	protected void PausePatrol(float duration)
	{
		if(duration <= 0)
		{
			return;
		}
		
		mPatrolPauseTimer = duration;
		// The speed is stashed only while moving, so pausing an already paused mob keeps the
		// original speed. For example, speed 3 paused twice still resumes at 3.
		if(Mathf.Abs(mCurrentPatrolVelocity) > FUtil.Epsilon)
		{
			mPreviousPatrolVelocity = mCurrentPatrolVelocity;
		}
		mCurrentPatrolVelocity = 0;
	}
	
	/// <summary>
	/// True only when the mob is configured to damage (DoesDamage and a non-negative amount) and
	/// the hero is not invincible.
	/// </summary>
	protected bool WillDamage()
	{
		if(!DoesDamage || DamageAmount < 0)
		{
			return false;
		}
		
		FHero hero = FApp.Hero; 
		if(hero.Invincible)
		{
			return false;
		}
		
		return true;		
	}
	
	/// <summary>
	/// Queues DamageAmount on the hero with the mob's names and returns whether it landed.
	/// </summary>
	protected bool ApplyDamage()
	{		
		bool damaged = false;
		
		FHero hero = FApp.Hero; 
		if(WillDamage())
		{
			damaged = hero.QueueDamage(DamageAmount, gameObject, VisibleName, VisibleArticle);
			if(damaged)
			{
				FApp.SoundManager.PlaySoundSetAtPoint(DamageSoundSetName, transform.position);
			}
		}
		// The stun follows a successful hit or AlwaysStun. The stun sound plays only when no
		// damage sound already played.
		if(damaged || AlwaysStun)
		{
			if(HeroStunTime > 0 && !hero.Retaliate)
			{
				// flip x
				Vector3 flippedVelocity = HeroStunVelocity;
				flippedVelocity.x *= hero.HorizontalDirection.x;
				
				hero.QueueStun(HeroStunTime, false, true, HeroStunVelocity);
				
				// so sounds don't play together
				if(!damaged)
				{
					FApp.SoundManager.PlaySoundSetAtPoint(StunSoundSetName, transform.position);
				}
			}
		}
		
		return damaged;
	}
	
	public void AttackTag()
	{		
		// always before, but changed to hit player only on hit
		FApp.Hero.QueueMove();
		
		ApplyDamage();
	}
	
	/// <summary>
	/// Decides whether contact with toucher kills this mob.
	/// </summary>
	public bool IsKilledWhenTouched(GameObject toucher)
	{
		if(!KilledWhenTouched)
		{
			return false;
		}
		
		// A null type list means any toucher qualifies.
		if(KilledWhenTouchedByTypes == null)
		{
			return true;
		}
		
		if(FTypeManager.MatchesAnyType(toucher, KilledWhenTouchedByTypes))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Adds upward acceleration for the remaining jump time. Location jumps are driven elsewhere
	/// and only wait for FParabolicMotion to disappear.
	/// </summary>
	protected void ProcessJumping(float deltaTime)
	{
		if(Jump == JumpModes.Location)
		{
			FParabolicMotion pm = GetComponent<FParabolicMotion>();
			if(pm == null)
			{
				SetJumping(false);
			}
			return;
		}
		
		// Animation speed is adjusted for time factors. We need to update the jump amount accordingly.
		float animDeltaTime = deltaTime * CalculateAnimSpeed();
		
		// At 50 fps with JumpDuration 0.2 and JumpAcceleration 100, an animation speed of 1 adds
		// about 2 per frame for 10 frames (about 20 in total). At speed 0.5 the same 10 frames add
		// about 1 each, because the timer ticks in unscaled delta.
		if(mJumpTimeLeft < animDeltaTime)
		{
			animDeltaTime = mJumpTimeLeft;
			SetJumping(false);
		}
		else
		{
			mJumpTimeLeft -= deltaTime;
		}
		mCurrentFallVelocity += animDeltaTime * JumpAcceleration;			
	}
	
	/// <summary>
	/// Positive when the projectile location lies ahead along the patrol direction. A zero patrol
	/// direction always gives 0, so Location mode never fires.
	/// </summary>
	protected float GetProjectileLocationDot()
	{
		Vector3 curToEnd = mProjectileLocation - gameObject.transform.position;
		curToEnd.Normalize();
		return Vector3.Dot(curToEnd, mPatrolDirection);
	}
	
	/// <summary>
	/// Kills outright, ignoring hitpoints, when HeadButtable, and drops loot toward the butter.
	/// </summary>
	public void HeadButt(GameObject butter)
	{
		if(!HeadButtable)
		{
			return;
		}
		
		DoDeath();
		
		SpawnLoot(butter);
	}
	
	private void SpawnLoot(GameObject target)
	{
		FUtil.SpawnAutoMagnetLoot(gameObject.transform.position, target, mLootTable);
	}
		
	/// <summary>
	/// Takes a pooled instance by the prefab's name and places it at the spawn object or at the
	/// mob.
	/// </summary>
	private void SpawnDeathParticle()
	{
		GameObject particle = FObjectManager.GetObject(DeathParticle.name);
		if(particle == null)
		{
			Debug.LogError("did not get death particle from pool: " + DeathParticle.name);
			return;
		}
		
		if(DeathParticleSpawnAtObject != null)
		{			
			particle.transform.position = DeathParticleSpawnAtObject.transform.position;			
		}
		else
		{
			particle.transform.position = gameObject.transform.position;
		}
		
		// The fade is configured only when first added. A pooled particle that already carries one
		// keeps its earlier settings.
		FLifespanAlphaFade fade = particle.GetComponent<FLifespanAlphaFade>();
		if(fade == null)
		{
			fade = particle.AddComponent<FLifespanAlphaFade>();
			fade.FadeDelay = DeathParticleKillTime;
			fade.FadeTime = 0;
		}
	}
	
	/// <summary>
	/// Same pooling and placement as the death particle, with a 6 s fade delay for the nuke effect.
	/// </summary>
	private void SpawnNukeParticle()
	{
		GameObject particle = FObjectManager.GetObject("FXNuke");
		if(particle == null)
		{
			Debug.LogError("did not get nuke particle from pool");
			return;
		}
		
		if(DeathParticleSpawnAtObject != null)
		{			
			particle.transform.position = DeathParticleSpawnAtObject.transform.position;			
		}
		else
		{
			particle.transform.position = gameObject.transform.position;
		}
		
		FLifespanAlphaFade fade = particle.GetComponent<FLifespanAlphaFade>();
		if(fade == null)
		{
			fade = particle.AddComponent<FLifespanAlphaFade>();
			fade.FadeDelay = 6.0f;
			fade.FadeTime = 0;
		}
	}
	
	private void SpawnRetaliateParticle()
	{
		GameObject particle = FObjectManager.GetObject("FXRetaliate");
		if(particle == null)
		{
			Debug.LogError("did not get retaliate particle from pool");
			return;
		}
		
		if(DeathParticleSpawnAtObject != null)
		{			
			particle.transform.position = DeathParticleSpawnAtObject.transform.position;			
		}
		else
		{
			particle.transform.position = gameObject.transform.position;
		}
		
		FLifespanAlphaFade fade = particle.GetComponent<FLifespanAlphaFade>();
		if(fade == null)
		{
			fade = particle.AddComponent<FLifespanAlphaFade>();
			fade.FadeDelay = 1.0f;
			fade.FadeTime = 0;
		}
	}
	
	/// <summary>
	/// Shared kill routine. It stops jumping and marks the mob dead before notifying listeners, and
	/// boundsDeath skips all presentation and stats.
	/// </summary>
	private void DoDeath(bool boundsDeath = false)
	{
		SetJumping(false);
		// Upward velocity is dropped so the mob does not keep rising. Existing downward speed is
		// kept.
		if(mCurrentFallVelocity > 0)
		{
			mCurrentFallVelocity = 0;
		}
		
		// needed for bounds deaths, which delete us
		mIsDead = true;
		
		FGameplayEventHandler geh = GetComponent<FGameplayEventHandler>();
		if(geh != null)
		{
			geh.OnKill(gameObject);
		}
		
		if(PatrolMode == PatrolModes.RunTowardHero && FApp.HUD != null && FApp.HUD.GameScreen != null)
		{
			FApp.HUD.GameScreen.HideBossBar(gameObject);
		}
		
		// Non-bounds deaths play the animation, particle, gibs and sound, and record Kill (plus
		// SuperKill when the hero's MechaFrankOn is set).
		if(!boundsDeath)
		{
			PlayDeathAnim();
			
			if(DeathParticle != null)
			{
				SpawnDeathParticle();
			}
			
			FApp.StatManager.Event(gameObject, FStat.StatAction.Kill, 1);
			if(FApp.Hero.MechaFrankOn)
			{
				FApp.StatManager.Event(gameObject, FStat.StatAction.SuperKill, 1);
			}
			
			if(GibInfo != null)
			{
				GibInfo.SpawnGibs(gameObject.transform.position);
			}
			FApp.SoundManager.PlaySoundSetAtPoint(DeathSoundSetName, transform.position);
		}
		
		// Destroy is deferred, so the death animation started above is cut short when
		// DestroyOnKill is set.
		if(DestroyOnKill)
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Feedback for a non-lethal hit: sound, the death particle, a patrol pause with the damage
	/// animation, an optional permanent speed boost and a boss update.
	/// </summary>
	public void DoDamageTaken(int stompID = -1)
	{
		FApp.SoundManager.PlaySoundSetAtPoint(DamageTakenSoundSetName, transform.position);
			
		if(DeathParticle != null)
		{
			SpawnDeathParticle();
		}
		
		if(mDoesPatrol && PausePatrolOnDamageTime > 0)
		{
			if(stompID >= 0)
			{
				mPauseStompID = stompID;
			}
			
			PausePatrol(PausePatrolOnDamageTime);
			PlayAnim(DamageTakenAnimation, 1.0f);
		}
			
		// For example, Speed 3 with an increase of 1 becomes 4, and the current velocity is set to
		// that positive maximum.
		if(Mathf.Abs(DamageTakenSpeedIncrease) > 0.0f)
		{
			Speed += DamageTakenSpeedIncrease;
			mCurrentPatrolVelocity = CalculateMaximumSpeed();
		}
		
		if(Boss)
		{
			FBossEvent be = GetComponent<FBossEvent>();
			if(be != null)
			{
				// The boss event receives the remaining hitpoints rounded up, for example 1.2
				// becomes 2.
				be.DamageTaken(Mathf.CeilToInt(mHitpoints));
			}
		}
	}
	
	/// <summary>
	/// A null or empty name does nothing, and mLastPlayedAnim keeps the previous clip.
	/// </summary>
	public void PlayAnim(string animName, float speed = 1.0f)
	{
		if(string.IsNullOrEmpty(animName))
		{
			return;
		}
		
		AnimationObject.PlayAnim(animName, speed, true);
		mLastPlayedAnim = animName;
	}
	
	/// <summary>
	/// Only switches the mode and patrol flag. Direction, velocity and run state are left as they
	/// were.
	/// </summary>
	public void TriggerPatrolMode(PatrolModes newPatrolMode)
	{
		if(newPatrolMode == PatrolModes.None)
		{
			mDoesPatrol = false;
		}
		else
		{
			mDoesPatrol = true;
		}
		PatrolMode = newPatrolMode;			
	}
	
	/// <summary>
	/// With protection on, a shorter remaining time wins. For example, 3 s remaining ignores a
	/// request for 5, while the float.MaxValue set for a negative Lifespan accepts any request.
	/// </summary>
	public void SetLifespan(float lifespan, bool protectShorterExistingLifespan = true)
	{
		if(protectShorterExistingLifespan && mRemainingLifespan < lifespan)
		{
			return;
		}
		
		Lifespan = lifespan;
		mRemainingLifespan = lifespan;			
	}
	
	/// <summary>
	/// The shot is delayed to the animation's fire point, so it runs as a coroutine.
	/// </summary>
	public void FireProjectile()
	{
		StartCoroutine(DoFireProjectile());
	}
	
	/// <summary>
	/// Plays the fire animation, waits to the tag time, spawns and aims the projectile, then waits
	/// for the clip to end before returning to default.
	/// </summary>
	public IEnumerator DoFireProjectile()
	{		
		float fireTime = ProjectileFireTagTime;
		
		float animSpeed = CalculateAnimSpeed();
		
		// A zero animation speed (dead or hit pause) fires nothing. For example, a tag time of 0.5
		// at speed 0.5 waits 1 s.
		if(animSpeed > 0)
		{
			fireTime /= animSpeed;
			
			PlayProjectileFireAnim();
			yield return new WaitForSeconds(fireTime);
			
			// The mob may have died during the wait, in which case no projectile spawns.
			if(!mIsDead)
			{			
				GameObject go = Instantiate(ProjectilePrefab) as GameObject;
				if(go != null)
				{
					FProjectile fp = go.GetComponent<FProjectile>();
					if(fp == null)
					{
						Debug.LogError("Mob has a projectile set with no projectile script", gameObject);
						Destroy(go);
					}
					else
					{
						fp.Mob = this;				
						
						// The projectile shares the mob's parent, so it lives in the same
						// hierarchy rather than moving with the mob.
						go.transform.parent = transform.parent;
						
						Vector3 pos = ProjectileLaunchFrom.transform.position;
						go.transform.position = pos;
						
						// will get set to view of hero later
						go.transform.eulerAngles = new Vector3(0, 180.0f, 0);
						
						if(ProjectileTargetMode == FMob.ProjectileTargetModes.Forward)
						{
							bool toRight = ProjectileFacingRight();
							fp.SetDirection(toRight);
						}
						else if(ProjectileTargetMode == FMob.ProjectileTargetModes.Hero)
						{													
							Vector3 heroPosition = FApp.Hero.transform.position;
							heroPosition.y += 0.9f; // golf ball height of hero compared to his "feet" position 	
							
							Vector3 dir = heroPosition - pos;
							dir.Normalize();
							fp.SetDirection(dir);
							
							// Patrolling mobs pause for ProjectilePatrolPauseTime and then face
							// the hero. Stationary ones just turn.
							if(PatrolMode == PatrolModes.None)
							{
								FaceHero();
							}
							else
							{
								PausePatrol(ProjectilePatrolPauseTime);
								FaceHero();
							}
						}
						
						// The projectile's speed follows the same time scaling as the mob's
						// animation.
						fp.SpeedModifier = animSpeed;
						
						fp.Launch();
					}
				}
				
				// Stops waiting if another animation state took over, for example on death or an
				// attack.
				while(mAnimState == AnimStates.FireProjectile && AnimationObject.HasAnimEnded(ProjectileFireAnim) == false)
				{
					yield return null;
				}
				
				if(mAnimState == AnimStates.FireProjectile) // if we got killed this can happen
				{
					PlayDefaultAnim();
				}
			}
		}
	}
	
	protected void FaceHero()
	{
		if(!IsFacingHero())
		{
			FlipFacing();
		}
	}
	
	/// <summary>
	/// Facing is read from whether the x scale sign still matches the original. A hero directly
	/// above or below, with toHero.x of 0, counts as faced.
	/// </summary>
	protected bool IsFacingHero()
	{
		Vector3 heroPosition = FApp.Hero.transform.position;
		Vector3 toHero = heroPosition - transform.position;
		toHero.Normalize();
		
		bool faceRight = true;
		
		// For example, an original x scale of 1 and a current one of -1 means the mob is facing
		// left.
		if(Mathf.Sign(transform.localScale.x) != Mathf.Sign(mOriginalScaleX))
		{
			faceRight = false;
		}
		
		if(faceRight && toHero.x < 0)
		{
			return false;
		}
		if(!faceRight && toHero.x > 0)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Turns the sprite to match the sign of the patrol speed. Zero speed counts as moving left.
	/// </summary>
	protected void FacePatrolDirection()
	{
		bool faceRight = true;
		if(Mathf.Sign(transform.localScale.x) != Mathf.Sign(mOriginalScaleX))
		{
			faceRight = false;
		}
		
		bool right = MovingRight();
		if(right != faceRight)
		{
			FlipFacing();
		}		
	}
	
	/// <summary>
	/// Maps the x scale sign to a right or left shot according to ProjectileRightIsPositiveXScale.
	/// </summary>
	public bool ProjectileFacingRight()
	{
		if(ProjectileRightIsPositiveXScale)
		{
			return gameObject.transform.localScale.x > 0;
		}
		
		return gameObject.transform.localScale.x < 0;
	}
	
	public bool MovingRight()
	{
		if(mCurrentPatrolVelocity > 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The flag is set before ResetJumpTimer so the timer picks the jump duration or the next wait
	/// correctly.
	/// </summary>
	protected void SetJumping(bool jumping)
	{
		mIsJumping = jumping;
		ResetJumpTimer();
		
		if(jumping)
		{
			PlayJumpAnim();
		}
	}
		
	/// <summary>
	/// For example, a time factor of 1, velocity -5 and a base speed of 10 play the run clip at
	/// 0.5.
	/// </summary>
	protected void PlayRunAnim()
	{
		float speed = CalculateAnimSpeed();
		
		if(RunAnimationBaseSpeed > 0)
		{
			speed *= Math.Abs(mCurrentPatrolVelocity) / RunAnimationBaseSpeed;
		}
		PlayAnim(RunAnim, speed);
		mAnimState = AnimStates.Run;
	}
	
	protected void PlayIdleAnim()
	{	
		float speed = CalculateAnimSpeed();
		
		PlayAnim(IdleAnim, speed);
		mAnimState = AnimStates.Idle;
	}
	
	/// <summary>
	/// Runs only for patrolling mobs with a speed above epsilon; everything else idles.
	/// </summary>
	protected void PlayDefaultAnim()
	{		
		// if moving
		if(mDoesPatrol && Mathf.Abs(mCurrentPatrolVelocity) > FUtil.Epsilon)
		{
			PlayRunAnim();
		}
		else
		{
			PlayIdleAnim();
		}
	}
	
	protected void PlayJumpAnim()
	{
		PlayAnim(JumpAnim, 1.0f);
		mAnimState = AnimStates.Jump;
		FApp.SoundManager.PlaySoundSetAtPoint(JumpSoundSetName, transform.position);
	}
	
	protected void PlayJumpIdleAnim()
	{
		PlayAnim(JumpIdleAnim, 1.0f);
		mAnimState = AnimStates.JumpIdle;
	}
	
	protected void PlayJumpLandAnim()
	{
		PlayAnim(JumpLandAnim, 1.0f);
		mAnimState = AnimStates.JumpLand;
		FApp.SoundManager.PlaySoundSetAtPoint(JumpLandSoundSetName, transform.position);
	}
	
	protected void PlayDeathAnim()
	{
		PlayAnim(DeathAnim, 1.0f);
		mAnimState = AnimStates.Death;
	}
	
	protected void PlayAttackAnim()
	{
		if(AttackAnims == null || AttackAnims.Count < 1)
		{
			return;
		}
		
		float speed = CalculateAnimSpeed();
		
		// Picks one of the attack clips at random with FApp.Random.RangeInt.
		string anim = AttackAnims[FApp.Random.RangeInt(0, AttackAnims.Count-1)];
		
		PlayAnim(anim, speed);
		mAnimState = AnimStates.Attack;
	}
	
	protected void PlayProjectileFireAnim()
	{
		float speed = CalculateAnimSpeed();
		
		PlayAnim(ProjectileFireAnim, speed);
		mAnimState = AnimStates.FireProjectile;
	}
	
	/// <summary>
	/// Unity renderer visibility callbacks. They feed the off-screen movement skip and
	/// DestroyWhenNotVisible.
	/// </summary>
	private void OnBecameInvisible()
	{
		mVisible = false;
	}
	
	private void OnBecameVisible()
	{
		mVisible = true;
		mWasVisible = true;
	}
	
	// volume projectile mob
	
	private void TargetVolumeTriggerEnter(GameObject o)
	{
		// Volume mode only. Zeroing the timer makes UpdateProjectile fire on its next frame unless
		// the hero is stunned or within MinimumRange.
		if(ProjectileMode != ProjectileModes.Volume)
		{
			return;
		}
		
		if(FApp.Hero == null || o != FApp.Hero.gameObject)
		{
			return;
		}
		
		mHeroInTargetVolume = true;
		mProjectileTimeLeft = 0;
	}
	
	/// <summary>
	/// Stops the volume countdown once the hero leaves.
	/// </summary>
	private void TargetVolumeTriggerExit(GameObject o)
	{
		if(ProjectileMode != ProjectileModes.Volume)
		{
			return;
		}
		
		if(o != FApp.Hero.gameObject)
		{
			return;
		}
		
		mHeroInTargetVolume = false;
	}
	
	/// <summary>
	/// Editor-only preview of the gib spawn area.
	/// </summary>
	private void OnDrawGizmos()
	{		
		if(GibInfo != null && GibInfo.HasGibs)
		{
			GibInfo.DrawSpawnGizmo(transform.position);
		}
	}
	
	/// <summary>
	/// Mirrors x scale only. Y flips come solely from the FlipYOnReverse patrol code.
	/// </summary>
	protected void FlipFacing()
	{
		Vector3 scale = gameObject.transform.localScale;
		scale.x = -scale.x;
		gameObject.transform.localScale = scale;
	}
	
	// public since used for projectiles too
	public float CalculateMaximumSpeed()
	{	
		// Check order matters: no hero returns the raw Speed, a dead mob returns 0, RunFromHero
		// applies LootRatModifier, and spider-typed mobs apply SpiderSpeedModifier.
		FHero hero = FApp.Hero;
		if(hero == null)
		{
			// bestiary mode
			return Speed;
		}
		
		if(mIsDead)
		{
			return 0;
		}
		
		if(PatrolMode == PatrolModes.RunFromHero)
		{
			return Speed * FApp.Hero.LootRatModifier;
		}
		
		if(FTypeManager.IsType(gameObject, FType.TypeSpider))
		{
			return Speed * hero.SpiderSpeedModifier;
			
		}
		
		return Speed;
	}
	
	/// <summary>
	/// Multiplies MobTimeFactor by the spider modifier when it applies. For example, a factor of
	/// 0.5 with a modifier of 2 gives 1.0. A zero factor, zero modifier or dead mob gives 0, and a
	/// missing world or hero gives 1.
	/// </summary>
	public float CalculateAnimSpeed()
	{	
		if(FApp.World == null)
		{
			return 1;
		}
		
		FHero hero = FApp.Hero;
		if(hero == null)
		{
			return 1;
		}
		
		if(mIsDead)
		{
			return 0.0f;
		}
		
		float speed = 1.0f;
		
		// this is the hit pause, so freeze all
		if(FApp.World.MobTimeFactor <= FUtil.Epsilon)
		{
			return 0.0f;
		}
		speed *= FApp.World.MobTimeFactor;
		
		if(FTypeManager.IsType(gameObject, FType.TypeSpider))
		{
			if(hero.SpiderSpeedModifier <= FUtil.Epsilon)
			{
				return 0;
			}
			
			speed *= hero.SpiderSpeedModifier;
		}
		
		return speed;
	}	
}

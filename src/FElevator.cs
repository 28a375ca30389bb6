/*
 * Runs an elevator as a state machine that carries the hero up one floor. Contact with the hero
 * while idle queues a request for control of the hero. HeroControlTaken then updates the hero's
 * savings and stats and starts the close animation. Update and LateUpdate advance through closing,
 * ascending and opening by waiting for each named animation to stop playing. Once the doors open,
 * the floor panel is shown, and a panel button press makes LeaveElevator release the hero and
 * return the elevator to None. While the state is None, every frame re-aligns the elevator with
 * the hero's floor.
 */
using UnityEngine;

public class FElevator: MonoBehaviour
{
	public enum ElevatorSide
	{
		Left,
		Right,
	}
	
	protected enum ElevatorState
	{
		None,
		WaitingForControl,
		WaitingForUser,
		ClosingDoor,
		MovingUp,
		OpeningDoor,
		WaitingForExit,
	}
	
	public float FloorYOffset;
	public float MoveEpsilon = 0.05f;
	public float UpTravelTime = 1.5f;
	public float DownTravelTime = 0.5f;
	public float CameraDamping = 0.1f;
	public float CameraXOffset = 7;
	public ElevatorSide Side;
	public Vector3 BonusLootOffset;
	
	// animation
	public GameObject AnimationObject; // object with the animation in it, has sub objects
	public GameObject PlayerPositioningObject; // object that controls the position for the player
	public string OpenAnim;
	public string IdleAnim;
	public string AscendAnim;
	public string CloseAnim;
	public string OpenSound;
	public string AscendSound;
	public string CloseSound;
	
	protected int mCurrentFloorID;
	protected int mNextFloorID;
	protected ElevatorState mState;
	protected Vector3 mStartPoint;
	protected Vector3 mEndPoint;
	protected Vector3 mMovementVector;
	protected float mVelocity;
	protected bool mHasHeroControl;
	protected Vector3 mHeroEnterDirection;
	
	// Use this for initialization
	void Start()
	{
		Reset(true);
	}
	
	/// <summary>
	/// Passing false keeps both floor IDs, so the next SyncWithHeroFloor only moves the elevator if
	/// the hero's FloorID differs from the stored one.
	/// </summary>
	private void Reset(bool resetFloor)
	{
		if(resetFloor)
		{
			mCurrentFloorID = -1;
			mNextFloorID = -1;			
		}
		
		mState = ElevatorState.None;
		mStartPoint = Vector3.zero;
		mEndPoint = Vector3.zero;
		mMovementVector = Vector3.up;
		mVelocity = 1.0f;
		mHasHeroControl = false;
		mHeroEnterDirection = Vector3.zero;
	}

	public void SyncWithHeroFloor()
	{
		if(FApp.Hero == null)
		{
			return;
		}
		
		// The comparison makes this run once per floor change rather than every frame. It snaps
		// the elevator to that floor's elevation plus FloorYOffset, and the next floor becomes
		// current + 1.
		if(FApp.Hero.FloorID != mCurrentFloorID)
		{
			FFloor floor = FApp.World.GetFloor(FApp.Hero.FloorID);
			
			if(floor != null)
			{
				AnimationObject.PlayAnim(IdleAnim, 1.0f);
				Vector3 pos = transform.position;
				pos.y = floor.Elevation + FloorYOffset;
				transform.position = pos;
				mCurrentFloorID = floor.ID;
				mNextFloorID = mCurrentFloorID + 1; 
				
			}
		}
	}
	
	private void Update()
	{
		if(mState == ElevatorState.None)
		{
			SyncWithHeroFloor();
		}
		
		// The close branch waits until CloseAnim stops. If StartMovingUp finds no next floor, the
		// state stays ClosingDoor and the move is retried on later frames.
		if(mState == ElevatorState.ClosingDoor)
		{
			if(AnimationObject.GetComponent<Animation>().IsPlaying(CloseAnim))
			{
				return;
			}
			
			StartMovingUp();
		}
		
		if(mState == ElevatorState.OpeningDoor)
		{
			if(AnimationObject.GetComponent<Animation>().IsPlaying(OpenAnim))
			{
				return;
			}
			
			// Depth is zeroed once the doors are open, before the panel appears.
			Vector3 heroPos = FApp.World.Hero.transform.position;
			heroPos.z = 0;
			FApp.World.Hero.transform.position = heroPos;
			
			ShowElevatorPanel();
		}
	}
	
	private void LateUpdate()
	{
		if(AnimationObject == null)
		{
			return;
		}
		
			
		// The hero is pinned to the positioning object every frame of the ascent, in LateUpdate so
		// this runs after other per-frame movement. The doors open only when AscendAnim has
		// finished.
		if(mState == ElevatorState.MovingUp)
		{
			if(mHasHeroControl && PlayerPositioningObject != null)
			{
				PositionHeroByObject();
			}
			
			if(!AnimationObject.GetComponent<Animation>().IsPlaying(AscendAnim))
			{
				mState = ElevatorState.OpeningDoor;
				AnimationObject.PlayAnim(OpenAnim, 1.0f);
				FApp.SoundManager.PlaySoundSetAtPoint(OpenSound, transform.position, 1.0f, 1.0f, false, true);
			}
		}
	}
	
	private void EnterElevator(GameObject other)
	{
		if(FApp.Hero == null)
		{
			return;
		}
		
		// Only an idle elevator accepts the hero, so repeated contacts during a ride are ignored.
		if(mState != ElevatorState.None)
		{
			return;
		}
		
		if(other == FApp.Hero.gameObject)
		{
			WaitForHeroControl();
		}
		
	}
	
	private void ExitElevatorLog(GameObject other)
	{
	}
	
	private void WaitForHeroControl()
	{
		// The entry direction is stored so that LeaveElevator can send the hero back out the
		// opposite way.
		mHeroEnterDirection = FApp.Hero.HorizontalDirection;
		FApp.Hero.QueueExternalControl(gameObject);
		mState = ElevatorState.WaitingForControl;
	}	
	
	private void HeroControlTaken()
	{
		mHasHeroControl = true;
		// ElevatorCount is raised before CalculatePiggyBank, which reads it to decide whether
		// interest applies.
		FApp.Hero.ElevatorCount++;
		CalculatePiggyBank();
		PositionHeroByObject();
		FApp.Hero.ImmediateLowLeveDirectionChange();

		if(FApp.CurrentPlayerData.FirstGameTutorial)
		{
			FApp.CurrentPlayerData.FirstGameTutorial = false;
			FApp.CurrentPlayerData.Save();
		}
		
		if(AnimationObject != null)
		{
			mState = ElevatorState.ClosingDoor;
			AnimationObject.PlayAnim(CloseAnim, 1.0f);
			FApp.SoundManager.PlaySoundSetAtPoint(CloseSound, transform.position, 1.0f, 1.0f, false, true);
		}
		
		FApp.World.CountingTime = false;
		
		FFloor floor = FApp.World.GetFloor(FApp.Hero.FloorID);
		if(floor != null)
		{
			int spiderTag = FApp.FloorDescriptionManager.GetTagID("SpiderFloor");
			if(spiderTag >= 0 && floor.CountOfTagID(spiderTag) > 0)
			{
				FApp.StatManager.Event(null, FStat.StatAction.AddSpiderFloor, 1);
			}
			
			int skeletonTag = FApp.FloorDescriptionManager.GetTagID("SkeletonFloor");
			if(skeletonTag >= 0 && floor.CountOfTagID(skeletonTag) > 0)
			{
				FApp.StatManager.Event(null, FStat.StatAction.AddSkeletonFloor, 1);
			}
		}
		
		// Health is compared as a fraction, with Epsilon tolerance, so a value just under 1.0
		// still counts as full.
		if(FApp.Hero.Health >= (1.0f - FUtil.Epsilon))
		{
			FApp.StatManager.Event(null, FStat.StatAction.AddFullHealthFloor, 1);
		}
		
		if(!FApp.Hero.TookDamageOnFloor)
		{
			FApp.StatManager.Event(null, FStat.StatAction.AddNoDamageFloor, 1);
		}
	}
	
	private void PositionHeroByObject()
	{
		if(PlayerPositioningObject == null)
		{
			return;
		}
		
		FApp.World.Hero.transform.position = PlayerPositioningObject.transform.position;
	}
	
	private void CalculatePiggyBank()
	{
		float total = FApp.Hero.PiggyBankCoins;
		
		total += FApp.Hero.PiggyBankIncrement;
		
		// Interest applies only once ElevatorCount exceeds 1. For example, 100 coins with an
		// increment of 20 and interest 0.1 gives 120 × 1.1 = 132, and the result is then floored
		// to an integer.
		if(FApp.Hero.ElevatorCount > 1)
		{
			total *= (FApp.Hero.PiggyBankInterest + 1.0f);
		}
		
		FApp.Hero.PiggyBankCoins = Mathf.FloorToInt(total);
		
		if(FApp.Hero.PiggyBankCoins > 50000)
		{
			FApp.Hero.PiggyBankCoins = 50000; // MAGIC
		}
		
		FApp.StatManager.Event(null, FStat.StatAction.PiggyBankAmount, FApp.Hero.PiggyBankCoins);
	}
	
	private void ShowElevatorPanel()
	{
		FApp.HUD.GameScreen.ElevatorPanel.TurnOn(gameObject, mNextFloorID);
		mState = ElevatorState.WaitingForUser;
		
		// Objects are replaced for the floor after the one the panel targets.
		FApp.World.ReplaceExistingObjects(mNextFloorID + 1);
	}

	public void ElevatorButtonPressed()
	{
		LeaveElevator();
	}
	
	private void HideElevatorPanel()
	{
		FApp.HUD.GameScreen.ElevatorPanel.TurnOff();
	}
	
	private void StartMovingUp()
	{
		FFloor floor = FApp.World.GetFloor(mNextFloorID); // i.e. elevator floor id + 1
		
		if(floor == null)
		{
			return;
		}
		
		// The floor beyond the destination is generated before the ascent begins.
		FApp.World.GenerateFloor(mNextFloorID + 1);
		
		Vector3 endPoint = transform.position;
		endPoint.y = floor.Elevation + FloorYOffset;
		
		FApp.Camera.TurnOnInterpolateBoth(CameraDamping);
		FApp.Hero.RefillHealthPercentage(FApp.Hero.HealthRefill);
		
		if(AnimationObject != null)
		{
			mState = ElevatorState.MovingUp;
			AnimationObject.PlayAnim(AscendAnim, 1.0f);
			FApp.SoundManager.PlaySoundSetAtPoint(AscendSound, transform.position, 1.0f, 1.0f, false, true);
			FApp.World.ActivateFloor(FApp.Hero.FloorID + 2);
		}
		else
		{
			mState = ElevatorState.MovingUp;
			CalculateMovement(transform.position, endPoint, UpTravelTime);
		}
	}
	
	/// <summary>
	/// Depth is ignored: z is zeroed before the length is taken. For example, a rise of 6 units
	/// over UpTravelTime 1.5 gives a speed of 4 units per second along +y.
	/// </summary>
	private void CalculateMovement(Vector3 startPoint, Vector3 endPoint, float travelTime)
	{
		mStartPoint = startPoint;
		mEndPoint = endPoint;
		mMovementVector = endPoint - startPoint;
		mMovementVector.z = 0;
		float dist = mMovementVector.magnitude;
		mMovementVector.Normalize();
		mVelocity = dist / travelTime;
		
	}
	
	private void WaitForHeroExit()
	{
		
	}
	
	private void SpawnBonusLoot()
	{
		string upgradeName = FApp.HUD.GameScreen.ElevatorPanel.Result;
		FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(upgradeName);
		
		if(upgrade == null)
		{
			return;
		}

		Vector3 spawnPoint = FApp.Hero.gameObject.transform.position + BonusLootOffset;
		Vector3 spawnDirection;

		// An offset with x of exactly 0 sends the loot to the right.
		if(BonusLootOffset.x < 0)
		{
			spawnDirection = Vector3.left;
		}
		else
		{
			spawnDirection = Vector3.right;
		}
		
		FApp.Hero.ApplyUpgrade(upgrade, spawnPoint, spawnDirection, FApp.Hero.FloorID + 1);
		FApp.Hero.TrackBonus(upgrade.Name);
	}
	
	private void LeaveElevator()
	{
		mHasHeroControl = false;
		FApp.World.Hero.ReleaseExternalControl(gameObject);
		FApp.Hero.DoFloorIncreases();
		FApp.Hero.ResetFloorCounters();
		// The hero is moved opposite to the direction recorded on entry.
		FApp.World.Hero.QueueMove(-mHeroEnterDirection);
		FApp.Camera.TurnOffInterpolateBoth();
		FApp.World.CountingTime = true;
		FApp.StatManager.ResetFloorStats();
		// Loot comes from the upgrade name chosen in the panel. If no upgrade matches that name,
		// nothing spawns.
		SpawnBonusLoot();
		FApp.StatManager.Event(null, FStat.StatAction.AddFloor, 1);
		int floorCount = FApp.Hero.FloorID + 1;
		FApp.StatManager.Event(null, FStat.StatAction.MaxFloor, floorCount);
		FApp.StatManager.Event(null, FStat.StatAction.MaxFloor, (float)floorCount); // hypermax added to a different stat
		
		HideElevatorPanel();
		
		if(FApp.Hero.LowHealth)
		{
			FApp.StatManager.Event(null, FStat.StatAction.AddAlmostDeathFloorStart, 1);
		}
		
		Reset(false);
	}
}

/*
 * Runs one play session. Awake seeds the level random source. Start and its coroutine adopt or
 * spawn the hero and, in generation mode, build floors from a floor description. A state machine
 * then moves from Pregame through Active and Paused to PendingOver and Over. Each frame, Update
 * recomputes the mob time factor, advances game time, catches the hero's death and launches
 * fireballs on floors that ask for them. Floors live in a list looked up by index, and only the
 * hero's floor and its neighbours are kept active. Room, tag and loot counters and boost records
 * collected here answer queries from generation and reward code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FWorld : MonoBehaviour
{
    /// <summary>
    /// Pregame lasts until StartGame. Update moves Active to PendingOver when the hero dies.
    /// ResurrectHero returns PendingOver to Active, and FinishGame sets Over.
    /// </summary>
    public enum GameState
    {
        Pregame,
        Active,
        Paused,
        PendingOver,
        Over,
    }
    
    /// <summary>
    /// Stored by FinishGame. Quit is the one reason that skips saving player data and the HUD
    /// game-over screen.
    /// </summary>
    public enum GameOverReason
    {
        None,
        Death,
        TimeRanOut,
        Win,
        Quit,
    }
    
    /// <summary>
    /// Entries are matched by GameObject name against ForceHero, the player's saved hero, or a hero
    /// definition's Prefab. Entry 0 is the fallback choice.
    /// </summary>
    public GameObject[] HeroPrefabs;
    /// <summary>
    /// When set, this scene object's FHero becomes the hero and nothing is spawned.
    /// </summary>
    public GameObject StartingHero;
    public GameObject SpawnPoint;
    /// <summary>
    /// Turns on procedural floors. Init waits for floor descriptions to load and builds elevators
    /// plus floors 0 and 1. Floors left behind are destroyed rather than disabled.
    /// </summary>
    public bool TestGenerateLevel = false;
    /// <summary>
    /// A non-empty value accepts only a prefab of exactly this name. With no match no hero is
    /// spawned, and there is no fallback.
    /// </summary>
    public string ForceHero;
    /// <summary>
    /// The same description name is evaluated for every generated floor.
    /// </summary>
    public string FloorDescription;
    
    /// <summary>
    /// Vertical spacing of generated floors: floor 3 sits at 3 * 11 = 33.
    /// </summary>
    public const float cFloorHeight = 11.0f;

    protected FHero mHero;
    protected float gameTime = 0.0f;
    protected GameState gameState;
    protected bool mCountingTime;
    protected GameOverReason mGameOverReason;
    protected int mUpdateNumber;
    /// <summary>
    /// Frames Update may still run while the state is Paused. The Paused property stays false until
    /// this count drops to zero or below.
    /// </summary>
    protected int mPauseUpdatesToRun;
    /// <summary>
    /// Set to 0 while paused, otherwise to the hero's own factor. It is recomputed every frame,
    /// even outside play.
    /// </summary>
    protected float mMobTimeFactor;
    /// <summary>
    /// True only on a frame where the factor moved by more than FUtil.Epsilon.
    /// </summary>
    protected bool mMobTimeFactorChanged;
    protected FRandom mLevelRandom;
    protected int mRoomCount;
    protected List<FFloor> mFloors;
    /// <summary>
    /// Holds the floor ID while GenerateFloor runs and is reset to -1 when it finishes.
    /// </summary>
    public int FloorBeingGenerated {get; set;}
    protected bool mTimedGame = false;
    /// <summary>
    /// A Time.time threshold. It starts at 0, so the first qualifying frame fires at once.
    /// </summary>
    protected float mNextFireballTime;
    /// <summary>
    /// Set by Log so that Update writes two spacer lines after a frame that logged.
    /// </summary>
    protected bool mLoggedSomething;
    protected Camera mBackgroundCamera;
    /// <summary>
    /// Stays null until the first successful UseBoost, which is why readers check for null.
    /// </summary>
    protected List<FBoostInstance> mUsedBoosts = null;
    /// <summary>
    /// Set by AwardBoost when the hero dies and cleared again by ResurrectHero.
    /// </summary>
    protected FBoost mRewardBoost = null;

    /// <summary>
    /// -1 means no seed chosen yet; Awake always replaces it.
    /// </summary>
    protected int mLevelSeed = -1;
    /// <summary>
    /// Maps a room ID to the number of times TrackRoom saw it across the whole level.
    /// </summary>
    protected Dictionary<int, int> mLevelRoomCounts = new Dictionary<int, int>();
    /// <summary>
    /// Maps a tag ID to the number of tracked rooms placed while that tag was active.
    /// </summary>
    protected Dictionary<int, int> mLevelTagCounts = new Dictionary<int, int>();
    /// <summary>
    /// Maps a loot prefab name to its accumulated spawn count.
    /// </summary>
    protected Dictionary<string, int> mLootSpawnCounts = new Dictionary<string, int>();
    
    public const float cBasicPlatformWidth = 6f;
    /// <summary>
    /// Total width that a generated floor's rooms must add up to. Its half is 168.
    /// </summary>
    public const float cFloorCoreWidth = 336.0f;
    public const float cFloorCoreHalfWidth = cFloorCoreWidth * 0.5f;
    /// <summary>
    /// The death bounds lie 30 units beyond both ends of the core: cDeathRight = 336 - (-30) = 366.
    /// </summary>
    public const float cDeathLeft = -30;
    public const float cDeathRight = cFloorCoreWidth - cDeathLeft;
    
    public float Gravity = 10.0f;
    public float DeathFloor = -6.0f;
    public FHero Hero
    {
        get { return mHero; }
    }
    public bool Updating
    {
        // True in Pregame, Active and PendingOver, and while Paused with frames still to run.
        // False only when truly paused or Over.
        get { return !Paused && !GameOver; }
    }
    public bool Pregame
    {
        get { return gameState == GameState.Pregame; }
    }
    public bool Active
    {
        get { return gameState == GameState.Active; }
    }
    public bool PendingOver
    {
        get { return gameState == GameState.PendingOver; }
    }
    public bool Paused
    {
        // A Paused state with pending update frames counts as not paused, so those frames behave
        // like live ones.
        get { return (gameState == GameState.Paused && mPauseUpdatesToRun <= 0); }
    }
    public int PauseUpdatesToRun
    {
        get { return mPauseUpdatesToRun; }
        set { mPauseUpdatesToRun = value; }
    }
    public bool GameOver
    {
        get { return gameState == GameState.Over; }
    }
    public GameState GetGameState
    {
        get { return gameState; }
    }
    public GameOverReason GameOverResult
    {
        get { return mGameOverReason; }
    }
    
    public float GameTime
    {
        get { return gameTime; }
    }
    
    public string BucketedGameTime
    {
        // Game time grouped by FBucketer under the "GameTime" key. It feeds the game-over
        // analytics event.
        get { return FBucketer.Bucket("GameTime", GameTime); }
    }
    
    public bool CountingTime
    {
        get { return mCountingTime; }
        set { mCountingTime = value; }
    }
    
    public bool TimedGame
    {
        get { return mTimedGame; }
    }
    
    public FRandom LevelRandom
    {
        get { return mLevelRandom; }
    }
    
    public int LevelSeed
    {
        get { return mLevelSeed; }
        set
        {
            // Reseeding an existing generator makes later draws follow the new seed. Before Awake
            // creates the generator, only the number is stored.
            mLevelSeed = value;
            if (mLevelRandom != null)
            {
                mLevelRandom.SetSeed(mLevelSeed);
            }
        }
    }
    
    public int UpdateNumber
    {
        get { return mUpdateNumber; }
    }
    
    public List<FFloor> Floors
    {
        get { return mFloors; }
    }
    public float MobTimeFactor
    {
        get { return mMobTimeFactor; }
    }
    public bool MobTimeFactorChanged
    {
        get { return mMobTimeFactorChanged; }
    }
    public Camera BackgroundCamera
    {
        get { return mBackgroundCamera; }
        set { mBackgroundCamera = value; }
    }
    public FBoost RewardBoost
    {
        get { return mRewardBoost; }
    }
    public bool RewardBoostShown {get; set;}
    public List<FBoostInstance> UsedBoosts
    {
        get { return mUsedBoosts; }
    }
    
    void
    Awake()
    {
        // FApp is initialised before this world registers itself, so other systems can reach it
        // through FApp.World.
        FApp.Init();
        FApp.World = this;

        // A seed queued in FApp.NextLevelSeed is used once and then cleared, so the next level
        // gets a fresh random one unless another is queued.
        mLevelSeed = FApp.NextLevelSeed;
        if ( mLevelSeed >= 0 )
        {
            FApp.NextLevelSeed = -1;
        }
        else
        {
            // With no seed queued, one is drawn from 0 up to, but not including, Int32.MaxValue.
            mLevelSeed = Random.Range(0, System.Int32.MaxValue);
        }
        mLevelRandom = new FRandom(mLevelSeed);
        // The loot table manager's GameOver call runs here, before any play, as well as in
        // FinishGame.
        FApp.LootTableManager.GameOver();
    }
    
    // Use this for initialization
    protected void
    Start () 
    {
        FApp.Log("world start, level seed = " + mLevelSeed + ", FirstGameTutorial=" + FApp.CurrentPlayerData.FirstGameTutorial + ".", true, true);
        // Unity runs a coroutine synchronously up to its first yield. So unless it has to wait for
        // loading, the hero is spawned before the fields below are set.
        StartCoroutine(WaitForLoadingThenInit());
        mUpdateNumber = 0;
        CountingTime = true;
        // Play does not begin until StartGame moves the state to Active.
        gameState = GameState.Pregame;
        mPauseUpdatesToRun = 0;
        mMobTimeFactor = 1.0f;
        mMobTimeFactorChanged = false;
    }
    
    IEnumerator 
    WaitForLoadingThenInit()
    {
        // Only generation mode needs the floor descriptions, and it polls once per frame until
        // they are loaded.
        if (TestGenerateLevel)
        {
            while (!FApp.FloorDescriptionManager.Loaded)
            {
                yield return 0;
            }
        }
                
        
        // A scene-placed hero skips SpawnHero, so its hero definition's InitHeroInstance is not
        // applied here.
        if (StartingHero != null)
        {
            mHero = StartingHero.GetComponent(typeof(FHero)) as FHero;
            FApp.Camera.FocusObject = mHero.gameObject;
        }
        else
        {
            SpawnHero(null);
        }
        

        // GenerateLevelCore must come first because it creates the empty floor list that
        // GenerateFloor appends to. Floors 0 and 1 are then built in order.
        if (TestGenerateLevel)
        {
            GenerateLevelCore();
            for (int i = 0; i < 2; i++)
            {
                GenerateFloor(i);
            }
        }

        // After waiting one frame, the coroutine looks up the background camera and adds the game
        // screen.
        yield return null;
        GameObject backgroundCameraObject = GameObject.Find("BackgroundSkyCamera");
        if (backgroundCameraObject != null)
        {
            mBackgroundCamera = backgroundCameraObject.GetComponent<Camera>();
        }

        FApp.HUD.AddScreen(FApp.HUD.GameScreen, false, true);
        // turning the screen off and on leaves its panels as they were: none of the last run's bars stays on
        FApp.HUD.GameScreen.HideQuestSummaryBar();
        FApp.HUD.GameScreen.HideKilledBar();
        FApp.HUD.GameScreen.HideButtonBar();
        
        // The flag is cleared before the movie plays, so the intro is shown only once per player.
        if (FApp.CurrentPlayerData.ShowStoryIntro)
        {
            FApp.CurrentPlayerData.ShowStoryIntro = false;
            FApp.PlayIntroMovie();
        }
    }
    
    GameObject
    GetDefaultHeroPrefab()
    {
        // An empty prefab array yields null, and SpawnHero then spawns nothing.
        if (HeroPrefabs.Length <= 0)
        {
            return null;
        }
        
        if (ForceHero != null && ForceHero.Length > 0)
        {
            foreach (GameObject prefab in HeroPrefabs)
            {
                if (prefab.name == ForceHero)
                {
                    return prefab;
                }
            }
            return null;
        }
        
        // If the player's saved hero name matches no prefab, the code falls through to the first
        // prefab.
        if (FApp.CurrentPlayerData.Hero != null && FApp.CurrentPlayerData.Hero.Length > 0)
        {
            foreach (GameObject prefab in HeroPrefabs)
            {
                if (prefab.name == FApp.CurrentPlayerData.Hero)
                {
                    return prefab;
                }
            }
        }
        
        return HeroPrefabs[0];
    }
    
    public void
    CycleHero()
    {
        // Swaps the hero for the next hero definition in sequence while keeping its position.
        // Nothing happens when there is no hero or no successor.
        if (mHero == null)
        {
            return;
        }
        
        FHeroDefinition nextHero = FApp.HeroManager.GetHeroByNextID(mHero.HDID);
        if (nextHero == null)
        {
            return;
        }
        
        GameObject cycleToBeDestroyed = mHero.gameObject;
        
        // SpawnHero replaces mHero only when a prefab name matches the definition's Prefab. When
        // none matches, mHero stays as it was.
        for (int i = 0; i < HeroPrefabs.Length; i++)
        {
            if (HeroPrefabs[i].name == nextHero.Prefab)
            {
                SpawnHero(HeroPrefabs[i]);
                break;
            }   
        }

        // Comparing GameObjects shows whether a new hero was actually spawned. SpawnHero can also
        // return early without replacing anything.
        if (mHero.gameObject != cycleToBeDestroyed)
        {
            // The new hero is initialised, moved to the old hero's spot, and only then is the old
            // object destroyed. The hitpoint bar is resynced to the new hero.
            mHero.Init(false);
            mHero.gameObject.transform.position = cycleToBeDestroyed.transform.position;
            Destroy(cycleToBeDestroyed);
            FApp.HUD.GameScreen.SyncHitpointBarScale();
        }
    }
    public bool
    ResurrectHero()
    {
        // Resurrection needs a hero, at least one extra life, and the PendingOver state that
        // Update sets on death. Otherwise it returns false and changes nothing.
        if (mHero == null)
        {
            return false;
        }
        if (FApp.CurrentPlayerData.ExtraLives <= 0)
        {
            return false;
        }
        if (gameState != GameState.PendingOver)
        {
            return false;
        }
        // Clears the death panels shown by Update. The nuke panel comes back only if charges
        // remain.
        FApp.HUD.GameScreen.HideQuestSummaryBar();
        FApp.HUD.GameScreen.HideKilledBar();
        FApp.HUD.GameScreen.HideButtonBar();
		if (mHero.NukeCharges > 0)
		{
			FApp.HUD.GameScreen.TurnOnNukePanel(100);
		}
        // The life is spent and saved at once, before the hero is revived.
        FApp.CurrentPlayerData.ExtraLives--;
        FApp.CurrentPlayerData.Save();
        mHero.ExtraLivesUsed++;
        FApp.StatManager.Event(null, FStat.StatAction.UseExtraLife, 1);
        FApp.TrackEvent("UseExtraLife");
        mHero.Resurrect();
        // A boost awarded for this death is dropped, because the run continues.
        mRewardBoost = null;
        gameState = GameState.Active;
        
        return true;
    }
    
    protected void
    SpawnHero(GameObject prefab)
    {        
        // A null prefab means the default chosen by GetDefaultHeroPrefab.
        GameObject theHeroPrefab = prefab;
        if (theHeroPrefab == null)
        {
            theHeroPrefab = GetDefaultHeroPrefab();
        }
        if (theHeroPrefab == null)
        {
            return;
        }
        // Each spawn needs a hero definition whose prefab name matches. Without one, no hero is
        // created.
        FHeroDefinition hd = FApp.HeroManager.GetHeroByPrefab(theHeroPrefab.name);
        if (hd == null)
        {
            return;
        }
        
        GameObject newHero;
        // Spawn position is chosen in this order: the SpawnPoint field, then "SpawnPointEditor"
        // (editor only), then "SpawnPoint", then the fixed point (2, 0.2, 0).
        if (SpawnPoint != null)
        {
            newHero = Instantiate(theHeroPrefab, SpawnPoint.transform.position, SpawnPoint.transform.rotation) as GameObject;
        }
        else
        {
            GameObject spawnPoint = null;
            if (Application.isEditor)
            {
                spawnPoint = GameObject.Find("SpawnPointEditor");
            }
            if (spawnPoint == null)
            {
                spawnPoint = GameObject.Find("SpawnPoint");
            }
            if (spawnPoint != null)
            {
                // A found spawn point is cached in the field, so later spawns skip the scene
                // search.
                SpawnPoint = spawnPoint;
                newHero = Instantiate(theHeroPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation) as GameObject;
            }
            else
            {
                newHero = Instantiate(theHeroPrefab, new Vector3(2.0f, 0.2f, 0.0f), Quaternion.identity) as GameObject;
            }
        }
        
        if (newHero == null)
        {
            return;
        }
        newHero.name = "Hero";
        mHero = newHero.GetComponent<FHero>();
        // The definition configures the instance before the camera starts following it.
        hd.InitHeroInstance(mHero);
        FApp.Camera.FocusObject = mHero.gameObject;
    }
    
    void
    GenerateLevelCore()
    {
        // Places an elevator at each end of the core. The right one sits at x = 335.6, which is
        // 336 - 0.4, mirroring the left one at -0.4.
        GameObject elevatorLeft = Instantiate(Resources.Load("Prefabs/Platforms/ElevatorLeft")) as GameObject;
        elevatorLeft.name = "ElevatorLeft";
        elevatorLeft.transform.position = new Vector3(-0.4f, 0.75f, 1.25f);
        elevatorLeft.transform.parent = transform;
        
        GameObject elevatorRight = Instantiate(Resources.Load("Prefabs/Platforms/ElevatorRight")) as GameObject;
        elevatorRight.name = "ElevatorRight";
        elevatorRight.transform.position = new Vector3(335.6f, 0.75f, 8.75f);
        elevatorRight.transform.parent = transform;
        
        // Starts an empty floor list that GenerateFloor appends to. The camera computes its x
        // range once the elevators exist.
        mFloors = new List<FFloor>();
        FApp.Camera.FindMinMaxX();
    }
    
    public void
    GenerateFloor(int floorID)
    {
        // A floor already in the list is not rebuilt, so a repeated call for the same ID does
        // nothing.
        if (floorID < mFloors.Count)
        {
            return;
        }
        
        FApp.LogMemCounts();
        FloorBeingGenerated = floorID;
        GameObject floor = new GameObject("Floor " + floorID);
        // Floor 2 is placed at elevation 22.
        float elevation = floorID * cFloorHeight;
        floor.transform.position = new Vector3(0, elevation, 0);
        floor.transform.parent = transform;
        
        FFloor newFloor = new FFloor();
        newFloor.ID = floorID;
        newFloor.FloorObject = floor;
        newFloor.Elevation = elevation;
        
        // Even floors run right and odd floors run left, so the hero's direction alternates from
        // floor 0 upward.
        bool floorRunsToTheRight = (floorID % 2 == 0); 
        if (floorRunsToTheRight)
        {
            newFloor.DefaultRunDirection = Vector3.right;
        }
        else
        {
            newFloor.DefaultRunDirection = Vector3.left;
        }
        
        newFloor.HealthRestore = 1.0f;
        mFloors.Add(newFloor);
        
        // Elevator rooms are placed at both ends of this floor in local space, so they rise with
        // the floor's elevation.
        GameObject room = Instantiate(Resources.Load("Prefabs/Platforms/ElevatorRoomLeft")) as GameObject;
        room.transform.parent = floor.transform;
        room.transform.localPosition = new Vector3(-0.4f, 0.75f, 2.0f);
        
        room = Instantiate(Resources.Load("Prefabs/Platforms/ElevatorRoomRight")) as GameObject;
        room.transform.parent = floor.transform;
        room.transform.localPosition = new Vector3(335.5f, 0.75f, 9.0f);
    
        // assumes that we're starting from level 0 and doing a contiguous floor generation
        // algorithm, always starting with level 0
        
        List<FRoomInfo> roomInfos = new List<FRoomInfo>();
        // The description appends room infos to the list in layout order.
        FFloorDescription fd = FApp.FloorDescriptionManager.GetFloorDescription(FloorDescription);
        fd.Evaluate(roomInfos);
        
        // Rooms are still laid out from x = 0 upward. On a leftward floor, reversing the list puts
        // the first evaluated room at the high-x end, where that floor's run starts. The floor's
        // own ReverseRooms is called to match.
        if (!floorRunsToTheRight)
        {
            roomInfos.Reverse();
            mFloors[floorID].ReverseRooms();
        }

        // totalWidthSoFar advances by each room's width. totalDepthSoFar is never advanced, so
        // every room sits at z = 0.
        float totalWidthSoFar = 0;
        float totalDepthSoFar = 0;
        int roomNumber = 0;

        foreach (FRoomInfo roomInfo in roomInfos)
        {
            GameObject roomPrototype = roomInfo.RoomObject;
            GameObject thisRoom = GameObject.Instantiate(roomPrototype) as GameObject;
            thisRoom.SetActive(true);
            // For example, the fourth room made from prototype "Hall" is named "03 - Hall".
            thisRoom.name = roomNumber.ToString("D2") + " - " + roomPrototype.name;
            roomNumber++;
            thisRoom.transform.parent = floor.transform;
            
           // The placement markers are read from the prototype, not from the new instance, using
           // their world positions.
           Transform segmentStart = roomPrototype.transform.Find( "PlacementStart" );
            Transform segmentEnd = roomPrototype.transform.Find( "PlacementEnd" );
            
            
            // A room missing either marker keeps its instance on the floor but is not positioned.
            // Its width is not added, which makes the width check below fail.
            if ( segmentStart == null )
            {
                Debug.LogError( roomPrototype.name + " is missing PlacementStart!" );
                continue;
            }
            if ( segmentEnd == null )
            {
                Debug.LogError( roomPrototype.name + " is missing PlacementEnd!" );
                continue;
            }

            // The room is shifted so its start marker lands at the running width and the floor's
            // height. For example, totalWidthSoFar = 40 with a marker at (2, 0.5) gives local
            // position (38, -0.5, 0).
            thisRoom.transform.localPosition = new Vector3( totalWidthSoFar - segmentStart.position.x, -segmentStart.position.y, totalDepthSoFar );
            
            // Receivers get OnRoomInstantiated before the room info processes the instance.
            thisRoom.BroadcastMessage("OnRoomInstantiated", null, SendMessageOptions.DontRequireReceiver);
            
            roomInfo.ProcessInstantiatedRoom(thisRoom);
            
            // For example, an end marker at x = 26 and a start marker at x = 2 give a width of 24.
            float roomWidth = segmentEnd.position.x - segmentStart.position.x;
            totalWidthSoFar += roomWidth;
        }
        
        // The rooms must total 336 within 0.1. A mismatch is only logged, and the floor is kept.
        if ( Mathf.Abs(totalWidthSoFar - cFloorCoreWidth) > 0.1f )
        {
            string txt = "Did not create a floor with the correct core width for floor " + floorID + ".  Should have been " + cFloorCoreWidth + ", but was " + totalWidthSoFar + " instead.";
            Debug.LogError(txt);
            FApp.Log(txt, false, false);
        }
        
        newFloor.GenerateName(); // After rooms have been assigned.
        
        FloorBeingGenerated = -1;
    }
    
    public void
    AllocateFloors(FFloorDefinition fd)
    {
        // Replaces any existing list with the definition's own floor objects, renumbering their
        // IDs by array index.
        mFloors = new List<FFloor>();
        for (int i = 0; i < fd.Floors.Length; i++)
        {
            FFloor newFloor = fd.Floors[i];
            newFloor.ID = i;
            mFloors.Add(newFloor);
        }
        Debug.Log("Allocated " + mFloors.Count + " floors.");
    }

    
    public void
    CountCoinsOnFloors()
    {
        for (int i = 0; i < mFloors.Count; i++)
        {
            // Caches each floor's coin count on the floor itself.
            mFloors[i].CoinCount = mFloors[i].CountCoins();
        }
    }
    
    public void
    ActivateInitialFloors()
    {
        // Generation mode manages floors through ChangeActiveFloors instead.
        if (TestGenerateLevel)
        {
            return;
        }
        FFloor startingFloor = GetHeroFloor();
        if (startingFloor == null)
        {
            return;
        }
        
        // Keeps the hero's floor and the one above it active. For example, with the hero on floor
        // 2 of 6, floors 0, 1, 4 and 5 are deactivated and floors 2 and 3 activated.
        for (int i = 0; i < mFloors.Count; i++)
        {
            if (i < startingFloor.ID)
            {
                DeactivateFloor(i);
                continue;
            }
            if (i == startingFloor.ID || i == startingFloor.ID + 1)
            {
                ActivateFloor(i);
                continue;
            }
            DeactivateFloor(i);
        }
    }
    
    public void
    ReplaceExistingObjects()
    {
        for (int i = 0; i < mFloors.Count; i++)
        {
            ReplaceExistingObjects(i);
        }
    }
    
    public void
    ReplaceExistingObjects(int floorID)
    {
        // Replacement reads the hero's percentages, so it needs an initialised hero and a floor
        // that still has its object.
        if (Hero == null || !(Hero.Initialized))
        {
            return;
        }
        if (floorID < 0 || floorID >= mFloors.Count)
        {
            return;
        }
        if (mFloors[floorID] == null || mFloors[floorID].FloorObject == null)
        {
            return;
        }
        
        // Each positive hero percentage triggers one ReplaceObject call that pairs an object type
        // with a prefab name. Several can apply to the same floor in sequence, and three ghost
        // types are checked for cookies.
        if (Hero.CoinHealthReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeCopperCoin", "CoinHealth", 0f, Hero.CoinHealthReplacePercent);
        }
        if (Hero.CrateReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeCrateSmall", "CrateMedium", -0.25f, Hero.CrateReplacePercent);
        }
        if (Hero.GhostEnvyCookieReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeGhostEnvy", "CollectableCookie", 1f, Hero.GhostEnvyCookieReplacePercent);
        }
        if (Hero.GhostGluttonCookieReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeGhostGlutton", "CollectableCookie", 1f, Hero.GhostGluttonCookieReplacePercent);
        }
        if (Hero.GhostRageCookieReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeGhostRage", "CollectableCookie", 1f, Hero.GhostRageCookieReplacePercent);
        }
        if (Hero.FireCandyReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeFireSpider", "CollectableCandy", 1f, Hero.FireCandyReplacePercent);
        }
        if (Hero.SpiderCupcakeReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeSpider", "CollectableCupcake", 1f, Hero.SpiderCupcakeReplacePercent);
        }
        if (Hero.SkeletonPretzelReplacePercent > 0)
        {
            mFloors[floorID].ReplaceObject("TypeSkeleton", "CollectablePretzel", 1f, Hero.SkeletonPretzelReplacePercent);
        }
    }
    
    public void
    FinishGame(GameOverReason reason)
    {
        // A second call after the game is over is ignored, so stats and leaderboards are reported
        // only once.
        if (gameState == GameState.Over)
        {
            return;
        }
        // A hero that is still moving is stopped before the state changes.
        if (Hero.Alive && Hero.Moving)
        {
            Hero.DoStop();
        }
        gameState = GameState.Over;
        mGameOverReason = reason;
        
        FApp.StatManager.ResetFloorStats();
        FApp.QuestManager.GameOver(GameTime);
        // The whole game time is added to stats as a single event.
        FApp.StatManager.Event(null, FStat.StatAction.AddTime, GameTime);
        FApp.LootTableManager.GameOver();
        // A quit ends the game without saving player data.
        if (reason != GameOverReason.Quit)
        {
            FApp.CurrentPlayerData.Save();
        }
        
        // Floors are reported 1-based: a FloorID of 0 is sent as 1.
        FFlurry.LogEvent("GameOver", new string[] { "FloorID", (Hero.FloorID + 1).ToString(), "CoinsEarned", FApp.Hero.BucketedCoins, "GameTime", BucketedGameTime, "Reason", reason.ToString() });
        FGoogleAnalytics.TrackEvent("GameOver", reason.ToString(), string.Empty, (Hero.FloorID + 1));

        FApp.StatManager.Event(null, FStat.StatAction.MaxFloor, Hero.GetGranularFloor());
        
        FLeaderboardManager.ReportScore("Distance", Hero.GetGranularFloor());
        FLeaderboardManager.ReportScore("CoinsInOneGame", FApp.Hero.Coins);
        // Lifetime totals are reported only when the stat exists and is an FStatCounterInt.
        FStatCounterInt lifetimeCoins = FApp.StatManager.GetStat("LifetimeCoins") as FStatCounterInt;
        if (lifetimeCoins != null)
        {
            FLeaderboardManager.ReportScore("LifetimeCoins", lifetimeCoins.Count);
        }
        
        FStatCounterInt lifetimeFloors = FApp.StatManager.GetStat("LifetimeFloors") as FStatCounterInt;
        if (lifetimeFloors != null)
        {
            FLeaderboardManager.ReportScore("LifetimeFloors", lifetimeFloors.Count);
        }
        
        if (reason != GameOverReason.Quit)
        {
            FApp.HUD.GameScreen.GameOver();
        }
    }
    
    public void SetTimedGame(float seconds)
    {
        // Sets the game time to the given value and enables AddGameTime. Update still adds frame
        // time while CountingTime is true.
        mTimedGame = true;
        gameTime = seconds;
    }
    
    public void AddGameTime(float seconds)
    {
        // Outside a timed game, added time is ignored.
        if (mTimedGame)
        {
            gameTime += seconds;
        }
    }

    public string GetGameTimeString()
    {
        // Truncates to whole seconds. For example, 3725.9 becomes 3725, which splits into 1 hour,
        // 2 minutes and 5 seconds and prints as "01:02:05". 75 prints as "01:15".
        int seconds = Mathf.FloorToInt(gameTime);

        int hours = 0;

        if (seconds >= 3600)
        {
            hours = seconds / 3600;
            seconds -= hours * 3600;
        }

        int minutes = 0;

        if (seconds >= 60)
        {
            minutes = seconds / 60;
            seconds -= minutes * 60;
        }
        
        string time;
        
        if (hours > 0)
        {
            time = string.Format ("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
        else
        {
            time = string.Format ("{0:00}:{1:00}", minutes, seconds);
        }
        
        return time;
    }
    
    void    
    Update()
    {
        // The factor is recomputed before the state check, so pausing drops it to 0 and raises the
        // changed flag for one frame even though the rest of Update is skipped.
        float newMobTimeFactor = 1.0f;
        if (Paused)
        {
            newMobTimeFactor = 0.0f;
        }
        else if (Hero != null)
        {
            newMobTimeFactor = Hero.MobTimeFactor;
        }

        if (Mathf.Abs(newMobTimeFactor - mMobTimeFactor) > FUtil.Epsilon)
        {
            mMobTimeFactorChanged = true;
        }
        else
        {
            mMobTimeFactorChanged = false;
        }
        mMobTimeFactor = newMobTimeFactor;
        
        // Only Active frames, or Paused frames with pending updates, go on. For example,
        // PauseUpdatesToRun = 3 lets three paused frames run.
        if (gameState != GameState.Active && (gameState != GameState.Paused || mPauseUpdatesToRun <= 0))
        {
            return;
        }
        mUpdateNumber++;
        
        // Death moves the game to PendingOver. Because the state is no longer Active, this branch
        // runs once. Game time is not advanced on that frame.
        if (Hero != null && !Hero.Alive && FApp.HUD != null && FApp.HUD.GameScreen != null)
        {
            gameState = GameState.PendingOver;
            // A reward boost is picked only once the full tutorial is complete.
            if (FApp.CurrentPlayerData.IsFullTutorialComplete())
            {
                AwardBoost(Hero.FloorID);
            }
            FApp.HUD.GameScreen.TurnOffMenuButton();
            FApp.HUD.GameScreen.TurnOffTopLeft();
            FApp.HUD.GameScreen.ShowKilledBar();
			FApp.HUD.GameScreen.TurnOffNukePanel();
            return;
        }
        else if (CountingTime)
        {
            gameTime += Time.deltaTime;
        }

        bool shouldFireballs = false;
        FFloor currentFloor = GetHeroFloor();
        if (currentFloor != null)
        {
            shouldFireballs = currentFloor.Fireballs;
        }
        // A fireball is spawned 20 units to the hero's +x, turned 180 degrees about y, and aimed
        // by the hero. The next one is scheduled 5 to 10 seconds later, even if the pool returned
        // no object.
        if ( shouldFireballs && Time.time >= mNextFireballTime )
        {
            Vector3 position = Hero.transform.position + new Vector3(20f, 0, 0);
            
            GameObject projectile = FObjectManager.GetObject("Fireball");

            
            if(projectile)
            {
                projectile.transform.position = position;
                projectile.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            }
            FProjectile projectileClass = projectile ? projectile.GetComponent<FProjectile>() : null;
            if (projectileClass != null)
            {
                projectileClass.SetDirectionByHero();
            }
            mNextFireballTime = Time.time + FApp.Random.RangeFloat(5.0f, 10.0f);
        }
    
        // Each paused frame that runs uses up one pending update.
        if (gameState == GameState.Paused)
        {
            mPauseUpdatesToRun--;
            
        }

        if (mLoggedSomething)
        {
            FApp.WriteLog("  ");
            FApp.WriteLog("  ");
            mLoggedSomething = false;
        }
    }
    
    public void StartGame()
    {
        // Moves to Active without checking the current state, then queues the hero's first move.
        gameState = GameState.Active;
        FApp.HUD.GameScreen.StartGame();
        Hero.QueueMove();
    }
    
    public void PauseGame(bool showPause)
    {
        // Only an active game can be paused. showPause decides whether the pause overlay appears.
        if (gameState != GameState.Active)
        {
            return;
        }
        gameState = GameState.Paused;
        Hero.Pause();
        if (showPause)
        {
            FApp.HUD.GameScreen.ShowPause();
        }
    }

    public void PauseGame()
    {
        PauseGame(true);
    }
    
    public void UnpauseGame()
    {
        // Only a paused game can resume. The overlay is hidden whether or not it was shown.
        if (gameState != GameState.Paused)
        {
            return;
        }
        gameState = GameState.Active;
        Hero.Unpause();
        FApp.HUD.GameScreen.HidePause();
    }
    
    public void TogglePause()
    {
        // Other states ignore the toggle.
        if (gameState == GameState.Paused)
        {
            UnpauseGame();
        }
        else if (gameState == GameState.Active)
        {
            PauseGame();
        }
    }
    
    public int
    CalculateHeroFloor(float height)
    {
        if (mFloors == null)
        {
            return -1;
        }
        if (mFloors.Count <= 0)
        {
            return -1;
        }
        
        // Returns the ID of the last floor, in list order, whose elevation is at or below the
        // height. With elevations 0, 11 and 22, a height of 15 gives 1, 50 gives 2, and -3 gives 0
        // because lastID starts at 0.
        int lastID = 0;
        for (int i = 0; i < mFloors.Count; i++)
        {
            if (mFloors[i].Elevation > height)
            {
                return lastID;
            }
            lastID = mFloors[i].ID;
        }
        return lastID;
    }
    
    public FFloor GetFloor(int floorID)
    {
        // An out-of-range ID yields null instead of throwing.
        if (floorID < 0 || floorID >= Floors.Count)
        {
            return null;
        }
        return Floors[floorID];
    }
    
    public FFloor GetHeroFloor()
    {
        // Requires a hero, because Hero.FloorID is read directly.
        return GetFloor(Hero.FloorID);
    }
    
    public void
    ChangeActiveFloors(int newFloorID)
    {
        FFloor newFloor = GetFloor(newFloorID);
        if (newFloor == null)
        {
            return;
        }
        
        // In generation mode, the floor two below the new one is destroyed. Entering floor 5
        // removes floor 3, and out-of-range IDs are ignored by DeactivateFloor.
        if (TestGenerateLevel)
        {
            DeactivateFloor(newFloorID - 2);
        }
        
        // Each floor names a floor object that activates it and one that deactivates it. Entering
        // a floor switches every floor whose reference is that floor's object.
        for (int i = 0; i < mFloors.Count; i++)
        {
            if (mFloors[i].ActivateFloor == newFloor.FloorObject)
            {
                ActivateFloor(i);
            }
            else if (mFloors[i].DeactivateFloor == newFloor.FloorObject)
            {
                DeactivateFloor(i);
            }
        }
        
        // The loot manager is told about the new floor, then a garbage collection is forced during
        // the floor change.
        FApp.LootTableManager.FloorChange(newFloorID);
        System.GC.Collect();
    }
    
    public void
    ActivateFloor(int id)
    {
        FFloor floor = GetFloor(id);
        // A floor that is already active in the hierarchy is left alone.
        if (floor != null && floor.FloorObject != null && !floor.FloorObject.activeInHierarchy)
        {
            floor.FloorObject.SetActive(true);
        }
    }
    
    public void
    DeactivateFloor(int id)
    {
        FFloor floor = GetFloor(id);
        if (floor != null && floor.FloorObject != null)
        {
            if (TestGenerateLevel)
            {
                // a generated floor is left behind for good
                Destroy(floor.FloorObject);
                floor.FloorObject = null;
            }
            else
            {
                // a laid-out floor may be activated again
                floor.FloorObject.SetActive(false);
            }
        }
    }
    
    public void
    Log(string text)
    {
        // Lines are written only when FConfig.LogFileOn is set, and each is prefixed with the
        // frame's update number.
        if (FConfig.LogFileOn)
        {
            FApp.WriteLog("UN: " + UpdateNumber + ":  " + text);
            mLoggedSomething = true;
        }
    }
    
    //////////////////////////////////////////////////////////////////////////////////
    // Counting
    //////////////////////////////////////////////////////////////////////////////////
    
    public void TrackLootSpawn(string prefabName, int count)
    {
        // Unseen names start from 0, so the first call stores the count as given.
        int currentCount = GetLootSpawnCount(prefabName);
        mLootSpawnCounts[prefabName] = currentCount + count;
    }

    public int GetLootSpawnCount(string prefabName)
    {
        int count = 0;
        // TryGetValue leaves the count at 0 for an unseen name.
        mLootSpawnCounts.TryGetValue(prefabName, out count);
        return count;
    }
    
    public void
    TrackRoom(int roomID, int floorID)
    {
        // Each call adds one use of the room to the level-wide counts.
        int roomCount = 0;
        mLevelRoomCounts.TryGetValue(roomID, out roomCount);
        mLevelRoomCounts[roomID] = roomCount + 1;
        
        // Every tag key in ActiveTags gets one added per tracked room.
        foreach (KeyValuePair<int, int> kvp in FApp.FloorDescriptionManager.ActiveTags)
        {
            int tagID = kvp.Key;
            int tagCount = 0;
            mLevelTagCounts.TryGetValue(tagID, out tagCount);
            mLevelTagCounts[tagID] = tagCount + 1;
        }
        
        // An invalid floor ID is logged, but the level-wide counts above have already been
        // updated.
        if (floorID >= 0 && floorID < mFloors.Count)
        {
            mFloors[floorID].TrackRoom(roomID);
        }
        else
        {
            Debug.LogError("invalid floor id: " + floorID);
        }
    }
    
    public int
    CountOfRoomIDInPrevious(int roomID, int roomsPreviousCount, bool crossFloor)
    {
        // Counts the room ID within the newest floor's last roomsPreviousCount rooms. With
        // crossFloor, older floors are searched with the part of the window that remains.
        int lastFloorID = mFloors.Count - 1;
        if (lastFloorID < 0)
        {
            return 0;
        }
        
        int count = mFloors[lastFloorID].CountOfRoomIDInPrevious(roomID, roomsPreviousCount);
        
        if (crossFloor)
        {
            int roomsUsedOnThisFloor = mFloors[lastFloorID].RoomCount;
            // For example, a window of 10 with 4 rooms on the newest floor leaves 6 to search on
            // the floor below. If that floor has 3 rooms, 3 are left for the next one.
            int roomsLeftToFind = roomsPreviousCount - roomsUsedOnThisFloor;
            
            int floorID = lastFloorID - 1;
            while (roomsUsedOnThisFloor < roomsPreviousCount && floorID >= 0)
            {
                count += mFloors[floorID].CountOfRoomIDInPrevious(roomID, roomsLeftToFind);
                
                roomsLeftToFind -= mFloors[floorID].RoomCount;
                floorID--;
            }
        }
        return count;
    }
    
    public int
    CountOfTagIDInPrevious(int tagID, int roomsPreviousCount, bool crossFloor)
    {
        // This method mirrors CountOfRoomIDInPrevious but counts tag IDs.
        int lastFloorID = mFloors.Count - 1;
        if (lastFloorID < 0)
        {
            return 0;
        }
        
        int count = mFloors[lastFloorID].CountOfTagIDInPrevious(tagID, roomsPreviousCount);
        
        if (crossFloor)
        {
            int roomsUsedOnThisFloor = mFloors[lastFloorID].RoomCount;
            int roomsLeftToFind = roomsPreviousCount - roomsUsedOnThisFloor;
            
            int floorID = lastFloorID - 1;
            while (roomsUsedOnThisFloor < roomsPreviousCount && floorID >= 0)
            {
                count += mFloors[floorID].CountOfTagIDInPrevious(tagID, roomsLeftToFind);
                
                roomsLeftToFind -= mFloors[floorID].RoomCount;
                floorID--;
            }
        }
        return count;
    }
    
    
    public int CountOfRoomIDInPreviousFloors(int roomID, int floorsPreviousCount)
    {
        int floorID = mFloors.Count - 1;
        
        int count = 0;
        // The loop runs floorsPreviousCount + 1 times, covering the newest floor plus that many
        // earlier ones. With 5 floors and a count of 1, floors 4 and 3 are counted. It stops early
        // at floor 0.
        for (; floorsPreviousCount >= 0 && floorID >= 0; floorsPreviousCount--, floorID--)
        {
            count += mFloors[floorID].CountOfRoomID(roomID);
        }
        return count;
    }
    
    public int CountOfTagIDInPreviousFloors(int tagID, int floorsPreviousCount)
    {
        // This method mirrors CountOfRoomIDInPreviousFloors but counts whole-floor tag uses.
        int floorID = mFloors.Count - 1;
        
        int count = 0;
        for (; floorsPreviousCount >= 0 && floorID >= 0; floorsPreviousCount--, floorID--)
        {
            count += mFloors[floorID].CountOfTagID(tagID);
        }
        return count;
    }
    
    public int CountOfRoomIDInLevel(int roomID)
    {
        int roomCount = 0;
        // A room never tracked reports 0.
        mLevelRoomCounts.TryGetValue(roomID, out roomCount);
        return roomCount;
    }
    
    public int CountOfTagIDInLevel(int tagID)
    {
        int tagCount = 0;
        mLevelTagCounts.TryGetValue(tagID, out tagCount);
        return tagCount;
    }
    
    //////////////////////////////////////////////////////////////////////////////////
    // Boosts
    
    public bool HasUsedBoost(int id)
    {
        // Returns false before any boost has been used; otherwise it is a linear search by boost
        // ID.
        if (mUsedBoosts == null)
        {
            return false;
        }
        for (int i = 0; i < mUsedBoosts.Count; i++)
        {
            if (mUsedBoosts[i].Boost.ID == id)
            {
                return true;
            }   
        }
        return false;
    }
    
    public bool UseBoost(FBoost boost, FUpgrade card)
    {
        // Needs a hero, a boost, and a card when the boost requires one. Failing any of these
        // returns false with nothing recorded.
        if (mHero == null || boost == null)
        {
            return false;
        }
        if (boost.RequiresCard && card == null)
        {
            return false;
        }
        bool didUse = false;
        // Dispatch goes by boost name. An unrecognised name applies nothing and is not recorded.
        switch (boost.Name)
        {
            case "BoostRetaliate":
                mHero.BoostRetaliate();
                didUse = true;
                break;
            case "BoostNuke":
                mHero.NukeCharges++;
                didUse = true;
                break;
            case "BoostCard":
                mHero.ApplyUpgrade(card);
                mHero.TrackBonus(card.Name);
                didUse = true;
                break;
        }
        // Only applied boosts are recorded, each with the card used.
        if (didUse)
        {
            if (mUsedBoosts == null)
            {
                mUsedBoosts = new List<FBoostInstance>();
            }

            FBoostInstance boostInstance = new FBoostInstance();
            boostInstance.Boost = boost;
            boostInstance.Upgrade = card;
            mUsedBoosts.Add(boostInstance);
        }
        return didUse;
    }
    
    public void AwardBoost(int floorID)
    {
        // A picked boost that stands in for another is resolved to the real boost by name. A
        // failed lookup at either step awards nothing.
        FBoost awardBoost = FApp.BoostManager.PickRewardBoost(floorID);
        if (awardBoost == null)
        {
            return;
        }

        if (awardBoost.HasRealBoost)
        {
            awardBoost = FApp.BoostManager.GetBoost(awardBoost.RealBoostName);
            if (awardBoost == null)
            {
                return;
            }
        }
        
        // Increments the player's award counter for the boost's kind.
        switch (awardBoost.Name)
        {
            case "BoostRetaliate":
                FApp.CurrentPlayerData.NumberRetaliateAwards++;
                break;
            case "BoostNuke":
                FApp.CurrentPlayerData.NumberNukeAwards++;
                break;
            case "BoostCard":
                FApp.CurrentPlayerData.NumberCardAwards++;
                break;
        }
        
        mRewardBoost = awardBoost;
        // The reward starts as not yet shown. Unless it is reward-only, its ID is stored as the
        // player's ForceBoostID.
        RewardBoostShown = false;
        if (!mRewardBoost.RewardOnly)
        {
            FApp.CurrentPlayerData.ForceBoostID = mRewardBoost.ID;
        }
        // If the boost's RewardEffect names a known upgrade, that upgrade is applied to the player
        // data.
        FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(mRewardBoost.RewardEffect);
        if (upgrade != null)
        {
            FApp.CurrentPlayerData.ApplyUpgrade(upgrade);
        }
    }
}

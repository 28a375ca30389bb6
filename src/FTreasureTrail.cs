/*
 * Turns a collectable into a follow-the-trail challenge. Collecting it from WaitForStart runs the
 * base collection, then FinalizeCollect throws trail loot from this object out to TrailTargets.
 * The pieces must be picked up in spawn order, and TrailCollected advances mNextCollectIndex on
 * each match. Once all are taken, treasure spawns at TreasureTargets with particles. A wrong pick
 * or TrailFailed kills the remaining pieces one after another. OnGetObject, hooked to the pool's
 * event handler, resets the state when the object is reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FTreasureTrail : FCollectable
{
    public enum TreasureStates
    {
        WaitForStart,
        Starting,
        CollectTrail,
        Fail,
        Success,
    };

    /// <summary>
    /// Flight time of the first piece; each later piece adds FlightTimeIncrement, so by default
    /// piece 2 flies 0.75 + 0.2 × 2 = 1.15 s.
    /// </summary>
    public float DefaultFlightTime = 0.75f;
    public float FlightTimeIncrement = 0.2f;
    /// <summary>
    /// Gap between successive piece deaths after a failure.
    /// </summary>
    public float FailDelay = 0.25f;

    public Vector3 LootStartOffset;
    public GameObject[] TrailTargets = null;
    public GameObject[] TreasureTargets = null;
    public string OpenAnim;
    public string TrailLootTableName = null;
    public string TreasureLootTableName = null;
    public string SuccessSound = null;
    public string SuccessParticles = null;

    protected FLootTable mTrailLootTable = null;
    protected FLootTable mTreasureLootTable = null;
    protected List< GameObject > mTrailLoot = null;
    protected List< GameObject > mTempLoot = null;
    protected int mNextCollectIndex = 0;
    protected TreasureStates mState = TreasureStates.WaitForStart;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    void Start()
    {
        FObjectManagerEventHandler eventHandler = FObjectManager.GetEventHandler( gameObject );
        // Lets the pool's GetObject event reset this trail on reuse.
        eventHandler.GetObject += OnGetObject;

        mTrailLootTable = FApp.LootTableManager.GetLootTable( TrailLootTableName );
        mTreasureLootTable = FApp.LootTableManager.GetLootTable( TreasureLootTableName );

        mTrailLoot = new List< GameObject >();
        mTempLoot = new List< GameObject >();
    }


    //-----------------------------------------------------------------------------
    // Transition Methods
    //-----------------------------------------------------------------------------
    void Update()
    {

    }


    //-----------------------------------------------------------------------------

    public override void OnGetObject()
    {
        base.OnGetObject();

        if ( gameObject.GetComponent< Renderer >() != null )
        {
            gameObject.GetComponent< Renderer >().enabled = true;
        }

        // Only read in CollectTrail, where FinalizeCollect first sets it to 0.
        mNextCollectIndex = -1;
        mTrailLoot.Clear();
        mState = TreasureStates.WaitForStart;
    }
    

    //-----------------------------------------------------------------------------
    // Interaction Methods
    //-----------------------------------------------------------------------------
    public override void Collect( GameObject target )
    {
        // Ignores repeat collections once a run has started, until OnGetObject resets the state.
        if ( mState != TreasureStates.WaitForStart )
        {
            return;
        }

        mState = TreasureStates.Starting;
        base.Collect( target );
    }

    //-----------------------------------------------------------------------------

    public override IEnumerator FinalizeCollect( GameObject target )
    {
        yield return StartCoroutine( base.FinalizeCollect( target ) );

        SpawnLoot( mTrailLootTable, TrailTargets, "TreasureTrail", true, mTrailLoot );

        // A missing table or empty loot yields no pieces, which counts as failure straight away.
        if ( mTrailLoot.Count > 0 )
        {
            mNextCollectIndex = 0;
            mState = TreasureStates.CollectTrail;
        }
        else
        {
            mState = TreasureStates.Fail;
        }
    }

    //-----------------------------------------------------------------------------

    protected void SpawnLoot( FLootTable table, GameObject[] targets, string prefix, bool doParabolicMotion, List< GameObject > results )
    {
        if ( table == null )
        {
            return;
        }

        mTempLoot.Clear();
        table.Evaluate( mTempLoot, FApp.Random );
        // Loot beyond the number of targets is dropped: 3 targets and 5 items spawn 3.
        int count = Mathf.Min( targets.Length, mTempLoot.Count );
        for ( int i = 0; i < count; ++i )
        {
            // A skipped slot keeps its index, so names, flight times and targets stay tied to the
            // slot number.
            if ( mTempLoot[ i ] == null )
            {
                continue;
            }

            GameObject newLoot = FObjectManager.GetObject( mTempLoot[ i ].name );
            if ( newLoot == null )
            {
                Debug.LogError( "Could not spawn loot of type '" + mTempLoot[ i ].name + "' since the pool couldn't give us one" );
                continue;
            }

            // Rename it, add it to this object as a child, and for good measure, look for an event handler to hand off to.
            newLoot.name = prefix + i;
            // The piece is renamed, e.g. to "TreasureTrail2", and parented to this object.
            newLoot.transform.parent = gameObject.transform;
            FCollectableTreasureTrail treasureTrail = newLoot.GetComponent< FCollectableTreasureTrail >();
            if ( treasureTrail != null )
            {
                treasureTrail.Init();
            }

            // Set start and final positions
            Vector3 loc;
            if ( targets[ i ] != null )
            {
                loc = targets[ i ].transform.position;
            }
            else
            {
                // A null target lands the piece on this object.
                loc = gameObject.transform.position;
            }

            if ( doParabolicMotion )
            {
                // Pieces launch from this object, and the arc height grows by 0.5 per slot: 4 for
                // slot 0 and 5 for slot 2.
                newLoot.transform.position = gameObject.transform.position;
                FParabolicMotion pm = newLoot.AddComponent< FParabolicMotion >();
                pm.FinalPosition = loc;
                pm.FlightTime = DefaultFlightTime + ( FlightTimeIncrement * i );
                pm.MaxHeight = 4.0f + ( i * 0.5f );

                FCollectable collectable = newLoot.GetComponent< FCollectable >();
                if ( collectable != null )
                {
                    // The piece is made uncollectable while airborne, and the motion component is
                    // given a 0.25 s collectable delay.
                    collectable.IsCollectable = false;
                    pm.CollectableDelay = 0.25f;
                }
            }
            else
            {
                newLoot.transform.position = loc;
            }

            // The list keeps spawn order, which TrailCollected uses as the required pickup order.
            if ( results != null )
            {
                results.Add( newLoot );
            }
        }
    }

    //-----------------------------------------------------------------------------
    public void TrailFailed( GameObject o )
    {
        TrailFail();
    }

    //-----------------------------------------------------------------------------
    public void TrailCollected( GameObject o )
    {
        if ( mState != TreasureStates.CollectTrail )
        {
            return;
        }

        // Example with three pieces: taking 0, then 1, then 2 succeeds. Taking piece 1 first
        // fails, removes piece 1 from the list, and pieces 0 and 2 die 0 s and 0.25 s later.
        if ( mTrailLoot[ mNextCollectIndex ] == o )
        {
            // Remove this one from the list, so if we fail we won't try to remove it again.
            mTrailLoot[ mNextCollectIndex ] = null;

            ++mNextCollectIndex;
            if ( mNextCollectIndex >= mTrailLoot.Count )
            {
                TrailSuccess();
            }
        }
        else
        {
            // Remove takes out the first matching entry; an object that isn't in the list leaves
            // it unchanged and the trail still fails.
            mTrailLoot.Remove( o );
            TrailFail();
        }
    }
    
    //-----------------------------------------------------------------------------
    protected void TrailFail()
    {
        // Guards against failing twice or failing after success.
        if ( mState != TreasureStates.CollectTrail )
        {
            return;
        }

        mState = TreasureStates.Fail;
        NukeUncollectedTrailLoot();
    }

    //-----------------------------------------------------------------------------
    protected void TrailSuccess()
    {
        if ( mState != TreasureStates.CollectTrail )
        {
            return;
        }

        mState = TreasureStates.Success;

        FApp.SoundManager.PlaySoundSetAtPoint( SuccessSound, transform.position, 1.0f, 1.0f, false, true );

        // The list is reused to hold the treasure pieces, which land straight on TreasureTargets
        // without an arc.
        mTrailLoot.Clear();
        SpawnLoot( mTreasureLootTable, TreasureTargets, "Treasure", false, mTrailLoot );
        for ( int i = 0; i < mTrailLoot.Count; ++i )
        {
            SpawnParticle( mTrailLoot[ i ].transform.position, 1.0f, SuccessParticles );
        }
    }

    //-----------------------------------------------------------------------------

    protected void NukeUncollectedTrailLoot()
    {
        float delay = 0.0f;

        for ( int i = 0; i < mTrailLoot.Count; ++i )
        {
            // It may have been set to null if they stepped back and collected an item after already hitting a bad one.
            if ( mTrailLoot[ i ] == null )
            {
                continue;
            }

            FCollectableTreasureTrail ct = mTrailLoot[ i ].GetComponent< FCollectableTreasureTrail >();
            if ( ct != null )
            {
                ct.Die( delay );
                // The delay grows only for pieces that can die, so the deaths stay evenly spaced
                // by FailDelay.
                delay += FailDelay;
            }
        }
    }

}

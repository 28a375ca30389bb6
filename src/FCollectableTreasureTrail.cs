using UnityEngine;
using System.Collections;

/// <summary>
/// A piece of the trail an FTreasureTrail chest spawns.  Collecting it reports TrailCollected to the chest (which
/// checks the order); a piece left uncollected for Lifetime seconds reports TrailFailed.  Die removes it.
/// </summary>
public class FCollectableTreasureTrail : FCollectable
{
    public float Lifetime = 6.0f;

    protected FTreasureTrail mTrail = null;
    protected float mTimeLeft;
    protected bool mWaiting = false;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    public override void OnGetObject()
    {
        base.OnGetObject();

        mTrail = null;
        mWaiting = false;
    }

    //-----------------------------------------------------------------------------

    /// <summary>
    /// Called by the chest once the piece is its child.
    /// </summary>
    public void Init()
    {
        mTrail = transform.parent.GetComponent< FTreasureTrail >();
        mTimeLeft = Lifetime;
        mWaiting = true;
    }


    //-----------------------------------------------------------------------------
    // Transition Methods
    //-----------------------------------------------------------------------------
    void Update()
    {
        if ( !mWaiting )
        {
            return;
        }

        mTimeLeft -= Time.deltaTime;
        if ( mTimeLeft <= 0.0f )
        {
            mWaiting = false;
            mTrail.TrailFailed( gameObject );
        }
    }


    //-----------------------------------------------------------------------------
    // Interaction Methods
    //-----------------------------------------------------------------------------
    public override void Collect( GameObject target )
    {
        mWaiting = false;
        base.Collect( target );

        if ( mTrail != null )
        {
            mTrail.TrailCollected( gameObject );
        }
    }

    //-----------------------------------------------------------------------------

    public void Die( float delay )
    {
        mWaiting = false;
        IsCollectable = false;
        StartCoroutine( DieAfter( delay ) );
    }

    //-----------------------------------------------------------------------------

    protected IEnumerator DieAfter( float delay )
    {
        yield return new WaitForSeconds( delay );

        if ( !FObjectManager.ReleaseObject( gameObject ) )
        {
            Destroy( gameObject );
        }
    }
}

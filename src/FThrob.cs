/*
 * Animates transform.localScale at a constant velocity out to a target and back to the scale
 * recorded at Start, repeated for a set number of throbs. ThrobPingPong sets the two targets and
 * the first velocity. Update steps the scale each frame and detects passing the current target by
 * a sign change on any axis. On a pass it snaps to the target and then stops, schedules a pop back
 * or swaps targets. When mMode returns to None the component disables itself, and ThrobPingPong
 * enables it again.
 */
using UnityEngine;

/// <summary>
/// Makes the object throb by scaling it back and forth.
/// </summary>
public class FThrob : MonoBehaviour
{

    public enum Modes
    {
        None,
        Once,
        OncePopBack,
        PingPong,
    };

    //-----------------------------------------------------------------------------
    // Member Data
    //-----------------------------------------------------------------------------
    public Vector3 DefaultTarget;
    public float DefaultTime;
    public int DefaultCount;

    /// <summary>
    /// Index 0 holds the scale recorded at Start and index 1 the throb target; mCurrentTarget picks
    /// the one being approached.
    /// </summary>
    protected Vector3[] mTargets;
    /// <summary>
    /// Duration of one full out-and-back; each leg uses half of it.
    /// </summary>
    protected float mTargetTime;
    protected int mTargetCount;
    protected Vector3 mOriginalScale;

    protected Modes mMode;
    protected int mCurrentTarget;
    /// <summary>
    /// Scale change per second on the current leg, set by CalculateVelocity.
    /// </summary>
    protected Vector3 mVelocity;
    protected int mCount;
    protected bool mPopBack;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    void Start()
    {
        mTargets = new Vector3[ 2 ];
        mOriginalScale = transform.localScale;

        mCount = 0;
        mPopBack = false;
    }

    //-----------------------------------------------------------------------------
    // Per Frame Methods
    //-----------------------------------------------------------------------------
    void Update()
    {
        if ( mMode == Modes.None )
        {
            enabled = false;
            return;
        }

        // Set on the frame OncePopBack reached its target; this frame jumps to the other target
        // and stops.
        if ( mPopBack )
        {
            mPopBack = false;
            transform.localScale = mTargets[ ( mCurrentTarget + 1 ) % 2 ];
            mMode = Modes.None;
            return;
        }
        
        //--------------------------------------
        // Get current state
        //--------------------------------------
        Vector3 currentLocalScale = transform.localScale;
        Vector3 prevLocalScale = currentLocalScale;

        //--------------------------------------
        // Compute new position
        //--------------------------------------
        currentLocalScale += mVelocity * Time.deltaTime;

        //--------------------------------------
        // Check if we've gone past our target
        //--------------------------------------
        Vector3 prevDistToTarget = mTargets[ mCurrentTarget ] - prevLocalScale;
        Vector3 currDistToTarget = mTargets[ mCurrentTarget ] - currentLocalScale;

        // Mathf.Sign(0) is 1, so landing exactly on a target approached from below doesn't count
        // as passing it; the next step overshoots and is caught then.
        if ( Mathf.Sign( prevDistToTarget.x ) != Mathf.Sign( currDistToTarget.x ) ||
             Mathf.Sign( prevDistToTarget.y ) != Mathf.Sign( currDistToTarget.y ) ||
             Mathf.Sign( prevDistToTarget.z ) != Mathf.Sign( currDistToTarget.z ) )
        {
            // Past target, snap to target scale and set new direction
            transform.localScale = mTargets[ mCurrentTarget ];

            if ( mMode == Modes.Once )
            {
                mMode = Modes.None;
            }
            else if ( mMode == Modes.OncePopBack )
            {
                mPopBack = true;
            }
            else if ( mMode == Modes.PingPong )
            {
                // Each return to the original scale completes one throb. With a count of 2 the run
                // stops on the second return; a count of 0 or 1 gives a single throb.
                if ( mCurrentTarget == 0 )
                {
                    ++mCount;
                    if ( mCount >= mTargetCount )
                    {
                        mMode = Modes.None;
                        return;
                    }
                }

                int prevTarget = mCurrentTarget;
                mCurrentTarget = ( mCurrentTarget + 1 ) % 2;
                // The new leg starts from the snapped target, so it takes exactly half of
                // mTargetTime.
                CalculateVelocity( mTargets[ prevTarget ], mTargets[ mCurrentTarget ], mTargetTime / 2.0f );
            }
        }
        else
        {
            // Not past target yet, set new position
            transform.localScale = currentLocalScale;
        }
    }

    //-----------------------------------------------------------------------------
    // Action Methods
    //-----------------------------------------------------------------------------
    public void ThrobPingPong()
    {
        ThrobPingPong( DefaultTarget, DefaultTime, DefaultCount );
    }

    //-----------------------------------------------------------------------------
    public void ThrobPingPong( Vector3 target, float time, int count )
    {
        // Cannot set a new mode if we're in an active mode
        if ( mMode != Modes.None )
        {
            return;
        }

        // Time must be positive!
        if ( time <= Mathf.Epsilon )
        {
            return;
        }

        // No need to move if we're already there!
        if ( ( target - transform.localScale ).sqrMagnitude < Mathf.Epsilon )
        {
            return;
        }

        // Set up our parameters (Update switched us off when the last throb ended)
        enabled = true;
        // Requires Start to have run, since mTargets and mOriginalScale are set there.
        mMode = Modes.PingPong;
        mTargets[ 0 ] = mOriginalScale;
        mTargets[ 1 ] = target;

        // Heads out to the target first; reaching index 0 again is what counts a throb.
        mCurrentTarget = 1;
        mTargetTime = time;
        mTargetCount = count;
        mCount = 0;

        // Measured from the current scale rather than mOriginalScale, so the first leg still takes
        // time/2 even when starting off the original scale. For example, scale (1,1,1), target
        // (2,2,2) and time 1 give a velocity of (2,2,2) per second, reaching the target in 0.5 s.
        CalculateVelocity( transform.localScale, mTargets[ mCurrentTarget ], mTargetTime / 2.0f );
    }


    //-----------------------------------------------------------------------------
    // Utility Methods
    //-----------------------------------------------------------------------------
    protected void CalculateVelocity( Vector3 start, Vector3 end, float time )
    {
        mVelocity = end - start;
        // ThrobPingPong rejects times at or below Mathf.Epsilon, so the halved time passed here is
        // positive.
        mVelocity /= time;
    }
}

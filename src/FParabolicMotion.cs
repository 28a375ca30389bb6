using UnityEngine;

/// <summary>
/// Moves its object from where it starts to FinalPosition in FlightTime seconds along a parabola that peaks MaxHeight
/// above the start.  In MobMode (a mob jumping between FJumpLocation targets) MaxHeight is the world height of the peak.
/// A collectable it carries becomes collectable CollectableDelay seconds into the flight.  The component removes
/// itself when the object lands (or is deactivated), which is how a jumping mob knows its jump is over.
/// </summary>
public class FParabolicMotion : MonoBehaviour
{
    public Vector3 FinalPosition;
    public float FlightTime = 1.0f;
    public float MaxHeight = 1.0f;
    public bool MobMode = false;
    public float CollectableDelay = 0.0f;

    protected Vector3 mStartPosition;
    protected float mPeakHeight;
    protected float mPeakFraction;      // Part of the flight done at the peak
    protected float mCurve;
    protected float mTime;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    void Start()
    {
        mStartPosition = transform.position;
        mPeakHeight = MobMode ? MaxHeight : mStartPosition.y + MaxHeight;
        mPeakHeight = Mathf.Max( mPeakHeight, Mathf.Max( mStartPosition.y, FinalPosition.y ) );

        // height(f) = peak - curve * (f - peakFraction)^2 passes through the start at f = 0 and FinalPosition at f = 1
        float rise = Mathf.Sqrt( mPeakHeight - mStartPosition.y );
        float fall = Mathf.Sqrt( mPeakHeight - FinalPosition.y );
        mCurve = ( rise + fall ) * ( rise + fall );
        mPeakFraction = ( mCurve > 0.0f ) ? rise / ( rise + fall ) : 0.0f;
        mTime = 0.0f;
    }


    //-----------------------------------------------------------------------------
    // Transition Methods
    //-----------------------------------------------------------------------------
    void Update()
    {
        mTime += Time.deltaTime;
        float f = Mathf.Clamp01( mTime / FlightTime );

        Vector3 position = Vector3.Lerp( mStartPosition, FinalPosition, f );
        position.y = mPeakHeight - mCurve * ( f - mPeakFraction ) * ( f - mPeakFraction );
        transform.position = position;

        if ( CollectableDelay > 0.0f && mTime >= CollectableDelay )
        {
            CollectableDelay = 0.0f;
            FCollectable collectable = GetComponent< FCollectable >();
            if ( collectable != null )
            {
                collectable.IsCollectable = true;
            }
        }

        if ( f >= 1.0f )
        {
            // An announcement about this object waits for it to land (FAnnounceObject)
            if ( FApp.HUD != null && FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.Announcement != null &&
                 FApp.HUD.GameScreen.Announcement.Target == gameObject )
            {
                FApp.HUD.GameScreen.ShowAnnouncement( FApp.HUD.GameScreen.Announcement );
            }
            Destroy( this );
        }
    }

    //-----------------------------------------------------------------------------

    void OnDisable()
    {
        // A flight cut short (the object went back to the pool) is over
        Destroy( this );
    }
}

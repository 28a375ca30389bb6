using UnityEngine;

public class FAnnounceObject : MonoBehaviour 
{
    public enum States
    {
        None,
        Announcing,
        Done
    }

    public enum PositionModes
    {
        None,
        Hero,
        Target,
        TargetFloored,
        Midpoint,
        MidpointXOnly
    }

    public float PositionDamping = 0.4f;
    public float OrthoSize = 7.2f;
    public float OrthoDamping = 0.25f;

    public PositionModes CameraMode;
    public Vector3 CameraOffset;
    public Vector3 AnchorOffset;
    public float Length = 2.5f;
    public string Sound;
    public Vector3 PanVelocity;
    public float PanLength;

    public string Title;
    public string SubTitle;
    public string Text;

    public States State
    {
        get
        {
            return mState;
        }
    }

    protected States mState;
    protected GameObject mTarget;
    protected Vector3 mCameraPosition;
    protected Vector3 mCalculatedCameraPosition;
    protected bool mCameraPositionCalculated;
    protected float mTimer;
    protected bool mInit;

    public GameObject Target
    {
        get
        {
            return mTarget;
        }
        set
        {
            mTarget = value;
        }
    }

    public Vector3 CameraPosition
    {
        get
        {
            return mCameraPosition;
        }
        set
        {
            mCameraPositionCalculated = true;
            mCameraPosition = value;
        }
    }

    public bool Done
    {
        get
        {
            return mState == States.Done;
        }
    }

	void Start() 
    {
        FObjectManagerEventHandler ev = FObjectManager.GetEventHandler(gameObject);
        ev.GetObject += this.OnGetObject;

        Init(false);
	}

    public virtual void OnGetObject()
    {
        mInit = false;
        Init(false);
    }

	public void Init(bool forceUpdate)
    {
        if (mInit)
        {
            return;
        }
        mState = States.None;
		mTarget = null;
		mCameraPositionCalculated = false;
        mCameraPosition = Vector3.zero;
        mCalculatedCameraPosition = Vector3.zero;
	    mTimer = 0;
        if (forceUpdate)
        {
            Update();
        }

        mInit = true;
    }
	
	void Update() 
    {
        if (mState == States.None)
        {
            CalculateDefaultData();

            if (mTarget == null)
            {
                Debug.Log("Crazy error where mTarget is null in FAO for " + gameObject.name);
                mState = States.Done;
                return;
            }

            mState = States.Announcing;
            mTimer = Length;
            if (!FApp.HUD.GameScreen.StartAnnouncement(this))
            {
                mState = States.Done;
                return;
            }

            // Show AO photo/banner-message and camera after parabolic motion has finished
            if (mTarget.GetComponent<FParabolicMotion>() == null)
            {
                if (!FApp.HUD.GameScreen.ShowAnnouncement(this))
                {
                    mState = States.Done;
                    return;
                }
            }
        }
        else if (mState == States.Announcing)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0)
            {
                FCollectable collectable = GetComponent<FCollectable>();
                if (collectable != null)
                {
                    collectable.IsCollectable = true;
                }
                
                mTimer = 0;
                mState = States.Done;
            }

			// Check for pan
			if (mCameraPositionCalculated && PanVelocity.sqrMagnitude > 0)
			{
				float panTimer = Length - PanLength;
				if (mTimer > panTimer)
				{
                    Vector3 velocity = PanVelocity * Time.deltaTime;
                    if (FApp.Hero.HorizontalDirection.x < 0)
                    {
                        velocity = -velocity;
                    }
                    
					mCameraPosition += velocity;
				}
				else
				{
                    mCameraPosition = mCalculatedCameraPosition;
				}
			}
        }
    }

    public void CalculateDefaultData()
    {
        if (mTarget == null)
        {
            mTarget = gameObject;
        }

        if (!mCameraPositionCalculated)
        {
            CalculateCameraPosition();
        }
    }

    protected void CalculateCameraPosition()
    {
        if (mTarget == null)
        {
            return;
        }

        mCameraPosition = FApp.Camera.transform.position;
        switch (CameraMode)
        {
            case PositionModes.None:
                mCalculatedCameraPosition = mCameraPosition;
                mCameraPositionCalculated = true;
                return;

            case PositionModes.Hero:
                mCameraPosition.x = FApp.Hero.transform.position.x;
                mCameraPosition.y = FApp.Hero.transform.position.y;
                break;

            case PositionModes.Target:
            case PositionModes.Midpoint:
            case PositionModes.MidpointXOnly:
                {
                    FParabolicMotion parabolic = mTarget.GetComponent<FParabolicMotion>();
                    if (parabolic != null)
                    {
                        mCameraPosition.x = parabolic.FinalPosition.x;
                        mCameraPosition.y = parabolic.FinalPosition.y;
                    }
                    else
                    {
                        mCameraPosition.x = mTarget.transform.position.x;
                        mCameraPosition.y = mTarget.transform.position.y;
                    }

                    if (CameraMode == PositionModes.Midpoint)
                    {
                        mCameraPosition.x += FApp.Hero.transform.position.x;
                        mCameraPosition.y += FApp.Hero.transform.position.y;
                        mCameraPosition.x /= 2;
                        mCameraPosition.y /= 2;
                    }
                    else if (CameraMode == PositionModes.MidpointXOnly)
                    {
                        mCameraPosition.x += FApp.Hero.transform.position.x;
                        mCameraPosition.x /= 2;
                    }
                }
                break;

            case PositionModes.TargetFloored:
                {
                    FParabolicMotion parabolic = mTarget.GetComponent<FParabolicMotion>();
                    if (parabolic != null)
                    {
                        mCameraPosition.x = parabolic.FinalPosition.x;
                        mCameraPosition.y = parabolic.FinalPosition.y;
                    }
                    else
                    {
                        mCameraPosition.x = mTarget.transform.position.x;
                        mCameraPosition.y = mTarget.transform.position.y;
                    }

                    FFloor floor = FApp.World.GetFloor(FApp.Hero.FloorID); 
                    if (floor != null && floor.FloorObject != null)
                    {
                        mCameraPosition.y = floor.FloorObject.transform.position.y;
                    }
                }
                break;
        }

        if (FApp.World.Hero.HorizontalDirection.x >= 0)
        {
            mCameraPosition.x += CameraOffset.x;
        }
        else
        {
            mCameraPosition.x -= CameraOffset.x;
        }
        mCameraPosition.y += CameraOffset.y;
        mCameraPosition.z += CameraOffset.z;

        mCalculatedCameraPosition = mCameraPosition;

        mCameraPositionCalculated = true;
    }

}

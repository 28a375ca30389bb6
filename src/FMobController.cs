using System.Linq;
using UnityEngine;

// keeps mobs resting on the level geometry below them

public class FMobController : MonoBehaviour {
	// ------------------------------------
	#region - Directly Settable Data -

	public bool GroundAtStart = true;	// try to position the mob on the ground on start

	// vertical offset from the transform position to the bottom of the collider, computed on init
	protected float mColliderYOffset;
	// this is not intended to be changed; it's to give confidence that the object is supposed to be
	// at least a little above the ground
	const float cGroundAtStartFudgeFactor = 1f;

	#endregion

	// ------------------------------------
	#region - Accessible State Data -

	/// <summary>
	/// Gets the grounded state of the mob: true if it was grounded last move or its height was already
	/// set to the ground directly
	/// </summary>
	public bool isGrounded { get { return mGrounded; } }
	protected bool mGrounded;

	/// <summary>
	/// Gets the height of the ground wherever the character is positioned; may be the only way to
	/// get this number without moving the mob or lifting it up above an overhang
	/// </summary>
	public float GroundedHeight { get { return mGroundedHeight; } }
    private float mGroundedHeight;  // height transformed for our collider

	public Vector3 GroundedNormal { get { return mGroundedNormal; } }
	private Vector3 mGroundedNormal;

	public bool GroundedHeightValid { get { return mGroundedHeightValid; } }
	private bool mGroundedHeightValid;

	/// <summary>
	/// Gets whether the initialization has been completed
	/// </summary>
	protected bool mInitialized;

	#endregion

	// ------------------------------------
	#region - New Behaviour -

	void Start() {
        // mob-room must be loaded before initializing
        if (FApp.RoomsLoaded == false)
            return;

		Init();

		if ( GroundAtStart ) {
			ForceToGround();
		}
	}

	protected void Init() {
		if ( mInitialized ) return;

		// @assumes that it's not possible to place any object in such a funny way that the
		// vertical direction it is sensitive to is not 'up' in world space, or to scale in a way
		// in which the performance difference would matter
		Vector3 min = gameObject.GetComponent<Collider>().bounds.min;
        mColliderYOffset = min.y - gameObject.transform.position.y;

		mInitialized = true;
	}

	/// <summary>
	/// Forces the mob to move directly to the ground in one frame
	/// </summary>
	public void ForceToGround() {
		Init();

		float groundedHeight;
		Vector3 groundedNormal;

        // compute collider position at ground "ground is touching mob" level
        Vector3 pos = transform.position + new Vector3(0f, mColliderYOffset + cGroundAtStartFudgeFactor, 0f);

		// try GetGroundedHeight() first
		bool foundGround = GetGroundedHeight( pos, out groundedHeight, out groundedNormal );

		// if the ray found nothing, try a sphere cast instead
        if (!foundGround)
        {
            foundGround = GetGroundedHeightSphereCast(pos, out groundedHeight, out groundedNormal);
            if (foundGround)
            {
                // add horizontal adjustment so that the mob is positioned directly over the ground found
                var newPos = transform.position;
                newPos.x = pos.x;
                transform.position = newPos;
            }
        }

        if ( foundGround ) {
			Vector3 destination = gameObject.transform.position;
			destination.y = groundedHeight;
			gameObject.transform.position = destination;

			mGrounded = true;
			mGroundedHeight = groundedHeight;
			mGroundedHeightValid = true;
		} else {
			Debug.LogError( "no ground, from: " + gameObject.transform.position, gameObject );
		}
	}

    /// <summary>
    /// Casts a sphere downwards to find the ground below a position
    /// </summary>
    public bool GetGroundedHeightSphereCast(Vector3 pos, out float groundedHeight, out Vector3 groundedNormal)
    {
        Init();

        int mask = FPhysicsLayers.GetLayerCollisionMaskByIndex( gameObject.layer );
        RaycastHit hitInfo;

        Vector3 rayStart = pos + new Vector3(0f, mColliderYOffset + 0.1f, 0f);
        const float cMaxCastDist = 11f;
        if (FUtil.SphereCastWithoutTriggers(rayStart, Vector3.down, 0.5f, out hitInfo, cMaxCastDist, mask))
        {
            groundedHeight = hitInfo.point.y - mColliderYOffset;
            groundedNormal = hitInfo.normal;
            return true;
        }
        else
        {
           groundedHeight = pos.y;
            groundedNormal = Vector3.up;
            return false;
        }
    }

    /// <summary>
    /// Current way to obtain grounded height; raycasts below the position to determine whether the mob is grounded and where
    /// </summary>
    public bool GetGroundedHeight( Vector3 pos, out float groundedHeight, out Vector3 groundedNormal ) {
		Init();

        int mask = FPhysicsLayers.GetLayerCollisionMaskByIndex( gameObject.layer );
		RaycastHit hitInfo;

        Vector3 rayStart = pos + new Vector3(0f, mColliderYOffset + 0.1f, 0f);
        const float cMaxRayCastDist = 11f;
		if ( FUtil.RaycastWithoutTriggers(rayStart, Vector3.down, out hitInfo, cMaxRayCastDist, mask) ) {
            groundedHeight = hitInfo.point.y - mColliderYOffset;
			groundedNormal = hitInfo.normal;
			return true;
		} else {
			groundedHeight = pos.y;
			groundedNormal = Vector3.up;
			return false;
		}
	}

	/// <summary>
	/// Moves the mob, finding the ground beneath the mob's destination and resting on that if
	/// sufficiently close.
	/// </summary>
	public void Move(Vector3 delta) {
		mGrounded = false;

		Vector3 destination = gameObject.transform.position + delta;

        float offsetY = Mathf.Max(-delta.y + 0.1f, 1f);
        Vector3 rayStart = destination + new Vector3(0f, mColliderYOffset + offsetY, 0f);


		float groundedHeight;
		Vector3 groundedNormal;

            // query the ground from that height for our collider off that height rather than our actual position
		if ( GetGroundedHeight( rayStart, out groundedHeight, out groundedNormal ) ) {
			mGroundedHeight = groundedHeight;
			mGroundedNormal = groundedNormal;
			mGroundedHeightValid = true;

			float dif = mGroundedHeight - gameObject.transform.position.y;

			if ( delta.y > 0f ) {
				if ( dif > delta.y ) {
					mGrounded = true;
				}
			} else if ( -dif < 0.05f
                        || (delta.y <= 0f && -delta.y > -dif) ) {
				mGrounded = true;
			}

			if ( mGrounded ) {
				destination.y = mGroundedHeight;
			}
		} else {
			mGroundedHeightValid = false;
		}

        gameObject.transform.position = destination;
    }

	#endregion
}

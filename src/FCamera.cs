/*
 * Moves the main camera after a focus object each frame and keeps it within horizontal limits
 * taken from the level's elevator objects, while easing its orthographic size toward a target. On
 * the first frame it computes those limits and the aspect-scaled lead offset, then snaps into
 * place; later frames ease with SmoothDamp. While the game screen has an announcement, the camera
 * follows the announcement's position and zoom instead. Y either follows the object freely or
 * settles on the current floor's elevation, and all paths share one damping velocity.
 */
using System;
using UnityEngine;

public class FCamera : MonoBehaviour
{
    public GameObject FocusObject;

    public Vector3 FocusOffset;

    public Vector3 FocusOffsetWide;

    /// <summary>
    /// Horizontal lead ahead of the focus object, set from the screen aspect by
    /// CalculateAdjustedFocusOffset.
    /// </summary>
    public float AdjustedFocusOffsetX;

    public float HorizontalDamping = 5f;

    public float FloorChangeDamping = 10f;

    public float VerticalDamping = 5f;

    public float OrthoSize = 7.2f;

    public float OrthoInDamping = 0.25f;

    public float OrthoOutDamping = 0.25f;

    /// <summary>
    /// SmoothDamp velocity shared by the floor, both-axes and announcement paths;
    /// TurnOnInterpolateBoth zeroes it when switching.
    /// </summary>
    protected Vector3 mSmoothDampVelocity = Vector3.zero;

    /// <summary>
    /// With these defaults the camera is effectively unclamped when no elevator objects are found.
    /// </summary>
    protected float mMinimumX = -1000f;

    protected float mMaximumX = 1000f;

    protected bool mInterpolateBoth;

    protected float mInterpolateBothDamping;

    protected bool mFirstUpdate;

    protected float mSmoothOrthoVelocity;

    protected bool mInterpolateY;

    protected Vector3 mScratchPoint1;

    /// <summary>
    /// Target of the last FixedFloorUpdate, read later by IsAtDesiredPosition; in floor mode its y
    /// is the floor target, not the object's y.
    /// </summary>
    protected Vector3 mDesiredPosition;

    public bool InterpolateY
    {
        get
        {
            return this.mInterpolateY;
        }
        set
        {
            this.mInterpolateY = value;
        }
    }

    public FCamera()
    {
    }

    private void Awake()
    {
        // FApp.Init is called before this instance registers as FApp.Camera; mFirstUpdate arms the
        // snap done by the first FixedFloorUpdate.
        FApp.Init();
        FApp.Camera = this;
        FApp.Camera.mInterpolateY = false;
        FApp.Camera.mFirstUpdate = true;
    }

    private void Update()
    {
        // Limits and offset are recomputed each frame until FixedFloorUpdate clears mFirstUpdate,
        // which needs a focus object and a world.
        if (this.mFirstUpdate)
        {
            this.FindMinMaxX();
            this.CalculateAdjustedFocusOffset();
        }
        // An active announcement takes over the camera, and the floor logic is skipped for that
        // frame.
        if (FApp.HUD != null && FApp.HUD.GameScreen != null && FApp.HUD.GameScreen.Announcement != null)
        {
            this.AnnounceUpdate();
            return;
        }
        this.FixedFloorUpdate();
    }

    public void CalculateAdjustedFocusOffset()
    {
        float narrowAspect = 1.3333334f;
        float wideAspect = 1.775f;
        float aspect = (float)Screen.width / Screen.height;
        // Linear blend between 4:3 (blend 0) and a 1.775 aspect (blend 1), not clamped, so other
        // aspects extrapolate. With FocusOffset.x 2 and FocusOffsetWide.x 4, an aspect of about
        // 1.554 gives blend 0.5 and an offset of 3.
        float wideBlend = (aspect - narrowAspect) / (wideAspect - narrowAspect);
        this.AdjustedFocusOffsetX = (this.FocusOffsetWide.x - this.FocusOffset.x) * wideBlend + this.FocusOffset.x;
    }

    private Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 direction = Vector3.Normalize(lineEnd - lineStart);
        // direction is normalised, so the divisor is 1 and distanceAlong is the signed projection
        // length; the result lies on the unbounded line.
        float distanceAlong = Vector3.Dot(point - lineStart, direction) / Vector3.Dot(direction, direction);
        return lineStart + distanceAlong * direction;
    }

    private Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 line = lineEnd - lineStart;
        Vector3 direction = Vector3.Normalize(line);
        float distanceAlong = Vector3.Dot(point - lineStart, direction) / Vector3.Dot(direction, direction);
        // Clamping from 0 to the segment length keeps the point between lineStart and lineEnd.
        return lineStart + Mathf.Clamp(distanceAlong, 0f, Vector3.Magnitude(line)) * direction;
    }

    public void TurnOnInterpolateBoth(float damping)
    {
        this.mInterpolateBoth = true;
        this.mInterpolateBothDamping = damping;
        // Clearing the velocity stops motion left from the per-axis path from carrying into the
        // combined damp.
        this.mSmoothDampVelocity = Vector3.zero;
    }

    public void TurnOffInterpolateBoth()
    {
        this.mInterpolateBoth = false;
    }

    public void FindMinMaxX()
    {
        GameObject elevatorObject = GameObject.Find("ElevatorRight");
        if (elevatorObject != null)
        {
            float cameraXOffset = 0f;
            FElevator elevator = elevatorObject.GetComponent<FElevator>();
            if (elevator != null)
            {
                cameraXOffset = elevator.CameraXOffset;
            }
            // The right elevator minus its camera offset is the right bound, and the left elevator
            // plus its offset is the left bound; a missing elevator leaves that side at its ±1000
            // default.
            this.mMaximumX = elevatorObject.transform.position.x - cameraXOffset;
        }
        elevatorObject = GameObject.Find("ElevatorLeft");
        if (elevatorObject != null)
        {
            float cameraXOffset = 0f;
            FElevator elevator = elevatorObject.GetComponent<FElevator>();
            if (elevator != null)
            {
                cameraXOffset = elevator.CameraXOffset;
            }
            this.mMinimumX = elevatorObject.transform.position.x + cameraXOffset;
        }
    }

    private void FixedFloorUpdate()
    {
        if (this.FocusObject == null)
        {
            return;
        }
        if (FApp.World == null)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        this.mDesiredPosition = this.FocusObject.transform.position;
        // The lead flips with the hero's facing so the camera looks ahead of the hero; a zero
        // direction counts as facing right.
        if (FApp.World.Hero.HorizontalDirection.x >= 0f)
        {
            this.mDesiredPosition.x += this.AdjustedFocusOffsetX;
        }
        else
        {
            this.mDesiredPosition.x -= this.AdjustedFocusOffsetX;
        }
        this.mDesiredPosition.y += this.FocusOffset.y;
        this.mDesiredPosition.z += this.FocusOffset.z;
        // The first frame snaps position and zoom with no easing and then returns.
        if (this.mFirstUpdate)
        {
            base.transform.position = this.mDesiredPosition;
            this.mFirstUpdate = false;
            Camera.main.orthographicSize = this.OrthoSize;
            return;
        }
        float orthoSizeDifference = Camera.main.orthographicSize - this.OrthoSize;
        if (Mathf.Abs(orthoSizeDifference) > FUtil.Epsilon)
        {
            // A larger current size means zooming in, which uses OrthoInDamping, and a smaller one
            // uses OrthoOutDamping; differences within FUtil.Epsilon are left alone.
            if (orthoSizeDifference >= 0f)
            {
                Camera.main.orthographicSize = Mathf.SmoothDamp(Camera.main.orthographicSize, this.OrthoSize, ref this.mSmoothOrthoVelocity, this.OrthoInDamping, float.PositiveInfinity, deltaTime);
            }
            else
            {
                Camera.main.orthographicSize = Mathf.SmoothDamp(Camera.main.orthographicSize, this.OrthoSize, ref this.mSmoothOrthoVelocity, this.OrthoOutDamping, float.PositiveInfinity, deltaTime);
            }
        }
        if (this.mInterpolateBoth)
        {
            // All three axes share one damping time here, and only X is clamped.
            Vector3 newPosition = Vector3.SmoothDamp(base.transform.position, this.mDesiredPosition, ref this.mSmoothDampVelocity, this.mInterpolateBothDamping, float.PositiveInfinity, deltaTime);
            if (newPosition.x < this.mMinimumX)
            {
                newPosition.x = this.mMinimumX;
            }
            else if (newPosition.x > this.mMaximumX)
            {
                newPosition.x = this.mMaximumX;
            }
            base.transform.position = newPosition;
        }
        else
        {
            float newX = Mathf.SmoothDamp(base.transform.position.x, this.mDesiredPosition.x, ref this.mSmoothDampVelocity.x, this.HorizontalDamping, float.PositiveInfinity, deltaTime);
            if (newX < this.mMinimumX)
            {
                newX = this.mMinimumX;
            }
            else if (newX > this.mMaximumX)
            {
                newX = this.mMaximumX;
            }
            float newY = base.transform.position.y;
            if (this.InterpolateY)
            {
                newY = Mathf.SmoothDamp(base.transform.position.y, this.mDesiredPosition.y, ref this.mSmoothDampVelocity.y, this.VerticalDamping, float.PositiveInfinity, deltaTime);
            }
            else
            {
                // Without free Y, the camera settles on the floor's elevation plus the Y offset,
                // so moves within a floor do not shift it. The hero's own FloorID is used when the
                // hero is the focus; otherwise the floor is computed from the object's height.
                int floorID = -1;
                if (this.FocusObject == FApp.Hero.gameObject)
                {
                    floorID = FApp.World.Hero.FloorID;
                }
                else
                {
                    floorID = FApp.World.CalculateHeroFloor(this.FocusObject.transform.position.y);
                }
                if (floorID >= 0)
                {
                    FFloor floor = FApp.World.Floors[floorID];
                    this.mDesiredPosition.y = floor.Elevation;
                    this.mDesiredPosition.y = this.mDesiredPosition.y + this.FocusOffset.y;
                    newY = Mathf.SmoothDamp(base.transform.position.y, this.mDesiredPosition.y, ref this.mSmoothDampVelocity.y, this.FloorChangeDamping, float.PositiveInfinity, deltaTime);
                }
                else
                {
                    // With no valid floor, Y eases toward the bare Y offset.
                    newY = Mathf.SmoothDamp(base.transform.position.y, this.FocusOffset.y, ref this.mSmoothDampVelocity.y, this.VerticalDamping, float.PositiveInfinity, deltaTime);
                }
            }
            // Z is taken straight from the target without easing.
            base.transform.position = new Vector3(newX, newY, this.mDesiredPosition.z);
        }
    }

    protected void AnnounceUpdate()
    {
        if (FApp.HUD.GameScreen.Announcement == null)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        // Uses the same velocity as the other paths, so motion carries over when an announcement
        // starts or ends.
        this.mScratchPoint1 = Vector3.SmoothDamp(base.transform.position, FApp.HUD.GameScreen.Announcement.CameraPosition, ref this.mSmoothDampVelocity, FApp.HUD.GameScreen.Announcement.PositionDamping, float.PositiveInfinity, deltaTime);
        if (this.mScratchPoint1.x < this.mMinimumX)
        {
            this.mScratchPoint1.x = this.mMinimumX;
        }
        else if (this.mScratchPoint1.x > this.mMaximumX)
        {
            this.mScratchPoint1.x = this.mMaximumX;
        }
        base.transform.position = this.mScratchPoint1;
        Camera.main.orthographicSize = Mathf.SmoothDamp(Camera.main.orthographicSize, FApp.HUD.GameScreen.Announcement.OrthoSize, ref this.mSmoothOrthoVelocity, FApp.HUD.GameScreen.Announcement.OrthoDamping, float.PositiveInfinity, deltaTime);
    }

    /// <summary>
    /// Compares against the last target from FixedFloorUpdate, which announcements do not update; Z
    /// is ignored unless evaluateZ is true.
    /// </summary>
    public bool IsAtDesiredPosition(float epsilon, bool evaluateZ = false)
    {
        Vector3 offset = this.mDesiredPosition - base.transform.position;
        if (Mathf.Abs(offset.x) > epsilon)
        {
            return false;
        }
        if (Mathf.Abs(offset.y) > epsilon)
        {
            return false;
        }
        if (evaluateZ && Mathf.Abs(offset.z) > epsilon)
        {
            return false;
        }
        return true;
    }
}

/*
 * Each LateUpdate finds the ground below the object, either by a downward raycast or from the
 * FMobController's grounded data. It then moves the FBlobShadow onto that ground and eases its
 * scale, brightness and up direction toward targets derived from the height above ground.
 */
using UnityEngine;

public class FBlobShadowController : MonoBehaviour
{
	public FBlobShadow BlobShadow;
	public FMobController MobController;
	
	protected float mCurrentBrightness = 1.0f;
	protected float mTargetBrightness = 0.0f;
	protected float mBrightnessVelocity = 0.0f;
	protected float mCurrentScale = 1.0f;
	protected float mTargetScale = 0.0f;
	protected float mScaleVelocity = 0.0f;
	protected Vector3 mTargetNormal = Vector3.up;
	protected Vector3 mCurrentNormal = Vector3.zero;
	protected Vector3 mNormalVelocity = Vector3.zero;
	
	protected bool mMirrored = false;

	public float MaxDistance = 14.0f;	// distance to where we have minimum brightness
	public float ScaleAtMax = 2.0f;		// max scale amount at max distance
	public float BrightnessCurveExponent = 1.7f;
	
	void LateUpdate()
	{
		bool rayHit = false;
		Vector3 closestPoint = Vector3.zero;
		
		// if we don't have a mob controller, we are offline, so use raycast
		if(MobController == null)
		{
            // Without a mob controller, only hits on the default layer within MaxDistance below
            // the object count.
            int layerMask = FPhysicsLayers.GetLayerMask(Layers.Default);
			RaycastHit hitInfo;
			Vector3 pos = transform.position;
			pos.y += 0.1f;	// this prevents us from casting the ray against our own hit box and getting a false positive
            rayHit = FUtil.RaycastWithoutTriggers(pos, Vector3.down, out hitInfo, MaxDistance, layerMask);
			if(rayHit)
			{
				mTargetNormal = hitInfo.normal;
				closestPoint = hitInfo.point;
			}
		}
		// we have a mob controller, so use it
		else
		{
			rayHit = MobController.GroundedHeightValid;
			if(rayHit)
			{
				mTargetNormal = MobController.GroundedNormal;
				closestPoint = gameObject.transform.position;
				closestPoint.y = MobController.GroundedHeight;
			}
		}
		
		float distance;
		if(rayHit)
		{
			// Z is dropped so the shadow only tilts within the XY plane; when the shadow's world X
			// scale is negative, the normal and the Start offset are mirrored in X to match.
			mTargetNormal.z = 0.0f;

			Vector3 offset = BlobShadow.Offset;
			bool mirrored = BlobShadow.transform.lossyScale.x < 0.0f;
			
			if(mirrored) {
				mTargetNormal.x = -mTargetNormal.x;
				offset.x = -offset.x;
			}
			
			Vector3 targetPosition = closestPoint + offset;
			// Fixed depth for every shadow, whatever the ground point's Z.
			targetPosition.z = 1.95f;
			BlobShadow.gameObject.transform.position = targetPosition;
			
	        // scale and brightness			
			distance = Vector3.Distance(closestPoint, transform.position);
			float mag = mTargetNormal.magnitude;
			// A normal that shrank to near zero after dropping Z falls back to straight up.
			if(mag < 0.001f) {
				mTargetNormal = Vector3.up;
			} else {
				mTargetNormal /= mag;
			}
			
			// On a mirror flip the current normal snaps to the target instead of easing across.
			if(mirrored != mMirrored) {
				mCurrentNormal = mTargetNormal;
				mMirrored = mirrored;
			}
		}
		else
		{
			// With nothing below, the shadow is treated as at full distance, and the last target
			// normal stays in use.
			distance = MaxDistance;
		}

		// Example with MaxDistance 14 and ScaleAtMax 2: 7 units up gives a brightness target of
		// 0.5 and a scale target of 1.5; the applied brightness is 0.5 raised to 1.7, about 0.31.
		mTargetBrightness = distance / MaxDistance;
        mTargetScale = 1.0f + (ScaleAtMax - 1.0f) * (distance / MaxDistance);
        mCurrentScale = Mathf.SmoothDamp(mCurrentScale, mTargetScale, ref mScaleVelocity, 0.2f, float.PositiveInfinity, Time.deltaTime);
        // A rise of more than 0.1 is applied at once; smaller rises and all falls ease over about
        // 0.2 s.
        if ((mTargetBrightness - mCurrentBrightness) > 0.1f) {
            mCurrentBrightness = mTargetBrightness;
        } else {
            mCurrentBrightness = Mathf.SmoothDamp(mCurrentBrightness, mTargetBrightness, ref mBrightnessVelocity, 0.2f, float.PositiveInfinity, Time.deltaTime);
        }
		
        mCurrentNormal = Vector3.SmoothDamp(mCurrentNormal, mTargetNormal, ref mNormalVelocity, 0.1f, float.PositiveInfinity, Time.deltaTime);
        
        BlobShadow.SetScale(mCurrentScale);
        BlobShadow.SetBrightness(Mathf.Pow(mCurrentBrightness, BrightnessCurveExponent));
		BlobShadow.SetUp(mCurrentNormal);
	}
}

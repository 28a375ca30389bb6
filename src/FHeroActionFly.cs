/*
 * Moves the hero toward the screen point being held, for as long as the tap lasts and at most for
 * the hero's FlyTime. Init resets the per-flight state and calls FirstUpdate, then Update runs
 * once per step until the action is Done. Both ending conditions go through FinalUpdate, which
 * calls Stop and then queues the hero's next move.
 */
using System;
using UnityEngine;

public class FHeroActionFly : FHeroAction
{
    /// <summary>
    /// Seconds since Init; it is compared against mHero.FlyTime on each Update.
    /// </summary>
    protected float mTimer;
    protected float mVelocity;
    protected Vector3 mGoal;
    protected Vector3 mLastGoal;
    protected Vector3 mDirection;
    protected Vector3 mTempVector;
    
    public FHeroActionFly()
    {
    }
    
    public override string Name {
        get {
            return "Fly";
        }
    }
    
    public override void Init(FHero hero, float deltaTime)
    {
        base.Init(hero, deltaTime);
        if (mHero == null) {
            return;
        }
        
        mTimer = 0.0f;
        mVelocity = 0.0f;
        mGoal = Vector3.zero;
        mLastGoal = Vector3.zero;
        mDirection = Vector3.zero;
        
        mCameraOffset = mHero.FlyCameraOffset;
        
        FirstUpdate(deltaTime);
    }
    
    /// <summary>
    /// Init resets mVelocity to zero, so this only takes effect when it is called after Init.
    /// </summary>
    public void SetInitialVelocity(float v)
    {
        mVelocity = v;
    }

    public override void FirstUpdate(float deltaTime)
    {
        mHero.ZeroMovementValues();
        mHero.EnableStompEffects(true);
        
        mState = ActionState.Fly;
    }
    
    public override void Update(float deltaTime)
    {
        if (Done) {
            return;
        }
        
        // check if we're holding it down, if not, stop
        if (!FApp.HUD.TapInProgress) {
            FinalUpdate(deltaTime);
            return;
        }
        
        mTimer += deltaTime;
        if (mTimer >= mHero.FlyTime) {
            FinalUpdate(deltaTime);
            return;
        }
        
        mLastGoal = mGoal;
        UpdateGoal();
            
        // The direction is flattened to the XY plane before it is normalized, so depth never
        // affects speed or the stop test. When the hero already sits on the goal, the vector stays
        // zero.
        mDirection = mGoal - mHero.transform.position;
        mDirection.z = 0.0f;
        float distanceToGoal = mDirection.magnitude;
        mDirection.Normalize();
        
        // Speed grows by FlyAcceleration per second and is then capped. For example, an
        // acceleration of 20 with a deltaTime of 0.1 adds 2 per step until FlyMaximumVelocity is
        // reached.
        mVelocity += mHero.FlyAcceleration * deltaTime;
        if (mVelocity > mHero.FlyMaximumVelocity) {
            mVelocity = mHero.FlyMaximumVelocity;
        }
        mDirection *= mVelocity * deltaTime;
        
        // check if movement puts us past where we want to go
        mTempVector = mGoal - (mHero.transform.position + mDirection);
        mTempVector.z = 0.0f;
        float distanceAfterMove = mTempVector.magnitude;
        
        // With step length s and distance d, the distance after moving is |d - s|, so this branch
        // runs only when s > 2d. With s = 0.5 and d = 0.2, the result is 0.3 > 0.2 and the hero
        // stays put; with d = 0.3 it is 0.2 and the full step is taken.
        if (distanceAfterMove > distanceToGoal) {
            mHero.SetMovementAmount(Vector3.zero);
        } else {
            mHero.SetMovementAmount(mDirection);
        }
    }
    
    public override void FinalUpdate(float deltaTime)
    {
        // Stop marks the action Done before the next move is queued, so any later Update on this
        // action returns at once.
        Stop();
        mHero.QueueMove();
    }
    
    private void UpdateGoal()
    {
        if (FApp.HUD.TapInProgress) {
            mGoal = FUtil.ConvertTouchToWorldPoint(FApp.HUD.LastTapPoint, 0.0f);
        }
    }
    
    public override void Stop()
    {
        mState = ActionState.Done;
        mHero.EnableStompEffects(false);
    }

    public override void GetDebugString(out string text)
    {
        text = Name + ":  Goal=" + mGoal + ", Dir=" + mDirection + ", Vel=" + mVelocity;
    }
}

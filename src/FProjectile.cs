/*
 * A pooled projectile that first trails the hero at a fixed horizontal offset while easing toward
 * the hero's height, then launches and accelerates in a straight line until it touches a trigger
 * or its lifespan runs out. Awake caches the X scale and subscribes to the object manager's get
 * and release events, so OnGetObject resets each reused instance. Update drives the PreTrack,
 * Launched and Dying states: Launch ends tracking, and OnTriggerEnter enters Dying and starts
 * PlayDeathEffect, which ends in KillSelf. Init does not reset direction, so facing and
 * mTargetVector carry over from the last SetDirection call, even across pool reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FProjectile : MonoBehaviour
{
    public enum State
    {
        PreTrack,
        Launched,
        Dying
    }
    /// <summary>
    /// InitialSpeed is the flight speed at launch, after Launch multiplies it by SpeedModifier;
    /// Update then grows it toward MaxSpeed times SpeedModifier.
    /// </summary>
    public float InitialSpeed = 1.0f;
    public float MaxSpeed = 30.0f;
    public float Acceleration = 25.0f;
    /// <summary>
    /// Counted on the same clock as PreTrackTime, because Launch sets that clock to PreTrackTime;
    /// with defaults 5 and 2, flight lasts about 3 seconds, even after an early launch.
    /// </summary>
    public float LifespanSeconds = 5.0f;
    public float Damage = 1.0f;
    public float PreTrackTime = 2.0f;
    public float PreTrackSpeed = 5.0f;
    public float HeroStunTime = 0.5f;
    public Vector3 HeroStunVelocity = new Vector3(-2.0f, 0.0f, 0.0f);
    /// <summary>
    /// While tracking, the projectile sits this far to the hero's left when mToRight is set, and to
    /// his right otherwise.
    /// </summary>
    public float TrackXOffset = 15.0f;
    /// <summary>
    /// Used only when HeroStunTime is zero or less.
    /// </summary>
    public float HeroVelocityReduction;
    public float SpeedModifier = 1.0f;

    public string ImpactSoundSetName;
    public string LaunchSoundSetName;

    public string BuffName;

    public string DeathEffect;

    public FMob Mob;
    public string OwnerName;

    public enum AnimState
    {
        PreLaunch, Launch, Idle, Impact
    }

    public string PreLaunchAnim;
    public string LaunchAnim;
    public string IdleAnim;
    public string ImpactAnim;

    protected float mCurrentSpeed;
    protected float mElapsedTime;
    protected bool mToRight;
    protected Vector3 mTargetVector;
    protected State mState;
    protected AnimState mAnimState;
    protected float mOriginalScaleX = 1.0f;

    private void Awake()
    {
        // Read before any flip so SetDirection can restore this scale for rightward travel and
        // mirror it for leftward.
        mOriginalScaleX = transform.localScale.x;
        Init();

        // Awake runs once per instance, so pooled reuse is reset through OnGetObject rather than
        // here.
        FObjectManagerEventHandler ev = FObjectManager.GetEventHandler(this.gameObject);
        ev.GetObject += this.OnGetObject;
        ev.ReleaseObject += this.OnReleaseObject;
    }

    private void Init()
    {
        mCurrentSpeed = InitialSpeed;
        mElapsedTime = 0.0f;
        mState = State.PreTrack;

        // Cleared so a reused instance neither keeps the previous owner's time factor nor its name
        // in damage messages.
        Mob = null;

        PlayPreLaunchAnim();
    }

    protected void PlayPreLaunchAnim()
    {
        mAnimState = AnimState.PreLaunch;
        gameObject.PlayAnim(PreLaunchAnim);
    }

    protected void PlayLaunchAnim()
    {
        mAnimState = AnimState.Launch;
        gameObject.PlayAnim(LaunchAnim);
    }

    protected void PlayIdleAnim()
    {
        mAnimState = AnimState.Idle;
        gameObject.PlayAnim(IdleAnim);
    }

    protected void PlayImpactAnim()
    {
        mAnimState = AnimState.Impact;
        gameObject.PlayAnim(ImpactAnim);
    }

    /// <summary>
    /// Based on hero position
    /// </summary>
    public void SetDirectionByHero()
    {
        // A hero facing left (negative x) gives toRight true, so the projectile tracks
        // TrackXOffset to his left and flies right, approaching from the side he faces.
        bool toRight = FApp.World.Hero.HorizontalDirection.x < 0;
        SetDirection(toRight);
    }

    public void SetDirection(bool toRight)
    {
        mToRight = toRight;
        Vector3 toChange = gameObject.transform.localScale;
        if (mToRight)
        {
            toChange.x = mOriginalScaleX;
            mTargetVector = new Vector3(1.0f, 0.0f, 0.0f);
        }
        else
        {
            toChange.x = -mOriginalScaleX;
            mTargetVector = new Vector3(-1.0f, 0.0f, 0.0f);
        }
        gameObject.transform.localScale = toChange;
    }

    public void SetDirection(Vector3 direction)
    {
        if (direction.x < 0)
        {
            SetDirection(false);
        }
        else
        {
            SetDirection(true);
        }
        // Stored as given, not normalized, so its length scales the speed: (2,0,0) travels twice
        // as fast as (1,0,0). Facing follows only the x sign, with zero counting as right.
        mTargetVector = direction;
    }
    private void Update()
    {
        float deltaTime = Time.deltaTime;
        // Only projectiles with an owning Mob follow the world's mob time factor; others run on
        // plain frame time.
        if (Mob != null && FApp.World != null)
        {
            deltaTime *= FApp.World.MobTimeFactor;
        }


        switch (mState)
        {
            case State.PreTrack:
                // A missing hero falls straight through to Launch.
                if (mElapsedTime < PreTrackTime && FApp.Hero != null)
                {
                    //position to track hero position with slight y offset to avoid ground collision
                    Vector3 targetPos = FApp.Hero.transform.position;
                    CharacterController controller = FApp.World.Hero.GetComponent<CharacterController>();
                    if (controller)
                    {
                        targetPos = controller.transform.position + controller.center;
                    }

					// The lerp factor 5*dt/distance moves Y about 5 units per second whatever the
					// gap: 10 units away at dt 0.02 gives t=0.01, a 0.1 step. Inside 5*dt, t
					// exceeds 1 and Mathf.Lerp clamps it, snapping onto the target; Epsilon
					// prevents division by zero.
					float distanceToHero = Mathf.Abs(targetPos.y - gameObject.transform.position.y);
					
                    //slide towards hero's y for some time
                    float newY = Mathf.Lerp(gameObject.transform.position.y, targetPos.y, 5.0f * deltaTime / Mathf.Max(distanceToHero, FUtil.Epsilon));
                    //stay offsetted from hero
                    if (mToRight)
                    {
                        // X and Z follow the hero exactly each frame; only Y is eased.
                        gameObject.transform.position = new Vector3(targetPos.x - TrackXOffset, newY, targetPos.z);
                    }
                    else
                    {
                        gameObject.transform.position = new Vector3(targetPos.x + TrackXOffset, newY, targetPos.z);
                    }
                }
                else
                {
                    Launch();
                }
                break;
            case State.Launched:
                // Dying has no case, so a dying projectile stops moving while its clock still
                // runs.
                if (mElapsedTime > LifespanSeconds)
                {
                    LifespanExpired();
                }
                else
                {
                    if (mAnimState == AnimState.Launch && gameObject.HasAnimEnded(LaunchAnim))
                    {
                        PlayIdleAnim();
                    }

                    // With InitialSpeed 1, Acceleration 25 and SpeedModifier 1, speed is 26 after
                    // one second of flight and reaches the cap of 30 after 1.16 seconds.
                    mCurrentSpeed += deltaTime * Acceleration * SpeedModifier;
                    mCurrentSpeed = Mathf.Min(mCurrentSpeed, MaxSpeed * SpeedModifier);
                    gameObject.transform.position += mTargetVector * deltaTime * mCurrentSpeed;
                }
                break;
        }
        // Advances in every state, using the possibly scaled deltaTime.
        mElapsedTime += deltaTime;
    }

    public virtual void LifespanExpired()
    {
        // Expiry skips the impact sound, animation and particles of PlayDeathEffect.
        KillSelf();
    }

    public virtual void KillSelf()
    {

        // When the object manager does not take the object back, it is destroyed instead.
        if (!FObjectManager.ReleaseObject(gameObject))
        {
            Destroy(gameObject);
        }
    }

    public void OnGetObject()
    {
        // Restores PreTrack state and re-enables the renderers PlayDeathEffect hid; like that
        // method, only direct children are covered.
        Init();
        if (gameObject.GetComponent<Renderer>() != null)
            gameObject.GetComponent<Renderer>().enabled = true;

        for (int i = 0; i < transform.childCount; i++)
        {
            Renderer childRenderer = transform.GetChild(i).GetComponent<Renderer>();
            if (childRenderer != null)
                childRenderer.enabled = true;
        }
    }
    public void OnReleaseObject()
    {
    }

    /// <summary>
    /// Plays impact sound and animation, waits for the animation to end, then hides the renderers
    /// so the pooled particle effect plays alone for its duration before both are released. Without
    /// a particle effect it kills right after the animation.
    /// </summary>
    public IEnumerator PlayDeathEffect()
    {
        FApp.SoundManager.PlaySoundSetAtPoint(ImpactSoundSetName, this.gameObject.transform.position);
        PlayImpactAnim();
        GameObject particle = FObjectManager.GetObject(DeathEffect);
        if (particle != null)
        {
            particle.transform.position = this.gameObject.transform.position;
            ParticleSystem system = particle.GetComponent<ParticleSystem>();
            system.Play();

            while (!gameObject.HasAnimEnded(ImpactAnim))
            {
                yield return null;
            }
            
            if (gameObject.GetComponent<Renderer>() != null)
                gameObject.GetComponent<Renderer>().enabled = false;

            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                
                if (child.GetComponent<Renderer>() != null)
                    child.GetComponent<Renderer>().enabled = false;
            }

            yield return new WaitForSeconds(system.duration);
            FObjectManager.ReleaseObject(particle);
        }
        else
        {
            while (!gameObject.HasAnimEnded(ImpactAnim))
            {
                yield return null;
            }
        }
        KillSelf();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Tracking projectiles pass through everything, and the Dying state stops a second contact
        // from restarting the death coroutine.
        if (mState != State.Launched) return;

        GameObject hit = other.gameObject;

        FHero hero = hit.GetComponent<FHero>();
        // Any trigger contact ends a launched projectile; non-hero colliders and an invincible
        // hero skip damage and buff but still reach Dying below.
        if (hero != null && !hero.Invincible)
        {
            if (Damage > 0.0f)
            {
                string visibleName = string.Empty;
                string visibleArticle = string.Empty;

                if (Mob != null)
                {
                    visibleName = Mob.VisibleName;
                    visibleArticle = Mob.VisibleArticle;
                }

                // Stun or slowdown applies only when the hero accepts the queued damage.
                if (hero.QueueDamage(Damage, this.gameObject, visibleName, visibleArticle))
                {
                    if (HeroStunTime > 0.0f)
                    {
                        // Mathf.Sign gives 1 for zero. With flight x +1 and hero facing -1 the
                        // signs differ and he is stunned; a hero hit from behind is not.
                        if (Mathf.Sign(hero.HorizontalDirection.x) != Mathf.Sign(mTargetVector.x))
                        {
                            // the hero's stun velocity is along his run: HeroStunVelocity pushes him back whichever way he faces
                            hero.QueueStun(HeroStunTime, false, true, HeroStunVelocity);
                        }

                    }
                    else if (HeroVelocityReduction > 0.0f)
                    {
                        hero.ReduceHorizontalVelocityBy(HeroVelocityReduction);
                    }
                }
            }

            // Applied on any hit to a non-invincible hero, even with zero Damage or refused
            // damage, and given to FApp.Hero rather than the collided hero.
            FBuff buff = FApp.BuffManager.GetBuff(BuffName);
            if (buff != null)
                FApp.Hero.AddBuff(buff);
        }

        mState = State.Dying;

        StartCoroutine(PlayDeathEffect());
    }

    public void Launch()
    {
        // Repeat or late calls do nothing, so callers may launch early without double-counting
        // SpeedModifier.
        if (mState == State.Launched || mState == State.Dying) return;

        mCurrentSpeed *= SpeedModifier;
        FApp.SoundManager.PlaySoundSetAtPoint(LaunchSoundSetName, gameObject.transform.position);
        mState = State.Launched;
        PlayLaunchAnim();
        // Starting flight at PreTrackTime makes lifespan count from the end of tracking, even
        // after an early launch.
        mElapsedTime = PreTrackTime;
    }
}

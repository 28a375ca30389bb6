using UnityEngine;

/// <summary>
/// Switches a mob's patrol mode when the hero enters the trigger
/// </summary>
public class FMobPatrolTrigger : MonoBehaviour {
    public GameObject Mob;
    public FMob.PatrolModes PatrolMode = FMob.PatrolModes.KeepGoingForward;
    public float Lifespan = -1f;        // < 0 means keep forever, which is the default

    void Start () 
    {
    }

    void Update () 
    {
    }

    void OnTriggerEnter( Collider other ) 
    {
        // The collider that fires is a child of the hero; the FHero script sits on its parent, so
        // the check looks one level up.
        GameObject heroObject = other.gameObject;
        if ( heroObject.transform.parent == null ) return;      // level colliders etc fire this but have no parent
        GameObject actualHeroObject = heroObject.transform.parent.gameObject;
        if (actualHeroObject == null) return;
        FHero heroCheck = actualHeroObject.GetComponent<FHero>();
        if ( heroCheck == null) return;

        if ( Mob == null ) {
            Debug.LogError( "Mob trigger has a null mob!" );
            return;
        }

        FMob mob = Mob.GetComponent<FMob>();
        if ( mob == null ) {
            Debug.LogError( "Mob for mob trigger lacks a mob script!" );
            return;
        }

        mob.TriggerPatrolMode( PatrolMode );

        // Zero is a valid lifespan and is passed on; only negative values leave the mob's lifespan
        // untouched.
        if ( Lifespan >= 0f ) {
            mob.SetLifespan( Lifespan, true );
        }
    }
}

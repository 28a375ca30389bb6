/*
 * Damages the hero when it enters this trigger, then plays effects and removes or returns the
 * zone's parent object. Damage is capped so the hero's hitpoints do not drop below
 * MinHitpointThreshold. Effects and cleanup run only when QueueDamage reports the damage as
 * applied.
 */
using UnityEngine;

public class FDamageZone : MonoBehaviour
{
    public GameObject DamagingObject;

    public float Damage = 1;

    public string VisibleName;
    public string VisibleArticle;
    public string DamageSoundSetName;

    public bool DestroyOnDamage = false;
    public bool RecycleOnDamage = true;

    public bool HeroOnFireEffect = false;

    public float MinHitpointThreshold = -1;

    void OnTriggerEnter(Collider other)
    {
        if (FApp.World == null || FApp.World.Hero == null)
        {
            return;
        }

        if (other.gameObject == FApp.World.Hero.gameObject)
        {
            if (FApp.Hero.Invincible)
            {
                // do not take damage while invincible
                return;
            }

            bool damageDone = false;
            float hp = FApp.World.Hero.Hitpoints - Damage;
            // With Hitpoints 3, Damage 5 and a threshold of -1, hp is -2, which is below -1, so 3
            // - (-1) = 4 is queued and hitpoints land on -1.
            if ( (hp) < MinHitpointThreshold)
            {
                damageDone = FApp.World.Hero.QueueDamage(FApp.World.Hero.Hitpoints - MinHitpointThreshold, DamagingObject, VisibleName, VisibleArticle);
            }
            else
            {
                damageDone = FApp.World.Hero.QueueDamage(Damage, DamagingObject, VisibleName, VisibleArticle);
            }

            if (!damageDone)
            {
                // didn't get applied, e. g. it was queued, or the hero is invincible
                return;
            }

            FApp.SoundManager.PlaySoundSetAtPoint(DamageSoundSetName, transform.position, 1f, 1f, false, true);

            if ( HeroOnFireEffect )
                FApp.Hero.PlayOnFireEffect();

            // Spawner!
            if ((gameObject.transform.parent != null) && (gameObject.transform.parent.transform.parent != null))
            {
                FSpawner spawner = gameObject.transform.parent.transform.parent.GetComponent<FSpawner>();
                if (spawner != null)
                {
                    spawner.Release();
                    return;
                }
            }

            // If neither flag is set, the parent object stays in place. A failed recycle falls
            // back to Destroy.
            if (DestroyOnDamage)
            {
                Destroy(transform.parent.gameObject);
            }
            else if (RecycleOnDamage)
            {
                if (!FObjectManager.ReleaseObject(transform.parent.gameObject))
                {
                    Destroy(transform.parent.gameObject);
                }
            }
        }
    }
}

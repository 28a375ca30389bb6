using UnityEngine;

/// <summary>
/// Applies a buff to the hero while inside the trigger volume.
/// </summary>
public class FTriggerVolumeBuff : MonoBehaviour
{
    public string Name;
    public bool AddWhenInvulnerable = true;
    public string EnterSound;
    public string ExitSound;
    public string BuffName;

    protected FBuff mBuff;
    protected bool mAddedBuff;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    void Start()
    {
        if ( FApp.BuffManager != null )
        {
            mBuff = FApp.BuffManager.GetBuff( BuffName );
        }
    }


    //-----------------------------------------------------------------------------
    // TriggerVolume Methods
    //-----------------------------------------------------------------------------
    private void OnTriggerEnter( Collider other )
    {
        // Check if this is the Hero
        if ( FApp.Hero != null && other.gameObject == FApp.Hero.gameObject )
        {
            // Reset on each hero entry so an earlier add cannot trigger a removal on this exit.
            mAddedBuff = false;

            // Ignore if we're invulnerable, but we don't want to
            if ( !AddWhenInvulnerable && FApp.Hero.Invincible )
            {
                return;
            }

            if ( mBuff != null )
            {
                // The result of AddBuff decides whether exit removes the buff.
                mAddedBuff = FApp.Hero.AddBuff( mBuff );
            }

            FApp.SoundManager.PlaySoundSetAtPoint( EnterSound, FApp.Hero.transform.position, 1.0f, 1.0f, false, true );
        }
    }

    //-----------------------------------------------------------------------------
    private void OnTriggerStay( Collider other )
    {
        // Check if this is the Hero
        if ( FApp.Hero != null && other.gameObject == FApp.Hero.gameObject )
        {
            // Ignore if we're invulnerable, but we don't want to
            if ( !AddWhenInvulnerable && FApp.Hero.Invincible )
            {
                return;
            }

            if ( mBuff != null )
            {
                // The buff is re-added every frame while inside, so it still applies if
                // invincibility ends mid-stay. The latest result overrides mAddedBuff.
                mAddedBuff = FApp.Hero.AddBuff( mBuff );
            }
        }
    }

    //-----------------------------------------------------------------------------
    private void OnTriggerExit( Collider other )
    {
        // Check if this is the Hero
        if ( FApp.Hero != null && other.gameObject == FApp.Hero.gameObject && mAddedBuff )
        {
            // The exit sound plays only when the last add succeeded. The enter sound plays even
            // when no buff was added.
            if ( mBuff != null )
            {
                FApp.Hero.RemoveBuff( mBuff );
            }

            FApp.SoundManager.PlaySoundSetAtPoint( ExitSound, FApp.Hero.transform.position, 1.0f, 1.0f, false, true );
        }
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Something the hero picks up: coins, treats, tokens, health potions, extra lives.  The hero's "Collector" trigger
/// (whose radius the CollectionRadius/magnet buff grows) touching it calls Collect: it stops being collectable, is
/// counted (stat action Collect, the object's FGameplayEventHandler), flies to the collector, gives its value to the
/// hero and goes back to the pool.
/// </summary>
public class FCollectable : MonoBehaviour
{
    public bool IsCollectable = true;
    public int Coins = 0;
    public int Tokens = 0;
    public int HealthPotions = 0;
    public int ExtraLives = 0;
    public float FlyTime = 0.25f;
    public bool StayWhenCollected = false;      // Stays in place, hidden, instead of flying off and going back to the pool (a treasure chest)

    protected bool mDefaultIsCollectable;

    //-----------------------------------------------------------------------------
    // Instantaneous Methods
    //-----------------------------------------------------------------------------
    void Awake()
    {
        mDefaultIsCollectable = IsCollectable;
    }

    //-----------------------------------------------------------------------------

    void Start()
    {
        FObjectManagerEventHandler eventHandler = FObjectManager.GetEventHandler( gameObject );
        eventHandler.GetObject += OnGetObject;
    }

    //-----------------------------------------------------------------------------

    public virtual void OnGetObject()
    {
        IsCollectable = mDefaultIsCollectable;
    }


    //-----------------------------------------------------------------------------
    // TriggerVolume Methods
    //-----------------------------------------------------------------------------
    private void OnTriggerEnter( Collider other )
    {
        CheckCollector( other );
    }

    //-----------------------------------------------------------------------------
    private void OnTriggerStay( Collider other )
    {
        // Still touching when it becomes collectable (after a flight or an announcement)
        CheckCollector( other );
    }

    //-----------------------------------------------------------------------------
    protected void CheckCollector( Collider other )
    {
        // The hero's child "Collector" picks things up for the hero
        if ( IsCollectable && other.gameObject.name == "Collector" )
        {
            Collect( other.transform.parent.gameObject );
        }
    }


    //-----------------------------------------------------------------------------
    // Interaction Methods
    //-----------------------------------------------------------------------------
    public virtual void Collect( GameObject target )
    {
        IsCollectable = false;

        FApp.StatManager.Event( gameObject, FStat.StatAction.Collect, 1 );
        FGameplayEventHandler handler = GetComponent< FGameplayEventHandler >();
        if ( handler != null )
        {
            handler.OnCollect( gameObject );
        }

        StartCoroutine( FinalizeCollect( target ) );
    }

    //-----------------------------------------------------------------------------

    public virtual IEnumerator FinalizeCollect( GameObject target )
    {
        if ( !StayWhenCollected )
        {
            // Fly to the collector
            Vector3 start = transform.position;
            float time = 0.0f;
            while ( time < FlyTime )
            {
                time += Time.deltaTime;
                transform.position = Vector3.Lerp( start, target.transform.position, time / FlyTime );
                yield return null;
            }
        }

        GiveValue( target.GetComponent< FHero >() );

        if ( StayWhenCollected )
        {
            if ( GetComponent< Renderer >() != null )
            {
                GetComponent< Renderer >().enabled = false;
            }
        }
        else if ( !FObjectManager.ReleaseObject( gameObject ) )
        {
            Destroy( gameObject );
        }
    }

    //-----------------------------------------------------------------------------

    protected void GiveValue( FHero hero )
    {
        if ( Coins > 0 )
        {
            hero.AddCoins( Coins, true, CountsAsFloorCoins );
            if ( FApp.HUD != null && FApp.HUD.GameScreen != null )
            {
                FApp.HUD.GameScreen.BounceCoin();
            }
        }
        if ( Tokens > 0 )
        {
            hero.AddTokens( Tokens );
        }
        if ( HealthPotions > 0 )
        {
            hero.AddHealthPotions( HealthPotions );
        }
        if ( ExtraLives > 0 )
        {
            hero.AddExtraLives( ExtraLives );
        }
    }

    //-----------------------------------------------------------------------------
    /// <summary>
    /// Whether its coins count toward the hero's coins of the floor (only coins placed on the floor do).
    /// </summary>
    protected virtual bool CountsAsFloorCoins
    {
        get { return false; }
    }

    //-----------------------------------------------------------------------------

    public void SpawnParticle( Vector3 position, float scale, string particleName )
    {
        if ( string.IsNullOrEmpty( particleName ) )
        {
            return;
        }

        GameObject particle = FObjectManager.GetObject( particleName );
        if ( particle == null )
        {
            return;
        }

        particle.transform.position = position;
        particle.transform.localScale = new Vector3( scale, scale, scale );

        // Back to the pool once it has played
        FLifespanAlphaFade lifespanFade = particle.GetComponent< FLifespanAlphaFade >();
        if ( lifespanFade == null )
        {
            lifespanFade = particle.AddComponent< FLifespanAlphaFade >();
            lifespanFade.FadeTime = 0;
        }
    }
}

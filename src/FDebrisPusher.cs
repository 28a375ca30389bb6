using UnityEngine;

/// <summary>
/// Script to push hero and enemies upwards as long as they are touching the geo
/// This script should only be used in conjunction with moving objects that move the hero up in a sense, so falling spikes,
/// spinning tables, etc.
/// </summary>
public class FDebrisPusher : MonoBehaviour
{
    public float HorizonalForce = 10f;
    public float UpwardForce    = 10f;

    private void Start()
    {
    }

	// Update is called once per frame
	void Update ()
    {
	}

	// Called each frame where contact is made with object
	void OnCollisionStay( Collision collision )
	{
		FHero hero = FApp.Hero;
		if( hero == null ) {return;}

		// Pushing happens only while the hero moves; a stationary hero leaves touching bodies
		// alone.
		if( hero.Moving )
		{
			if( collision.rigidbody == null ) {return;}

			if(collision.contacts.Length > 0 )
			{
				// Force at the first contact point can also spin the body. Horizontal follows the
				// hero's facing, e.g. HorizonalForce 10 with direction x -1 gives (-10, 10, 0).
				collision.rigidbody.AddForceAtPosition( new Vector3(HorizonalForce * FApp.Hero.HorizontalDirection.x, UpwardForce, 0), collision.contacts[0].point );
			}
			else
			{
				collision.rigidbody.AddForce(new Vector3(HorizonalForce * FApp.Hero.HorizontalDirection.x, UpwardForce, 0));
			}
		}
    }
}

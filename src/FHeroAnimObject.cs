/*
 * Relays footstep calls from the animated object's component to its assigned Hero.
 */
using UnityEngine;

public class FHeroAnimObject : MonoBehaviour
{
    public FHero Hero;
    
    public void PlayFootstepSound()
    {
        Hero.PlayFootstepSound();
    }
}

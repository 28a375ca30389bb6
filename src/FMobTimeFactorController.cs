/*
 * Collects every ParticleSystem on this object and its descendants once in Start. On frames where
 * the world reports a changed mob time factor, it sets each collected system's playback speed to
 * that factor.
 */
using System.Collections.Generic;
using UnityEngine;

public class FMobTimeFactorController : MonoBehaviour {
    protected List<ParticleSystem> mParticleSystems;

	void Start () {
        mParticleSystems = new List<ParticleSystem>();
        FindParticleSystems( gameObject );
	}

    /// <summary>
    /// Walks depth-first and includes the root object, so a system on this object and one nested
    /// under a child are both collected.
    /// </summary>
    protected void FindParticleSystems(GameObject o) {
        ParticleSystem sys = o.GetComponent<ParticleSystem>();
        if ( sys != null ) {
            mParticleSystems.Add( sys );
        }

        for ( int i = 0; i < o.transform.childCount; i++ ) {
            GameObject child = o.transform.GetChild( i ).gameObject;
            if ( child != null ) {
                FindParticleSystems( child );
            }
        }
    }

	void Update () {
        if ( FApp.World == null ) return;
        // Writing only when the flag is set avoids touching every system on each frame.
        if ( FApp.World.MobTimeFactorChanged == false ) return;

	    for ( int x = 0; x < mParticleSystems.Count; x++ ) {
            mParticleSystems[x].playbackSpeed = FApp.World.MobTimeFactor;
        }
	}

}

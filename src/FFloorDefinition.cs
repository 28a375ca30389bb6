/*
 * Hands its floors to the world once; with no world yet, the flag stays unset so a later call can
 * retry.
 */
using UnityEngine;

public class FFloorDefinition : MonoBehaviour
{
	public FFloor[] Floors;
	protected bool mApplied = false;

    void Start()
    {
		mApplied = false;
    }

	public void ApplyToWorld()
	{
		if ( FApp.World == null )
			return;
		if ( mApplied )
			return;
		FApp.World.AllocateFloors( this );
		mApplied = true;
	}
}

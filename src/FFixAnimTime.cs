/*
 * Starts the named clip, then resets its time to AnimTime every frame, holding it at that pose.
 */
using UnityEngine;

public class FFixAnimTime : MonoBehaviour
{
	public float AnimTime;
	public string AnimName;

    void Start()
    {
		gameObject.PlayAnim( AnimName, 1f, false );
		Update();
    }

	void Update()
	{
		GetComponent< Animation >()[ AnimName ].time = AnimTime;
	}
}

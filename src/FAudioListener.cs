/*
 * Moves this object to the current camera's position each frame, and leaves it in place while no
 * camera is set.
 */
using UnityEngine;

public class FAudioListener : MonoBehaviour
{
	void Update()
	{
		if(FApp.Camera != null) {
			transform.position = FApp.Camera.transform.position;
		}
	}
}

/*
 * Starts the first stage of app setup by calling FApp.Init when this component wakes.
 */
using UnityEngine;


public class FAppInit : MonoBehaviour {
	void Awake() {
		FApp.Init();
	}
}

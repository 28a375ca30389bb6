using UnityEngine;

/// <summary>
/// Lets the components of a pooled object know when the FObjectManager hands the object out (GetObject)
/// and when it is given back (ReleaseObject), so they can reset themselves.
/// </summary>
public class FObjectManagerEventHandler : MonoBehaviour
{
	public delegate void EventHandler();

	public event FObjectManagerEventHandler.EventHandler GetObject;
	public event FObjectManagerEventHandler.EventHandler ReleaseObject;

	public void OnGetObject()
	{
		if (GetObject != null)
		{
			GetObject();
		}
	}

	public void OnReleaseObject()
	{
		if (ReleaseObject != null)
		{
			ReleaseObject();
		}
	}
}

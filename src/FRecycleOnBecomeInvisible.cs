using UnityEngine;

/// <summary>
/// Releases the object to the active object pool when the object becomes invisible.  Note that
/// this component depends on the object having been instantiated through the FObjectManager.
/// </summary>
public class FRecycleOnBecomeInvisible : MonoBehaviour
{
    void OnBecameInvisible()
    {
        if(!FObjectManager.ReleaseObject(this.gameObject))
        {
            Destroy(this.gameObject);
        }
    }
}

using UnityEngine;

/// <summary>
/// Restores the object's original local rotation whenever it is taken from the object pool.
/// </summary>
public class FResetOrientationOnRecycle : MonoBehaviour
{
    protected Quaternion mOriginalRotation;

    void Start()
    {
        // Captured once in Start, so every reuse returns to the rotation the object had when first
        // started.
        mOriginalRotation = transform.localRotation;
        FObjectManagerEventHandler ev = FObjectManager.GetEventHandler(this.gameObject);
        ev.GetObject += OnGetObject;
    }

    public void OnGetObject()
    {
        transform.localRotation = mOriginalRotation;
    }
}

using UnityEngine;

/// <summary>
/// Simple component that send the OnBecameVisible and OnBecameInvisible messages to 
/// a recipient object, or to the parent object if no recipient is set.
/// </summary>
public class FSendVisibilityToObject : MonoBehaviour
{
    /// <summary>
    /// Unity raises visibility messages only on objects with a Renderer; this forwards them to an
    /// object that may have none.
    /// </summary>
    public GameObject Recipient;

    void OnBecameInvisible()
    {
        // Without a Recipient the object must have a parent. DontRequireReceiver keeps it silent
        // when the target has no handler.
        if(Recipient == null)
            transform.parent.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
        else
            Recipient.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
    }

    void OnBecameVisible()
    {
        if(Recipient == null)
            transform.parent.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
        else
            Recipient.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
    }
}

using UnityEngine;

/// <summary>
/// Simple component that send the OnBecameVisible and OnBecameInvisible messages to 
/// a parent object.
/// </summary>
public class FSendVisibilityToParent : MonoBehaviour
{
    /// <summary>
    /// Unity sends these only to objects with a Renderer, so this goes on the rendered child.
    /// </summary>
    void OnBecameInvisible()
    {
        // Requires a parent. SendMessage reaches only the parent's own components, not objects
        // further up.
        transform.parent.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
    }

    void OnBecameVisible()
    {
        transform.parent.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
    }
}

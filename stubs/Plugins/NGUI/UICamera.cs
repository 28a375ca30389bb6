// Stands in for NGUI 2.x's UICamera, which turns touches on the UI into messages. There is no physics, so Raycast
// hits nothing. Notify (used by the host for what a tap on a button does) sends a message such as OnClick or
// OnPress to the given object if it is active in the hierarchy. There is no event processing of its own,
// hover, drag, selection or keyboard navigation.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>Whether a UI collider lies under the screen position; never, as there is no physics.</summary>
    public static bool Raycast(Vector3 inPos, ref RaycastHit hit)
    {
        return false;
    }

    /// <summary>Sends funcName (with obj as its argument, if any) to go's scripts; an inactive go gets nothing.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}

// Stands in for NGUI 2.x's UICamera, which turns touches on the UI into messages. Widgets have no screen layout
// here, so the host names the widget a touch lies on (hoveredObject), and Raycast reports that widget's collider
// while a touch is down. Notify (used by the host for what a tap on a button does) sends a message such as
// OnClick or OnPress to the given object if it is active in the hierarchy. There is no event processing of its
// own, hover, drag, selection or keyboard navigation.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The widget under the touch, which the host sets while it touches one.</summary>
    public static GameObject hoveredObject;

    /// <summary>Whether a UI collider lies under the screen position: the touched widget's enabled collider.</summary>
    public static bool Raycast(Vector3 inPos, ref RaycastHit hit)
    {
        Collider collider = hoveredObject != null && hoveredObject.activeInHierarchy && Input.touchCount > 0 ? hoveredObject.GetComponent<Collider>() : null;
        if (collider == null || !collider.enabled)
            return false;
        hit = new RaycastHit { collider = collider, point = collider.bounds.center };
        return true;
    }

    /// <summary>Sends funcName (with obj as its argument, if any) to go's scripts; an inactive go gets nothing.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}

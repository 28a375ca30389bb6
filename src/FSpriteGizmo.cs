/*
 * Draws the named icon at this object's position in the editor Scene view.
 */
using UnityEngine;


public class FSpriteGizmo : MonoBehaviour
{
    public string GizmoFilename;

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon( transform.position, GizmoFilename, true );
    }
}

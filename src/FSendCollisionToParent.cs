using UnityEngine;

/// <summary>
/// Workaround for PhysX limitation that you cannot have nested RigidBodies.  Add this component
/// to a child object of a RigidBody trigger to relay collision notifications.  You can not add an
/// actual RigidBody component to the child, so instead the child uses triggers to detect collisions,
/// and then relays them to the parent.
/// </summary>
public class FSendCollisionToParent : MonoBehaviour
{
    public string ParentEnterMethod = "TriggerEnter";
    public string ParentExitMethod = "TriggerExit";

    void OnTriggerEnter(Collider other)
    {
        // An empty method name disables that relay, and nothing is sent from an object with no
        // parent.
        if(transform.parent != null && ParentEnterMethod.Length > 0)
        {
            // Starts at the parent and calls the method on every ancestor that has it, passing the
            // other GameObject rather than the Collider. DontRequireReceiver avoids an error when
            // none handles it.
            transform.parent.SendMessageUpwards(ParentEnterMethod, other.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(transform.parent != null && ParentExitMethod.Length > 0)
        {
            transform.parent.SendMessageUpwards(ParentExitMethod, other.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

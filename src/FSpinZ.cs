/*
 * Rotates the object about its local Z axis by Amount degrees per second.
 */
using UnityEngine;


public class FSpinZ : MonoBehaviour
{
    public float Amount = 0;

    void Update()
    {
        transform.Rotate( Vector3.forward * Time.deltaTime * Amount );
    }
}

// Stands in for TimedTrailRenderer, the Unify wiki script that draws a fading trail behind a moving object.
// It holds whether the trail emits; it builds no mesh and renders nothing.
using UnityEngine;

public class TimedTrailRenderer : MonoBehaviour
{
    /// <summary>Whether new trail segments are emitted.</summary>
    public bool emit = true;
}

using UnityEngine;

/// <summary>
/// A quick script that does planar generation for us inside Unity 3 until they give us planar prototypes.
/// </summary>
[ExecuteInEditMode] // Structural mode only.  Very important!
public class FPlaneMaker : MonoBehaviour
{
	/// <summary>
	/// How wide is our plane?
	/// </summary>
	public float Width = 1f;
	
	/// <summary>
	/// How tall is our plane?
	/// </summary>
	public float Height = 1f;

    /// <summary>
    /// Remove this component in play mode so it does not slip through.
    /// </summary>
    private void Start()
    {
        if (Application.isPlaying)
        {
            Destroy(this);
        }
    }
}

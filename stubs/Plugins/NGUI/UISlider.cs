// Stands in for NGUI 2.x's UISlider (a progress bar): holds its value, clamped to 0..1, and its foreground.
// It does not resize the foreground and takes no drag input.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    /// <summary>The bar's fill part.</summary>
    public Transform foreground;

    [SerializeField] private float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp(value, 0f, 1f); }
    }
}

// Stands in for NGUI 2.x's panels: UIPanel (holds its clip range), UIDraggablePanel (a scroll view: ResetPosition
// puts the panel back where it started), SpringPanel (moves a panel smoothly to a target position, in real time)
// and UIStretch (holds its relative size). Nothing is clipped, dragged or stretched: there is no drawing and no
// drag input, and UIStretch does not resize anything.
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] private Vector4 mClipRange;

    /// <summary>Clipping rectangle: centre x, y and size z, w.</summary>
    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    private bool mStartKnown;
    private Vector3 mStartPosition;

    private void Awake()
    {
        RememberStart();
    }

    private void RememberStart()
    {
        if (!mStartKnown)
        {
            mStartKnown = true;
            mStartPosition = transform.localPosition;
        }
    }

    /// <summary>Scrolls back to the start: the panel returns to its first position and any spring stops.</summary>
    public void ResetPosition()
    {
        RememberStart();
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = false;
        }
        transform.localPosition = mStartPosition;
    }
}

public class SpringPanel : MonoBehaviour
{
    private Vector3 mTarget;
    private float mStrength;
    private float mLastTime;

    /// <summary>Starts moving the panel's local position towards pos; a higher strength arrives sooner.</summary>
    public static void Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null)
        {
            spring = go.AddComponent<SpringPanel>();
        }
        spring.mTarget = pos;
        spring.mStrength = strength;
        spring.mLastTime = Time.realtimeSinceStartup;
        spring.enabled = true;
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - mLastTime;
        mLastTime = now;
        Vector3 pos = transform.localPosition;
        Vector3 next = pos + (mTarget - pos) * (1f - (float)Math.Exp(-mStrength * delta));
        if ((mTarget - next).sqrMagnitude < 0.0001f)
        {
            next = mTarget;
            enabled = false;
        }
        transform.localPosition = next;
    }
}

public class UIStretch : MonoBehaviour
{
    /// <summary>Size relative to the screen (a negative x mirrors).</summary>
    public Vector2 relativeSize = new Vector2(1f, 1f);
}

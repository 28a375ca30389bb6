// Stands in for NGUI 2.x's IgnoreTimeScale: the base of NGUI behaviours that keep running while the game is paused
// (Time.timeScale 0). It measures real (unscaled) time between its updates; nothing else.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    private bool mTimeStarted;
    private float mLastTime;

    /// <summary>Real seconds since the previous call (0 on the first call).</summary>
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        float delta = mTimeStarted ? now - mLastTime : 0f;
        mTimeStarted = true;
        mLastTime = now;
        return delta;
    }
}

// Stands in for NGUI 2.x's ActiveAnimation (and AnimationOrTween.Direction): plays a clip on an Animation and,
// when the clip has ended, sends callWhenFinished to eventReceiver (SendMessage). Only forward play exists; there
// is no reverse, toggle, disable-on-finish or crossfade, and the clip runs on the engine's animation stand-in.
using AnimationOrTween;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Forward = 1,
    }
}

public class ActiveAnimation : MonoBehaviour
{
    /// <summary>Message sent to eventReceiver when the clip has finished.</summary>
    public string callWhenFinished;

    /// <summary>Object that receives callWhenFinished.</summary>
    public GameObject eventReceiver;

    private Animation mAnim;
    private string mClip;

    /// <summary>Plays the named clip on anim; returns the component that reports its end (null without anim).</summary>
    public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
    {
        if (anim == null)
        {
            return null;
        }
        ActiveAnimation active = anim.GetComponent<ActiveAnimation>();
        if (active == null)
        {
            active = anim.gameObject.AddComponent<ActiveAnimation>();
        }
        active.mAnim = anim;
        active.mClip = clipName;
        active.callWhenFinished = null;
        active.eventReceiver = null;
        anim[clipName].speed = Mathf.Abs(anim[clipName].speed) * (int)playDirection;
        anim.Play(clipName);
        active.enabled = true;
        return active;
    }

    private void Update()
    {
        if (mAnim == null || mAnim.IsPlaying(mClip))
        {
            return;
        }
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished);
        }
    }
}

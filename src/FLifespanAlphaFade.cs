/*
 * Waits FadeDelay seconds, fades the object's alpha to zero over FadeTime, then returns it to the
 * object manager or destroys it if the pool does not take it; OnGetObject, run at Start and on
 * each reuse from the pool, restarts the cycle.
 */
using UnityEngine;

public class FLifespanAlphaFade : MonoBehaviour {
  public enum FadeState {
    Delay,
    Fade,
    Done
  }

  public float FadeDelay = 2.0f;
  public float FadeTime = 0.5f;

  protected float mTimeLeft;
  protected FadeState mFadeState;

  void Start() {
    FObjectManagerEventHandler eventHandler = FObjectManager.GetEventHandler(gameObject);
    eventHandler.GetObject += OnGetObject;
    OnGetObject();
  }

  public void OnGetObject() {
    mFadeState = FadeState.Delay;
    mTimeLeft = FadeDelay;
  }
  
  void Update() {
    mTimeLeft -= Time.deltaTime;

    switch (mFadeState) {
      case FadeState.Delay: {
        if (mTimeLeft <= 0.0f) {
          mFadeState = FadeState.Fade;
          mTimeLeft = FadeTime;
        }
        break;
      }

      case FadeState.Fade: {
        if (mTimeLeft <= 0.0f) {
          if (!FObjectManager.ReleaseObject(gameObject)) {
            Object.Destroy(gameObject);
          } else {
            mFadeState = FadeState.Done;
          }
        } else {
          // Alpha falls linearly from 1 to 0: with FadeTime 0.5, 0.2 seconds left gives 0.4.
          FUtil.SetAlphaRecursive(gameObject, mTimeLeft / FadeTime);
        }
        break;
      }
    }
  }
}

using UnityEngine;

public class FAlphaFadeIn : MonoBehaviour
{
    public float FadeTime = 0.2f;
    protected float mTimeLeft;
    protected bool mActive = true;

    private void Start()
    {
        FObjectManagerEventHandler ev = FObjectManager.GetEventHandler(gameObject);
        ev.GetObject += this.OnGetObject;

        OnGetObject();
    }

    public void OnGetObject()
    {
        mTimeLeft = FadeTime;
        FUtil.SetAlphaRecursive(gameObject, 0);
        mActive = true;
    }

    private void Update()
    {
        if (!mActive)
        {
            return;
        }

        mTimeLeft -= Time.deltaTime;
        if (mTimeLeft <= 0)
        {
            FUtil.SetAlphaRecursive(gameObject, 1);
            mActive = false;
            return;
        }

        FUtil.SetAlphaRecursive(gameObject, 1 - (mTimeLeft / FadeTime));
    }
}

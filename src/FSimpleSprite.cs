using UnityEngine;

/// <summary>
/// FSimpleSprite is intended as a higher performance equivalent to FAnimatedBillboard
/// and the Unity Sprite2D.  It doesn't do any fancy animation techniques, or camera
/// facing.  If you need either of those, you should use FAnimatedBillboard instead.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class FSimpleSprite : MonoBehaviour
{
    public FSimpleSpriteAnim Anim;
    public bool MobMode;

    protected float mWrappedTime = 0;
    protected float mLastUpdateTime = 0;
    protected int mCurrentFrame = 0;
    protected MeshFilter mMeshFilter;
    protected bool mVisible;

    void Start()
    {
        FObjectManagerEventHandler ev = FObjectManager.GetEventHandler(this.gameObject);
        ev.GetObject += OnGetObject;

        mMeshFilter = gameObject.GetComponent<MeshFilter>();
        OnGetObject();
    }

    public void OnGetObject()
    {
        if(Anim != null)
        {
            mMeshFilter.sharedMesh = Anim.GetMesh(0);
            GetComponent<Renderer>().sharedMaterial = Anim.Atlas;
        }

        mWrappedTime = 0;
        mLastUpdateTime = Time.time;
    }

    void OnBecameInvisible()
    {
        mVisible = false;
    }

    void OnBecameVisible()
    {
        mVisible = true;
    }

    void Update()
    {
        if(!mVisible) return;

        // Updates the cached mesh if needed
        if(Anim == null)
        {
            return;
        }

        float time = Time.time;
        float delta = time - mLastUpdateTime;

        if(MobMode)
        {
            if(FApp.World != null)
            {
                delta *= FApp.World.MobTimeFactor;
            }
        }

        mLastUpdateTime = time;

        mWrappedTime += delta;
        mWrappedTime = Anim.GetWrappedTime(mWrappedTime);

        int frame = Anim.GetFrameForWrappedTime(mWrappedTime);
        if(frame == mCurrentFrame) return;

        mCurrentFrame = frame;
        mMeshFilter.sharedMesh = Anim.GetMesh(mCurrentFrame);
    }
}

/*
 * Base for hero actions: Init binds the hero, resets the state to None and the camera offset to
 * zero, and draws a fresh ID from a static counter shared by every action. The update, stop and
 * debug hooks do nothing here, and Done reports true only once the state becomes Done.
 */
using UnityEngine;

public class FHeroAction
{
    public enum ActionState : int
    {
        None = 0,
        Fly  = 1,
        Done = 2,
    }
    
    protected int mID;
    protected ActionState mState;
    protected FHero mHero;
    protected Vector3 mCameraOffset;
    
    public FHeroAction()
    {
    }
    
    public int ID { 
        get { return mID; } 
        set { mID = value; }
    }
    
    public ActionState State {
        get { return mState; }
    }
    
    public virtual string Name {
        get {
            return "None";
        }
    }
    
    public bool Done {
        get {
            return mState == ActionState.Done;
        }
    }
    
    public Vector3 CameraOffset {
        get {
            return mCameraOffset;
        }
    }
    
    public virtual void Init(FHero hero, float deltaTime)
    {
        // IDs rise by one per Init across all actions: the first Init gets 0 and the next gets 1.
        mID = mNextID;
        ++mNextID;
        mState = ActionState.None;
        mCameraOffset = Vector3.zero;
        mHero = hero;
    }
    
    public virtual void FirstUpdate(float deltaTime)
    {
    }
    
    public virtual void Update(float deltaTime)
    {
    }
    
    public virtual void FinalUpdate(float deltaTime)
    {
    }
    
    public virtual void Stop()
    {
    }
    
    public virtual void GetDebugString(out string text)
    {
        text = "Nothing.";
    }
    
    protected static int mNextID = 0;
}

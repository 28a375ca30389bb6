using UnityEngine;

public class FScreen : MonoBehaviour
{
    // By default, once a screen is added to FApp.Screens it will remain in the
    // list forever, to make it faster for FScreenStack to turn it on and off only
    // when visible.  If you are creating a lot of dynamic screens, you can turn off
    // this so that they are no longer tracked by FScreenStack when turned off.
    public bool StayInStack = true;

    // If true, the camera and BackgroundCamera objects will be automatically
    // turned off by this screen.  This saves a lot of CPU time and GPU draw calls
    // because the screen will completely cover everything up.  Make sure you
    // turn this off if you want to see non-rendering effects behind the screen,
    // as these objects are still active and ticking.
    public bool TurnOnOffWorld;

    // If true, the pause panel will also be turned off along with the world.
    public bool TurnOnOffPausePanel;

    // If true, the screen will always remain ON in the screen stack -- freeing FScreenStack
    // from the responsibility of turning this screen on or off. Screen stack normally
    // tries to minimize the number of screens turned on, but for flexibility, it is
    // sometimes useful to leave surfaces turned on for things like achievement popups
    // so that there is no latency waiting for stack changes to occur.
    public bool AlwaysOnInStack;

    public UnityEngine.GameObject InitialFocusObject;

    /// <summary>
    /// Frames to keep the screen active after TurnOff; zero or less deactivates at once. With 2, it
    /// goes off on the second Update after TurnOff.
    /// </summary>
    public int TurnOffFrameDelay = 2;

    protected int mTurnOffDelay = 0;

    public bool On
    {
        get { return gameObject.activeInHierarchy; }
    }

    public bool Off
    {
        get { return !On; }
    }

    public bool TurnedOffWorld
    {
        get;
        set;
    }

    public bool TurnedOffPausePanel
    {
        get;
        set;
    }

    void Start()
    {
    }

    public virtual void Update()
    {
        // Counts down one per Update and deactivates when it reaches zero; zero means no turn-off
        // is pending.
        if (mTurnOffDelay > 0)
        {
            mTurnOffDelay--;
            if (mTurnOffDelay == 0)
            {
                NGUITools.SetActive(gameObject, false);
            }
        }
    }

    public virtual void TurnOn()
    {
        NGUITools.SetActive(gameObject, true);
        // Cancels a delayed turn-off still counting down, which would otherwise switch the screen
        // off just after reopening.
        mTurnOffDelay = 0;
        TurnOffWorld();
    }

    public virtual void TurnOff()
    {
        if (TurnOffFrameDelay <= 0)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            mTurnOffDelay = TurnOffFrameDelay;
        }

        // The world comes back at once, even while the screen itself stays visible for the delay
        // frames.
        TurnOnWorld();
    }

    public virtual void TurnOffImmediate()
    {
        NGUITools.SetActive(gameObject, false);
        TurnOnWorld();
    }

    protected virtual void TurnOnWorld()
    {
        if(!TurnOnOffWorld)
        {
            return;
        }

        // Only undoes what TurnOffWorld recorded, so cameras this screen did not switch off are
        // left as they are.
        if(!TurnedOffWorld)
        {
            return;
        }
        TurnedOffWorld = false;

        if (FApp.Camera != null && FApp.Camera.gameObject != null && !FApp.Camera.gameObject.activeInHierarchy) NGUITools.SetActive(FApp.Camera.gameObject, true);
        if (FApp.World != null && FApp.World.BackgroundCamera != null && FApp.World.BackgroundCamera.gameObject != null && !FApp.World.BackgroundCamera.gameObject.activeInHierarchy) NGUITools.SetActive(FApp.World.BackgroundCamera.gameObject, true);
    }

    protected virtual void TurnOffWorld()
    {
        if(!TurnOnOffWorld) {return;}

        if (FApp.Camera != null && FApp.Camera.gameObject != null && FApp.Camera.gameObject.activeInHierarchy)
        {
            // TurnOnWorld checks this flag before reactivating either camera.
            TurnedOffWorld = true;
            NGUITools.SetActive(FApp.Camera.gameObject, false);
        }
        if (FApp.World != null && FApp.World.BackgroundCamera != null && FApp.World.BackgroundCamera.gameObject != null && FApp.World.BackgroundCamera.gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(FApp.World.BackgroundCamera.gameObject, false);
        }
    }
}

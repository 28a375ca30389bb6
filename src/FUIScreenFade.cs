using UnityEngine;



/// \ingroup UI
/// @{

//*************************************
///<summary>
///FUIScreenFade is used to quickly fade the screen in and out through the use of a UISprite.
///</summary> 
public class FUIScreenFade : MonoBehaviour
{
	public enum Modes
	{
	    None,
	    FadeIn,
	    FadeOut
	};
	
	//*************************************
    public UISprite	Sprite;						///< FUISprite pointer for the background image to fade.
	public float	MaxAlpha = 1.0f;			///< The maximum Alpha value for the FUIScreenFade

	/// <summary>
	/// Time in seconds that the fade should take to fade in.
	/// </summary>
	public float DefaultFadeInTime;

	/// <summary>
	/// Time in seconds that the fade should take to fade out.
	/// </summary>
	public float DefaultFadeOutTime;

    //*************************************
    protected float mTimer;						///< Current fade Timer
    protected float mVelocity;					///< Represenation object containing the fade velocity.

    protected Modes mMode;						///< Indication of Modes, Fade in and Fade out.
  
    
    //*************************************
    ///<summary>
    ///Property considering the current mode of FUIScreenFade.
    ///</summary>
    public Modes Mode
    {
        get { return mMode; }
    }
    
    //*************************************
	///<summary>
    ///Called by Mono as soon as the object is created. Links the FUIScreenFade to a sprite if Sprite is null.
    ///</summary> 
    protected void Awake()
    {
        // A Sprite assigned in the inspector takes precedence over the one on this object.
        if (Sprite == null) Sprite = GetComponent<UISprite>();
    }
    
	/// <summary>
	/// Passes a tap on to the killed bar while it is shown.
	/// </summary>
	public void ButtonTap()
	{
		// Any link in the chain may be null; the tap is then dropped.
		if(FApp.HUD == null || FApp.HUD.GameScreen == null || FApp.HUD.GameScreen.KilledBar == null)
			return;
	
        if(FApp.HUD.GameScreen.KilledBar.On)
			FApp.HUD.GameScreen.KilledBar.ButtonTap();
	}

    //*************************************
    ///<summary>
    ///Called by each time tick. Fades the sprite in or out depending on the current state.
    ///</summary> 
    protected void Update()
    {
        // In None mode, alpha is left alone, so other code can set it freely.
        if (Sprite == null || mMode == Modes.None)
            return;
            
        mTimer -= Time.deltaTime;

        float d = Time.deltaTime * mVelocity;
        float alpha = Sprite.alpha + d;

        if (mMode == Modes.FadeIn)
        {
            // Ends when time runs out or alpha passes the target, then snaps to the exact target
            // so frame steps never leave it short or over.
            if (mTimer < 0 || alpha > MaxAlpha)
            {
                alpha = MaxAlpha;
				mTimer = 0;
                mMode = Modes.None;
            }
        }
        else
		if (mMode == Modes.FadeOut)
        {
            if (mTimer < 0 || alpha < 0)
            {
                alpha = 0;
                mTimer = 0;
                mMode = Modes.None;
            }
        }

        Sprite.alpha = alpha;
    }

    //-------------------------------*
	///<summary>
    ///Fades in over DefaultFadeInTime.
    ///</summary> 
    public void FadeIn()
    {
        FadeIn(DefaultFadeInTime);
    }

    //-------------------------------*
	///<summary>
    ///Sets up the fade timer, velocity and mode for fade in.
    ///</summary> 
    public void FadeIn(float t)
    {
        // Times below Epsilon are ignored to avoid dividing by near zero; any running fade carries
        // on unchanged.
        if (Sprite == null || t < FUtil.Epsilon) return;

        mTimer = t;
        // Rate to reach MaxAlpha in t seconds. With MaxAlpha 1, alpha 0.25 and t 0.5, the rate is
        // 1.5 per second.
        mVelocity = (MaxAlpha - Sprite.alpha) / t;
        mMode = Modes.FadeIn;
    }

    //-------------------------------*
    ///<summary>
    ///Fades out over DefaultFadeOutTime.
    ///</summary> 
    public void FadeOut()
    {
        FadeOut(DefaultFadeOutTime);
    }

    //-------------------------------*
	///<summary>
    ///Sets up the fade timer, velocity and mode for fade out.
    ///</summary> 
    public void FadeOut(float t)
    {
        if (Sprite == null || t < FUtil.Epsilon) return;

        mTimer = t;
        // Rate to reach zero in t seconds. With alpha 0.8 and t 2, the rate is -0.4 per second.
        mVelocity = -Sprite.alpha / t;
        mMode = Modes.FadeOut;
    }
}

//*************************************
/// @}

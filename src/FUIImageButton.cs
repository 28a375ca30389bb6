using System;
using UnityEngine;



/// \ingroup UI
/// @{

//*************************************
///<summary>
///FUIImageButton is a GUI component which swaps the background sprite and the foreground color of a button while it is pressed.
///</summary>
[AddComponentMenu("DordeLin/UI/Image Button")]
[ExecuteInEditMode]
public class FUIImageButton : MonoBehaviour 
{
	public UISprite	Background;					///< FUISprite pointer for the background image.
	public string	BackgroundNormalSprite;		///< String referencing the background "normal" sprite.
	public string	BackgroundPressedSprite;	///< String referencing the button's "Pressed" state.

	public UISprite	Foreground;					///< FUISprite pointer for the foreground image.
	public Color	ForegroundNormalColor;		///< Color for the button's Normal color.
	public Color	ForegroundPressedColor;		///< Color for the button's Pressed color.


    ///<summary>
    ///Contructs a FUIImageButton object. Does nothing.
    ///</summary> 
    public FUIImageButton() { }

	/// <summary>
	/// Changes the background sprite and the foreground color of the button. Called when the button is pressed or released.<br>
	/// <b>Note:</b> OnPressed() sets the state of the button to pressed if true, and normal if false.
	/// </summary>
	/// <param name="pressed">Boolean which determines whether the button is pressed or not.</param>
	void OnPress(bool pressed)
	{
		// While the component is disabled, neither press nor release changes the look.
		if(!enabled)
			return;

		// Background and Foreground are each optional; a null one is skipped and the other still
		// updates.
		if(Background != null)
		{
			if(pressed) Background.spriteName = BackgroundPressedSprite;

			else Background.spriteName = BackgroundNormalSprite;

			// Resizes the sprite to the newly chosen sprite, so pressed and normal images of
			// different sizes each show at their own size.
			Background.MakePixelPerfect();
		}
		
		if(Foreground != null)
		{
			if(pressed) Foreground.color = ForegroundPressedColor;
			
			else Foreground.color = ForegroundNormalColor;
			
			Foreground.MakePixelPerfect();
		}
	}
}

//*************************************
/// @}

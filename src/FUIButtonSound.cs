using System;
using UnityEngine;



/// \ingroup UI
/// @{

//*************************************
/// <summary>
/// FUIButtonSound plays a sound when a button is pressed.
/// It is intended to be used as a drop-in replacement for UIButtomSound. 
/// </summary>
[AddComponentMenu("DordeLin/UI/Button Sound")]
public class FUIButtonSound : MonoBehaviour 
{
	/// <summary>
	/// Indicates how the position of the sound should be determined.
	/// </summary>
	public enum PositionModes
	{
		None = 0,			
		Hero = 1,			
		Camera = 2,			
		Object = 3,			
	};
	

	/// <summary>
	/// Defines under what circumstances to play the sound.
	/// </summary>
	public enum Trigger
	{
		OnClick,			
		OnMouseOver,		
		OnMouseOut,			
		OnPress,			
		OnRelease,			
	};

	public PositionModes PositionMode;
	public string SoundSet = "ButtonPress";
	public Trigger trigger;
	public float Volume = 1f;
	public float Pitch = 1f;
	
	
	void OnHover (bool isOver) { if (enabled) { if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut) { PlaySound(); }} }
	void OnPress (bool isPressed) { if (enabled) { if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease) { PlaySound(); }} }
	void OnClick () { if (enabled && trigger == Trigger.OnClick) { PlaySound(); } }
	
	//----------------------------------
	protected void PlaySound()
	{
		if(FApp.SoundManager == null)
			return;
		
		switch(PositionMode)
		{
			case PositionModes.None:
				FApp.SoundManager.PlaySoundSet(SoundSet, Volume, Pitch, false, true);
				break;
			
			case PositionModes.Hero:
				FHero hero = FApp.Hero;
				if(hero != null)
					FApp.SoundManager.PlaySoundSetAtPoint(SoundSet, hero.transform.position, Volume, Pitch, false, true);
				break;
			
			case PositionModes.Camera:
				FApp.SoundManager.PlaySoundSetAtPoint(SoundSet, Camera.main.transform.position, Volume, Pitch, false, true);
				break;
			
			case PositionModes.Object:
				FApp.SoundManager.PlaySoundSetAtPoint(SoundSet, transform.position, Volume, Pitch, false, true);
				break;
		};
	}
}

//*************************************
/// @}

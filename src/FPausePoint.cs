using UnityEngine;

/// <summary>
/// Trigger that pauses play when the hero enters it and shows a tap or countdown prompt
/// </summary>
public class FPausePoint : MonoBehaviour
{
	#region Public members
	/// <summary>
	/// Enum for what to do
	/// </summary>
	public enum Modes
	{
		/// <summary>
		/// Tap to launch
		/// </summary>
		Tap,
		/// <summary>
		/// Countdown to launch
		/// </summary>
		Countdown,
	}

	/// <summary>
	/// Directions
	/// </summary>
	public enum Directions 
	{
		/// <summary>
		/// Any direction
		/// </summary>
		Any,
		/// <summary>
		/// Going right only
		/// </summary>
		RightOnly,
		/// <summary>
		/// Going left only
		/// </summary>
		LeftOnly,
		/// <summary>
		/// No direction -- only sets the teach key, no prompt is shown
		/// </summary>
		None,
	}

	/// <summary>
	/// Mode to use
	/// </summary>
	public Modes Mode;

	/// <summary>
	/// Tap string to use if mode is Tap
	/// </summary>
	public string TapString;

	/// <summary>
	/// Countdown seconds to use if mode is Countdown
	/// </summary>
	public float CountdownTime;

	/// <summary>
	/// Which direction does this fire in?
	/// </summary>
	public Directions Direction;

	/// <summary>
	/// Sound set
	/// </summary>
	public string SoundSet;

	/// <summary>
	/// Tutorial panel to fade in
	/// </summary>
	public FWorldTutorialPanel TutorialPanel;

	/// <summary>
	/// PlayerData field to set true when we fire this
	/// </summary>
	public string TeachKey;
	#endregion

	#region MonoBehaviour overrides
	private void Start()
	{
		if (TutorialPanel != null)
		{
			// Setup the panels
			TutorialPanel.InitializePanels();
		}
	}
	#endregion

	#region Unity callbacks
	/// <summary>
	/// Called when a collider enters the trigger.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (FApp.Hero == null)
		{
			return;
		}

		// Only a collider on the hero's own game object counts; any other object entering is
		// ignored.
		if (FApp.Hero.gameObject != other.gameObject)
		{
			return;
		}

		// This check comes before the None case, so even a key-only point needs a HUD with a
		// GameScreen to set its key.
		if (FApp.HUD == null || FApp.HUD.GameScreen == null)
		{
			return;
		}

		if (Direction == Directions.None)
		{
			CheckTeachKey();
			return;
		}

		// The sign of this product gives the travel direction: speed 5 with direction x of -1
		// gives -5, which RightOnly rejects. A value of exactly 0 passes both direction filters.
		float horizontalVel = FApp.Hero.HorizontalVelocity * FApp.Hero.HorizontalDirection.x;
		if (Direction == Directions.RightOnly && horizontalVel < 0)
		{
			return;
		}
		if (Direction == Directions.LeftOnly && horizontalVel > 0)
		{
			return;
		}

		if (TutorialPanel	!= null)
		{
			// Fade in the panel(s)
			TutorialPanel.FadeInPanels();

			if (Mode == Modes.Tap)
			{
				FApp.HUD.GameScreen.ShowCountdownTap(TapString, TutorialPanel.gameObject, "FadeOutPanels");
			}
			else
			{
				FApp.HUD.GameScreen.ShowCountdownCountdown(CountdownTime, TutorialPanel.gameObject, "FadeOutPanels");
			}
		}
		else
		{
			if (Mode == Modes.Tap)
			{
				FApp.HUD.GameScreen.ShowCountdownTap(TapString, null, string.Empty);
			}
			else
			{
				FApp.HUD.GameScreen.ShowCountdownCountdown(CountdownTime, null, string.Empty);
			}
		}

		// Play sound
		FApp.SoundManager.PlaySoundSet(SoundSet);
		// Nothing here limits this to one firing, so every qualifying entry shows the prompt and
		// writes the key again.
		CheckTeachKey();
	}
	#endregion

	#region Class functions
	private void CheckTeachKey()
	{
		// Check teaching key
		if (!string.IsNullOrEmpty(TeachKey))
		{
			FApp.CurrentPlayerData.SaveGenericKey(TeachKey, "true");
		}
	}
	#endregion
}

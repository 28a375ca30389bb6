using UnityEngine;

/// <summary>
/// Simple script that sits on a UILabel and animates from one value to the next, with an optional sound effect.
/// </summary>
public class FPinballText : MonoBehaviour 
{
	#region Enums
	/// <summary>
	/// Enum values that represent which direction the numbers will be animating.
	/// </summary>
	public enum Modes
	{
		/// <summary>
		/// Text is not animating.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Text is paused and not animating.
		/// </summary>
		Pause,
		
		/// <summary>
		/// Numbers going up
		/// </summary>
		Up,
		
		/// <summary>
		/// Numbers going down
		/// </summary>
		Down
	}
	#endregion
	
	#region Properties
	/// <summary>
	/// Which mode are we currently in?
	/// </summary>
	/// <value>The mode.  Set to none to stop.</value>
	public Modes Mode { get; set; }
	
	/// <summary>
	/// The current number being displayed.
	/// </summary>
	/// <value>A number.</value>
	public int Number { get { return mNumber; } }
	
	/// <summary>
	/// The number we are trying to reach and display.
	/// </summary>
	/// <value>The goal.</value>
	public int Goal { get { return mGoal; } }
	
	/// <summary>
	/// Whether we are done animating.
	/// </summary>
	/// <value><c>true</c> if done; otherwise, <c>false</c>.</value>
	public bool Done { get { return this.Mode == Modes.None; } }
	
	/// <summary>
	/// Are we paused?
	/// </summary>
	/// <value><c>true</c> if paused; otherwise, <c>false</c>.</value>
	public bool Paused { get; set; }
	#endregion

	#region Editor-exposed
	/// <summary>
	/// Which label should we be editing?
	/// </summary>
	public UILabel Target;
	
	/// <summary>
	/// Should the high-value numerals be truncated and displayed as x.xxx?
	/// </summary>
	public bool TruncateHighValue;
	
	/// <summary>
	/// The game object we will call SendMessage on when our animation ticks.
	/// </summary>
	public GameObject ChangeRecipient;
	
	/// <summary>
	/// The name of the change method.
	/// </summary>
	public string ChangeMethod;
	#endregion
	
	#region Class members
	/// <summary>
	/// Our actual number, the one we use to calculate things.
	/// </summary>
	protected float mRealNumber = 0f;

	/// <summary>
	/// Our display number.
	/// </summary>
	protected int mNumber = 0;
	
	/// <summary>
	/// Our goal number.
	/// </summary>
	protected int mGoal = 0;
	
	/// <summary>
	/// How fast is the thing going?
	/// </summary>
	protected float mVelocity = 0f;
	
	/// <summary>
	/// How much time has this effect spent animating?
	/// </summary>
	protected float mTimeTaken = 0f;
	#endregion

	#region Editor-exposed
	/// <summary>
	/// Minimum velocity for up animation.
	/// </summary>
	public float MinimumVelocityUp = 10f;

	/// <summary>
	/// Minimum velocity for down animation.
	/// </summary>
	public float MinimumVelocityDown = -10f;
	#endregion
	
	#region Methods
	/// <summary>
	/// Init.
	/// </summary>
	private void Start() 
	{
		// Setup
		this.mNumber = 0;
		this.mGoal = 0;
		this.mRealNumber = 0f;
		this.Paused = false;
		
		// Look for things
		if (this.Target == null)
		{
			this.Target = this.GetComponent<UILabel>();
		}
		
		// Default
		if (this.Target != null)
		{
			this.Target.text = "0";
		}
	}
	
	
	/// <summary>
	/// We're animating, so do all the math.
	/// </summary>
	private void Update() 
	{
		if (Mode == Modes.None)
		{
			return;
		}
		
		if (this.Paused || this.Mode == Modes.Pause)
		{
			return;
		}
		
		// Update our stats
		this.mTimeTaken += Time.deltaTime;
		
		// Calc our displacements
		float delta = this.mVelocity * Time.deltaTime;
		
		// Apply it!
		this.mRealNumber += delta;
		int lastNumber = this.mNumber;
		
		// Float to int 
		if (this.Mode == Modes.Up)
		{
			// Convert to int
			this.mNumber = (int)Mathf.Ceil(this.mRealNumber);
			
			// Went past the goal
			if (this.mNumber >= this.mGoal)
			{
				// Stop
				this.Stop();
			}
		}
		
		// Float to int 
		else
		{
			// Convert to int
			this.mNumber = (int)Mathf.Floor(this.mRealNumber);
			
			// Went past the goal
			if (this.mNumber <= this.mGoal)
			{
				// Stop
				this.Stop();
			}
		}
		
		// Display number
		this.SyncNumber(lastNumber);
	}
	
	
	/// <summary>
	/// Sync the number.
	/// </summary>
	protected void SyncNumber(int oldNumber)
	{
		// Changed
		if (this.mNumber != oldNumber)
		{
			// A label is assigned
			if (this.Target != null)
			{
				if (this.TruncateHighValue && this.mNumber > 1000000)
				{
					this.Target.text = string.Format("{0:0.000}", this.mNumber / 1000000f) + "M";
				}
				else
				{
					// Display
					this.Target.text = this.mNumber.ToString();
				}
			}
			
			// Is there a recipient assigned?
			if (this.ChangeRecipient != null)
			{
				// Inform the recipient
				this.ChangeRecipient.SendMessage(this.ChangeMethod, this.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	/// <summary>
	/// End the animation.
	/// </summary>
	protected void Stop()
	{
		// Stop
		this.Mode = Modes.None;
		
		// Not going anywhere
		this.mVelocity = 0f;
		
		// Display the goal's value
		this.mNumber = this.mGoal;
		this.mRealNumber = this.mNumber;
	}
	
	
	/// <summary>
	/// Adds to the number.
	/// </summary>
	/// <param name="number">The amount to add to the current goal.</param>
	/// <param name="length">The duration of the animation.</param>
	/// <param name="immediate">If set to <c>true</c> the change is instant.</param>
	/// <param name="soundSet">A sound set to play during the animation.</param>
	public void AddNumber(int number, float length, bool immediate = false, string soundSet = "")
	{
		SetNumber(number + this.mGoal, length, immediate, soundSet);
	}
	
	/// <summary>
	/// Sets the number.
	/// </summary>
	/// <param name="n">The text to show after the animation is completed.</param>
	/// <param name="length">The duration of the animation.</param>
	/// <param name="immediate">If set to <c>true</c> the change is instant.</param>
	/// <param name="soundSet">A sound set to play during the animation.</param>
	public void SetNumber(int n, float length = 1.0f, bool immediate = false, string soundSet = "")
	{
		// Instantly change the numbers.
		if (immediate || Mathf.Abs(length) < Mathf.Epsilon)
		{
			int lastNumber = mNumber;
			
			this.mGoal = n;
			this.Stop();
			
			this.SyncNumber(lastNumber);
			
			return;
		}
		
		// Cache mode
		Modes modeCached = Mode;
		
		// Did they set this number ahead of time?
		mGoal = n;
		
		// Set which way we should animate
		if (this.mGoal > this.mNumber)
		{
			this.Mode = Modes.Up;
			
			// Play a sound?
			if (!string.IsNullOrEmpty(soundSet))
			{
				FApp.SoundManager.PlaySoundSet(soundSet);
			}
		}
		else if (this.mGoal < this.mNumber)
		{
			this.Mode = Modes.Down;
			
			// Play a sound?
			if (!string.IsNullOrEmpty(soundSet))
			{
				FApp.SoundManager.PlaySoundSet(soundSet);
			}
		}
		else
		{
			this.Mode = Modes.None;
		}
		
		// Mode changed, or a new goal to animate to
		if (this.Mode != modeCached || this.Mode != Modes.None)
		{
			switch(this.Mode)
			{
				// No way to go
				case Modes.None:
					this.mVelocity = 0f;
					break;
				
				// Start animating
				case Modes.Up:
				case Modes.Down:
					this.mTimeTaken = 0f;
					this.mVelocity = (this.mGoal - this.mNumber) / length;
					break;
			}
		}
	}
		
	/// <summary>
	/// Stop animating!
	/// </summary>
	public void Finish()
	{
		this.Stop();
	}
	#endregion
}

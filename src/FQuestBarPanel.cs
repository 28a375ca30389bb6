using UnityEngine;

/// <summary>
/// Quest notice bar that hides itself DefaultQuestBarTime seconds after TurnOn.
/// </summary>
public class FQuestBarPanel : FPanel
{
	public float DefaultQuestBarTime = 2.5f;	// default seconds on-screen
	
	// Object refs
	public UILabel Text;
	public UILabel Completion;
	
	public UISprite Icon;

	public string DefaultQuestBarSoundSet;
	public ParticleSystem InParticles;

	// State
	protected float mTimer;

	// Update is called once per frame
	protected void Update()
	{
		if (Off)
		{
			return;
		}

		// A timer of zero or less never counts down, so the bar stays until TurnOff is called.
		if (mTimer > 0.0f)
		{
			mTimer -= Time.deltaTime;
			
			if (mTimer <= 0.0f)
			{
				TurnOff();
			}
		}
	}

	// passed object may have null for values that'll still be displayed, e.g., text, completion, etc.
	public void TurnOn(FQuestTask task)
	{
		if (task == null)
		{
			return;
		}

		base.TurnOn();

		mTimer = DefaultQuestBarTime;

		FApp.SoundManager.PlaySoundSet(DefaultQuestBarSoundSet);

		if (Text != null)
		{
			string str = task.VisibleName;
			
			if (!string.IsNullOrEmpty(task.Text))
			{
				// For example, "Find Eggs" with text "3 left" becomes "Find Eggs\n(3 left)".
				str += "\n(" + task.Text + ")";
			}
			
			Text.text = str;
		}

		if (Icon != null)
		{
			Icon.spriteName = task.Icon;
		}

		if (Completion != null)
		{
			if (task.State == FQuestTask.States.Complete)
			{
				Completion.text = "COMPLETE!";
			}
			else
			{
				Completion.text = task.GetProgressString();
			}
		}

		if (InParticles != null)
		{
			InParticles.Play();
		}
	}
	
	public override void TurnOff()
	{
		if (InParticles != null)
		{
			InParticles.Stop();
			// Stop only halts emission. Clear removes particles still alive, so none linger into
			// the next showing.
			InParticles.Clear();
		}

		base.TurnOff();
	}
}

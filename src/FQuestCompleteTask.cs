/*
 * Shows one row of the quest intro list, either a task or a reward, and starts its entry particles
 * only after the row's show animation has finished. TurnOn registers AnimationFinished as the
 * callback and hides both particle systems. The callback sets a flag that Update acts on in the
 * next frame.
 */
using UnityEngine;

public class FQuestCompleteTask : FPanel
{
	public UILabel TaskName;
	public UISprite TaskIcon;
	public UILabel TaskReward;
	
	public ParticleSystem InParticles;
	public ParticleSystem FlourishParticles;
	
	protected bool mTurnOnInParticles;
	
	public void Update() 
	{
		if (mTurnOnInParticles && InParticles != null)
		{
			NGUITools.SetActive(InParticles.gameObject, true);
			InParticles.Play();
			mTurnOnInParticles = false;
		}
	}
	
	public void SetTask(FQuestTask task, bool shortVersion = false)
	{
		if (task == null) return;
		if (TaskName == null || TaskIcon == null) return;
		
		// The short form shows the task's plain Text rather than its header.
		if (shortVersion)
		{
			TaskName.text = task.Text;
		}
		else
		{
			TaskName.text = task.GetHeader();
		}
		
		
		TaskIcon.spriteName = task.Icon;
		
		if (TaskReward != null)
		{
			// Task rows hide the reward label and SetReward shows it again, so a reused row looks
			// like whichever setter ran last.
			TaskReward.alpha = 0;
		}
	}
	
	public void SetReward(FQuestReward reward)
	{
		if (reward == null) return;
		if (TaskName == null || TaskIcon == null) return;
		
		TaskName.text = reward.GetHeader();
		TaskIcon.spriteName = reward.Icon;
		
		if (TaskReward != null)
		{
			TaskReward.alpha = 1;
		}
	}
	
	public override void TurnOn()
	{
		TurnOn("AnimationFinished", gameObject);
		
		if (InParticles != null)
		{
			NGUITools.SetActive(InParticles.gameObject, false);
		}
		
		if (FlourishParticles != null)
		{
			NGUITools.SetActive(FlourishParticles.gameObject, false);
		}
	}
	
	public void AnimationFinished()
	{
		mTurnOnInParticles = true;
	}
	
	public override void TurnOff()
	{
		if (InParticles != null)
		{
			InParticles.Stop();
			InParticles.Clear();
		}
		
		if (FlourishParticles != null)
		{
			FlourishParticles.Stop();
			FlourishParticles.Clear();
		}
		
		base.TurnOff();
	}
}

/*
 * Shows either a tracked mob's health or an aggregator's progress on a panel. One of the three
 * activation methods sets the target (an FMob taken from a GameObject, or an
 * FGameplayEventAggregator), fills in the icon and caption, and picks a status mode. Update then
 * refreshes the slider and status label each frame from that target. TurnOff clears both
 * references. StatusMode decides what CreateStatusText produces, so an activation call sets it
 * before Update can show meaningful text.
 */
using System;
using UnityEngine;

public class FBossBar : FPanel
{
	public GameObject BossIcon;
	public UISprite BossIconSprite;
	public UILabel BossText;
	public UISlider BossHealth;
	public UILabel StatusText;
	public GameObject HealthBar;

	protected FMob mBossMob;
	protected StatusModes mStatusMode;
	protected FGameplayEventAggregator mAgg;

	public enum StatusModes
	{
		None		= 0,
		Health,
		Progress,
	}

	public StatusModes StatusMode
	{
		get	{ return mStatusMode; }
		set	{ mStatusMode = value; }
	}

	public GameObject Boss
	{
		get	{ if(mBossMob == null) return null; return mBossMob.gameObject; }
	}

	private void Start()
	{}

	private void Update()
	{
		// The slider is written only when there is no health bar object or it is active in the
		// hierarchy. With no mob it drops to 0, as it does after TurnOff.
		if(BossHealth != null && (HealthBar == null || HealthBar.activeInHierarchy == true))
		{
			if(mBossMob != null)
			{
				BossHealth.sliderValue = mBossMob.Health;
			}
			else
			{
				BossHealth.sliderValue = 0;
			}
		}

		// The status text is rebuilt every frame unless the mode is None, so text set by the
		// four-argument TurnOn, which sets None, is left alone.
		if(StatusText != null && mStatusMode != StatusModes.None)
			StatusText.text = CreateStatusText();
	}

	/// <summary>
	/// In Health mode this returns "Complete!" when there is no mob or its hitpoints truncated to
	/// int are at or below 0; otherwise 37.9 of 100 gives "37 / 100". In Progress mode with an
	/// aggregator it returns "3  out of  5" while Count 3 is below CompleteCount 5, and "Complete!"
	/// once it is not. Any other case yields an empty string.
	/// </summary>
	protected string CreateStatusText()
	{
		if(StatusMode == StatusModes.Health)
		{
			if(mBossMob == null)
				return "Complete!";

			int hp = (int)mBossMob.Hitpoints;
			if(hp <= 0)
				return "Complete!";

			return hp.ToString() + " / " + ((int)mBossMob.MaximumHitpoints).ToString();
		}
		else if(StatusMode == StatusModes.Progress && mAgg != null)
		{
			int count = mAgg.Count;
			int complete = mAgg.CompleteCount;
			if(count < complete)
				return count.ToString() + "  out of  " + complete.ToString();
			return "Complete!";
		}

		return String.Empty;
	}

	/// <summary>
	/// Returns early if the panel is already active, if boss is null, or if boss has no FMob; in
	/// that last case mBossMob has already been overwritten with null. An empty icon falls back to
	/// the mob's BossIcon, and the icon object is hidden if that is empty too. Empty text falls
	/// back to the mob's BossText.
	/// </summary>
	public void TurnOn(GameObject boss, string icon, string text)
	{
		if(gameObject.activeSelf == true)
			return;

		if(boss == null)
			return;

		mBossMob = boss.GetComponent<FMob>();
		if(mBossMob == null)
			return;

		base.TurnOn();

		if(BossIcon != null && BossIconSprite != null)
		{
			if(String.IsNullOrEmpty(icon) == true)
			{
				if(String.IsNullOrEmpty(mBossMob.BossIcon) == true)
				{
					NGUITools.SetActive(BossIcon, false);
				}
				else
				{
					BossIconSprite.spriteName = mBossMob.BossIcon;
				}
			}
			else
			{
				BossIconSprite.spriteName = icon;
			}
		}

		if(BossText != null)
		{
			if(String.IsNullOrEmpty(text) == true)
			{
				BossText.text = mBossMob.BossText;
			}
			else
			{
				BossText.text = text;
			}
		}

		if(StatusText != null)
		{
			// Health mode is chosen only when a status label exists; otherwise None makes Update
			// skip the status text.
			StatusMode = StatusModes.Health;
			StatusText.text = String.Empty;
		}
		else
		{
			StatusMode = StatusModes.None;
		}

		if(BossHealth != null)
		{
			BossHealth.sliderValue = mBossMob.Health;
		}
	}

	/// <summary>
	/// This variant shows a fixed status text. Its guard checks activeInHierarchy instead of
	/// activeSelf, and the caption is used as given. Mode None plus a hidden health bar keep Update
	/// from overwriting the label or the slider.
	/// </summary>
	public void TurnOn(GameObject boss, string icon, string text, string statusText)
	{
		if(gameObject.activeInHierarchy == true)
			return;

		if(boss == null)
			return;

		mBossMob = boss.GetComponent<FMob>();
		if(mBossMob == null)
			return;

		base.TurnOn();

		if(BossIcon != null && BossIconSprite != null)
		{
			if(String.IsNullOrEmpty(icon) == true)
			{
				if(String.IsNullOrEmpty(mBossMob.BossIcon) == true)
				{
					NGUITools.SetActive(BossIcon, false);
				}
				else
				{
					BossIconSprite.spriteName = mBossMob.BossIcon;
				}
			}
			else
			{
				BossIconSprite.spriteName = icon;
			}
		}

		if(BossText != null)
		{
			BossText.text = text;
		}

		if(StatusText != null)
		{
			StatusText.text = statusText;
		}

		StatusMode = StatusModes.None;

		if(HealthBar != null)
		{
			NGUITools.SetActive(HealthBar, false);
		}
	}

	/// <summary>
	/// This variant tracks an aggregator and sets no boss mob. An empty icon hides the icon object,
	/// and the health bar is hidden so Update leaves the slider alone. The mode becomes Progress
	/// when a status label exists.
	/// </summary>
	public void TurnOnAgg(FGameplayEventAggregator agg, string icon, string text)
	{
		if(gameObject.activeSelf == true)
			return;

		if(agg == null)
			return;

		base.TurnOn();

		mAgg = agg;

		if(BossIcon != null && BossIconSprite != null)
		{
			if(String.IsNullOrEmpty(icon) == true)
			{
				NGUITools.SetActive(BossIcon, false);
			}
			else
			{
				BossIconSprite.spriteName = icon;
			}
		}

		if(BossText != null)
		{
			BossText.text = text;
		}

		if(StatusText != null)
		{
			StatusMode = StatusModes.Progress;
			StatusText.text = String.Empty;
		}
		else
		{
			StatusMode = StatusModes.None;
		}

		if(HealthBar != null)
		{
			NGUITools.SetActive(HealthBar, false);
		}
	}

	/// <summary>
	/// Both targets are cleared after the base turn-off, so the next activation starts without a
	/// stale mob or aggregator.
	/// </summary>
	public override void TurnOff()
	{
		base.TurnOff();

		mBossMob = null;
		mAgg = null;
	}
}

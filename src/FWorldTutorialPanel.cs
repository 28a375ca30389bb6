using UnityEngine;

/// <summary>
/// Tutorial panels placed in the world: hidden at start, faded in when the hero reaches the pause point or teleporter
/// that shows them, and faded out when play goes on (the countdown panel sends FadeOutPanels)
/// </summary>
public class FWorldTutorialPanel : MonoBehaviour
{
	#region Public members
	/// <summary>
	/// The panels to show
	/// </summary>
	public GameObject[] Panels = new GameObject[0];

	/// <summary>
	/// Seconds a fade in or out takes
	/// </summary>
	public float FadeTime = 0.5f;
	#endregion

	#region Protected members
	/// <summary>
	/// Current alpha of the panels
	/// </summary>
	protected float mAlpha;

	/// <summary>
	/// Alpha being faded to
	/// </summary>
	protected float mTargetAlpha;
	#endregion

	#region Unity callbacks
	private void Update()
	{
		if (mAlpha == mTargetAlpha)
		{
			return;
		}

		float step = FadeTime > 0 ? Time.deltaTime / FadeTime : 1;
		if (mAlpha < mTargetAlpha)
		{
			mAlpha = Mathf.Min(mAlpha + step, mTargetAlpha);
		}
		else
		{
			mAlpha = Mathf.Max(mAlpha - step, mTargetAlpha);
		}
		SetAlpha(mAlpha);

		if (mAlpha <= 0)
		{
			SetPanelsActive(false);
		}
	}
	#endregion

	#region Class functions
	/// <summary>
	/// Hides the panels until they are faded in
	/// </summary>
	public void InitializePanels()
	{
		mAlpha = 0;
		mTargetAlpha = 0;
		SetAlpha(0);
		SetPanelsActive(false);
	}

	/// <summary>
	/// Shows the panels, fading them in
	/// </summary>
	public void FadeInPanels()
	{
		SetPanelsActive(true);
		SetAlpha(mAlpha);
		mTargetAlpha = 1;
	}

	/// <summary>
	/// Fades the panels out, then hides them
	/// </summary>
	public void FadeOutPanels()
	{
		mTargetAlpha = 0;
	}

	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < Panels.Length; i++)
		{
			if (Panels[i] != null)
			{
				FUtil.SetAlphaRecursive(Panels[i], alpha);
			}
		}
	}

	private void SetPanelsActive(bool active)
	{
		for (int i = 0; i < Panels.Length; i++)
		{
			if (Panels[i] != null)
			{
				Panels[i].SetActive(active);
			}
		}
	}
	#endregion
}

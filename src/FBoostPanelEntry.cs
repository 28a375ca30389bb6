/*
 * Shows one boost row in one of three states chosen by Sync. Used shows only the Active label on a
 * grey background, none owned shows the Buy button with cost and currency icon, and owned shows
 * the Use label and count.
 */
using UnityEngine;

public class FBoostPanelEntry : MonoBehaviour {
	public FBoost Boost;
	public UILabel Title;
	public UILabel Description;
	public UISprite Icon;
	public UILabel Count;
	public UILabel Use;
	public UILabel Active;
	public GameObject Buy;
	public UILabel CostText;
	public UISprite CostIcon;
	public UISprite Background;
	public ParticleSystem BuyParticles;

	public void Sync(FBoost boost, int count, bool used, bool resetParticles)
	{
		// Any missing widget or a null boost leaves the row as it was.
		if (Title == null || Description == null || Count == null || Icon == null || Use == null || Active == null || Buy == null || CostText == null || CostIcon == null || Background == null)
		{
			return;
		}
		// setting up before click and after click
		if (boost == null)
		{
			return;
		}
		Boost = boost;
		// resetParticles deactivates the buy effect. A resync right after a purchase passes false
		// so the effect keeps playing.
		if (BuyParticles != null && resetParticles) 
		{
			NGUITools.SetActive(BuyParticles.gameObject, false);
		}
		Title.text = boost.VisibleName;
		Description.text = boost.Details;
		Icon.spriteName = boost.Icon;
		if (used) 
		{
			NGUITools.SetActive(Buy, false);
			NGUITools.SetActive(Active.gameObject, true);
			NGUITools.SetActive(Use.gameObject, false);
			NGUITools.SetActive(Count.gameObject, false);
			Background.color = Color.grey;
		} 
		else 
		{
			NGUITools.SetActive(Active.gameObject, false);
			if (count == 0) {
				NGUITools.SetActive (Buy, true);
				CostText.text = "Buy for " + boost.Cost;
				// Every currency other than Token shows the coin icon.
				if (boost.Currency == FPlayerData.Currency.Token) {
					CostIcon.spriteName = "MonsterToken";
				} else {
					CostIcon.spriteName = "CoinGold";
				}
				NGUITools.SetActive (Use.gameObject, false);
				NGUITools.SetActive (Count.gameObject, false);
			} 
			else 
			{
				NGUITools.SetActive (Buy, false);
				NGUITools.SetActive (Use.gameObject, true);
				NGUITools.SetActive (Count.gameObject, true);
				Count.text = "You have " + count;
			}
			Background.color = Color.white;
		}
	}

	public void ShowParticles()
	{
		if (BuyParticles != null)
		{
			if(!BuyParticles.gameObject.activeSelf)
			{
				NGUITools.SetActive(BuyParticles.gameObject, true);
			}
			BuyParticles.Play();
		}
	}

	/// <summary>
	/// Stops the effect and removes its live particles but leaves its GameObject active.
	/// ShowParticles reactivates and replays it.
	/// </summary>
	public void HideParticles()
	{
		if (BuyParticles != null && BuyParticles.gameObject.activeSelf)
		{
			BuyParticles.Stop();
			BuyParticles.Clear();
		}
	}
}

/*
 * Pre-game panel for buying and using boosts. TurnOn fades in the backdrop, syncs each entry and
 * shows a one-time tutorial. ButtonBoost checks, pays for and applies a boost to FApp.World, then
 * resyncs. TurnOff starts the exit animation, and DialogFadeOutFinish completes the close and
 * hides the backdrop.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBoostPanel : FPanel
{
	public FBoostPanelEntry[] Boosts;
	public FUIScreenFade ScreenFade;
	public float NormalFadeAlpha = 0.3f;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ButtonClose();
		}
	}

	public void ButtonClose()
	{
		TurnOff();
	}

	/// <summary>
	/// Returns false without paying for a null boost, a boost that needs a card but got none, or
	/// one already used this game. silentMode mutes sounds and particles and skips the store
	/// prompts.
	/// </summary>
	public bool ButtonBoost(FBoost boost, FUpgrade card = null, bool silentMode = false)
	{
		if (boost == null)
		{
			return false;
		}
		if(boost.RequiresCard && card == null)
		{
			return false;
		}
		if (IsActive(boost))
		{
			if(!silentMode)
			{
				FApp.SoundManager.PlaySoundSet("ButtonPressFail");
			}
			return false;
		}
		// When PayForBoost fails, a shortfall in the boost's currency offers a trip to the store.
		// Otherwise the cost is paid directly through PayCost.
		bool payCost = FApp.CurrentPlayerData.PayForBoost(boost);
		if (!payCost) {
			FApp.TrackEvent("BoostPayFail");
			if(silentMode)
			{
				return false;
			}
			if (boost.Currency == FPlayerData.Currency.Token)
			{
				if (FApp.CurrentPlayerData.Tokens < boost.Cost)
				{
					FApp.HUD.TurnOnYesNoPanel("You need Monster Tokens", "You don't have enough Monster Tokens to buy this Boost.  Would you like to go to the Store to buy some Monster Tokens?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", this.gameObject, string.Empty);
					return false;
				}
			}
			else if (boost.Currency == FPlayerData.Currency.Coin)
			{
				if (FApp.CurrentPlayerData.Coins < boost.Cost)
				{
					FApp.HUD.TurnOnYesNoPanel("You need Coins", "You don't have enough Coins to buy this Boost.  Would you like to go to the Store to buy some Coins?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", this.gameObject, string.Empty);
					return false;
				}
			}
			if (!FApp.CurrentPlayerData.PayCost(boost.Currency, boost.Cost, true))
			{
				FApp.SoundManager.PlaySoundSet("ButtonPressFail");
				return false;
			}
		}

		if (!silentMode) 
		{
			FApp.SoundManager.PlaySoundSet("BuySuccess");
			// show particles
			for (int i = 0; i < Boosts.Length; ++i) 
			{
				if (Boosts [i].Boost == boost) 
				{
					Boosts [i].ShowParticles ();
				}
			}
		}
		Dictionary<string, string> flurryParams = new Dictionary<string, string> ();
		flurryParams ["Boost"] = boost.Name;
		if (card != null) 
		{
			flurryParams ["Card"] = card.Name;
			FGoogleAnalytics.TrackEvent ("Boost", "PickBoost", boost.Name + card.Name, -1L);
		}
		else
		{
			flurryParams ["Card"] = "None";
			FGoogleAnalytics.TrackEvent ("Boost", "PickBoost", boost.Name + "NoCard", -1L);
		}
		FFlurry.LogEvent ("BoostPick", flurryParams);
		// Player data is saved after payment and before the world applies the boost. The resync
		// passes false so particles just started keep playing.
		FApp.CurrentPlayerData.Save();
		FApp.World.UseBoost(boost, card);
		SyncBoosts(false);
		return true;
	}

	public void ButtonBoostRetaliate()
	{
		ButtonBoost(FApp.BoostManager.GetBoost("BoostRetaliate"));
	}

	public void ButtonBoostNuke()
	{
		ButtonBoost(FApp.BoostManager.GetBoost("BoostNuke"));
	}

	/// <summary>
	/// Buys nothing itself: unless the card boost is already active, it opens the starting card
	/// panel and closes this one.
	/// </summary>
	public void ButtonBoostCard()
	{
		FBoost cardBoost = FApp.BoostManager.GetBoost ("BoostCard");
		if (cardBoost != null && IsActive (cardBoost)) {
			FApp.SoundManager.PlaySoundSet("ButtonPressFail");
			return;
		}
		FApp.HUD.GameScreen.TurnOnStartingCardPanel();
		TurnOff();
	}

	public override void TurnOn()
	{
		NGUITools.SetActive(gameObject, true);
		base.TurnOn ("BoostPanelIn", string.Empty, null);

		if(ScreenFade != null)
		{
			if(!ScreenFade.gameObject.activeInHierarchy)
			{
				NGUITools.SetActive(ScreenFade.gameObject, true);
			}
			ScreenFade.MaxAlpha = NormalFadeAlpha;
			ScreenFade.FadeIn();
		}

		SyncBoosts(true);
		// The tutorial popup keeps appearing until the TeachBoost key has been saved as true.
		bool seenBoostDialog = FApp.CurrentPlayerData.LoadGenericKey("TeachBoost","false") == "true";
		if (!seenBoostDialog) 
		{
			FApp.HUD.TurnOnOkPanel("New Feature: Boosts", "Boosts give you an added bonus during a Single Game.  There are several different Boosts.\n\nYou can get a FREE Boost as Prize at the end of a game.  Or, you can buy Boosts at the start of your next game.", null, string.Empty);
			FApp.CurrentPlayerData.SaveGenericKey("TeachBoost","true");
		}
		FApp.TrackEvent("BoostShowPanel");
	}

	/// <summary>
	/// Entry i shows the boost whose ID is i, so the Boosts array must follow the XML load order.
	/// The loop stops at the first missing ID, and reward-only boosts leave their entry untouched.
	/// </summary>
	protected void SyncBoosts(bool resetParticles)
	{
		for(int i = 0; i < Boosts.Length; ++i)
		{
			FBoost b = FApp.BoostManager.GetBoost(i);
			if(b == null) { break; }
			if(b.RewardOnly) { continue; }
			Boosts[i].Sync(b, FApp.CurrentPlayerData.GetBoostCount(b), IsActive(b), resetParticles);
		}
	}

	/// <summary>
	/// A boost counts as active when the world has already used its ID; with no world or no boost
	/// it is false.
	/// </summary>
	protected bool IsActive(FBoost boost)
	{
		if (FApp.World == null || boost == null)
		{
			return false;
		}
		return FApp.World.HasUsedBoost(boost.ID);
	}

	public override void TurnOnImmediate()
	{
		base.TurnOnImmediate();
	}

	/// <summary>
	/// The base TurnOff is given the exit animation plus DialogFadeOutFinish and this gameObject;
	/// DialogFadeOutFinish later calls the parameterless base TurnOff. The countdown panel's boost
	/// button and prompt text are then restored.
	/// </summary>
	public override void TurnOff()
	{
		
		for(int i = 0; i <Boosts.Length; ++i)
		{
			Boosts[i].HideParticles();
		}
		base.TurnOff("BoostPanelOut", "DialogFadeOutFinish", gameObject);

		if(ScreenFade != null)
		{
			ScreenFade.FadeOut();
		}

		FApp.HUD.GameScreen.CountdownPanel.TurnOnBoostButton();
		FApp.HUD.GameScreen.CountdownPanel.HackUserInputText("Tap Anywhere to Play");
	}

	public void DialogFadeOutFinish()
	{
		base.TurnOff();

		if(ScreenFade != null)
		{
			NGUITools.SetActive(ScreenFade.gameObject, false);
		}
	}
}

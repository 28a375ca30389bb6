using UnityEngine;

public class FExtraLifePanel : FPanel
{
    public UILabel Text;
	public string TimeSoundSet;
	public float GameOverTime = 5f; // how long to wait before displaying the panel
	public GameObject PlayAgainButton;
	public GameObject StoreButton;
	public GameObject ContinueButton;
	public GameObject StoreNotif;
	public UILabel StoreNotifText;
	public UILabel LifeZapText;
	public UISprite PlayAgainNotif;

	protected FIAPPack mExtraLifePOP = null;

	/// <summary>
	/// Forwards to the game screen's button bar only while that bar is on; otherwise the press does
	/// nothing.
	/// </summary>
	public void ButtonPlayAgain()
	{
		// global button to let rewards flow into this dialog
		if ( FApp.HUD.GameScreen.ButtonBar != null && FApp.HUD.GameScreen.ButtonBar.On )
			FApp.HUD.GameScreen.ButtonBar.ButtonPlayAgain();
	}

	public void ButtonStore()
	{
		// global button to let rewards flow into this dialog
		if ( FApp.HUD.GameScreen.ButtonBar != null && FApp.HUD.GameScreen.ButtonBar.On )
			FApp.HUD.GameScreen.ButtonBar.ButtonStore();
	}

	public void ButtonContinue()
	{
		// With no lives left, offer a purchase and return. The panel stays open so the callbacks
		// can pick up from here.
		if ( FApp.CurrentPlayerData.ExtraLives <= 0 )
		{
			if ( mExtraLifePOP == null )
			{
				// no extra lives in the store
				FinishGame();
			}
			else if ( mExtraLifePOP.CanBuyWithoutIAP() )
			{
				// we can buy them without real money, so let's first
				// confirm the purchase
				FApp.HUD.TurnOnPOPPanel(
					"Extra Life Zaps revive Frank and allow you to keep playing your current game (only once per game, though).\nBut, you don't have any.",
					mExtraLifePOP,
					gameObject,
					"CallbackPOPExtraLifeBuy",
					"CallbackPOPExtraLifeStore",
					"CallbackPOPExtraLifeCancel" );
			}
			else
			{
				// we can't buy them without real money, so we'll make
				// an offer to purchase with real money
				FApp.HUD.TurnOnYesNoPanel(
					"You need an Extra Life Zap",
					"You don't have enough Monster Tokens to purchase an Extra Life Zap.  You can earn Tokens by playing or buy some in the Store.  Would you like to go to the Store to buy some Monster Tokens?",
					FApp.HUD.GameScreen.gameObject,
					"ButtonResourceStore",
					gameObject,
					"CallbackPOPExtraLifeCancel" );
			}
			return;
		}

		// continue with purchase of extra life
		if ( ! ResurrectHero() )
		{
			FinishGame();
		}
		TurnOff();
	}

	public void CallbackPOPExtraLifeBuy()
	{
		// On failure the panel stays open, the Yes/No offer replaces the confirm, and only the
		// button sound plays.
		if ( ! FApp.IAPManager.BuyPack( mExtraLifePOP.Name ) )
		{
			// buying the extra life failed, show a message
			FApp.HUD.TurnOnYesNoPanel(
				"Not Enough Monster Tokens",
				"You don't have enough Monster Tokens to purchase an Extra Life Zap.  You can earn Tokens by playing or buy some in the Store.  Would you like to go to the Store to buy some Monster Tokens?",
				FApp.HUD.GameScreen.gameObject,
				"ButtonResourceStore",
				gameObject,
				"CallbackPOPExtraLifeCancel" );
			FApp.SoundManager.PlaySoundSet( "ButtonPress" );
			return;
		}

		// record a tracking event
		FApp.TrackEvent( "BuyExtraLife" );

		FApp.SoundManager.PlaySoundSet( "BuySuccess" );

		// play on
		if ( ! ResurrectHero() )
			FinishGame();
		TurnOff();
	}

	/// <summary>
	/// Does nothing: cancelling leaves this panel open for another choice.
	/// </summary>
	public void CallbackPOPExtraLifeCancel()
	{
	}

	public void CallbackPOPExtraLifeStore()
	{
		FApp.HUD.TurnOnBonusCardScreen();
	}

	public override void TurnOn()
	{
		base.TurnOn();

		// get pack
		mExtraLifePOP = FApp.IAPManager.GetPack( "ExtraLifePOP" );

		// turn off the continue button initially (we may turn it back on in a second)
		TurnOffContinueButton();
		SyncStoreNotif();
		SyncPlayAgainNotif();
	}

	public override void TurnOff()
	{
		base.TurnOff();
	}

	protected bool ResurrectHero()
	{
		// With no world there is nothing to revive, so this counts as success.
		if ( FApp.World != null )
		{
			if ( ! FApp.World.ResurrectHero() ) // attempt to resurrect the hero,
			{
				return false;
			}
		}

		// The countdown is shown only when the quest-complete screen is absent or off.
		if ( FApp.HUD.QuestCompleteScreen == null || FApp.HUD.QuestCompleteScreen.Off )
			FApp.HUD.GameScreen.ShowCountdownDelayed( 0.6f );

		return true;
	}

	protected void FinishGame()
	{
		if ( FApp.World != null )
			FApp.World.FinishGame( FWorld.GameOverReason.Death );
		// Hide Continue once the game is over.
		TurnOffContinueButton();
	}

	public void TurnOnPlayAgainButton()
	{
		if ( PlayAgainButton != null )
			NGUITools.SetActive( PlayAgainButton, true );
	}

	public void TurnOffPlayAgainButton()
	{
		if ( PlayAgainButton != null )
			NGUITools.SetActive( PlayAgainButton, false );
	}

	public void TurnOnStoreButton()
	{
		if ( StoreButton != null )
			NGUITools.SetActive( StoreButton, true );
	}

	public void TurnOffStoreButton()
	{
		if ( StoreButton != null )
			NGUITools.SetActive( StoreButton, false );
	}

	public void TurnOnContinueButton()
	{
		if ( ContinueButton != null )
			NGUITools.SetActive( ContinueButton, true );
	}

	public void TurnOffContinueButton()
	{
		if ( ContinueButton != null )
			NGUITools.SetActive( ContinueButton, false );
	}

	protected void SyncStoreNotif()
	{
		if ( StoreNotif == null || StoreNotifText == null )
			return;

		// see if any cards can be upgraded
		int affordable = FApp.UpgradeManager.GetNumberAffordableUpgrades( FApp.CurrentPlayerData.HeroDefinition.ID );
		if ( affordable <= 0 )
		{
			NGUITools.SetActive( StoreNotif, false );
		}
		else
		{
			NGUITools.SetActive( StoreNotif, true );

			// update text of the notif
			if ( affordable > 9 )
			{
				StoreNotifText.text = "9+";
			}
			else
			{
				StoreNotifText.text = affordable.ToString();
			}
		}
	}

	protected void SyncLifeZapNotif()
	{
		if ( LifeZapText == null )
			return;

		LifeZapText.text = FApp.CurrentPlayerData.ExtraLives.ToString();
	}

	protected void SyncPlayAgainNotif()
	{
		if ( PlayAgainNotif == null )
			return;

		// Hide the notification when there is no world, no boost, or a reward-only boost.
		if ( FApp.World == null || FApp.World.RewardBoost == null || FApp.World.RewardBoost.RewardOnly )
		{
			PlayAgainNotif.alpha = 0.0f;
		}
		else
		{
			PlayAgainNotif.alpha = 1.0f;
			PlayAgainNotif.spriteName = FApp.World.RewardBoost.Icon;
		}
	}
}

/*
 * Shows a modal detail popup for either a bonus card upgrade or an IAP pack, filling the labels,
 * cost, icon and buy button from the chosen item, and sends the buy press to the owning bonus
 * screen. One of the two TurnOn overloads must run before ButtonBuy, because they set the upgrade
 * or pack that ButtonBuy acts on. TurnOff starts the dialog fade and, when called with
 * purchaseSuccess true, buys any upgrade that was waiting on the pack. DialogFadeOutFinish then
 * clears the shared state and hides the object.
 */
using UnityEngine;

using System;

public class FBonusCardPopup : MonoBehaviour
{
	public FPanel					Dialog;

	public FBonusCardScreen			BonusScreen;

	public UILabel					Name;

	public UILabel					Text;

	public UILabel					CurrencyCost;

	public UILabel					CenteredCurrencyCost;
	
	public UISprite					CurrencyIcon;
	
	public GameObject				BuyButton;
	
	public UILabel					UpgradeText;
	
	public UILabel					LockedText;
	
	public FUIScreenFade			ScreenFade;
	
	public GameObject				Spinner;
	
	public FBonusGridItem			Card;
	
	
	
	// Internal
	
	protected FUpgrade				mUpgrade;
	
	/// <summary>
	/// The upgrade the buy button purchases: the shown card itself, its first child tier, or null
	/// when nothing can be bought.
	/// </summary>
	protected FUpgrade				mUpgradeToBuy;
	
	/// <summary>
	/// A non-null pack puts the popup in pack mode, which ButtonBuy checks before mUpgradeToBuy;
	/// only DialogFadeOutFinish clears it.
	/// </summary>
	protected FIAPPack				mIAPPack;
	
	/// <summary>
	/// Upgrade to buy once the shown pack is bought; set by the pack overload of TurnOn, then
	/// consumed and cleared in TurnOff.
	/// </summary>
	protected FUpgrade				mPendingUpgrade;
	
	
	
	// Accessors
	
	public bool Open
	{ 
		// Stays true through the fade-out until DialogFadeOutFinish deactivates the object.
		get { return gameObject.activeInHierarchy; }
	}
	
	public FIAPPack IAPPack
	{
		get { return mIAPPack; }
	}

	
	// Use this for initialization
	void Start ()
	{
		mUpgrade = null;
		
		mUpgradeToBuy = null;
		
		mIAPPack = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ButtonCancel();
		}
	}
	
	public void ButtonCancel()
	{
		FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOff");
		
		TurnOff(false);
	}
	
	public void ButtonBuy()
	{
		if(BonusScreen == null)
		{
			return;
		}
		
		// A successful pack purchase closes with purchaseSuccess true, so TurnOff then buys any
		// pending upgrade.
		if(mIAPPack != null)
		{
			if(BonusScreen.BuyIAPPack(mIAPPack))
			{
				TurnOff(true);
			}
		}
		else if(mUpgradeToBuy != null)
		{
			// If the player can't afford the upgrade, the popup is refilled with the suggested
			// pack and the upgrade is carried as its pending upgrade. If no pack is found, the
			// press does nothing.
			if(!FApp.UpgradeManager.CanAffordUpgrade(mUpgradeToBuy.Name))
			{
				FIAPPack p = FApp.UpgradeManager.GetPackNeededToAffordUpgrade(mUpgradeToBuy.Name);
				
				if(p != null)
				{
					// Brings up popup to buy appropriate pack, and handles
					// purchasing the actual upgrade if it's successful.
					BonusScreen.ButtonIAPPack(p.Name, mUpgradeToBuy);
					
					mUpgradeToBuy = null;
				}
			}
			else if(BonusScreen.BuyUpgrade(mUpgradeToBuy))
			{
				TurnOff(false);
			}
		}
	}
	
	public void TurnOn(FUpgrade u)
	{
		// A missing widget reference makes the call a no-op, so the popup stays hidden.
		if(Name == null || Text == null || Card == null || BuyButton == null || CurrencyIcon == null || CurrencyCost == null || UpgradeText == null || LockedText == null || CenteredCurrencyCost == null)
		{
			return;
		}
		
		if(u == null)
		{
			return;
		}
	
		if(Dialog != null)
		{
			Dialog.TurnOn();
		}
		
		if(ScreenFade != null)
		{
			ScreenFade.FadeIn();
		}
		
		mUpgrade = u;
		
		NGUITools.SetActive(gameObject, true);
		NGUITools.SetActive(BuyButton.gameObject, true);
		
		string upgradeName = mUpgrade.VisibleName;
		
		if(mUpgrade.HasUpgradeLevels())
		{
			// The tier index is the level plus TierOffset. For example, level 1 with offset 1
			// gives 2, which shows "Gold Tier". Values outside 0 to 2 add no suffix.
			switch(mUpgrade.GetUpgradeLevel() + mUpgrade.TierOffset)
			{
			case 0:
				upgradeName += "\n(Copper Tier)";
				break;
				
			case 1:
				upgradeName += "\n(Silver Tier)";
				break;
				
			case 2:
				upgradeName += "\n(Gold Tier)";
				break;
			}
		}
		
		Name.text = upgradeName;
		
		Text.text = mUpgrade.Details;
		
		Card.SyncBonus(mUpgrade, false);
		
		// There are three cases: the card itself is buyable, or else its first child tier is
		// buyable and its upgrade details are shown, or else the buy button is hidden. Costs shown
		// are the player's discounted cost.
		if(mUpgrade.ReadyToPurchase())
		{
			CurrencyCost.text = FApp.CurrentPlayerData.GetDiscountedCost(mUpgrade, mUpgrade.Cost).ToString();
			
			if(mUpgrade.Currency == FPlayerData.Currency.Token)
			{
				CurrencyIcon.spriteName = "MonsterToken";
			}
			else
			{
				CurrencyIcon.spriteName = "CoinGold";
			}
			
			CurrencyIcon.alpha = 1.0f;
			
			CenteredCurrencyCost.text = String.Empty;
			
			UpgradeText.text = "Purchase this Bonus Card?";
			
			LockedText.text = String.Empty;
			
			mUpgradeToBuy = mUpgrade;
		}
		else if(mUpgrade.Children.Count > 0 && 
				mUpgrade.Children[0] != null && 
				mUpgrade.Children[0].ReadyToPurchase())
		{
			CurrencyCost.text = FApp.CurrentPlayerData.GetDiscountedCost(mUpgrade.Children[0], mUpgrade.Children[0].Cost).ToString();
			
			if(mUpgrade.Children[0].Currency == FPlayerData.Currency.Token)
			{
				CurrencyIcon.spriteName = "MonsterToken";
			}
			else
			{
				CurrencyIcon.spriteName = "CoinGold";
			}
			
			CurrencyIcon.alpha = 1.0f;
			
			CenteredCurrencyCost.text = String.Empty;
			
			UpgradeText.text = mUpgrade.Children[0].UpgradeDetails;
			
			LockedText.text = String.Empty;
			
			mUpgradeToBuy = mUpgrade.Children[0];
		}
		else
		{
			// can't purchase or upgrade for whatever reason; hide data
			
			NGUITools.SetActive(BuyButton.gameObject, false);
			
			UpgradeText.text = String.Empty;
			
			// Only hidden-data cards get the story-unlock message; other unbuyable cards show no
			// locked text.
			if(mUpgrade.HideData)
			{
				LockedText.text = "This will be unlocked by completing more\nChapters in the Story.";
			}
			else
			{
				LockedText.text = String.Empty;
			}
			
			mUpgradeToBuy = null;
		}
	
		TurnOffSpinner();
	}
	
	public void TurnOn(FIAPPack p, FUpgrade pendingUpgrade)
	{
		if(Name == null || Text == null || Card == null || BuyButton == null || CurrencyIcon == null || CurrencyCost == null || UpgradeText == null || LockedText == null || CenteredCurrencyCost == null)
		{
			return;
		}
		
		if(p == null)
		{
			return;
		}
		
		// A null pendingUpgrade gives the plain pack view with the pack's own details.
		mPendingUpgrade = pendingUpgrade;
		
		if(Dialog != null)
		{
			Dialog.TurnOn();
		}
		
		if(ScreenFade != null)
		{
			ScreenFade.FadeIn();
		}
		
		mIAPPack = p;
		
		NGUITools.SetActive(gameObject, true);
		NGUITools.SetActive(BuyButton.gameObject, true);
		
		Name.text = mIAPPack.VisibleName;
		
		if(pendingUpgrade != null)
		{
			Text.text = "Looks like you're a bit short to buy\n" +
						mPendingUpgrade.VisibleName + ".\n\n" +
						"This pack will make up the difference!";
		}
		else
		{
			Text.text = mIAPPack.Details;
		}
		
		Card.SyncIAPPack(mIAPPack, false);
	
		// Show the correct icon and cost
	
		bool sOK = true;
		
		// A single-purchase pack whose item is already in the inventory hides the buy button and
		// shows the already-purchased text.
		if(mIAPPack.SinglePurchase)
		{
			// check inventory
		
			if(FApp.CurrentPlayerData.GetInventoryCount(mIAPPack.Item) > 0)
			{
				// item in inventory; don't show this pack
			
				sOK = false;
			}
		}
		
		if(sOK)
		{
			// Token and Coin packs show the icon next to the cost. Money packs hide the icon with
			// alpha 0 and show the store price string centered. Any other currency leaves both
			// cost labels as they were.
			if(mIAPPack.Currency == FPlayerData.Currency.Token)
			{
				CurrencyIcon.alpha = 1.0f;
				
				CurrencyIcon.spriteName = "MonsterToken";
				
				CurrencyCost.text = mIAPPack.Cost.ToString();
				
				CenteredCurrencyCost.text = String.Empty;
			}
			else if(mIAPPack.Currency == FPlayerData.Currency.Coin)
			{
				CurrencyIcon.alpha = 1.0f;
				
				CurrencyIcon.spriteName = "CoinGold";
				
				CurrencyCost.text = mIAPPack.Cost.ToString();
				
				CenteredCurrencyCost.text = String.Empty;
			}
			else if(mIAPPack.Currency == FPlayerData.Currency.Money)
			{
				CurrencyIcon.alpha = 0.0f;
				
				CurrencyCost.text = String.Empty;
				
				CenteredCurrencyCost.text = mIAPPack.ExternalCostString;
			}
			
			UpgradeText.text = mIAPPack.BuyDetails;
			
			// Show current inventory if applies
		
			if(mIAPPack.ShowInventory)
			{
				int cnt = FApp.CurrentPlayerData.GetInventoryCount(mIAPPack.Item);
				
				// For example, an inventory count of 3 appends "  You have 3.".
				UpgradeText.text += "  You have " + cnt + ".";
			}
			
			LockedText.text = String.Empty;
		}
		else
		{
			UpgradeText.text = String.Empty;
			
			LockedText.text = "You've already purchased this!";
			
			NGUITools.SetActive(BuyButton.gameObject, false);
		}
		
		TurnOffSpinner();
	}
	
	public void TurnOff(bool purchaseSuccess)
	{
		if(Dialog != null)
		{
			// DialogFadeOutFinish is named here by string, so renaming that method breaks the
			// reset at the end of the fade.
			Dialog.TurnOff("DialogFadeOutFinish", gameObject);
		}
		
		// Special fast purchase style from elevator screen
		if(mPendingUpgrade != null && purchaseSuccess)
		{
			// Cleared on either path, so a cancelled pack purchase doesn't carry the pending
			// upgrade into the next popup.
			Debug.LogWarning("pending upgrade: " + mPendingUpgrade.Name);
			
			BonusScreen.BuyUpgrade(mPendingUpgrade);
		}
		
		mPendingUpgrade = null;
		
		if(ScreenFade != null)
		{
			ScreenFade.FadeOut();
		}
	}
	
	public void DialogFadeOutFinish()
	{
		// mPendingUpgrade is not reset here because TurnOff already cleared it.
		mUpgrade = null;
		
		mUpgradeToBuy = null;
		
		mIAPPack = null;
	
		NGUITools.SetActive(gameObject, false);
	}
	
	public void TurnOnSpinner()
	{
		if(Spinner != null)
		{
			NGUITools.SetActive(Spinner, true);
		}
	}
	
	/// <summary>
	/// Each TurnOn ends here, so a freshly opened popup never shows a leftover spinner.
	/// </summary>
	public void TurnOffSpinner()
	{
		if(Spinner != null)
		{
			NGUITools.SetActive(Spinner, false);
		}
	}
}

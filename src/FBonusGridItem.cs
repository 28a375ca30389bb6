/*
 * Fills one card tile from either an upgrade or an in-app pack, and later routes a tap on it to
 * the bonus screen. SyncBonus, SyncQuickBonus and SyncIAPPack each store their item in mUpgrade or
 * mIAPPack and clear the other, and ButtonTap branches on whichever one is set. ShowCost, HideCost
 * and SyncUpgradePips are shared helpers that fill the cost and background widgets.
 */
using UnityEngine;

public class FBonusGridItem : MonoBehaviour
{
	//----

	public FBonusCardScreen BonusScreen;
	public FStartingCardPanel StartingCardPanel;
	public UISprite Icon;
	public UISprite BuyBanner;
	public UISprite UpgradeBanner;
	public UILabel CardName;
	public UILabel Cost;
	public UILabel CenteredCost;
	public UISprite CostIcon;
	public UISprite CardBackground;

	//----
	// Private data
	//----

	protected FUpgrade mUpgrade;
	protected FIAPPack mIAPPack;

	//----
	// Properties
	//----

	public FUpgrade Upgrade
	{
		get { return mUpgrade; }
		set { mUpgrade = value; }
	}

	public FIAPPack IAPPack
	{
		get { return mIAPPack; }
		set { mIAPPack = value; }
	}

	/// <summary>
	/// Does nothing without a BonusScreen. An upgrade tap goes to ButtonBonus by name, except the
	/// coins placeholder, which opens the resource tab. A pack tap goes to ButtonIAPPack when the
	/// pack is ready or is a single purchase the player already owns; otherwise a popup says the
	/// store data is still loading.
	/// </summary>
	public void ButtonTap()
	{
		if (BonusScreen == null)
		{
			return;
		}
		if (mUpgrade != null)
		{
			// Is this the CoinsPlaceholder item?
			if (mUpgrade.Name == "GetCoinsPlaceholder")
			{
				BonusScreen.ButtonTabResource();
			}
			else
			{
				BonusScreen.ButtonBonus(mUpgrade.Name);
			}
		}
		else if (mIAPPack != null)
		{
			if (mIAPPack.IsReady() || (mIAPPack.SinglePurchase && FApp.CurrentPlayerData.GetInventoryCount(mIAPPack.Item) > 0))
			{
				BonusScreen.ButtonIAPPack(mIAPPack.Name, null);
			} 
			else {

				FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");

				FApp.HUD.TurnOnOkPanel("Connecting...", "This Store Item hasn't finished retrieving information from the servers.\nCheck back in a little bit.", null, string.Empty);
			}
		}
	}

	public void ButtonTapStartingCard()
	{
		if(StartingCardPanel != null)
		{
			StartingCardPanel.ButtonCard(mUpgrade);
		}
	}

	// Sync bonus data to UI
	public void SyncBonus(FUpgrade u, bool showCost = true)
	{
		// Returns before touching any state if a required widget is unassigned. BuyBanner,
		// UpgradeBanner and CardBackground are optional here.
		if (Icon == null || Cost == null || CostIcon == null || CardName == null || CenteredCost == null)
		{
			return;
		}

		name = u.SortKey;
		mUpgrade = u;
		mIAPPack = null;

		bool showBuyBanner = false;
		bool showUpgradeBanner = false;

		int lvl = u.GetUpgradeLevel();

		CardName.text = u.VisibleName;
		Icon.spriteName = u.Icon;

		// A maxed entry shows its first child's discounted price with the upgrade banner, but only
		// while that child is unowned (Count 0 or less). An owned child only logs, and a missing
		// child leaves the cost hidden.
		if (u.Count >= u.Limit)
		{
			// Entry is maxed out - look for the child and sync from the child
			bool done = false;
			if (u.Children.Count > 0)
			{
				FUpgrade child = u.Children[0];
				if (child != null)
				{
					if (child.Count <= 0)
					{
						// We can purchase the child
						if (showCost)
						{
							ShowCost(child.Currency, FApp.CurrentPlayerData.GetDiscountedCost(child, child.Cost));
							showUpgradeBanner = true;
						}
						else
						{
							HideCost();
						}
						done = true;
					}
					else
					{
						Debug.Log(u.Name + " is getting shown in Bonus Screen, but it has active child of " + child.Name);
					}
				}
			}
			if (!done)
			{
				HideCost();
			}
			// Maxed cards use the upgrade level plus TierOffset for the background tier, so level
			// 1 with TierOffset 1 gives 2 and the tier-2 sprite. Unmaxed cards below use
			// TierOffset alone.
			SyncUpgradePips(u, lvl + u.TierOffset);
		}
		else
		{
			// The placeholder and locked cases call HideCost before writing their centered text,
			// since HideCost blanks CenteredCost. A purchasable, visible upgrade shows its
			// discounted price and the buy banner.
			if (u.Name == "GetCoinsPlaceholder")
			{
				HideCost();
				CenteredCost.text = "Get More!";
			}
			else if (u.Purchaseable && (!u.HideData))
			{
				if (showCost)
				{
					ShowCost(u.Currency, FApp.CurrentPlayerData.GetDiscountedCost(u, u.Cost));
					showBuyBanner = true;
				}
				else
				{
					HideCost();
				}
			}
			else
			{
				HideCost();
				CenteredCost.text = "LOCKED";
			}
			SyncUpgradePips(u, u.TierOffset);
		}

		// Set visibility on banners
		if (BuyBanner != null && BuyBanner.gameObject.activeSelf != showBuyBanner)
		{
			NGUITools.SetActive(BuyBanner.gameObject, showBuyBanner);
		}
		if (UpgradeBanner != null && UpgradeBanner.gameObject.activeSelf != showUpgradeBanner)
		{
			NGUITools.SetActive(UpgradeBanner.gameObject, showUpgradeBanner);
		}
	}

	/// <summary>
	/// Lighter sync that sets only name, icon and background tier, with no cost or banners, so only
	/// Icon and CardName are required.
	/// </summary>
	public void SyncQuickBonus(FUpgrade u)
	{
		if (Icon == null || CardName == null)
		{
			return;
		}
		name = u.SortKey;
		mUpgrade = u;
		mIAPPack = null;
		int lvl = u.GetUpgradeLevel();
		CardName.text = u.VisibleName;
		Icon.spriteName = u.Icon;
		if (u.Count >= u.Limit)
		{
			// Entry is maxed out
			SyncUpgradePips(u, lvl + u.TierOffset);
		}
		else
		{
			SyncUpgradePips(u, u.TierOffset);
		}
	}

	/// <summary>
	/// Token and Coin put the number in Cost beside a visible currency icon. Money hides the icon
	/// and shows externalCostString centered. Any other currency leaves the widgets unchanged.
	/// </summary>
	protected void ShowCost(FPlayerData.Currency currencyType, float amount, string externalCostString = null)
	{
		if (currencyType == FPlayerData.Currency.Token)
		{
			CostIcon.alpha = 1.0f;
			CostIcon.spriteName = "MonsterToken";

			Cost.text = amount.ToString();
			CenteredCost.text = string.Empty;
		}
		else if (currencyType == FPlayerData.Currency.Coin)
		{
			CostIcon.alpha = 1.0f;
			CostIcon.spriteName = "CoinGold";

			Cost.text = amount.ToString();
			CenteredCost.text = string.Empty;
		}
		else if (currencyType == FPlayerData.Currency.Money) {
			CostIcon.alpha = 0.0f;
			CenteredCost.text = externalCostString;
			Cost.text = string.Empty;
		}
	}

	protected void HideCost()
	{
		CostIcon.alpha = 0.0f;
		Cost.text = string.Empty;
		CenteredCost.text = string.Empty;
	}

	/// <summary>
	/// ForceBackground overrides the tier sprite. Otherwise a level of 2 or more gives tier 2, 1
	/// gives tier 1, and 0 or below gives tier 0.
	/// </summary>
	protected void SyncUpgradePips(FUpgrade u, int level)
	{
		if (CardBackground == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(u.ForceBackground))
		{
			CardBackground.spriteName = u.ForceBackground;
			return;
		}
		if (u != null)
		{
			if (level >= 2)
			{
				CardBackground.spriteName = FApp.HUD.CardSpriteTier2;
			}
			else if (level == 1)
			{
				CardBackground.spriteName = FApp.HUD.CardSpriteTier1;
			}
			else
			{
				CardBackground.spriteName = FApp.HUD.CardSpriteTier0;
			}
		}
		else
		{
			CardBackground.spriteName = FApp.HUD.CardSpriteTier0;
		}
	}

	// Sync IAP pack data to UI
	public void SyncIAPPack(FIAPPack p, bool showCost = true)
	{
		// CardBackground is required here because it is set straight from the pack. Both banners
		// are always hidden for packs.
		if (Icon == null || Cost == null || CostIcon == null || CardName == null || CenteredCost == null || CardBackground == null)
		{
			return;
		}

		name = p.SortKey;
		mIAPPack = p;
		mUpgrade = null;

		if (BuyBanner != null && BuyBanner.gameObject.activeSelf)
		{
			NGUITools.SetActive(BuyBanner.gameObject, false);
		}
		if (UpgradeBanner != null && UpgradeBanner.gameObject.activeSelf)
		{
			NGUITools.SetActive(UpgradeBanner.gameObject, false);
		}

		CardName.text = p.VisibleName;
		Icon.spriteName = p.Icon;
		CardBackground.spriteName = p.Background;
		if (showCost)
		{
			if (p.SinglePurchase && FApp.CurrentPlayerData.GetInventoryCount(p.Item) > 0)
			{
				HideCost();
				CenteredCost.text = "Purchased!";
			}
			else if (p.Name == "FrankFanClub") {
				HideCost();
				CenteredCost.text = "Learn More!";
			}
			else if (p.Name == "IncentPlaceholder")
			{
				HideCost();
				CenteredCost.text = "Tap Here!";
			} 
			else
			{
				ShowCost(p.Currency, p.Cost, p.ExternalCostString);
			}
		}
		else
		{
			HideCost();
		}
	}

}

using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class FBonusCardScreen : FScreen
{
	public enum TabModes
	{
		None = -1,
	
		Card = 0,
		Resource = 1,
		Item = 2
	}
	
	
	
	public UIDraggablePanel			BonusPanel;
	
	public UIGrid					BonusGrid;
	
	public FBonusCardPopup			BonusPopup;
	
	public UILabel					Coins;
	
	public UILabel					Tokens;
	
	public UISprite					HeroPortrait;
	
	public UILabel					HeroName;
	
	public UILabel					CardCount;
	
	public UISprite[]				ButtonTabBorders;
	
	public UISprite[]				ButtonTabBackgrounds;
	
	public ParticleSystem			CardBuyParticles;
	
	protected List<FBonusGridItem>	mBonusGridItems;
	
	protected FUpgrade				mPopupUpgrade;
	
	protected FIAPPack				mPopupIAPPack;
	
	protected List<String>			mUpgradeNames;
	
	protected bool					mDoElevatorReshuffle;
	
	protected bool					mClippingSet;
	
	protected FPinballText			mCoinPinball;
	
	protected FPinballText			mTokenPinball;
	
	
	
	// Exposed
	
	public bool DoElevatorReshuffle
	{
		get { return mDoElevatorReshuffle; }
		set { mDoElevatorReshuffle = value; }
	}
	
	public TabModes TabMode { get; set; }
	
	
	
	// MonoBehaviours methods
	
	void Start()
	{
		FStorekit.PricesUpdatedEvent += PricesFetched;
		TabMode = TabModes.None;
		
		mPopupUpgrade = null;
		
		mPopupIAPPack = null;
	
		FindGridItems();
		
		mUpgradeNames = new List<String>();
		
		mClippingSet = false;
		
		if(Coins != null)
		{
			mCoinPinball = Coins.GetComponent<FPinballText>();
		}
		
		if(Tokens != null)
		{
			mTokenPinball = Tokens.GetComponent<FPinballText>();
		}
	}
	
	
	
	protected void FindGridItems()
	{
		if(mBonusGridItems == null)
		{
			mBonusGridItems = new List<FBonusGridItem>();
		}
		else
		{
			mBonusGridItems.Clear();
		}
		
		if(BonusGrid != null)
		{
			for(int i = 0; i < BonusGrid.transform.childCount; i++)
			{
				GameObject go = BonusGrid.transform.GetChild(i).gameObject;
				
				if(go != null)
				{
					FBonusGridItem item = go.GetComponent<FBonusGridItem>();
					
					if(item != null)
					{
						mBonusGridItems.Add(item);
					}
				}
			}
		}
	}
	
	public override void Update()
	{
		base.Update();
	
		// NGUI and the BonusPanel seems to eat mousedown events at the moment.
		// Ignore all keyboard shortcuts outside of the BonusCardPopup
		if((BonusPopup != null && BonusPopup.Open) == false)
		{
			if(Input.GetKeyDown(KeyCode.Escape) && !FApp.HUD.PopupsOpen())
			{
				ButtonBack();
			}
		}
	}
	
	
	
	// Actually touched by GUI buttons
	
	public void ButtonBack()
	{
		FApp.HUD.RemoveScreen(this, true);

		// check to see if this is ElevatorScreen;
		// if so, reshuffle Quest and Elevator stuff
		
		if(FApp.HUD.GameScreen == FApp.HUD.TopScreen && 
		   FApp.HUD.GameScreen != null && 
		   FApp.HUD.GameScreen.On == true)
		{
			if(FApp.HUD.GameScreen.QuestSummaryBar != null &&
			   FApp.HUD.GameScreen.QuestSummaryBar.On == true)
			{
				FApp.HUD.GameScreen.QuestSummaryBar.SyncQuest();
			}
			
			if(FApp.HUD.GameScreen.ElevatorPanel != null &&
			   FApp.HUD.GameScreen.ElevatorPanel.On == true)
			{
				if(DoElevatorReshuffle)
				{
					FApp.HUD.GameScreen.ElevatorPanel.CheckForceShuffle();
				}
				
				FApp.HUD.GameScreen.ElevatorPanel.SyncStoreStuff();
			}
		}
	}
	
	public void ButtonOptions()
	{
		FApp.HUD.AddScreen(FApp.HUD.OptionScreen, false, true);
	}
	
	public void ButtonQuests()
	{
		FApp.HUD.AddScreen(FApp.HUD.QuestScreen, false, true);
	}
	
	public void ButtonStats()
	{
		FApp.HUD.TurnOnStatsScreen();
	}
	
	public void ButtonHeroPrev()
	{
		FHeroDefinition hdef = FApp.CurrentPlayerData.HeroDefinition;
		
		if(hdef == null)
		{
			return;
		}
		
		FHeroDefinition prevHero = FApp.HeroManager.GetHeroByPrevID(hdef.ID);
		
		if(prevHero != null)
		{
			ChangeHeroes(prevHero.ID);
		}
	}
	
	public void ButtonHeroNext()
	{
		FHeroDefinition hdef = FApp.CurrentPlayerData.HeroDefinition;
		
		if(hdef == null)
		{
			return;
		}
		
		FHeroDefinition nextHero = FApp.HeroManager.GetHeroByNextID(hdef.ID);
		
		if(nextHero != null)
		{
			ChangeHeroes(nextHero.ID);
		}
	}
	
	// This is passed from the BonusGridItem's UIButtonMessage components
	
	public void ButtonBonus(String upgradeName)
	{
		// Clicked on a Bonus Card Item; find the upgrade by name
		
		mPopupUpgrade = FApp.UpgradeManager.GetUpgrade(upgradeName);
		
		if(mPopupUpgrade == null)
		{
			return;
		}
		
		if(BonusPopup == null)
		{
			return;
		}
		
		FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");
		
		BonusPopup.TurnOn(mPopupUpgrade);
	}
	
	public void ButtonIAPPack(String packName, FUpgrade pendingUpgrade)
	{
		// Clicked on a pack item; find the pack by name
		
		mPopupIAPPack = FApp.IAPManager.GetPack(packName);
		
		if(mPopupIAPPack == null)
		{
			return;
		}
		
		if(BonusPopup == null)
		{
			return;
		}
		
		FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");
		
		BonusPopup.TurnOn(mPopupIAPPack, pendingUpgrade);
	}
	
	public void ButtonTabCard()
	{
		if(TabMode != TabModes.Card)
		{
			FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");
			
			SyncCardTab();
		}
	}
	
	public void ButtonTabResource()
	{
		if(TabMode != TabModes.Resource)
		{
			FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");
			
			SyncResourceTab();
		}
	}
	
	public void ButtonTabItem()
	{
		if(TabMode != TabModes.Item)
		{
			FApp.SoundManager.PlaySoundSet("BonusScreenPopupTurnOn");
			
			SyncItemTab();
		}
	}
	
	
	
	public void ChangeHeroes(int newID)
	{
		FHeroDefinition hd = FApp.HeroManager.GetHeroByID(newID);
		
		if(hd == null)
		{
			return;
		}
		
		FApp.CurrentPlayerData.Hero = hd.Prefab;
		
		FApp.CurrentPlayerData.Save();
		
		SyncCurrentTab();
		
		SyncHeroData();
	}
	
	
	
	// Set-ups
	
	protected void SyncCurrentTab()
	{
		switch(TabMode)
		{
		case TabModes.Card:
			SyncCardTab();
			
			break;
			
		case TabModes.Resource:
			SyncResourceTab();
			
			break;
			
		case TabModes.Item:
			SyncItemTab();
			
			break;
		}
	}
	
	protected void SetTab(TabModes m)
	{
		TabMode = m;
	
		// Update the tab border/background sprites
		
		for(int i = 0; i < ButtonTabBorders.Length; i++)
		{
			if(ButtonTabBorders[i] != null)
			{
				if(i == (int)m)
				{
					ButtonTabBorders[i].spriteName = "button_purp_border_tab_on";
				}
				else
				{
					ButtonTabBorders[i].spriteName = "button_purp_border_tab_off";
				}
			}
			
			if(ButtonTabBackgrounds[i] != null)
			{
				if(i == (int)m)
				{
					ButtonTabBackgrounds[i].spriteName = "button_purp_back_small_tab_on";
				}
				else
				{
					ButtonTabBackgrounds[i].spriteName = "button_purp_back_small_tab";
				}
			}
		}
		
		switch(TabMode)
		{
		case TabModes.Card:
			FApp.TrackScreenView("StoreCardTab");
			break;
			
		case TabModes.Resource:
			FApp.TrackScreenView("StoreResourceTab");
			break;
			
		case TabModes.Item:
			FApp.TrackScreenView("StoreItemTab");
			break;
		}
	}
	
	protected void SyncCardTab()
	{
		FHeroDefinition hd = FApp.CurrentPlayerData.HeroDefinition;
		
		if(hd == null)
		{
			return;
		}
		
		SetTab(TabModes.Card);
		
		// Get the screen upgrades for the current player
		
		mUpgradeNames.Clear();
		
		FApp.UpgradeManager.GetBonusScreenUpgrades(hd.ID, mUpgradeNames);
		
		// For each one, find a matching GameObject in the grid, activate
		// it, and sync the data
		
		int totalSynced = 0;
		
		for(int i = 0; i < mUpgradeNames.Count; i++)
		{
			FUpgrade u = FApp.UpgradeManager.GetUpgrade(mUpgradeNames[i]);
			
			if(u == null)
			{
				continue;
			}
			
			FBonusGridItem item = mBonusGridItems[totalSynced];
			
			if(item == null)
			{
				continue;
			}
			
			if(!item.gameObject.activeInHierarchy)
			{
				NGUITools.SetActive(item.gameObject, true);
			}
			
			item.SyncBonus(u);
			
			totalSynced++;
			
			if(totalSynced >= mBonusGridItems.Count)
			{
				Debug.LogError("Bonus Screen Grid does not have enough items to show all upgrades; add more.");
				break;
			}
		}
		
		// And also the IAP packs for Cards
		
		if(totalSynced < mBonusGridItems.Count)
		{
			foreach(KeyValuePair<String, FIAPPack> kvp in FApp.IAPManager.Packs)
			{
				FIAPPack ip = kvp.Value;
				
				if(ip == null || ip.Category != FIAPPack.Categories.All)
				{
					continue;
				}
				
				FBonusGridItem item = mBonusGridItems[totalSynced];
				
				if(item == null)
				{
					continue;
				}
				
				if(!item.gameObject.activeSelf)
				{
					NGUITools.SetActive(item.gameObject, true);
				}
				
				item.SyncIAPPack(ip);
				
				totalSynced++;
				
				if(totalSynced >= mBonusGridItems.Count)
				{
					Debug.LogError("Bonus Screen Grid does not have enough items to show all IAPPacks; add more.");
					break;
				}
			}
		}
		
		// Turn off all remaining grid items
		
		for(int i = totalSynced; i < mBonusGridItems.Count; i++)
		{
			NGUITools.SetActive(mBonusGridItems[i].gameObject, false);
		}
		
		// The grid and panel don't automatically refigure themselves, so let's
		// refigure things
		
		if(BonusGrid != null)
		{
			BonusGrid.Reposition();
		}
		
		if(BonusPanel != null)
		{
			BonusPanel.ResetPosition();
		}
	}
	
	protected void SyncIAPPack(FIAPPack.Categories category)
	{
		int totalSynced = 0;
		
		// IAP packs for given category
		
		foreach(KeyValuePair<String, FIAPPack> kvp in FApp.IAPManager.Packs)
		{
			FIAPPack ip = kvp.Value;
			
			if(ip == null ||
			   (ip.Category != category && ip.Category != FIAPPack.Categories.All))
			{
				continue;
			}
			
			// temp fix for 1.4 version for IncentPlaceholder bonus item
			if(ip.Name == "IncentPlaceholder")
			{
				continue;
			}
			
			FBonusGridItem item = mBonusGridItems[totalSynced];
			
			if(item == null)
			{
				continue;
			}
			
			if(!item.gameObject.activeSelf)
			{
				NGUITools.SetActive(item.gameObject, true);
			}
			
			item.SyncIAPPack(ip);
			
			totalSynced++;
			
			if(totalSynced >= mBonusGridItems.Count)
			{
				Debug.LogError("Bonus Screen Grid does not have enough items to show all IAPPacks; add more.");
				break;
			}
		}
		
		// Turn off all remaining grid items
		
		for(int i = totalSynced; i < mBonusGridItems.Count; i++)
		{
			NGUITools.SetActive(mBonusGridItems[i].gameObject, false);
		}
		
		// The grid and panel don't automatically refigure themselves, so let's
		// refigure things
		
		if(BonusGrid != null)
		{
			BonusGrid.Reposition();
		}
		
		if(BonusPanel != null)
		{
			BonusPanel.ResetPosition();
		}
	}
	
	protected void SyncIAPItemsOnCurrentTab()
	{
		if(mBonusGridItems == null)
		{
			return;
		}
		
		for(int i = 0; i < mBonusGridItems.Count; i++)
		{
			if(mBonusGridItems[i].gameObject == null)
			{
				continue;
			}
			
			if(!mBonusGridItems[i].gameObject.activeSelf)
			{
				continue;
			}
			
			if(mBonusGridItems[i].IAPPack == null)
			{
				continue;
			}
			
			mBonusGridItems[i].SyncIAPPack(mBonusGridItems[i].IAPPack);
		}
		
		SyncCoins(false);
		
		SyncTokens(false);
		
		SyncCardCount();
	}
	
	protected void SyncResourceTab()
	{
		SetTab(TabModes.Resource);
		
		SyncIAPPack(FIAPPack.Categories.Resource);
	}
	
	protected void SyncItemTab()
	{
		SetTab(TabModes.Item);
		
		SyncIAPPack(FIAPPack.Categories.Item);
	}
	
	
	
	protected void SyncHeroData()
	{
		FHeroDefinition hd = FApp.CurrentPlayerData.HeroDefinition;
		
		if(hd == null)
		{
			return;
		}
		
		if(HeroPortrait != null)
		{
			HeroPortrait.spriteName = hd.BodyShot;
		}
		
		if(HeroName != null)
		{
			HeroName.text = hd.VisibleName;
		}
	}
	
	public void SyncCoins(bool immediate)
	{
		if(mCoinPinball != null)
		{
			mCoinPinball.SetNumber(FApp.CurrentPlayerData.Coins, 1.0f, immediate, String.Empty);
		}
	}
	
	public void SyncTokens(bool immediate)
	{
		if(mTokenPinball != null)
		{
			mTokenPinball.SetNumber(FApp.CurrentPlayerData.Tokens, 1.0f, immediate, String.Empty);
		}
	}
	
	protected void SyncCardCount()
	{
		if(FApp.UpgradeManager == null)
		{
			return;
		}
		
		if(FApp.CurrentPlayerData == null)
		{
			return;
		}
		
		if(FApp.CurrentPlayerData.HeroDefinition == null)
		{
			return;
		}
		
		if(CardCount != null)
		{
			int owned, total;
			
			FApp.UpgradeManager.GetNumberUpgrades(FApp.CurrentPlayerData.HeroDefinition.ID, out owned, out total);
			
			CardCount.text = owned.ToString() + " out of " + total + "\nCards & Upgrades";
		}
	}
	
	
	
	// Screen Methods
	
	public override void TurnOn()
	{
		base.TurnOn();
		
		FApp.TrackScreenView("BonusCardScreen");
		
		if(CardBuyParticles != null)
		{
			NGUITools.SetActive(CardBuyParticles.gameObject, false);
		}
		
		if(BonusPopup != null)
		{
			NGUITools.SetActive(BonusPopup.gameObject, false);
		}
	
		// Because of the way NGUI worked out, the Clip Range was a value that
		// was setup on an iPhone3G for different device widths. Need to modify
		// it so it works here.
		if(!mClippingSet)
		{
			mClippingSet = true;
			
			if(BonusPanel != null)
			{
				UIPanel panel = BonusPanel.GetComponent<UIPanel>();
				
				if(panel != null)
				{
					Vector4 range = panel.clipRange;
				
					range.z = Mathf.CeilToInt(range.z * Screen.width / 1026f * 768f / Screen.height);
				
					panel.clipRange = range;
				}
			}
		}
	
		SyncCardTab();
		
		SyncHeroData();
		
		SyncCoins(true);
		
		SyncTokens(true);
		
		SyncCardCount();
	}
	
	public void TurnOn(String popupItem)
	{
		// Call the base to show this screen and all the UI it uses
		
		TurnOn();
		
		if(String.IsNullOrEmpty(popupItem))
		{
			return;
		}
		
		// In fact we're coming from an iPhone Popup (creature feature on monster
		// info) so check the names of upgrades and popup the correct Card Detail
		
		FUpgrade u = FApp.UpgradeManager.GetUpgrade(popupItem);
		
		if(u != null)
		{
			// Find out if the card we want to popup has a higher level card (ie: we
			// have Copper, but want Silver) and popup the higher tier instead.
			
			while(u != null)
			{
				if(u.Count >= u.Limit)
				{
					if(u.Children.Count > 0)
					{
						u = u.Children[0];
					
						continue;
					}
				}
				
				break;
			}
			
			ButtonBonus(u.Name);
			
			return;
		}
		
		FIAPPack p = FApp.IAPManager.GetPack(popupItem);
		
		if(p != null)
		{
			if(p.Category == FIAPPack.Categories.Resource)
			{
				SyncResourceTab();
			}
			else if(p.Category == FIAPPack.Categories.Item)
			{
				SyncItemTab();
			}
		
			if(p.IsReady() ||
			   (p.SinglePurchase && FApp.CurrentPlayerData.GetInventoryCount(p.Item) > 0))
			{
				ButtonIAPPack(p.Name, null);
			}
			
			return;
		}

		if(popupItem == "TabResource")
		{
			SyncResourceTab();
		}
		else if(popupItem == "TabItem")
		{
			SyncItemTab();
		}
	}

	public override void TurnOff()
	{
		// do before base call to don't mess up opacity on panel
		
		if(CardBuyParticles != null)
		{
			CardBuyParticles.Stop();
			CardBuyParticles.Clear();
		}
		
		if(gameObject.activeInHierarchy)
		{
			// Only track if on
			FFlurry.LogEvent("TurnOffBonusCardScreen");
		}
		
		base.TurnOff();
	}
	
	public bool BuyUpgrade(FUpgrade u)
	{
		if(u == null)
		{
			return false;
		}
		
		if(TabMode != TabModes.Card)
		{
			Debug.LogError("FBonusCardScreen::BuyUpgrade: Not in Card Mode.");
			
			return false;
		}
		
		if(FApp.UpgradeManager.BuyUpgrade(u.Name))
		{
			// Need to log both the action of buying an upgrade, as well as the
			// redundant action of basically owning the upgrade so we can keep
			// track of stuff ourselves
			
			if(u.GetUpgradeLevel() > 0)
			{
				// This is an upgrade, not an initial box purchase
				FApp.StatManager.Event(null, FStat.StatAction.BuyUpgrade);
			}
			else
			{
				// Just bought a new card
				FApp.StatManager.Event(null, FStat.StatAction.BuyCard);
			}
			
			FApp.StatManager.StringEvent(u.Name, FStat.StatAction.HaveCard);

			FApp.SoundManager.PlaySoundSet("BuySuccess");
		
			FApp.CurrentPlayerData.Save();
		
			// Sync the gridItem with the new upgrade
			
			for(int i = 0; i < mBonusGridItems.Count; i++)
			{
				if(mBonusGridItems[i].Upgrade != null &&
				   mBonusGridItems[i].gameObject.activeSelf == true)
				{
					if(mBonusGridItems[i].Upgrade.Name == u.Name ||
					   mBonusGridItems[i].Upgrade.SortKey == u.SortKey)
					{
						mBonusGridItems[i].SyncBonus(u);
						
						// particle effect on purchase!
						
						if(CardBuyParticles != null)
						{
							if(!CardBuyParticles.gameObject.activeSelf)
							{
								NGUITools.SetActive(CardBuyParticles.gameObject, true);
							}
							
							Vector3 pos = mBonusGridItems[i].Icon.gameObject.transform.position;
							
							// bring to forefront!
							pos.z -= 3;
							
							CardBuyParticles.gameObject.transform.position = pos;
							
							CardBuyParticles.Play();
						}
						
						break;
					}
				}
			}
			
			SyncCoins(false);
			
			SyncTokens(false);
			
			SyncCardCount();
		
			if(FApp.HUD.GameScreen != null &&
			   FApp.HUD.GameScreen.ElevatorPanel != null &&
			   FApp.HUD.GameScreen.ElevatorPanel.On == true)
			{
				FApp.HUD.GameScreen.ElevatorPanel.AddNewCard(u.Name);
			}
			
			return true;
		}
		else
		{
			FApp.SoundManager.PlaySoundSet("BuyFail");
		}
		
		return false;
	}
	
	public bool BuyIAPPack(FIAPPack p)
	{
		if(p == null)
		{
			return false;
		}
		
		// Actual purchases handled by FIAPManager
		
		if(FApp.IAPManager.BuyPack(p.Name))
		{
			FApp.SoundManager.PlaySoundSet("BuySuccess");
			
			return true;
		}
		else if(p.Currency != FPlayerData.Currency.Money)
		{
			FApp.SoundManager.PlaySoundSet("BuyFail");
		}
		else
		{
			if(BonusPopup != null)
			{
				BonusPopup.TurnOnSpinner();
			}
		}
		
		return false;
	}
	
	public void PricesFetched()
	{
		SyncIAPItemsOnCurrentTab();
	}
	
	public void IAPPackPurchased(FIAPPack pack)
	{
		FApp.SoundManager.PlaySoundSet("BuySuccess");
		
		// Only sync the IAP items if we're coming from IAP manager; this happens
		// if the user opens the app after having purchased something; it's
		// a deferred approval.
		
		if(pack.Item == FIAPPack.Items.FrankFanClub)
		{
			// sync entire screen to show "Awesome" buttons
			SyncCurrentTab();
		}
		else
		{
			SyncIAPItemsOnCurrentTab();
		}
		
		SyncCoins(false);
		
		SyncTokens(false);
		
		ClearPopupForPack(pack, true);
	}
	
	public void ClearPopupForPack(FIAPPack pack, bool purchaseSuccess)
	{
		if(pack == null)
		{
			return;
		}
		
		if(BonusPopup == null)
		{
			return;
		}
		
		// Only turn off if we're currently showing this pack in the popup

		if(BonusPopup.IAPPack != pack)
		{
			return;
		}
		
		BonusPopup.TurnOff(purchaseSuccess);
	}
	
	public void ClearSpinnerForPack(FIAPPack pack, String showErrorMessage = null)
	{
		if(pack == null)
		{
			return;
		}
		
		if(BonusPopup == null)
		{
			return;
		}

		// Only turn off if we're currently showing this pack in the popup
		
		if(BonusPopup.IAPPack != pack)
		{
			return;
		}
		
		BonusPopup.TurnOffSpinner();
		
		if(showErrorMessage != null)
		{
			FApp.HUD.TurnOnOkPanel("Purchase", showErrorMessage);
		}
	}
}

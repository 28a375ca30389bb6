/*
 * Shows the current hero's starting-card upgrades in a scrollable grid as a dimmed dialog, and
 * lets the player pick one card to play through the game screen's boost panel. Start caches the
 * FBonusGridItem children of BonusGrid and creates the name list. SyncCards, run from TurnOn,
 * fills those cached items in order and needs both lists from Start. Closing by button, by picking
 * a card or by the Escape key plays the out animation, fades the dimmer and turns the boost panel
 * back on. DialogFadeOutFinish, which TurnOff names along with this object, then does the base
 * TurnOff and deactivates the fade object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FStartingCardPanel : FPanel
{
	public UIDraggablePanel BonusPanel;
	public UIGrid BonusGrid;
	public FUIScreenFade ScreenFade;

	/// <summary>
	/// Becomes ScreenFade.MaxAlpha on every TurnOn, so the dimmer reaches 0.3 by default.
	/// </summary>
	public float NormalFadeAlpha = 0.3f;

	/// <summary>
	/// Filled in child order of BonusGrid, and SyncCards assigns upgrades to these items front to
	/// back.
	/// </summary>
	protected List<FBonusGridItem> mBonusGridItems;
	protected List<string> mUpgradeNames;

	// Use this for initialization
	void Start () {
	
		FindGridItems();
		mUpgradeNames = new List<string>();
	}
	
	// Update is called once per frame
	void Update () {
		
		// Simulate cancel/escape button on android.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			ButtonClose();
		}
	}

	protected void FindGridItems()
	{
		if( mBonusGridItems == null )
		{	
			mBonusGridItems = new List<FBonusGridItem>();
		}
		else
		{
			// Clearing instead of reallocating means a second call replaces the cache rather than
			// adding duplicates.
			mBonusGridItems.Clear();
		}
		
		// Cache the existing grid items.
		if( BonusGrid != null )
		{
			for( int i = 0; i < BonusGrid.transform.childCount; i++ )
			{
				GameObject go = BonusGrid.transform.GetChild( i ).gameObject;
				if( go != null )
				{
					// Children without an FBonusGridItem are left out of the cache and are never
					// shown or hidden by SyncCards.
					FBonusGridItem item = go.GetComponent<FBonusGridItem>();
					if( item != null )
					{
						mBonusGridItems.Add( item );
					}
				}
			}
		}
	}

	public void ButtonClose()
	{
		TurnOff();
	}

	public void ButtonCard( FUpgrade u )
	{
		// Hands the picked upgrade, with the "BoostCard" boost, to the boost panel, then closes
		// this dialog.
		FApp.HUD.GameScreen.BoostPanel.ButtonBoost( FApp.BoostManager.GetBoost( "BoostCard" ), u, false );
		TurnOff();
	}

	protected void SyncCards()
	{
		FHeroDefinition heroDef = FApp.CurrentPlayerData.HeroDefinition;
		if( heroDef == null )
			return;


		// Sync up the cards for the given hero.
		mUpgradeNames.Clear();
		FApp.UpgradeManager.GetBonusScreenUpgrades( heroDef.ID, mUpgradeNames );

		// Counts filled grid items separately from i so skipped upgrades leave no gaps. For
		// example, with names A (count 0), B and C, B goes to item 0, C to item 1, and items from
		// 2 on are hidden below.
		int cardIndex = 0;
		for( int i = 0; i < mUpgradeNames.Count; i++ )
		{
			FUpgrade u = FApp.UpgradeManager.GetUpgrade( mUpgradeNames[i] );
			if( u == null )
			{
				continue;
			}

			if( u.Count <= 0 )
			{
				continue;
			}

			// Any upgrade whose name contains "PowerJolt" is never shown here.
			if( u.Name.Contains( "PowerJolt" ) )
			{
				continue;
			}

			// With more eligible upgrades than grid items, the extra upgrades are dropped after an
			// error log.
			if( cardIndex >= mBonusGridItems.Count )
			{
				Debug.LogError( "Starting Card Grid does not have enough items to show all upgrades; add more." );
				break;
			}

			FBonusGridItem gridItem = mBonusGridItems[cardIndex];
			if( gridItem == null )
			{
				continue;
			}

			if( ! gridItem.gameObject.activeSelf )
			{
				// Items hidden by an earlier sync for another hero are reactivated before being
				// filled.
				NGUITools.SetActive( gridItem.gameObject, true );
			}

			gridItem.SyncQuickBonus( u );

			cardIndex++;
		}

		// Any remaining grid items are not active for this hero (card count is out of sync with menu) so deactivate them.
		for( int i = cardIndex; i < mBonusGridItems.Count; i++ )
		{
			// Hides the items no upgrade filled this time.
			NGUITools.SetActive( mBonusGridItems[i].gameObject, false );
		}

		if( BonusGrid != null )
		{
			// Reposition lays out only the items still active, and ResetPosition returns the
			// scroll view to its start.
			BonusGrid.Reposition();
		}
		if( BonusPanel != null )
		{
			BonusPanel.ResetPosition();
		}

	}

	override public void TurnOn()
	{
		base.TurnOn( "StartingCardPanelIn", string.Empty, null );

		if( ScreenFade != null )
		{
			// DialogFadeOutFinish deactivates the fade object, so it has to be reactivated before
			// FadeIn can run again.
			if( ! ScreenFade.gameObject.activeSelf )
			{
				NGUITools.SetActive( ScreenFade.gameObject, true );
			}
			ScreenFade.MaxAlpha = NormalFadeAlpha;
			ScreenFade.FadeIn();
		}

		SyncCards();
	}

	override public void TurnOnImmediate()
	{
		base.TurnOnImmediate();
	}

	override public void TurnOff()
	{
		// The out animation runs first, and the base TurnOff without arguments only comes later in
		// DialogFadeOutFinish.
		base.TurnOff( "StartingCardPanelOut", "DialogFadeOutFinish", gameObject );

		if( ScreenFade != null )
		{
			ScreenFade.FadeOut();
		}
		
		// Turn back on the boost panel.
		FApp.HUD.GameScreen.TurnOnBoostPanel();
		
	}
	
	public void DialogFadeOutFinish()
	{
		base.TurnOff();

		// Turn off the screen fade.
		if( ScreenFade != null )
		{
			NGUITools.SetActive( ScreenFade.gameObject, false );
		}
	}
}

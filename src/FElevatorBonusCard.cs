/*
 * Displays one upgrade as a selectable card. SetData fills the icon, name and tier background from
 * an upgrade, and Reset clears the icon and name. Selection changes go through IsSelected or
 * SetSelected, which toggle the glow and recolor the widgets.
 */
using UnityEngine;

[System.Serializable]
public class FElevatorBonusCard: MonoBehaviour
{
	public int Index;
	public UISprite Icon;
	public UILabel Name;
	public UISprite Background;
	public UISprite Glow;

	public Color SelectedTextColor;
	public Color SelectedTextureColor;
	
	public Color UnselectedTextColor;
	public Color UnselectedTextureColor;
	
	protected bool mNew;
	protected bool mInit;
	protected bool mSelected;
	protected FUpgrade mUpgrade;
	
	public bool IsNew
	{
		get
		{
			return mNew;
		}
		set
		{
			mNew = value;
		}
	}
	
	public bool IsSelected
	{
		get
		{
			return mSelected;
		}
		set
		{
			// SetSelected runs only when the value changes, so repeated assignments do not re-tint
			// the widgets.
			if(mSelected != value)
			{
				SetSelected(value);
			}
		}
	}
	
	public FUpgrade Upgrade
	{
		get
		{
			return mUpgrade;
		}
	}

	void Start()
	{
		// Skipped when Init has already been called, so Start does not undo an earlier explicit
		// initialization.
		if(!mInit)
		{
			Init();
		}
	}
	
	public void Init()
	{
		mUpgrade = null;
		mInit = true;
		mNew = false;
		mSelected = false;
	}
	
	public void Reset()
	{
		// Only the upgrade, icon and name are cleared. The new and selected flags keep their
		// values.
		mUpgrade = null;
		
		if(Icon != null)
		{
			Icon.spriteName = "MinigameEmpty";
			Icon.alpha = 0.0f;
		}
		
		if(Name != null)
		{
			Name.text = "None";
		}
	}
	
	public void SetData(FUpgrade upgrade, bool newData)
	{
		// A null upgrade is ignored, and the card keeps whatever data it already held.
		if(upgrade == null)
		{
			return;
		}
		
		mUpgrade = upgrade;
		
		if(Icon != null)
		{
			Icon.spriteName = upgrade.Icon;
			Icon.alpha = 1.0f;
		}
		
		if(Name != null)
		{
			Name.text = upgrade.VisibleName;
		}
		
		mNew = newData;
		
		if(Background != null)
		{
			// The tier is the upgrade level plus TierOffset. For example, level 1 with offset 1
			// gives 2, and any value of 2 or more uses the Tier2 sprite, while anything below 1
			// uses Tier0.
			int tier = upgrade.GetUpgradeLevel() + upgrade.TierOffset;
			
			if(tier >= 2)
			{
				Background.spriteName = FApp.HUD.CardSpriteTier2;
			}
			else if(tier == 1)
			{
				Background.spriteName = FApp.HUD.CardSpriteTier1;
			}				
			else
			{
				Background.spriteName = FApp.HUD.CardSpriteTier0;
			}				
			// This resets any selection tint on the background, which SetSelected reapplies.
			Background.color = Color.white;
		}		
	}
	
	public void SetSelected(bool selected)
	{
		mSelected = selected;
		
		if(Glow != null)
		{
			if(mSelected && !Glow.gameObject.activeSelf)
			{
					NGUITools.SetActive(Glow.gameObject, true);
			}
			else if(!mSelected && Glow.gameObject.activeSelf)
			{
				NGUITools.SetActive(Glow.gameObject, false);
			}
		}
		
		// Colors are applied only when all three widgets are assigned.
		if(Background != null && Icon != null && Name != null)
		{
			if(mSelected)
			{
				Background.color = SelectedTextureColor;
				Icon.color = SelectedTextureColor;
				Name.color = SelectedTextColor;
			}
			else
			{
				Background.color = UnselectedTextureColor;
				Icon.color = UnselectedTextureColor;
				Name.color = UnselectedTextColor;
			}
		}
	}
}

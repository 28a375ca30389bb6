using UnityEngine;
using System.Collections.Generic;

public class FKilledPanel : FPanel 
{
	public float BaseTime = 1.0f;
	public enum States
	{
		None,
		KilledByIn,
		KilledByFlourish,
		KilledByOut,
		PrizeIn,
		PrizeFlourish,
		PrizeOut,
		PigglesIn,
		PigglesFlourish,
		PigglesOut,
		FloorReachedIn,
		Done
	}
	
	public FPanel KilledByPanel;
	public UILabel KilledByText;
	public ParticleSystem KilledByFlourishParticles;
	public float KilledByFlourishTime = 1.0f;

	public FPanel PrizePanel;
	public ParticleSystem PrizeFlourishParticles;
	public float PrizeFlourishTime = 1.0f;
	public UISprite[] PrizeIcons;
	public Color NonSelectedPrizeColor;
	public UILabel PrizeText;
	public UILabel PrizeText2;
	public UILabel PrizeText3;
	public FGibInfo PrizeGibs;

	public FPanel FloorReachedPanel;
	public UILabel FloorReachedText;
	public float FloorReachedTime = 1.0f;
					
	public FPanel PigglesPanel;
	public UILabel PigglesText;
	public ParticleSystem PigglesFlourishParticles;
	public float PigglesFlourishTime = 1.0f;

	public FUIScreenFade ScreenFade;

	public UILabel LifeZapText;

	public GameObject ContinueButton;
	public GameObject FinishButton;

	protected FIAPPack mExtraLifePOP;

	// Accessors
	public bool WaitingForUserInput { get; set; }

	// Members
	protected States mState;
	protected float mTimer;
	protected bool mHasNewState;
	protected States mNewState;
	protected bool mPigglesActive;
	protected List<int> mRewardBoostIDs;
	protected bool mAllowContinue;

	public void ButtonTap()
	{
		if (Off)
			return;
		
		if (mState == States.PrizeFlourish)
		{
			mTimer = 0.0f;
			StateFinished();
		}
	}

	public void ButtonPrize0()
	{
		ButtonPrize(0);
	}

	public void ButtonPrize1()
	{
		ButtonPrize(1);
	}

	public void ButtonPrize2()
	{
		ButtonPrize(2);
	}

	public void ButtonPrize3()
	{
		ButtonPrize(3);
	}

	public void ButtonPrize4()
	{
		ButtonPrize(4);
	}

	public void ButtonPrize(int index)
	{
		if (Off)
			return;

		if (index < 0 || index >= PrizeIcons.Length)
			return;

		if (mState == States.PrizeFlourish)
		{
			mTimer = 0.0f;
			StateFinished();
			return;
		}

		if (mState != States.PrizeIn)
			return;

		if (PrizeFlourishParticles != null)
		{
			PrizeFlourishParticles.transform.position = PrizeIcons[index].transform.position;
		}

		if (PrizeGibs != null)
		{
			PrizeGibs.SpawnGibs(PrizeIcons[index].transform.position, false);
		}

		if (FApp.World != null && FApp.World.RewardBoost != null && PrizeText != null)
		{
			if (FApp.World.RewardBoost.RewardOnly == false)
			{
				PrizeText.text = "You got '" + FApp.World.RewardBoost.VisibleName + "'\nA FREE Boost for Next Game!";
			}
			else
			{
				PrizeText.text = "You got " + FApp.World.RewardBoost.VisibleName;
			}
			
			PrizeIcons[index].spriteName = FApp.World.RewardBoost.Icon;
		}

		if (PrizeText2 != null)
		{
			NGUITools.SetActive(PrizeText2.gameObject, false);
		}

		if (PrizeText3 != null)
		{
			PrizeText3.text = "Tap Anywhere to Continue";
		}

		int cnt = 0;
		for (int i = 0; i < PrizeIcons.Length; ++i)
		{
			if (i != index)
			{
				if (mRewardBoostIDs.Count > 0)
				{
					FBoost boost = FApp.BoostManager.GetBoost(mRewardBoostIDs[cnt]);
					if (boost != null)
					{
						PrizeIcons[i].spriteName = boost.Icon;
					}
				}
				
				PrizeIcons[i].color = NonSelectedPrizeColor;
				
				++cnt;
				
				if (cnt >= mRewardBoostIDs.Count)
				{
					cnt = 0;
				}
			}
		}

		WaitingForUserInput = false;
		StateFinished();
	}

	public void ButtonContinue()
	{
		if (Off)
			return;
		
		if (FApp.CurrentPlayerData.ExtraLives <= 0)
		{
			if (mExtraLifePOP == null)
			{
				ButtonFinishGame();
			}
			else
			{
				if (mExtraLifePOP.CanBuyWithoutIAP() == true)
				{
					FApp.HUD.TurnOnPOPPanel("Extra Life Zaps revive Frank and allow you to keep playing your current game (only once per game, though).\nBut, you don't have any.", mExtraLifePOP, gameObject, "CallbackPOPExtraLifeBuy", "CallbackPOPExtraLifeStore", "CallbackPOPExtraLifeCancel");
				}
				else
				{
#if !NETWORK_BUILD
					FApp.HUD.TurnOnYesNoPanel("You need an Extra Life Zap", "You don't have enough Monster Tokens to purchase an Extra Life Zap.  You can earn Tokens by playing or buy some in the Store.  Would you like to go to the Store to buy some Monster Tokens?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", gameObject, "CallbackPOPExtraLifeCancel");
#endif
				}
			}
		}
		else
		{
			if (ResurrectHero() == false)
			{
				ButtonFinishGame();
			}

			TurnOff();
		}
	}

	public void ButtonFinishGame()
	{
		if (Off)
			return;

		if (FApp.World != null)
		{
			FApp.World.FinishGame(FWorld.GameOverReason.Death);
		}
		
		WaitingForUserInput = false;
		mTimer = 0.0f;
		StateFinished();
	}

	public void Update()
	{
		if (Off)
			return;

		if (WaitingForUserInput)
			return;
		
		if (mHasNewState)
		{
			// We do this here to prevent two states being executed in the same frame
			mHasNewState = false;
			ActivateNextState();
		}
		else if (mTimer > 0.0f)
		{
			mTimer -= Time.deltaTime;
			if (mTimer <= 0.0f)
			{
				mTimer = 0.0f;
				StateFinished();
				ActivateNextState();
			}
		}
	}

	protected void ActivateNextState()
	{
		switch (mNewState)
		{
			case States.KilledByIn:
				KilledByPanel.TurnOn("StateFinished", gameObject);

				if (mAllowContinue == false)
				{
					if (ContinueButton != null)
					{
						NGUITools.SetActive(ContinueButton, false);
					}
					if (FinishButton != null)
					{
						NGUITools.SetActive(FinishButton, false);
					}
				}
				else
				{
					SyncLifeZapNotif();
				}

				KilledByFlourishParticles.Play();
				break;
			
			case States.KilledByFlourish:
				if (mAllowContinue == false)
				{
					mTimer = KilledByFlourishTime;
				}
				else
				{
					WaitingForUserInput = true;
				}
				break;
			
			case States.KilledByOut:
				KilledByPanel.TurnOff("StateFinished", gameObject);
				FApp.SoundManager.PlaySoundSet("QuestCompleteLeave");
				break;
			
			case States.PrizeIn:
				PrizePanel.TurnOn("StateFinished", gameObject);
				NGUITools.SetActive(PrizeFlourishParticles.gameObject, false);
				WaitingForUserInput = true;
				break;
			
			case States.PrizeFlourish:
				NGUITools.SetActive(PrizeFlourishParticles.gameObject, true);
				PrizeFlourishParticles.Play();
				FApp.SoundManager.PlaySoundSet("QuestRewardFlourish");
				mTimer = PrizeFlourishTime;
				break;
			
			case States.PrizeOut:
				PrizePanel.TurnOff("StateFinished", gameObject);
				FApp.SoundManager.PlaySoundSet("QuestRewardLeave");
				break;
			
			case States.PigglesIn:
				PigglesPanel.TurnOn("StateFinished", gameObject);
				FApp.SoundManager.PlaySoundSet("PigglesGetawayFlourish");
				PigglesFlourishParticles.Play();
				break;
			
			case States.PigglesFlourish:
				mTimer = PigglesFlourishTime;
				break;
			
			case States.PigglesOut:
				PigglesPanel.TurnOff("StateFinished", gameObject);
				FApp.SoundManager.PlaySoundSet("QuestRewardLeave");
				break;
			
			case States.FloorReachedIn:
				FloorReachedPanel.TurnOn("StateFinished", gameObject);
				mTimer = FloorReachedTime;
				break;
			
			case States.Done:
				FApp.HUD.GameScreen.ShowButtonBarDeath();
				FApp.HUD.GameScreen.ShowQuestSummaryBarDeath();
				break;
		}
		
		mHasNewState = false;
		mState = mNewState;
	}

	protected void GenerateRewardBoosts()
	{
		if (mRewardBoostIDs == null)
		{
			mRewardBoostIDs = new List<int>();
		}
		else
		{
			mRewardBoostIDs.Clear();
		}
		
		FApp.BoostManager.GetValidBoosts(FApp.Hero.FloorID, mRewardBoostIDs, true);
	}

	override public void TurnOn()
	{
		NGUITools.SetActive(gameObject, false);
		gameObject.SetActive(true);

		// switching the panel off and on keeps its panels as they were: the last death's floor panel goes off
		FloorReachedPanel.TurnOffImmediate();

		if (ScreenFade != null)
		{
			if (ScreenFade.gameObject.activeSelf == false)
			{
				NGUITools.SetActive(ScreenFade.gameObject, true);
			}

			ScreenFade.MaxAlpha = 0.2f;
			ScreenFade.FadeIn();
		}
		
		if (KilledByText != null)
		{
			if (string.IsNullOrEmpty(FApp.Hero.LastDamagingName) == true)
			{
				KilledByText.text = "Killed by Something Bad\n on Floor " + (FApp.Hero.FloorID+1).ToString() + "!";
			}
			else
			{
				KilledByText.text = "Killed by " + FApp.Hero.LastDamagingArticle + " " + FApp.Hero.LastDamagingName + "\n on Floor " + (FApp.Hero.FloorID+1).ToString() + "!";
			}
		}

		if (FApp.Hero != null && FApp.Hero.PiggyBank == true && FApp.Hero.PiggyBankCount < 1 && FApp.Hero.PiggyBankCoins > 0)
		{
			mPigglesActive = true;

			if (PigglesText != null)
			{
				PigglesText.text = "Mr. Piggles got away\nwith " + FApp.Hero.PiggyBankCoins + " Coins";
			}
		}
		else
		{
			mPigglesActive = false;
		}
		
		if (FloorReachedText != null)
		{
			FloorReachedText.text = "Game Over on Floor " + (FApp.Hero.FloorID+1).ToString() + "\n";

			if (FApp.World != null && FApp.World.RewardBoost != null && FApp.World.RewardBoost.RewardOnly == false)
			{
				FloorReachedText.text += "\nFREE Boost Next Game:\n" + FApp.World.RewardBoost.VisibleName;
			}
		}
		
		// Reset possible gift icons
		for (int i = 0; i < PrizeIcons.Length; ++i)
		{
			PrizeIcons[i].spriteName = "IconPresent";
			PrizeIcons[i].color = Color.white;
		}
		if (PrizeText != null)
		{
			PrizeText.text = "Congratulations!\nYou've Earned a Prize";
		}
		if (PrizeText3 != null)
		{
			PrizeText3.text = "Tap to Choose Your Prize";
		}

		GenerateRewardBoosts();

		mExtraLifePOP = FApp.IAPManager.GetPack("ExtraLifePOP");

		// Show the continue button
		if (FApp.Hero == null || FApp.Hero.ExtraLivesUsed > 0 || FApp.CurrentPlayerData.FirstGameTutorial == true)
		{
			mAllowContinue = false;

			if (FApp.World != null)
			{
				FApp.World.FinishGame(FWorld.GameOverReason.Death);
			}
		}
		else
		{
			mAllowContinue = true;
		}
		
		mState = States.None;
		mNewState = States.KilledByIn;
		mHasNewState = true;
		WaitingForUserInput = false;
		mTimer = 0;
	}
	
	override public void TurnOff() 
	{
		KilledByFlourishParticles.Stop();
		KilledByFlourishParticles.Clear();
		PrizeFlourishParticles.Stop();
		PrizeFlourishParticles.Clear();
		PigglesFlourishParticles.Stop();
		PigglesFlourishParticles.Clear();

		if (ScreenFade != null)
		{
			NGUITools.SetActive(ScreenFade.gameObject, false);
		}

		TurnOffImmediate();
	}

	public void StateFinished()
	{
		if (mState == States.KilledByOut)
		{
			if (FApp.World == null || FApp.World.RewardBoost == null)
			{
				FApp.HUD.GameScreen.ShowButtonBarDeath();
				FApp.HUD.GameScreen.ShowQuestSummaryBarDeath();
				mNewState = States.FloorReachedIn;
			}
			else
			{
				mNewState = mState + 1;
			}
		}
		else if (mState == States.PrizeOut)
		{
			if (mPigglesActive == true)
			{
				mNewState = mState + 1;
			}
			else
			{
				mNewState = States.FloorReachedIn;
			}
		}
		else
		{
			mNewState = mState + 1;
		}

		mHasNewState = true;
	}
	
	public bool CanShowAd()
	{
		return (mState >= States.Done);
	}

	protected bool ResurrectHero()
	{
		if (FApp.World != null)
		{
			if (FApp.World.ResurrectHero() == false)
				return false;
		}

		if (FApp.HUD.QuestCompleteScreen == null || FApp.HUD.QuestCompleteScreen.Off == true)
		{
			FApp.HUD.GameScreen.ShowCountdownDelayed(0.6f);
		}

		return true;
	}

	protected void SyncLifeZapNotif()
	{
		if (LifeZapText == null)
			return;

		LifeZapText.text = FApp.CurrentPlayerData.ExtraLives.ToString();
	}

	public void CallbackPOPExtraLifeBuy()
	{
		if (FApp.IAPManager.BuyPack(mExtraLifePOP.Name) == false)
		{
#if !NETWORK_BUILD
			FApp.HUD.TurnOnYesNoPanel("Not Enough Monster Tokens", "You don't have enough Monster Tokens to purchase an Extra Life Zap.  You can earn Tokens by playing or buy some in the Store.  Would you like to go to the Store to buy some Monster Tokens?", FApp.HUD.GameScreen.gameObject, "ButtonResourceStore", gameObject, "CallbackPOPExtraLifeCancel");
			FApp.SoundManager.PlaySoundSet("ButtonPress");
#endif
		}
		else // Successful Purchase! :)
		{
			FApp.TrackEvent("BuyExtraLife");
			FApp.SoundManager.PlaySoundSet("BuySuccess");
			if (ResurrectHero() == false)
			{
				ButtonFinishGame();
			}

			TurnOff();
		}	
	}

	public void CallbackPOPExtraLifeCancel()
	{
	}

	public void CallbackPOPExtraLifeStore()
	{
		FApp.HUD.TurnOnBonusCardScreen();
	}
}

/*
 * Drives the in-game bar shown when play is paused or the hero dies, choosing animations, music,
 * labels and visible buttons by mode. Every button handler returns early while ButtonsActive is
 * false, and the ad callbacks use this to block input during an interstitial. In pause mode, Main
 * Menu and Play Again go through a yes/no confirmation, while death mode ends the game and acts at
 * once. In death mode TurnOn starts a real-time timer that Update polls to request an ad, and
 * TurnOff cancels it.
 */
using UnityEngine;

public class FButtonBar : FPanel
{
    public const float cSecondsBeforeShowingAd = 0.25f;

    public FPanel PauseTextPanel;

    public FExtraLifePanel ExtraLifeBar;

    public GameObject PauseButton;

    public GameObject StoreButton;

    public GameObject PlayAgainButton;

    public FUIScreenFade ScreenFade;

    public UILabel PauseText;

    public UILabel DeathText;

    public UILabel DebugInfo;

    public GameObject DebugReportBug;

    public GameObject StoreNotif;

    public UILabel StoreNotifCount;

    public GameObject DeathStats;

    public UILabel DeathStatCoins;

    public UILabel DeathStatDistance;

    public UILabel DeathStatFloor;

    public UILabel DeathStatTime;

    public UILabel NukeProgressText;

    public GameObject NukeProgressObject;

    public float ElevatorFadeAlpha = 0.7f;

    public float NormalFadeAlpha = 0.3f;

    /// <summary>
    /// Real-time start of the pending ad delay, or -1 when none is pending; only values above zero
    /// count as pending.
    /// </summary>
    protected float mAdTimer = -1f;

    public FButtonBar.Modes Mode
    {
        get;
        set;
    }

    /// <summary>
    /// Gate checked by every button handler; TurnOn sets it true and the ad callbacks switch it
    /// around interstitials.
    /// </summary>
    public bool ButtonsActive
    {
        get;
        set;
    }

    public FButtonBar()
    {
    }

    private void Start()
    {
    }

    protected void Update()
    {
        // Time.realtimeSinceStartup ignores Time.timeScale, so the delay still runs while gameplay
        // time is stopped.
        if (this.mAdTimer > 0f)
        {
            float elapsed = Time.realtimeSinceStartup - this.mAdTimer;
            // The ad waits until more than 0.25 s have passed and the killed bar is absent, off or
            // ready; while the killed bar blocks it the check repeats every frame, and resetting
            // to -1 makes the request happen once per death.
            if (elapsed > cSecondsBeforeShowingAd && (FApp.HUD.GameScreen.KilledBar == null || FApp.HUD.GameScreen.KilledBar.Off || FApp.HUD.GameScreen.KilledBar.CanShowAd()))
            {
                FAdManager.PossiblyShowAd();
                this.mAdTimer = -1f;
            }
        }
    }

    public void ButtonMainMenu()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        if (this.Mode == FButtonBar.Modes.Pause)
        {
            FApp.SoundManager.PlaySoundSet("ButtonPress");
            // Nothing is left yet in pause mode: the yes/no panel is aimed at the game screen
            // object and the ButtonMainMenu message, so leaving happens only if the player
            // confirms.
            FApp.HUD.TurnOnYesNoPanel("Your game is still alive!", "You may lose progress if you quit now.\n\nDo you really want to go to the Main Menu?", FApp.HUD.GameScreen.gameObject, "ButtonMainMenu", null, string.Empty);
        }
        else if (this.Mode == FButtonBar.Modes.Death)
        {
            // The run is finished before switching screens; FinishGame does nothing outside death
            // mode or without a world.
            this.FinishGame();
            FApp.SoundManager.PlaySoundSet("UI_InfoMenu_MainMenu");
            FApp.HUD.GameScreen.ButtonMainMenu();
        }
    }

    public void ButtonPlayAgain()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        if (this.Mode == FButtonBar.Modes.Pause)
        {
            FApp.SoundManager.PlaySoundSet("ButtonPress");
            FApp.HUD.TurnOnYesNoPanel("Your game is still alive!", "You may lose progress if you Restart now.\n\nDo you really want to Restart?", FApp.HUD.GameScreen.gameObject, "ButtonRetryLevel", null, string.Empty);
        }
        else if (this.Mode == FButtonBar.Modes.Death)
        {
            this.FinishGame();
            FApp.SoundManager.PlaySoundSet("UI_InfoMenu_Resume");
            FApp.HUD.GameScreen.ButtonRetryLevel();
            // After the retry, a new game start is counted and the level music restarts.
            FApp.StatManager.Event(null, FStat.StatAction.GameStart, 1);
            FApp.SoundManager.PlayMusic("LevelTheme", 1f, 0.25f, false, 1f);
        }
    }

    public void ButtonQuests()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        FApp.HUD.GameScreen.ButtonQuests();
    }

    public void ButtonOptions()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        FApp.HUD.GameScreen.ButtonOptions();
    }

    public void ButtonStore()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        FApp.HUD.GameScreen.ButtonBonusCards();
    }

    public void ButtonStats()
    {
        if (!this.ButtonsActive)
        {
            return;
        }
        FApp.HUD.GameScreen.ButtonStats();
    }

    /// <summary>
    /// Completion callback named in TurnOff: the panel base turns off only once the out animation
    /// ends, and then the screen fade object is deactivated.
    /// </summary>
    public void DialogFadeOutFinish()
    {
        base.TurnOff();
        if (this.ScreenFade != null)
        {
            NGUITools.SetActive(this.ScreenFade.gameObject, false);
        }
    }

    public void DisableDebug()
    {
        if (this.DebugInfo != null)
        {
            NGUITools.SetActive(this.DebugInfo.gameObject, false);
        }
        if (this.DebugReportBug != null)
        {
            NGUITools.SetActive(this.DebugReportBug, false);
        }
    }

    public void EnableDebug()
    {
        if (this.DebugInfo != null)
        {
            NGUITools.SetActive(this.DebugInfo.gameObject, true);
        }
        if (this.DebugReportBug != null)
        {
            NGUITools.SetActive(this.DebugReportBug, true);
        }
    }

    public void FinishGame()
    {
        // Only a death ends the game here; quitting from pause goes through the confirmation panel
        // instead.
        if (this.Mode != FButtonBar.Modes.Death || FApp.World == null)
        {
            return;
        }
        FApp.World.FinishGame(FWorld.GameOverReason.Death);
    }

    public override void TurnOff()
    {
        if (this.Mode == FButtonBar.Modes.Pause)
        {
            // The out animation matches the one TurnOn used for this mode, and both name
            // DialogFadeOutFinish on this object as the completion message.
            base.TurnOff("ButtonBarOutPause", "DialogFadeOutFinish", base.gameObject);
        }
        else
        {
            base.TurnOff("ButtonBarOut", "DialogFadeOutFinish", base.gameObject);
            if (this.ExtraLifeBar != null && this.ExtraLifeBar.On)
            {
                this.ExtraLifeBar.TurnOff();
            }
        }
        if (this.PauseTextPanel != null && this.PauseTextPanel.On)
        {
            this.PauseTextPanel.TurnOff();
        }
        if (this.ScreenFade != null)
        {
            this.ScreenFade.FadeOut();
        }
        // Cancels any pending ad so none is requested after the bar has gone.
        this.mAdTimer = -1f;
        this.DisableDebug();
    }

    public void TurnOn(FButtonBar.Modes mode)
    {
        // Mode must be set before the base TurnOn and the branches below, which all read it;
        // ButtonsActive is reset here so the buttons work again after an earlier ad disabled them.
        this.Mode = mode;
        this.ButtonsActive = true;
        if (this.Mode == FButtonBar.Modes.Pause)
        {
            base.TurnOn("ButtonBarInPause", string.Empty, null);
        }
        else
        {
            base.TurnOn("ButtonBarIn", string.Empty, null);
        }
        // With the default field values the fade reaches 0.7 alpha over the elevator panel and 0.3
        // otherwise.
        if (this.ScreenFade != null)
        {
            if (!this.ScreenFade.gameObject.activeSelf)
            {
                NGUITools.SetActive(this.ScreenFade.gameObject, true);
            }
            if (FApp.HUD.GameScreen.ElevatorPanel == null || !FApp.HUD.GameScreen.ElevatorPanel.On)
            {
                this.ScreenFade.MaxAlpha = this.NormalFadeAlpha;
            }
            else
            {
                this.ScreenFade.MaxAlpha = this.ElevatorFadeAlpha;
            }
            this.ScreenFade.FadeIn();
        }
        int floorNumber = -1;
        if (FApp.Hero != null)
        {
            // FloorID is zero-based, so floor 0 is shown as Floor 1; -1 means there is no hero,
            // and the floor suffix is left off.
            floorNumber = FApp.Hero.FloorID + 1;
        }
        if (this.Mode == FButtonBar.Modes.Pause)
        {
            // Runs after base.TurnOn because TurnOnPauseText returns early while the panel is
            // still off.
            this.TurnOnPauseText();
            if (this.PauseText != null)
            {
                this.PauseText.text = "Game Paused";
                if (floorNumber > -1)
                {
                    this.PauseText.text = string.Concat(this.PauseText.text, " on Floor ", floorNumber);
                }
            }
            if (this.DeathText != null)
            {
                NGUITools.SetActive(this.DeathText.gameObject, false);
            }
            FApp.SoundManager.PlayMusic("PauseTheme", 1f, 0.25f, false, 1f);
            this.SyncStoreNotif();
            if (this.DeathStats != null)
            {
                NGUITools.SetActive(this.DeathStats, false);
            }
            // The progress line is hidden once at least one charge is stored; otherwise it shows
            // how far the stomp count is toward the target.
            if (this.NukeProgressText != null && this.NukeProgressObject != null)
            {
                if (FApp.Hero.NukeCharges > 0)
                {
                    NGUITools.SetActive(this.NukeProgressObject, false);
                }
                else
                {
                    NGUITools.SetActive(this.NukeProgressObject, true);
                    // CeilToInt rounds up, so a ratio of 0.745 gives 74.5 and is shown as 75%.
                    int bombPowerPercent = Mathf.CeilToInt(FApp.Hero.NumberNukeStomps / FApp.Hero.NukeStompTarget * 100f);
                    this.NukeProgressText.text = string.Concat("Bomb Power at ", bombPowerPercent, "%");
                }
            }
        }
        else if (this.Mode == FButtonBar.Modes.Death)
        {
            if (this.PauseTextPanel != null)
            {
                NGUITools.SetActive(this.PauseTextPanel.gameObject, false);
            }
            if (this.DeathText != null)
            {
                this.DeathText.text = "Game Over";
            }
            // Death mode hides the store and play-again buttons, and nothing in TurnOn shows them
            // again for pause mode.
            if (this.StoreButton != null)
            {
                NGUITools.SetActive(this.StoreButton, false);
            }
            if (this.PlayAgainButton != null)
            {
                NGUITools.SetActive(this.PlayAgainButton, false);
            }
            this.SyncDeathStats();
            if (this.ExtraLifeBar != null && this.ExtraLifeBar.Off)
            {
                this.ExtraLifeBar.TurnOn();
            }
            this.mAdTimer = Time.realtimeSinceStartup;
            FApp.SoundManager.PlayMusic("DeathTheme", 1f, 0.25f, false, 1f);
            if (this.NukeProgressObject != null)
            {
                NGUITools.SetActive(this.NukeProgressObject, false);
            }
        }
        this.DisableDebug();
    }

    public override void TurnOnImmediate()
    {
        base.TurnOnImmediate();
        // Skips the animation; in death mode it also hides the pause label and pause button and
        // shows the extra-life bar at once.
        if (this.Mode == FButtonBar.Modes.Death)
        {
            if (this.PauseText != null)
            {
                NGUITools.SetActive(this.PauseText.gameObject, false);
            }
            if (this.PauseButton != null)
            {
                NGUITools.SetActive(this.PauseButton.gameObject, false);
            }
            if (this.ExtraLifeBar != null)
            {
                this.ExtraLifeBar.TurnOnImmediate();
            }
        }
        this.DisableDebug();
    }

    /// <summary>
    /// Ignored while the bar is off. Shows the shared text panel and hides the pause label and
    /// pause button, leaving DeathText as it is.
    /// </summary>
    public void TurnOnDeathText()
    {
        if (base.Off)
        {
            return;
        }
        if (this.PauseTextPanel != null)
        {
            this.PauseTextPanel.TurnOn();
            if (this.PauseText != null)
            {
                NGUITools.SetActive(this.PauseText.gameObject, false);
            }
            if (this.PauseButton != null)
            {
                NGUITools.SetActive(this.PauseButton.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Ignored while the bar is off. Shows the shared text panel with the death label hidden.
    /// </summary>
    public void TurnOnPauseText()
    {
        if (base.Off)
        {
            return;
        }
        if (this.PauseTextPanel != null)
        {
            this.PauseTextPanel.TurnOn();
            if (this.DeathText != null)
            {
                NGUITools.SetActive(this.DeathText.gameObject, false);
            }
        }
    }

    protected void SyncDeathStats()
    {
        // Stats are shown only when these labels and a hero all exist; otherwise the DeathStats
        // group keeps its last state.
        if (this.DeathStats == null || this.DeathStatFloor == null || this.DeathStatCoins == null || this.DeathStatDistance == null || FApp.Hero == null)
        {
            return;
        }
        NGUITools.SetActive(this.DeathStats, true);
        // The hero's fractional floor with two decimals, for example "Flr 3.50".
        this.DeathStatFloor.text = string.Concat("Flr ", string.Format("{0:0.00}", FApp.Hero.GetGranularFloor()));
        int coins = FApp.Hero.Coins;
        // Up to 99999 the full count is shown; above that, integer division gives thousands, so
        // 123456 becomes "123k".
        if (coins <= 99999)
        {
            this.DeathStatCoins.text = coins.ToString();
        }
        else
        {
            this.DeathStatCoins.text = string.Concat((coins / 1000).ToString(), "k");
        }
        // Distance is floored to whole metres, so 41.9 shows as "41 m".
        this.DeathStatDistance.text = string.Concat(Mathf.FloorToInt(FApp.Hero.HorizontalDistanceTravelled).ToString(), " m");
        this.DeathStatTime.text = FApp.World.GetGameTimeString();
    }

    protected void SyncStoreNotif()
    {
        if (this.StoreNotif == null || this.StoreNotifCount == null)
        {
            return;
        }
        // Counts the upgrades the current hero can afford; zero or less hides the badge.
        int numberAffordableUpgrades = FApp.UpgradeManager.GetNumberAffordableUpgrades(FApp.CurrentPlayerData.HeroDefinition.ID);
        if (numberAffordableUpgrades <= 0)
        {
            NGUITools.SetActive(this.StoreNotif, false);
            return;
        }
        NGUITools.SetActive(this.StoreNotif, true);
        // Counts from one to nine are shown as they are, and 12 shows as "9+".
        if (numberAffordableUpgrades <= 9)
        {
            this.StoreNotifCount.text = numberAffordableUpgrades.ToString();
        }
        else
        {
            this.StoreNotifCount.text = "9+";
        }
    }

    public enum Modes
    {
        Pause,
        Death
    }
}

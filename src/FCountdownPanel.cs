/*
 * Drives an overlay that either counts down seconds or waits for a tap before the game screen
 * resumes. TurnOn picks a mode from DefaultMode, and TurnOnCountdown and TurnOnUserInput set
 * mMode, the timers and label visibility. Update then advances whichever mode is active, but only
 * while the game screen is on top. Both modes finish the same way: a complete sound, a SendMessage
 * to Recipient and GameScreen.CountdownComplete. TurnOnBoostButton separately shows which boosts
 * the world has in use.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class FCountdownPanel : FPanel
{
    public enum Modes
    {
        UserInput,
        Countdown,
    }

    public UILabel ActiveBoostText;
    public UILabel CountdownText;
    public UILabel UserInputText;
    public string DefaultUserInputText = "Tap Anywhere to Play";
    public float DefaultCountdownTime = 4.0f;
    /// <summary>
    /// Scales how fast the countdown runs: at 2, a 4 second countdown ends after about 2 real
    /// seconds. The tap lockout is not scaled.
    /// </summary>
    public float CountdownTimeFactor = 1f;
    /// <summary>
    /// Seconds after TurnOnUserInput during which taps and Escape are ignored and the prompt label
    /// stays hidden.
    /// </summary>
    public float DefaultTapLockout = 0.5f;
    public Modes DefaultMode;
    public Modes Mode { get { return mMode; } }
    public GameObject InputButton;

    public string CompleteSoundSet;
    public string CountdownSoundSet;

    public string CountdownFinishText;
    public Vector3 CountdownTextSuperSize;
    public float CountdownTextDamping;

    /// <summary>
    /// Gets RecipientMethod via SendMessage, with this panel's GameObject as argument, when the
    /// countdown ends or a tap is accepted. A missing method is ignored.
    /// </summary>
    public GameObject Recipient;
    public string RecipientMethod;

    public GameObject BoostObject;
    public GameObject ButtonPickBoosts;
    public UISprite IconBoostRetaliate;
    public UISprite IconBoostNuke;
    public UISprite IconBoostStartingCard;
    public UISprite IconBoostStartingCardNotif;
    public Color InactiveIconColor;

    protected Modes mMode;
    protected float mTimer;
    protected Vector3 mTextOriginalScale;
    protected Vector3 mSmoothDampVelocity;
    protected bool mNeedToPlaySound;
    protected float mTapLockoutTimer;

    private void Start()
    {
        if (CountdownText != null)
        {
            // Captures the label's resting scale as the SmoothDamp target. This is whatever scale
            // the label has when Start runs.
            mTextOriginalScale = CountdownText.transform.localScale;
        }

        mNeedToPlaySound = false;
    }

    private void Update()
    {
        // Timers freeze while another screen covers the game screen, so a countdown resumes where
        // it stopped.
        if (FApp.HUD.TopScreen != FApp.HUD.GameScreen)
        {
            // not active.  do not process countdowns or anything else
            return;
        }

        if (Mode == Modes.Countdown)
        {
            // Countdown
            if (mNeedToPlaySound)
            {
                FApp.SoundManager.PlaySoundSet(CountdownSoundSet);
                mNeedToPlaySound = false;
            }

            // The mTimer > 0 guard lets the end-of-countdown block below run on one frame only:
            // the frame where the timer crosses zero.
            if (mTimer > 0)
            {
                int currSec = Mathf.FloorToInt(mTimer);
                float timeDelta = Time.deltaTime * CountdownTimeFactor;
                mTimer -= timeDelta;
                int nextSec = Mathf.FloorToInt(mTimer);
                // Acts only when the whole-second floor changes. With the default 4,
                // TurnOnCountdown shows "4", the first frame drops the timer below 4, so "3"
                // appears with the count sound. Then come "2" and "1", and on reaching 0 the
                // finish text with the complete sound. The last step to -1 changes no text and
                // plays nothing.
                if (currSec != nextSec)
                {
                    // Sync the text value with the current time.
                    SyncCountdownText(nextSec);

                    if (nextSec > 0)
                    {
                        // sound for > 0 handles the event
                        FApp.SoundManager.PlaySoundSet(CountdownSoundSet);
                    }
                    else if (nextSec == 0)
                    {
                        // sound for 0 means countdown is done
                        FApp.SoundManager.PlaySoundSet(CompleteSoundSet);
                    }
                }
                else if (CountdownText != null)
                {
                    // animate text back to normal scale.
                    Vector3 newScale = Vector3.SmoothDamp(CountdownText.transform.localScale, mTextOriginalScale, ref mSmoothDampVelocity, CountdownTextDamping, float.PositiveInfinity, timeDelta);
                    // Easing uses the factor-scaled delta, so the shrink keeps pace with the
                    // countdown speed. It is skipped on frames where a new second began, because
                    // SyncCountdownText has just reset the scale and velocity.
                    CountdownText.transform.localScale = newScale;
                }

                if (mTimer <= 0) // we just turned our countdown off, time to do stuff
                {
                    if (Recipient != null)
                    {
                        Recipient.SendMessage(RecipientMethod, gameObject, SendMessageOptions.DontRequireReceiver);
                    }

                    if (FApp.HUD.GameScreen != null)
                    {
                        // force the client to resume if need be
                        FApp.HUD.GameScreen.CountdownComplete();
                    }
                }
            }
        }
        else if (Mode == Modes.UserInput)
        {
            if (mTapLockoutTimer > 0)
            {
                // The lockout counts down with unscaled Time.deltaTime; once it runs out, the
                // prompt label is shown.
                mTapLockoutTimer -= Time.deltaTime;
                if (mTapLockoutTimer <= 0 && UserInputText != null) // we just turned our countdown off, time to do stuff
                {
                    if (!UserInputText.gameObject.activeSelf)
                    {
                        NGUITools.SetActive(UserInputText.gameObject, true);
                    }
                }
            }
            else
            {
                // Check for Emulated Input
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape counts as a tap only after the lockout and only when no popup is
                    // open.
                    if (!FApp.HUD.PopupsOpen())
                    {
                        // emulate back button press
                        ButtonInput();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Accepts a tap only in UserInput mode after the lockout. It does not change Mode, so each
    /// later accepted tap sends the notifications again until the mode is switched.
    /// </summary>
    public void ButtonInput()
    {
        if (Mode != Modes.UserInput)
        {
            return;
        }

        if (mTapLockoutTimer > 0)
        {
            // waiting for countdown timer to let us finish.
            return;
        }

        FApp.SoundManager.PlaySoundSet(CompleteSoundSet);

        if (Recipient != null)
        {
            Recipient.SendMessage(RecipientMethod, gameObject, SendMessageOptions.DontRequireReceiver);
        }

        if (FApp.HUD.GameScreen != null)
        {
            // force the client to resume if need be
            FApp.HUD.GameScreen.CountdownComplete();
        }
    }

    public void ButtonPickBoost()
    {
        FApp.HUD.GameScreen.TurnOnBoostPanel();
    }

    public void HackUserInputText(string text)
    {
        if (UserInputText != null)
        {
            UserInputText.text = text;
        }
    }

    /// <summary>
    /// Starts the default mode with the default text, lockout and countdown time.
    /// </summary>
    public override void TurnOn()
    {
        switch (DefaultMode)
        {
            case Modes.UserInput:
                TurnOnUserInput();
                break;
            case Modes.Countdown:
                TurnOnCountdown();
                break;
            default:
                break;
        }
    }

    public void TurnOnUserInput(string text = "")
    {
        // A null or empty text means DefaultUserInputText is shown.
        TurnOnUserInput(text, DefaultTapLockout);
    }

    public void TurnOnUserInput(string text, float tapLockout)
    {
        mMode = Modes.UserInput;

        if (UserInputText != null)
        {
            if (string.IsNullOrEmpty(text))
            {
                UserInputText.text = DefaultUserInputText;
            }
            else
            {
                UserInputText.text = text;
            }
        }

        // The prompt text is already set when the panel is turned on.
        base.TurnOn();

        if (CountdownText != null)
        {
            NGUITools.SetActive(CountdownText.gameObject, false);
        }

        if (UserInputText != null)
        {
            // With a lockout below FUtil.Epsilon the prompt shows at once; otherwise Update
            // reveals it when mTapLockoutTimer runs out.
            if (tapLockout < FUtil.Epsilon)
            {
                NGUITools.SetActive(UserInputText.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(UserInputText.gameObject, false);
            }
        }

        if (BoostObject != null)
        {
            NGUITools.SetActive(BoostObject, false);
        }

        if (ActiveBoostText != null)
        {
            NGUITools.SetActive(ActiveBoostText.gameObject, false);
        }

        mTapLockoutTimer = tapLockout;
    }

    public void TurnOnCountdown(float t = -1f)
    {
        mMode = Modes.Countdown;
        // A t of zero or less, including the -1 default, uses DefaultCountdownTime. The label
        // starts at the floor of the time, so t = 2.5 shows "2" at once and "1" after just over
        // half a second.
        if (t > 0f)
        {
            mTimer = t;
        }
        else
        {
            mTimer = DefaultCountdownTime;
        }

        SyncCountdownText(Mathf.FloorToInt(mTimer));

        base.TurnOn();

        if (BoostObject != null)
        {
            NGUITools.SetActive(BoostObject, false);
        }

        if (ActiveBoostText != null)
        {
            NGUITools.SetActive(ActiveBoostText.gameObject, false);
        }

        if (CountdownText != null && !CountdownText.gameObject.activeSelf)
        {
            NGUITools.SetActive(CountdownText.gameObject, true);
        }

        if (UserInputText != null && UserInputText.gameObject.activeSelf)
        {
            NGUITools.SetActive(UserInputText.gameObject, false);
        }
    }

    public void TurnOnBoostButton()
    {
        // The button shows only once the full tutorial is complete and all four icon sprites are
        // assigned. Every icon starts dimmed and turns white for each used boost whose name
        // contains the matching text.
        if (BoostObject != null
            && FApp.CurrentPlayerData.IsFullTutorialComplete()
            && IconBoostRetaliate != null
            && IconBoostNuke != null
            && IconBoostStartingCard != null
            && IconBoostStartingCardNotif != null)
        {
            NGUITools.SetActive(BoostObject, true);

            IconBoostRetaliate.color = InactiveIconColor;
            IconBoostNuke.color = InactiveIconColor;
            IconBoostStartingCard.color = InactiveIconColor;
            IconBoostStartingCardNotif.alpha = 0;

            if (FApp.World.UsedBoosts != null)
            {
                for (int i = 0; i < FApp.World.UsedBoosts.Count; ++i)
                {
                    FBoost boost = FApp.World.UsedBoosts[i].Boost;
                    if (boost != null)
                    {
                        if (boost.Name.Contains("BoostRetaliate"))
                        {
                            IconBoostRetaliate.color = Color.white;
                        }
                        else if (boost.Name.Contains("BoostNuke"))
                        {
                            IconBoostNuke.color = Color.white;
                            // The explanation popup appears once, remembered by the string "true"
                            // under the generic key TeachNuke.
                            bool taughtNuke = FApp.CurrentPlayerData.LoadGenericKey("TeachNuke", "false") == "true";
                            if (!taughtNuke)
                            {
                                FApp.HUD.TurnOnOkPanel("New Feature: Electro Bomb",
                                    "Each time you Stomp an enemy, you add some power to your Electro Bomb.  Once it is fully powered, you can activate the Bomb.  It will\nDESTROY AN ENTIRE SCREEN OF ENEMIES!\n\nTO ACTIVATE: Tap the screen with 2 Fingers\n(at the same time) to drop the, um, Bomb.",
                                    null,
                                    string.Empty);
                                FApp.CurrentPlayerData.SaveGenericKey("TeachNuke", "true");
                            }
                        }
                        else if (boost.Name.Contains("BoostCard"))
                        {
                            IconBoostStartingCard.color = Color.white;

                            // A starting-card boost with an upgrade shows the notification sprite
                            // with the upgrade's icon; without an upgrade it stays at alpha 0.
                            if (FApp.World.UsedBoosts[i].Upgrade != null)
                            {
                                IconBoostStartingCardNotif.alpha = 1;
                                IconBoostStartingCardNotif.spriteName = FApp.World.UsedBoosts[i].Upgrade.Icon;
                            }
                        }
                    }
                }
            }
        }
    }

    protected void SyncCountdownText(int seconds)
    {
        if (CountdownText == null)
        {
            return;
        }

        // Negative seconds leave the text as it is, so the finish text stays up after the timer
        // passes zero.
        if (seconds < 0)
        {
            return;
        }

        if (seconds == 0)
        {
            CountdownText.text = CountdownFinishText;
        }
        else
        {
            CountdownText.text = seconds.ToString();
        }

        // Enlarges the label and clears the SmoothDamp velocity, so easing back to the original
        // scale restarts from rest.
        CountdownText.transform.localScale = CountdownTextSuperSize;
        mSmoothDampVelocity = Vector3.zero;
    }
}

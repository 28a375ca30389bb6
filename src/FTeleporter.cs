/*
 * Moves the hero to TeleportLocation in two stages. TriggerEnter asks the hero to hand over
 * control and waits. HeroControlTaken then parks the hero offscreen, stops the world clock and
 * points the camera at the target. Update polls the camera until it arrives, and TeleportEnd
 * places the hero there and returns control. In PingPong mode the trigger turns the hero around
 * while it is in the room. TurnOff or TurnOffPingPong moves any live state to WaitingToSpawnLoot,
 * and once the hero is in the spawn zone Finish switches the teleporter Off, hides the boss bar
 * and drops loot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves the hero to a target location via a camera fly-over, and handles boss bars, tutorial pauses and loot.
/// </summary>
public class FTeleporter : MonoBehaviour
{
    public Transform TeleportLocation;
    public string TeleportStartFX;
    public string TeleportStartSoundSet;
    public string TeleportEndFX;
    public string TeleportEndSoundSet;
    public Vector3 TeleportFXOffset;
    public bool RestartMovement;
    public string TurnOnSoundSet;
    public string TurnOffSoundSet;
    public string LootTableName;
    public Transform LootTarget;
    public string LootFX;
    /// <summary>
    /// Allowed distance between camera and target before the fly-over counts as arrived; passed to
    /// IsAtDesiredPosition each frame while in WaitingForCamera.
    /// </summary>
    public float CameraTolerance = 0.1f;
    public GameObject Boss;
    public string BossIcon;
    public string BossText;
    public string EnterSoundSet;
    public bool PauseOnEnter;
    public string PauseOnEnterText;
    public string PauseOnEnterSoundSet;
    public bool PauseOnTeleport;
    public string PauseOnTeleportText;
    public FWorldTutorialPanel TutorialPanel;
    public string TeachKey;

    public enum States
    {
        On,
        Off,
        WaitingForHeroControl,
        WaitingForCamera,
        WaitingToSpawnLoot,
    }

    public enum Directions
    {
        Right,
        Left,
    }

    public enum Modes
    {
        Normal,
        PingPong,
    }

    /// <summary>
    /// How far off the screen the player gets teleported during the camera fade jump.
    /// </summary>
    public float OffscreenXPosition = -1000.0f;

    public Modes Mode;
    public Directions FinalDirection;
    /// <summary>
    /// Cap on loot drops across Finish calls, counted by mSpawnLootCounter; with the default of 1
    /// only the first Finish spawns loot.
    /// </summary>
    public int LootSpawnLimit = 1;

    protected States mState;
    protected int mSpawnLootCounter;
    protected List< GameObject > mTempLoot;
    protected FLootTable mLootTable;
    /// <summary>
    /// Keeps RoomEnter from showing the boss bar again; Finish clears it after hiding the bar.
    /// </summary>
    protected bool mShowingBossBar;
    /// <summary>
    /// Set and cleared by SpawnZoneEnter and SpawnZoneExit; Update holds WaitingToSpawnLoot until
    /// it is true, so shutdown and loot wait for the hero to reach the zone.
    /// </summary>
    protected bool mInSpawnZone;
    /// <summary>
    /// True from the hero's first RoomEnter until Finish; TriggerEnterPingPong does nothing while
    /// it is false.
    /// </summary>
    protected bool mInRoom = false;


    public States State
    {
        get { return mState; }
    }


    // Instantaneous Methods
    void Start()
    {
        mState = States.On;
        mSpawnLootCounter = 0;
        mShowingBossBar = false;
        mInRoom = false;
        mLootTable = FApp.LootTableManager.GetLootTable( LootTableName );
        mTempLoot = new List< GameObject >();

        // Normal mode needs a destination, so without one Update is switched off and a fly-over
        // could never complete; PingPong mode never teleports and may leave it empty.
        if ( TeleportLocation == null && Mode == Modes.Normal )
        {
            enabled = false;
        }

        if ( TutorialPanel != null )
        {
            TutorialPanel.InitializePanels();
        }
    }

    //-----------------------------------------------------------------------------
    void Update()
    {
        switch ( mState )
        {
            // Nothing to poll here; the state moves on only when HeroControlTaken runs.
            case States.WaitingForHeroControl:
                break;

            case States.WaitingForCamera:
                // Waits for the camera fly-over started in TeleportStart; State reads On again
                // only after TeleportEnd has placed the hero.
                if ( FApp.Camera.IsAtDesiredPosition( CameraTolerance, false ) )
                {
                    TeleportEnd();
                    mState = States.On;
                }
                break;

            case States.WaitingToSpawnLoot:
                // Finish is held back until the hero is in the spawn zone; if the hero never
                // enters it, the teleporter stays in this state.
                if ( mInSpawnZone )
                {
                    Finish();
                }
                break;
        }
    }


    //-----------------------------------------------------------------------------
    // TriggerVolume Methods
    //-----------------------------------------------------------------------------
    public void TriggerEnter( GameObject other )
    {
        // If the Hero has left the field
        if ( FApp.Hero == null )
        {
            return;
        }

        // If the Entity is not the Hero
        if ( other != FApp.Hero.gameObject )
        {
            return;
        }

        // If the teleporter is off
        if ( mState == States.Off )
        {
            return;
        }

        // Queue machinery to freeze the Hero's actions
        FApp.Hero.QueueExternalControl( gameObject );
        // The teleport itself starts in HeroControlTaken; TeleportEnd later releases the control
        // queued here, passing the same gameObject.
        mState = States.WaitingForHeroControl;
    }

    //-----------------------------------------------------------------------------

    public void TriggerEnterPingPong( GameObject other )
    {
        // If the Hero has left the field
        if ( FApp.Hero == null )
        {
            return;
        }

        // If the Entity is not the Hero
        if ( other != FApp.Hero.gameObject )
        {
            return;
        }

        // If the teleporter is off
        if ( mState == States.Off )
        {
            return;
        }

        // Exit early if not in a pingpong zone or hero is not in the room
        if ( !mInRoom || Mode != Modes.PingPong )
        {
            // PingPong only acts after RoomEnter has marked the hero as inside; each qualifying
            // entry queues one direction change.
            return;
        }
        FApp.Hero.QueueDirectionChange();

        FApp.SoundManager.PlaySoundSetAtPoint( TeleportStartSoundSet, FApp.Hero.transform.position, 1.0f, 1.0f, false, true );
    }

    public virtual void RoomEnter( GameObject other )
    {
        // If the Hero has left the field
        if ( FApp.Hero == null )
        {
            return;
        }

        // If the Entity is not the Hero
        if ( other != FApp.Hero.gameObject )
        {
            return;
        }

        // If the teleporter is off
        if ( mState == States.Off )
        {
            return;
        }

        if ( mInRoom )
        {
            // Bug 2610:  If they're in the room and the room is updated with new edit data, then RoomEnter
            // is called again.
            return;
        }

        // Cleared again only by Finish.
        mInRoom = true;

        FApp.SoundManager.PlaySoundSetAtPoint( EnterSoundSet, FApp.Hero.transform.position, 1.0f, 1.0f, false, true );

        // The bar is shown once per activation because the flag stays set until Finish. With no
        // Boss, an FGameplayEventAggregator on this same object drives the bar instead; with
        // neither, nothing is shown but the flag is still set.
        if ( !mShowingBossBar )
        {
            mShowingBossBar = true;

            if ( Boss != null )
            {
                FApp.HUD.GameScreen.ShowBossBar( Boss, BossIcon, BossText );
            }
            else
            {
                FGameplayEventAggregator eventAgg = GetComponent< FGameplayEventAggregator >();
                if ( eventAgg != null )
                {
                    FApp.HUD.GameScreen.ShowBossBarAgg( eventAgg, BossIcon, BossText );
                }
            }
        }

        // A one-shot pause: PauseOnEnter is cleared below, so later room entries don't pause
        // again. With a tutorial panel, the panel fades in and the countdown is given the panel
        // object and the name "FadeOutPanels".
        if ( PauseOnEnter )
        {
            if ( TutorialPanel != null )
            {
                TutorialPanel.FadeInPanels();
                FApp.HUD.GameScreen.ShowCountdownTap( PauseOnEnterText, TutorialPanel.gameObject, "FadeOutPanels" );
            }
            else
            {
                FApp.HUD.GameScreen.ShowCountdownTap( PauseOnEnterText, null, string.Empty );
            }

            PauseOnEnter = false;

            FApp.SoundManager.PlaySoundSet( PauseOnEnterSoundSet );
        }
    }

    //-----------------------------------------------------------------------------
    // Transition Methods
    //-----------------------------------------------------------------------------
    private void HeroControlTaken()
    {
        // If the Hero has left the field
        if ( FApp.Hero == null )
        {
            return;
        }

        // Take control of the Hero
        TeleportStart();

        // Setup the Camera to fly over to the target
        mState = States.WaitingForCamera;
    }


    //-----------------------------------------------------------------------------
    // Interaction Methods
    //-----------------------------------------------------------------------------
    private void TeleportStart()
    {
        // Captured before the move so the start effect spawns where the hero stood, not offscreen.
        Vector3 heroPos = FApp.Hero.gameObject.transform.position;

        // Parks the hero at OffscreenXPosition (-1000 by default) at the same height, with z
        // forced to 0, while the camera flies; world time stops counting until TeleportEnd.
        FApp.Hero.gameObject.transform.position = new Vector3( OffscreenXPosition, heroPos.y, 0.0f );
        FApp.World.CountingTime = false;

        // Update's WaitingForCamera branch polls until the camera reaches this new focus.
        FApp.Camera.FocusObject = TeleportLocation.gameObject;

        FObjectManager.Spawn( TeleportStartFX, heroPos + TeleportFXOffset,
                              true, TeleportStartSoundSet );
    }

    //-----------------------------------------------------------------------------
    private void TeleportEnd()
    {
        Vector3 pos = TeleportLocation.position;

        // z is forced to 0 as in TeleportStart, whatever the target's z.
        FApp.Hero.gameObject.transform.position = new Vector3( pos.x, pos.y, 0.0f );
        FApp.World.CountingTime = true;

        // Undoes the QueueExternalControl from TriggerEnter; the camera then follows the hero
        // again.
        FApp.Hero.ReleaseExternalControl( gameObject );

        FApp.Camera.FocusObject = FApp.Hero.gameObject;

        FObjectManager.Spawn( TeleportEndFX, TeleportLocation.position + TeleportFXOffset,
                              true, TeleportEndSoundSet );

        // Restart movement (this is a bit hacky for non grid-snapped paths...)
        if ( RestartMovement )
        {
            FApp.Hero.QueueMove();
        }

        // Unlike PauseOnEnter, this flag is never cleared, so every teleport pauses while it is
        // set.
        if ( PauseOnTeleport )
        {
            if ( TutorialPanel != null )
            {
                TutorialPanel.FadeInPanels();
                FApp.HUD.GameScreen.ShowCountdownTap( PauseOnTeleportText, TutorialPanel.gameObject, "FadeOutPanels" );
            }
            else
            {
                FApp.HUD.GameScreen.ShowCountdownTap( PauseOnTeleportText, null, string.Empty );
            }
        }
    }

    //-----------------------------------------------------------------------------
    public void TurnOffAtStart()
    {
        gameObject.StopParticleSystemsAndTrailsRecursive();
        // Deactivates the whole object after stopping its effects; mState is left untouched.
        NGUITools.SetActive( gameObject, false );
    }

    //-----------------------------------------------------------------------------
    public void TurnOff()
    {
        // Mid fly-over: end the teleport first, else nothing would end it
        if ( mState == States.WaitingForCamera )
        {
            TeleportEnd();
        }
        // Any live state, including On and WaitingForHeroControl, goes to WaitingToSpawnLoot; a
        // teleporter already Off is not revived.
        if ( mState != States.Off )
        {
            mState = States.WaitingToSpawnLoot;
        }
    }

    //-----------------------------------------------------------------------------
    public void TurnOffPingPong()
    {
        FApp.Log( "TurnOffPP, state=" + mState, false, false );
        if ( mState != States.Off )
        {
            mState = States.WaitingToSpawnLoot;
        }
        FApp.Log( "  New State=" + mState, false, false );

        if ( FApp.Hero != null )
        {
            // Makes the hero end up facing FinalDirection: with Right and a HorizontalDirection.x
            // of -1 a direction change is queued, while with x of 1 or 0 nothing happens.
            if ( FinalDirection == FTeleporter.Directions.Right )
            {
                if ( FApp.Hero.HorizontalDirection.x < 0 )
                {
                    FApp.Hero.QueueDirectionChange();
                }
            }
            else if ( FinalDirection == FTeleporter.Directions.Left )
            {
                if ( FApp.Hero.HorizontalDirection.x > 0 )
                {
                    FApp.Hero.QueueDirectionChange();
                }
            }
        }
    }

    //-----------------------------------------------------------------------------

    protected void Finish()
    {
        // Stops repeat calls from replaying the sound and loot.
        if ( mState == States.Off )
        {
            return;
        }

        FApp.SoundManager.PlaySoundSetAtPoint( TurnOffSoundSet, transform.position, 1.0f, 1.0f, false, true );
        // Set before the remaining steps so that the trigger methods ignore the hero from here on.
        mState = States.Off;

        gameObject.StopParticleSystemsAndTrailsRecursive();
        FApp.HUD.GameScreen.HideBossBar();
        mShowingBossBar = false;
        mInRoom = false;

        // Spawn a ton of stuff
        if ( mSpawnLootCounter < LootSpawnLimit && mLootTable != null && LootTarget != null && FApp.Hero != null )
        {
            // All four conditions must hold: the count is under the cap, a table was found for
            // LootTableName, LootTarget is set and the hero exists; the hero object is passed
            // along to SpawnAutoMagnetLoot.
            FUtil.SpawnAutoMagnetLoot( LootTarget.position, FApp.Hero.gameObject, mLootTable );
            FObjectManager.Spawn( LootFX, LootTarget.position, true, null );

            ++mSpawnLootCounter;
        }

        // Stores the string "true" under TeachKey in player data once Finish runs; skipped when
        // TeachKey is empty.
        if ( !string.IsNullOrEmpty( TeachKey ) )
        {
            FApp.CurrentPlayerData.SaveGenericKey( TeachKey, "true" );
        }
    }


    //-----------------------------------------------------------------------------

    public void SpawnZoneEnter( GameObject other )
    {
        // Only the hero counts; other objects entering or leaving the zone leave mInSpawnZone
        // unchanged.
        if ( other == null || FApp.Hero == null || other != FApp.Hero.gameObject )
        {
            return;
        }
        mInSpawnZone = true;
    }

    public void SpawnZoneExit( GameObject other )
    {
        if ( other == null || FApp.Hero == null || other != FApp.Hero.gameObject )
        {
            return;
        }
        mInSpawnZone = false;
    }
}

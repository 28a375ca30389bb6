/*
 * Keeps at most one looping sound set playing for a category. Switching to a different set fades
 * out the current one, then fades in the new one or sets its volume directly. A request for the
 * set already playing is ignored.
 */
using UnityEngine;


public class LoopingSoundCategory
{
    public LoopingSoundCategory()
    {
    }

    public void Play( string soundsetName, float volume, float fadeOutTime, float fadeInTime, bool fadeIfNotCrossFading, float fadeInStartDelay )
    {
        if( soundsetName == mCurrentSoundSetName )
        {
            return;
        }

        // A true result means something was playing, so the new sound fades in to cross-fade even
        // when fadeIfNotCrossFading is false.
        bool crossFading = FadeOut( fadeOutTime );

        FSoundSet soundSet = FApp.SoundManager.GetSoundSet( soundsetName );
        mSoundSetVolume = soundSet.PlaybackInfo.MaxVolume;

        mCurrentAudioHelper = FApp.SoundManager.PlaySoundSet( soundsetName, 0.0f, 1.0f, true, false );

        // If playback fails, the name stays null, so a later Play with the same set tries again.
        if( mCurrentAudioHelper == null )
        {
            return;
        }

        if( crossFading || fadeIfNotCrossFading )
        {
            mCurrentAudioHelper.FadeIn( fadeInTime, volume*mSoundSetVolume, fadeInStartDelay );
        }
        else
        {
            mCurrentAudioHelper.SetVolume( volume*mSoundSetVolume );
        }

        mCurrentSoundSetName = soundsetName;
    }

    public bool FadeOut( float fadeOutTime )
    {
        if( mCurrentAudioHelper == null )
        {
            return false;
        }

        mCurrentAudioHelper.FadeOut( fadeOutTime, true );

        mCurrentAudioHelper = null;
        // Clearing the name lets Play restart the same set after it has faded out.
        mCurrentSoundSetName = null;

        return true;
    }

    public bool IsPlaying()
    {
        if ( mCurrentAudioHelper == null )
        {
            return false;
        }

        return mCurrentAudioHelper.GetComponent<AudioSource>().isPlaying;
    }

    public void SetVolume( float volume )
    {
        if( mCurrentAudioHelper != null )
        {
            // Here volume is a multiplier on the set's maximum, matching how Play scales it.
            mCurrentAudioHelper.SetVolume( mSoundSetVolume*volume );
        }
    }

    protected FAudioHelper mCurrentAudioHelper;
    protected string mCurrentSoundSetName;
    protected float mSoundSetVolume = 1.0f;
}

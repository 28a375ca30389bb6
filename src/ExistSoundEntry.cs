/*
 * Reference-counts a single looping sound set so it plays while any holder remains. The first
 * AddRef starts it silent and fades it in, and the last ReleaseRef fades it out and drops the
 * helper. Its volume is the set's maximum scaled by the effect volume.
 */
using UnityEngine;


public class ExistSoundEntry
{
    public ExistSoundEntry( string soundSetName )
    {
        mSoundSetName = soundSetName;

        FSoundSet soundSet = FApp.SoundManager.GetSoundSet( mSoundSetName );
        mVolume = soundSet.PlaybackInfo.MaxVolume;
    }

    public void AddRef()
    {
        if( mCurrentAudioHelper == null )
        {
            // It starts at zero volume and looping, so the quarter-second fade-in below ramps it
            // up to its target level.
            mCurrentAudioHelper = FApp.SoundManager.PlaySoundSet( mSoundSetName, 0.0f, 1.0f, true, false );

            if( mCurrentAudioHelper != null )
            {
                mCurrentAudioHelper.FadeIn( 0.25f, FApp.SoundManager.EffectVolume*mVolume, 0.0f );
            }
        }
        mRefCount++;
    }

    public void ReleaseRef()
    {
        mRefCount--;
        // The sound only stops when the count reaches zero or lower; an over-release logs an error
        // but still stops it.
        if( mRefCount > 0 )
        {
            return;
        }
        if( mRefCount < 0 )
        {
            Debug.LogError( "Exist sound over-released!" );
        }

        if( mCurrentAudioHelper == null )
        {
            return;
        }
        mCurrentAudioHelper.FadeOut( 0.25f, true );
        mCurrentAudioHelper = null;
    }

    public void VolumeChange()
    {
        if( mCurrentAudioHelper != null )
        {
            mCurrentAudioHelper.SetVolume( mVolume*FApp.SoundManager.EffectVolume );
        }
    }

    protected int mRefCount;
    protected string mSoundSetName;
    protected FAudioHelper mCurrentAudioHelper;
    protected float mVolume = 1.0f;
}

/*
 * Plays audio through named sound sets loaded from an XML resource and a fixed pool of pooled
 * audio-helper objects. CreateFromXmlFile reads the text asset and hands the root element to
 * LoadXml. In play mode, LoadXml builds the sets and then fills the free-helper list through
 * ReleaseHelper. A one-shot request runs from PlaySoundSetAtPoint into FSoundSet.PlayAtPoint, then
 * the chosen entry, then PlayClipAtPoint, which pops a helper from that list. Music and the
 * ambient bed are separate looping categories. Exist sounds are reference-counted loops keyed by
 * set name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


public class FSoundManager
{
    /// <summary>
    /// Keyed by each set's Name. LoadXml rejects a second set with the same name.
    /// </summary>
    public Dictionary<string,FSoundSet> SoundSets = new Dictionary<string, FSoundSet>();

    public float MusicVolume
    {
        get { return mMusicVolume; }
        // Pushes the new level straight into the music category so the current track changes at
        // once.
        set
        {
            mMusicVolume = value;
            mMusic.SetVolume( mMusicVolume );
        }
    }

    public float EffectVolume
    {
        get { return mEffectVolume; }
        // Also reaches the ambient bed and every exist-sound entry through VolumeChange. One-shot
        // clips read the value when they start.
        set
        {
            mEffectVolume = value;
            mAmbientBed.SetVolume( mEffectVolume );

            foreach( var entry in mExistSoundEntries )
            {
                entry.Value.VolumeChange();
            }
        }
    }

    public FSoundManager()
    {
    }
    
    /// <summary>
    /// Any exception is logged and the manager is still returned with whatever loaded, possibly
    /// nothing. That covers malformed XML, and also a missing asset, which makes asset.text throw.
    /// </summary>
    public static FSoundManager CreateFromXmlFile( string filename )
    {
        FSoundManager soundManager = new FSoundManager();

        var doc = new XmlDocument();
        try
        {
            TextAsset asset = Resources.Load( filename, typeof(TextAsset) ) as TextAsset;
            doc.LoadXml( asset.text );

            XmlElement root = doc.DocumentElement;
            if( root == null )
            {
                Debug.LogError( "Failed to load/parse sound set file" );
            }
            else
            {
                soundManager.LoadXml( root );
            }
        }
        catch( System.Exception e )
        {
            Debug.LogError( "Failed to load/parse sound set file: " + e );
        }

        return soundManager;
    }

    public bool LoadXml( XmlElement root )
    {
        // Outside play mode nothing is loaded and success is reported, so an editor-time manager
        // has no sets and no helpers.
        if( !Application.isPlaying )
        {
            return true;
        }

        bool success = true;

        // Every element child becomes a sound set, whatever its tag name.
        foreach( XmlNode node in root.ChildNodes )
        {
            if( node.NodeType != XmlNodeType.Element )
            {
                continue;
            }

            FSoundSet soundSet = new FSoundSet();

            if( soundSet.LoadXml( node as XmlElement ) )
            {
                // The first set with a given name wins. Later ones are logged and dropped without
                // turning the result false.
                if( SoundSets.ContainsKey( soundSet.Name ) )
                {
                    Debug.LogError( "Duplicate sound set name: " + soundSet.Name );
                    continue;
                }

                SoundSets.Add( soundSet.Name, soundSet );
            }
            else
            {
                success = false;
            }
        }

        if( Application.isPlaying )
        {
            GameObject helperPrefab = Resources.Load( "Prefabs/Misc/zzzzzzAudioHelper" ) as GameObject;
            if( helperPrefab == null )
            {
                Debug.LogError( "Couldn't find sound helper prefab" );
                return false;
            }

            var audioHelpersObject = new GameObject( "zzzzzzAudioHelpers" );
            // The container and each helper survive scene loads, so the pool persists across
            // levels.
            GameObject.DontDestroyOnLoad( audioHelpersObject );

            // The pool is fixed at 64. Once every helper is checked out, GetAudioHelper returns
            // null and the sound is skipped.
            for( int i = 0; i < 64; ++i )
            {
                GameObject helperObject = GameObject.Instantiate( helperPrefab ) as GameObject;
                helperObject.transform.parent = audioHelpersObject.transform;
                GameObject.DontDestroyOnLoad( helperObject );

                FAudioHelper helper = helperObject.GetComponent<FAudioHelper>();
                if( helper == null )
                {
                    Debug.LogError( "Sound helper missing FAudioHelper" );
                    // Returning here leaves the helpers made so far in the pool and the remaining
                    // ones uncreated.
                    return false;
                }

                ReleaseHelper( helper );
            }
        }

        return success;
    }

    public FSoundSet GetSoundSet( string name )
    {
        FSoundSet soundSet = null;

        // Dictionary lookup throws on a null key, which is why PlaySoundSetAtPoint checks for null
        // first.
        if( SoundSets.TryGetValue( name, out soundSet ) )
        {
            return soundSet;
        }

        return null;
    }

    public FAudioHelper PlaySoundSet( string soundSetName )
    {
        // Plays at the world origin with volume and pitch 1, not looping, self-destructing.
        return PlaySoundSetAtPoint( soundSetName, Vector3.zero );
    }
    public FAudioHelper PlaySoundSet( string soundSetName, float volume, float pitch, bool looping = false, bool selfDestruct = true )
    {
        return PlaySoundSetAtPoint( soundSetName, Vector3.zero, volume, pitch, looping, selfDestruct );
    }

    public FAudioHelper PlaySoundSetAtPoint( string soundSetName, Vector3 position, float volume = 1.0f, float pitch = 1.0f, bool looping = false, bool selfDestruct = true )
    {
        if( soundSetName == null )
        {
            return null;
        }

        FSoundSet soundSet = GetSoundSet( soundSetName );
        if( soundSet == null )
        {
            return null;
        }

        // The effect volume is folded in before the set and its entry apply their own random
        // ranges.
        return soundSet.PlayAtPoint( position, volume*EffectVolume, pitch, looping, selfDestruct  );
    }

    public FAudioHelper GetAudioHelper()
    {
        // The free list works as a stack: the most recently released helper is handed out first,
        // and removing from the end avoids shifting the list.
        int helperIndex = mFreeHelpers.Count - 1;
        if( helperIndex < 0 )
        {
            return null;
        }

        FAudioHelper helper = mFreeHelpers[helperIndex];
        mFreeHelpers.RemoveAt( helperIndex );

        return helper;
    }

    public FAudioHelper PlayClipAtPoint( AudioClip clip, Vector3 position, float volume, float pitch, bool looping, bool selfDestruct )
    {
        FAudioHelper helper = GetAudioHelper();
        if( helper == null )
        {
            return null;
        }

        helper.PlayAtPoint( clip, position, volume*EffectVolume, pitch, looping, selfDestruct );

        return helper;
    }

    public void ReleaseHelper( FAudioHelper helper )
    {
        // The helper is reset through OnReleaseObject before GetAudioHelper can hand it out again.
        helper.OnReleaseObject();

        mFreeHelpers.Add( helper );
    }

    public void PlayMusic( string soundsetName, float fadeOutTime = 1.0f, float fadeInTime = 0.25f, bool fadeIfNotCrossFading = false, float fadeInStartDelay = 1.0f )
    {
        // With music switched off in config the request is dropped, and the music category is not
        // touched.
        if( !FConfig.Music )
        {
            return;
        }

        mMusic.Play( soundsetName, MusicVolume, fadeOutTime, fadeInTime, fadeIfNotCrossFading, fadeInStartDelay );
    }

    public bool FadeOutMusic( float fadeTime )
    {
        return mMusic.FadeOut( fadeTime );
    }

    public bool IsMusicPlaying()
    {
        return mMusic.IsPlaying();
    }

    public void PlayAmbientBed( string soundsetName, float fadeOutTime = 0.25f, float fadeInTime = 0.25f, bool fadeIfNotCrossFading = false, float fadeInStartDelay = 0.0f )
    {
        // The ambient bed follows the effect volume and is not gated by FConfig.Music.
        mAmbientBed.Play( soundsetName, EffectVolume, fadeOutTime, fadeInTime, fadeIfNotCrossFading, fadeInStartDelay );
    }

    public bool FadeOutAmbientBed( float fadeTime = 0.25f )
    {
        return mAmbientBed.FadeOut( fadeTime );
    }

    /// <summary>
    /// The first request for a name creates its entry, and each call adds one reference.
    /// StopExistSound releases one. Entries are never removed from the dictionary, so they keep
    /// receiving VolumeChange.
    /// </summary>
    public void PlayExistSound( string soundSetName )
    {
        ExistSoundEntry entry;

        if( !mExistSoundEntries.TryGetValue( soundSetName, out entry ) )
        {
            entry = new ExistSoundEntry( soundSetName );
            mExistSoundEntries.Add( soundSetName, entry );
        }

        entry.AddRef();
    }

    public void StopExistSound( string soundSetName )
    {
        ExistSoundEntry entry;
        // TryGetValue leaves entry null when the name is unknown.
        mExistSoundEntries.TryGetValue( soundSetName, out entry );

        if( entry == null )
        {
            Debug.LogError( "Tried to remove ref on sound set that had none: " + soundSetName );
            return;
        }

        entry.ReleaseRef();
    }

    protected float mMusicVolume = 0.5f;
    protected float mEffectVolume = 1.0f;
    protected List<FAudioHelper> mFreeHelpers = new List<FAudioHelper>();

    /// <summary>
    /// Each category plays and fades on its own, so music and ambient bed can crossfade
    /// independently.
    /// </summary>
    protected LoopingSoundCategory mMusic = new LoopingSoundCategory();
    protected LoopingSoundCategory mAmbientBed = new LoopingSoundCategory();
    protected Dictionary<string,ExistSoundEntry> mExistSoundEntries = new Dictionary<string, ExistSoundEntry>();
}

/*
 * FSoundPlaybackInfo keeps min/max volume and pitch ranges read from XML attributes. Each play
 * draws a value from those ranges and multiplies it into the caller's value. FSoundSetEntry is one
 * clip loaded from Resources under "Sounds/" with its own ranges and selection weight. It plays
 * through the global sound manager's helper pool.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;


public class FSoundPlaybackInfo
{
    public float MinVolume = 1.0f;
    public float MaxVolume = 1.0f;
    public float MinPitch = 1.0f;
    public float MaxPitch = 1.0f;

    public FSoundPlaybackInfo()
    {
    }

    public void LoadXml( XmlElement xmlRoot )
    {
        float temp;

        // Volume sets both bounds, and MinVolume or MaxVolume then override one side. Volume="0.5"
        // with MaxVolume="0.8" gives 0.5 to 0.8.
        if( float.TryParse( xmlRoot.GetAttribute( "Volume" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MinVolume = temp;
            MaxVolume = temp;
        }
        if( float.TryParse( xmlRoot.GetAttribute( "MinVolume" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MinVolume = temp;
        }
        if( float.TryParse( xmlRoot.GetAttribute( "MaxVolume" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MaxVolume = temp;
        }
        // The bounds are swapped if reversed, so MinVolume 0.9 with MaxVolume 0.6 becomes 0.6 to
        // 0.9.
        if( MinVolume > MaxVolume )
        {
            FUtil.Swap( ref MinVolume, ref MaxVolume );
        }

        if( float.TryParse( xmlRoot.GetAttribute( "Pitch" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MinPitch = temp;
            MaxPitch = temp;
        }
        if( float.TryParse( xmlRoot.GetAttribute( "MinPitch" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MinPitch = temp;
        }
        if( float.TryParse( xmlRoot.GetAttribute( "MaxPitch" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MaxPitch = temp;
        }
        if( MinPitch > MaxPitch )
        {
            FUtil.Swap( ref MinPitch, ref MaxPitch );
        }
    }

    public float GetVolume( float parentVolume )
    {
        // Equal bounds, such as the default 1 and 1, give a fixed value. A 0.5 to 0.8 range under
        // a parent of 0.5 yields 0.25 to 0.4.
        float volume = FApp.Random.RangeFloat( MinVolume, MaxVolume );

        volume *= parentVolume;

        return volume;
    }

    public float GetPitch( float parentPitch )
    {
        float pitch = FApp.Random.RangeFloat( MinPitch, MaxPitch );

        pitch *= parentPitch;

        return pitch;
    }
}

public class FSoundSetEntry
{
    public AudioClip Clip;
    public FSoundPlaybackInfo PlaybackInfo = new FSoundPlaybackInfo();
    /// <summary>
    /// Relative chance under Random selection. A set's total weight is the sum of its entries'
    /// weights.
    /// </summary>
    public int Weight = 1;

    public FSoundSetEntry()
    {
    }

    public bool LoadXml( XmlElement xmlRoot )
    {
        string name = xmlRoot.GetAttribute( "Name" );
        // An entry with no Name is rejected without a log, unlike a clip that fails to load.
        if( string.IsNullOrEmpty( name ) )
        {
            return false;
        }

        Clip = Resources.Load( "Sounds/" + name ) as AudioClip;
        if( Clip == null )
        {
            Debug.LogError( "failed to load sound: " + name );
            return false;
        }

        PlaybackInfo.LoadXml( xmlRoot );

        int tempWeight;
        // Parsed with the current culture. A missing or unparsable value keeps the default of 1.
        if( int.TryParse( xmlRoot.GetAttribute( "Weight" ), out tempWeight ) )
        {
            Weight = tempWeight;
        }

        return true;
    }

    public FAudioHelper PlayAtPoint( Vector3 position, float parentVolume, float parentPitch, bool looping, bool selfDestruct )
    {
        return FApp.SoundManager.PlayClipAtPoint( Clip, position, PlaybackInfo.GetVolume( parentVolume ), PlaybackInfo.GetPitch( parentPitch ), looping, selfDestruct );
    }
}

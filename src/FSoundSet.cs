/*
 * Holds a named group of clip entries read from one XML element and picks one per play. The pick
 * is weighted random, in order, or in order with a reshuffle at each wrap. PlayAtPoint enforces a
 * minimum gap between successful plays. It draws the set's random volume and pitch scaled by the
 * caller's values, and the chosen entry then applies its own ranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class FSoundSet
{
    public enum SelectType
    {
        Random = 0,
        Cycle = 1,
        ShuffledCycle = 2,
    }

    public string Name;
    public List<FSoundSetEntry> Entries = new List<FSoundSetEntry>();
    public FSoundPlaybackInfo PlaybackInfo = new FSoundPlaybackInfo();
    /// <summary>
    /// Seconds. A play requested sooner than this after the last successful one returns null.
    /// </summary>
    public float MinTimeBetweenPlays = 0.01f;

    public FSoundSet()
    {
    }

    public bool LoadXml( XmlElement xmlRoot )
    {
        Name = xmlRoot.GetAttribute( "Name" );
        // mSelectType starts as Random, the enum's zero value.
        FUtil.EnumTryParse<SelectType>( xmlRoot.GetAttribute( "SelectType" ), ref mSelectType );

        float temp;
        if( float.TryParse( xmlRoot.GetAttribute( "MinTimeBetweenPlays" ), NumberStyles.Float, CultureInfo.InvariantCulture, out temp ) )
        {
            MinTimeBetweenPlays = temp;
        }

        // Volume and pitch attributes on the set element itself give the set-level ranges.
        PlaybackInfo.LoadXml( xmlRoot );

        foreach( XmlNode node in xmlRoot.ChildNodes )
        {
            if( node.NodeType != XmlNodeType.Element )
            {
                continue;
            }

            // Only Sound children count. An entry that fails to load is skipped and adds no
            // weight.
            if( node.Name == "Sound" )
            {
                FSoundSetEntry entry = new FSoundSetEntry();
                if( entry.LoadXml( node as XmlElement ) )
                {
                    Entries.Add( entry );
                    mTotalWeight += entry.Weight;
                }
            }
        }

        // Starting at the count makes the first SelectCycle wrap to index 0, shuffling first for
        // ShuffledCycle.
        mCurrentIndex = Entries.Count;

        return true;
    }

    protected FSoundSetEntry SelectRandom()
    {
        // With weights 1 and 3, a roll of 0 returns the first entry and rolls 1 to 3 return the
        // second.
        int roll = FApp.Random.RangeInt( 0, mTotalWeight - 1 );
        int weightSum = 0;

        foreach( FSoundSetEntry entry in Entries )
        {
            weightSum += entry.Weight;
            if( roll < weightSum )
            {
                return entry;
            }
        }

        return null;
    }

    protected FSoundSetEntry SelectCycle( bool shuffleOnRollover )
    {
        mCurrentIndex++;
        if( mCurrentIndex >= Entries.Count )
        {
            // The entry just played sits at the last index, and firstIndex never reaches it, so
            // the new first pick differs from the last one. Sets of two or fewer just cycle in
            // order.
            if( shuffleOnRollover && Entries.Count > 2 )
            {
                int firstIndex = (int)FApp.Random.RangeUInt( 0u, (uint)(Entries.Count - 2) );
                FSoundSetEntry first = Entries[firstIndex];
                Entries[firstIndex] = Entries[0];
                Entries[0] = first;

                // The remaining entries are shuffled from index 1 on, leaving the chosen first
                // entry in place.
                FUtil.Shuffle( Entries, 1, -1 );
            }
            mCurrentIndex = 0;
        }

        return Entries[mCurrentIndex];
    }

    protected FSoundSetEntry Select()
    {
        switch( mSelectType )
        {
            case SelectType.Random:
                return SelectRandom();
            case SelectType.Cycle:
                return SelectCycle( false );
            case SelectType.ShuffledCycle:
                return SelectCycle( true );
        }

        return null;
    }

    public FAudioHelper PlayAtPoint( Vector3 position, float parentVolume = 1.0f, float parentPitch = 1.0f, bool looping = false, bool selfDestruct = true )
    {
        if( Entries.Count <= 0 )
        {
            return null;
        }

        // mLastTimePlayed starts at negative infinity, so the first play always passes.
        float timeSinceLastPlay = Time.time - mLastTimePlayed;
        if( timeSinceLastPlay < MinTimeBetweenPlays )
        {
            return null;
        }

        FSoundSetEntry entry = Select();
        if( entry == null )
        {
            return null;
        }

        FAudioHelper audioHelper = entry.PlayAtPoint( position, PlaybackInfo.GetVolume( parentVolume ), PlaybackInfo.GetPitch( parentPitch ), looping, selfDestruct );
        if( audioHelper == null )
        {
            return null;
        }

        // The timestamp moves only when a helper was obtained, so a dropped play does not start
        // the gap.
        mLastTimePlayed = Time.time;

        return audioHelper;
    }

    protected SelectType mSelectType;
    protected int mCurrentIndex;
    protected int mTotalWeight;
    protected float mLastTimePlayed = float.NegativeInfinity;
}

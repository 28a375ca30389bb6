/*
 * Holds tips in static state. Init reads the "Tips" text resource and adds one FTip per child
 * element. GetNextTip hands the tips out round-robin, and SaveToPrefs and LoadFromPrefs persist
 * the rotation index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A crudely updated clone of the FTextNuggetManager. Later on, perhaps we should move some logic to a parent
/// class.
/// </summary>
public class FTipManager
{
    protected static List< FTip > mTips = new List< FTip >();
    protected static int mCurrentIndex = 0;

    //-----------------------------------------------------------------------------
    /// <returns>False upon error.</returns>
    public static bool Init()
    {
        XmlDocument doc = new XmlDocument();
        bool result = false;

        try
        {
            TextAsset textAsset = (TextAsset)Resources.Load( "Tips", typeof( TextAsset ) );
            doc.LoadXml( textAsset.text );

            XmlElement root = doc.DocumentElement;
            if ( root == null )
            {
                Debug.LogError( "Failed to tips file" );
            }
            else
            {
                // LoadXml appends to the static list, so calling Init twice duplicates every tip.
                result = LoadXml( root );
            }
        }
        catch ( System.Exception e )
        {
            Debug.LogError( "Failed to load/parse floor tips file: " + e );
        }

        return result;
    }

    //-----------------------------------------------------------------------------

    public static bool LoadXml( XmlElement root )
    {
        bool result = true;

        foreach ( XmlNode child in root.ChildNodes )
        {
            if ( child.NodeType != XmlNodeType.Element )
            {
                continue;
            }

            FTip tip = new FTip();

            if ( tip.LoadXml( child as XmlElement ) )
            {
                mTips.Add( tip );
            }
            else
            {
                result = false;
            }
        }

        // False if any element had empty text, even though the non-empty ones were still added.
        return result;
        
    }

    //-----------------------------------------------------------------------------

    public static string GetNextTip()
    {
        if ( mTips.Count == 0 )
        {
            return null;
        }

        // Pulls an index restored by LoadFromPrefs back into range; for example, 7 with 5 tips
        // becomes 2.
        mCurrentIndex %= mTips.Count;
        string output = mTips[ mCurrentIndex ].Text;
        ++mCurrentIndex;
        // Wraps after the last tip, so with 3 tips successive calls read indices 0, 1, 2, 0.
        if ( mCurrentIndex >= mTips.Count )
        {
            mCurrentIndex = 0;
        }

        FApp.CurrentPlayerData.Save();

        return output;
    }

    public static void SaveToPrefs()
    {
        PreviewLabs.PlayerPrefs.SetInt( "TipManagerCurrentIndex", mCurrentIndex );
    }

    public static void LoadFromPrefs()
    {
        mCurrentIndex = PreviewLabs.PlayerPrefs.GetInt( "TipManagerCurrentIndex", 0 );
    }
}

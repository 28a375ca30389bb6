/*
 * Loads text entries from an XML resource. The manager reads a TextAsset through Resources, walks
 * the root's child elements and turns each into an FTextNugget. Callers then pull the entries of
 * one category with GetNuggets. Each load replaces the previous list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A crudely updated clone of the FTipManager (which doesn't use list of classes). May eventually split the
/// base work out into FPlayerDataManager or similar.
/// </summary>
[System.Serializable]
public class FTextNugget
{
    public enum Categories
    {
        None,
        Credit,
        About,
    }

    public string Title;
    public Color TitleColor;
    public string Text;
    public Color TextColor;
    public Categories Category;
    public bool AddVersion;

    //-----------------------------------------------------------------------------

    public bool LoadXml( XmlElement root )
    {
        Title = root.GetAttribute( "Title" );
        // Colors are fixed here and not read from the XML.
        TitleColor = Color.green;

        Text = root.GetAttribute( "Text" );
        TextColor = Color.white;

        string catString = root.GetAttribute( "Category" );
        if ( !string.IsNullOrEmpty( catString ) )
        {
            // IsDefined with a string matches exact enum names only, so "Credit" parses, while
            // "credit" or "1" logs an error and falls back to None.
            if ( ( System.Enum.IsDefined( typeof( Categories ), catString ) ) )
            {
                Category = (Categories)( System.Enum.Parse( typeof( Categories ), catString ) );
            }
            else
            {
                Debug.LogError( "Invalid category specified for TextNugget '" + Title + "'." );
                Category = Categories.None;
            }
        }
        else
        {
            Category = Categories.None;
        }

        // The attribute's presence alone sets the flag, so AddVersion="false" still yields true.
        AddVersion = root.HasAttribute( "AddVersion" );

        // Never returns false, so the manager's per-child result is always true.
        return true;
    }
}


//-----------------------------------------------------------------------------

public class FTextNuggetManager
{
    protected List< FTextNugget > mNuggets  = null;
    protected string mFilename = null;

    //-----------------------------------------------------------------------------
    /// <returns>The manager, even if loading failed.</returns>
    public static FTextNuggetManager CreateFromXmlFile( string filename )
    {
        FTextNuggetManager manager = new FTextNuggetManager();

        // The result is ignored; on failure the manager still holds an empty list, so GetNuggets
        // finds nothing rather than throwing.
        manager.LoadXml( filename );

        return manager;
    }


    //-----------------------------------------------------------------------------

    public bool LoadXml( string filename )
    {
        mFilename = filename;
        // Reset before loading so a reload replaces rather than appends, and so a failed load
        // leaves an empty list.
        mNuggets = new List< FTextNugget >();

        // Load from file.
        XmlDocument doc = new XmlDocument();

        try
        {
            // A missing resource makes Resources.Load return null, and the .text access that
            // follows throws into the catch below.
            TextAsset textAsset = (TextAsset)Resources.Load( filename, typeof( TextAsset ) );
            doc.LoadXml( textAsset.text );

            XmlElement root = doc.DocumentElement;
            if ( root == null )
            {
                Debug.LogError( "Failed to load/parse TextNuggets file A." );
            }
            else
            {
                return LoadXml( root );
            }
        }
        catch
        {
            Debug.LogError( "Failed to load/parse TextNuggets file B." );
        }

        return false;
    }

    //-----------------------------------------------------------------------------

    public bool LoadXml( XmlElement root )
    {
        bool result = true;

        // Relies on mNuggets having been created by LoadXml(string); text and comment nodes are
        // skipped.
        foreach ( XmlNode child in root.ChildNodes )
        {
            if ( child.NodeType != XmlNodeType.Element )
            {
                continue;
            }

            FTextNugget nugget = new FTextNugget();

            if ( nugget.LoadXml( child as XmlElement ) )
            {
                mNuggets.Add( nugget );
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    //-----------------------------------------------------------------------------

    public void GetNuggets( FTextNugget.Categories category, List< FTextNugget > list )
    {
        // Appends matches in file order to the caller's list without clearing it first.
        for ( int i = 0; i < mNuggets.Count; ++i )
        {
            if ( mNuggets[ i ].Category == category )
            {
                list.Add( mNuggets[ i ] );
            }
        }
    }

}

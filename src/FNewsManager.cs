/*
 * Keeps a static list of news items and a bounded, persisted history of viewed item IDs. Init
 * loads the history from player prefs and then asks the plugin relay for news. RequestNewsUpdate
 * throttles those requests. Replies arrive through NewsUpdated, NewsUpdatedInt or NewsUpdatedJSON.
 * Each reply rebuilds the item list, recounts unviewed items and pending popups, and hands config
 * and ad-placement entries to other managers. Marking items as viewed adds their IDs to the
 * history and saves player data. Nothing is requested until Init has run.
 */
using System.Collections.Generic;
using System;
using fastJSON;

public class FNewsItem
{
    public string ID;
	public string Title;
	public string Text;
	public string Link;
	public bool Popup;
    public bool Viewed;

    public bool HasMoreInfo {
        get { return Link != null && Link.Length > 0; }
    }
}

public class FNewsManager 
{
    /// <summary>
    /// Once the history grows past 30 IDs, the oldest one is evicted.
    /// </summary>
    const int cTrackOldIDCount = 30;

	/// <summary>
	/// Every request needs 60 seconds since the previous one, even when forced. An unforced request
	/// also needs 30 minutes since the last accepted update.
	/// </summary>
	const int cSecondsBetweenRequests = 60;
	const int cMinutesBetweenUpdates = 30;

    /// <summary>
    /// Starting at MinValue lets the first request pass both throttle checks.
    /// </summary>
    protected static DateTime mNewsUpdatedTime = DateTime.MinValue;
	protected static DateTime mNewsRequestedTime = DateTime.MinValue;

    protected static List<FNewsItem> mNewsItems = new List<FNewsItem>(); 
    public static List<FNewsItem> NewsItems { get { return mNewsItems; } }

    /// <summary>
    /// The set gives fast duplicate checks, and the linked list keeps insertion order for eviction
    /// and saving. TrackViewed, LoadFromPrefs and ClearViewedItems change both together so they
    /// stay in step.
    /// </summary>
    protected static HashSet<string> mViewedIDSet = new HashSet<string>();
    protected static LinkedList<string> mViewedIDs = new LinkedList<string>();

    protected static int mNewCount = 0;
    public static int NewCount { get { return mNewCount; } }

    protected static bool mNewPopup = false;
    public static bool NewPopup { get { return mNewPopup; } }

    protected static bool mIsInitialized = false;
    public static void Init() 
    {
        mIsInitialized = true;
        LoadFromPrefs();
        RequestNewsUpdate();
    }

	public static void RequestNewsUpdate( bool force = false )
	{
		if ( !mIsInitialized )
            return;

		// For example, a request 45 seconds after the last one returns here even with force set.
		TimeSpan sinceLastRequest = DateTime.Now.Subtract( mNewsRequestedTime );
		if ( sinceLastRequest.TotalSeconds < cSecondsBetweenRequests )
            return;

		if ( !force ) {
			TimeSpan sinceLastUpdate = DateTime.Now.Subtract( mNewsUpdatedTime );
			if ( sinceLastUpdate.TotalMinutes < cMinutesBetweenUpdates )
                return;
		}
		// The request time is stamped before sending, so a request that never gets a reply still
		// blocks retries for 60 seconds.
		mNewsRequestedTime = DateTime.Now;
		FPluginRelay.Instance.RequestNews();
	}

    /// <summary>
    /// Converts the plugin's integer popup flags, where any nonzero value means true, and forwards
    /// them to NewsUpdated.
    /// </summary>
    public static void NewsUpdatedInt( String[] idList, String[] titleList, String[] textList, int[] popupList,
                                       String[] linkList, String[] usageList ) {
        bool[] bPopupList = new bool[popupList.Length];
        for ( int x = 0; x < popupList.Length; x++ ) {
            bPopupList[x] = ( popupList[x] == 0 ? false : true );
        }
        NewsUpdated( idList, titleList, textList, bPopupList, linkList, usageList );
    }

    public static void NewsUpdated( String[] idList, String[] titleList, String[] textList, bool[] popupList, 
									String[] linkList, String[] usageList        ) {
        // idList sets the expected length. Any mismatch rejects the whole batch before any state
        // changes, so the previous items and counts stay as they were.
        int itemCount = idList.Length;

        if ( titleList.Length != itemCount ||
			 textList.Length  != itemCount ||
			 popupList.Length != itemCount ||
			 linkList.Length  != itemCount ||
			 usageList.Length != itemCount ) {
			UnityEngine.Debug.LogError( "invalid news data" );
            return;
        }

		mNewsUpdatedTime = DateTime.Now;

        mNewCount = 0;
        mNewPopup = false;

		mNewsItems.Clear();
		for ( int x = 0; x < itemCount; x++ ) {
            // Only "news" and "news2" rows become items. An item whose ID is not in the viewed
            // history adds to NewCount, and if it is a popup it sets NewPopup. Rows with any other
            // usage string are ignored.
            if ( usageList[x] == "news" || usageList[x] == "news2" ) {
                FNewsItem item = new FNewsItem();
                item.ID = idList[x];
                item.Title = titleList[x];
                item.Text = textList[x];
                item.Link = linkList[x];
                item.Popup = popupList[x];
                item.Viewed = mViewedIDs.Contains(item.ID);
                if ( !item.Viewed ) {
                    mNewCount++;
                    if ( item.Popup ) mNewPopup = true;
                }
                mNewsItems.Add( item );
            } else if ( usageList[x] == "config" || usageList[x] == "config2" ) {
                FConfig.ProcessString( textList[x] );
            } else if ( usageList[x] == "adplacement" ) {
                FAdManager.LoadXmlStringPlacements( textList[x] );
            }
        }
    }

    /// <summary>
    /// Unlike the array path, this clears the list and stamps the update time before parsing.
    /// Unparsable JSON or a missing "News" key therefore leaves an empty list with zero counts and
    /// still restarts the 30-minute wait.
    /// </summary>
    public static void NewsUpdatedJSON( String newsJSON ) 
    {
        mNewsUpdatedTime = DateTime.Now;

        mNewCount = 0;
        mNewPopup = false;

        mNewsItems.Clear();

        var result = JSON.Instance.Parse( newsJSON ) as Dictionary<string, object>;
        if ( result == null ) return;

        object news;
        result.TryGetValue( "News", out news );
        var newsList = news as List<object>;
        if ( newsList == null ) return;

        foreach ( Dictionary<string, object> dict in newsList ) {
            string usage = dict.GetStringValue( "Usage" );
UnityEngine.Debug.Log( "news item usage: " + usage );
            if ( usage == "news" || usage == "news2" ) {
                FNewsItem item = new FNewsItem();
                item.ID = dict.GetStringValue( "id" );
                item.Title = dict.GetStringValue( "Title" );
                item.Text = dict.GetStringValue( "Text" );
                item.Link = dict.GetStringValue( "Link" );
                // The popup flag is true only for "1" or "true", trimmed and compared in lower
                // case. Anything else, or a missing value, gives false.
                string popupString = dict.GetStringValue( "Popup" );
                item.Popup = false;
                if ( popupString != null ) {
                    popupString = popupString.Trim();
                    popupString = popupString.ToLower();
                    if ( popupString == "1" || popupString == "true" ) {
                        item.Popup = true;
                    }
                }
                item.Viewed = mViewedIDs.Contains( item.ID );
                if ( !item.Viewed ) {
                    mNewCount++;
                    if ( item.Popup ) mNewPopup = true;
                }
                mNewsItems.Add( item );
            } else if ( usage == "config" || usage == "config2" ) {
                FConfig.ProcessString( dict.GetStringValue( "Text" ) );
            } else if ( usage == "adplacement" ) {
                FAdManager.LoadXmlStringPlacements( dict.GetStringValue( "Text" ) );
            }
        }
    }

    /// <summary>
    /// Ignores IDs already tracked. When the 31st distinct ID is added, the oldest is removed from
    /// both collections.
    /// </summary>
    protected static void TrackViewed( string itemID ) 
    {
        if ( mViewedIDSet.Contains( itemID ) ) {
            return;
        }
        mViewedIDSet.Add( itemID );
        mViewedIDs.AddLast( itemID );
        if ( mViewedIDs.Count > cTrackOldIDCount ) {
            string removeMe = mViewedIDs.First.Value;
            mViewedIDs.RemoveFirst();
            mViewedIDSet.Remove( removeMe );
        }
    }

    /// <summary>
    /// Marks every current item as viewed, records each ID, zeroes both counters and then saves
    /// player data.
    /// </summary>
    public static void SetCurrentItemsAsViewed() 
    {
        for ( int x = mNewsItems.Count-1 ; x >= 0; x-- ) {
            mNewsItems[x].Viewed = true;
            TrackViewed( mNewsItems[x].ID );
        }
        mNewPopup = false;
        mNewCount = 0;

        FApp.CurrentPlayerData.Save();
    }

    /// <summary>
    /// Makes every current item unread again: NewCount becomes the item count and NewPopup is true
    /// if any item is a popup. It also wipes the history but does not save.
    /// </summary>
    public static void ClearViewedItems()
    { 
        mNewPopup = false;
        for ( int x = mNewsItems.Count-1 ; x >= 0; x-- ) {
            mNewsItems[x].Viewed = false;
            if ( mNewsItems[x].Popup ) mNewPopup = true;
        }        
        mNewCount = mNewsItems.Count;

        mViewedIDSet.Clear();
        mViewedIDs.Clear();        
    }

    /// <summary>
    /// Linear search with an ordinal comparison that returns the first item whose ID matches, or
    /// null.
    /// </summary>
    public static FNewsItem GetItem( string itemID ) 
    {
        for ( int x = 0; x < mNewsItems.Count; x++ ) {
            if (  string.Compare( mNewsItems[x].ID, itemID ) == 0 ) {
                return mNewsItems[x];
            }
        }
        return null;
    }

    /// <summary>
    /// The ID is recorded even when no current item has it.
    /// </summary>
    public static void SetItemAsViewed( string itemID ) 
    {
        var item = GetItem( itemID );
        if ( item != null ) item.Viewed = true;
        TrackViewed( itemID );
        FApp.CurrentPlayerData.Save();
    }

    /// <summary>
    /// Reads the slash-separated history. RemoveEmptyEntries drops the empty piece after the
    /// trailing separator. Replaying through TrackViewed skips duplicates and keeps only the last
    /// 30 IDs.
    /// </summary>
    public static void LoadFromPrefs()
    {
        mViewedIDs.Clear();
        mViewedIDSet.Clear();
        string idString = PreviewLabs.PlayerPrefs.GetString( "NewsManagerViewedIDs", string.Empty );
        string[] idStrings = idString.Split( new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );
        foreach ( string theID in idStrings ) {
            TrackViewed( theID );
        }
    }

    public static void SaveToPrefs()
    {
        // Writes each ID followed by '/', so IDs "a" and "b" are stored as "a/b/". The capacity
        // reserves 11 characters per ID.
        System.Text.StringBuilder sb = new System.Text.StringBuilder( string.Empty, 11 * mViewedIDs.Count );
        foreach ( string id in mViewedIDs ) {
            sb.Append( id );
            sb.Append( "/" );
        }
        PreviewLabs.PlayerPrefs.SetString( "NewsManagerViewedIDs", sb.ToString() );
    }
}

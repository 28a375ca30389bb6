/*
 * Shows news, credits or about text in a grid of prefab slots created once in Init. TurnOn
 * activates the panel, stores the mode and raises NeedSync. The next Update fills the slots from
 * FNewsManager or the text nugget manager and clears the flag. Closing, by button or Escape, first
 * notifies the stored recipient through SendMessage and then deactivates the panel. About mode
 * shows one nugget at a time, stepped by the next and prev buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class FNewsPanel : MonoBehaviour 
{
    public enum Modes 
    {
        News,
        Credits,
        About
    }

    public UILabel Title;
    public UIDraggablePanel NewsPanel;
    public UITable NewsGrid;
    public GameObject NewsGridItemPrefab;
    /// <summary>
    /// This is how many slots are instantiated, and entries beyond it are not displayed.
    /// </summary>
    public int ItemNumber = 20;
    public GameObject Recipient;
    public string RecipientMethod;
    public GameObject NextButton;
    public GameObject PrevButton;

    protected List<FNewsPanelItem> mNewsGridItems;
    protected List<FTextNugget> mNuggets;

    protected Modes mMode;

    protected int mAboutIndex;

    public bool Open { get { return gameObject.activeInHierarchy; } }
    public Modes Mode { get { return mMode; } }

    protected bool Initialized { get; set; }
    protected bool NeedSync { get; set; }
    
    private void Start() 
    {
        Init();
    }

    protected void Init() 
    {
        if ( Initialized ) return;

        AllocateGridItems();
        mNuggets = new List<FTextNugget>();

        Initialized = true;
    }

    /// <summary>
    /// Instantiates ItemNumber prefab copies under the grid and keeps those that carry an
    /// FNewsPanelItem. If the prefab or grid is unset, the list stays empty and every sync shows
    /// nothing.
    /// </summary>
    protected void AllocateGridItems() 
    {
        if ( mNewsGridItems == null ) {
            mNewsGridItems = new List<FNewsPanelItem>();
        } else {
            mNewsGridItems.Clear();
        }
        if ( NewsGridItemPrefab == null || NewsGrid == null ) return;
        for ( int x = 0; x < ItemNumber; x++ ) {
            GameObject newItem = NGUITools.AddChild( NewsGrid.gameObject, NewsGridItemPrefab );
            if ( newItem == null ) break;
            FNewsPanelItem item = newItem.GetComponent<FNewsPanelItem>();
            if ( item != null ) {
                item.NewsPanel = this;
                mNewsGridItems.Add( item );
            }
        }
    }

    private void Update() 
    {
        // NeedSync stays raised until a sync method clears it. If the slot list is null, SyncNews
        // returns before clearing it, so the sync is retried every frame.
        if ( NeedSync ) {
            switch ( Mode ) {
                case Modes.News:    SyncNews();     break;
                case Modes.Credits: SyncCredits();  break;
                case Modes.About:   SyncAbout();    break;
            }
        }

        if ( Input.GetKeyDown( KeyCode.Escape ) ) {
            ButtonClose();
        }
    }

    public void ButtonClose() 
    {
        // Passes the panel's own GameObject as the message argument, and a recipient without that
        // method is tolerated.
        if ( Recipient != null && !string.IsNullOrEmpty( RecipientMethod ) ) {
            Recipient.SendMessage( RecipientMethod, gameObject, SendMessageOptions.DontRequireReceiver );
        }
        TurnOff();
    }

    public void ButtonNext() 
    {
        // Clamps to the last nugget. For example, with 3 nuggets, index 2 becomes 3 and is clamped
        // back to 2. With no nuggets, Count - 1 gives -1, which the next line raises to 0.
        if ( mMode != Modes.About ) return;
        mAboutIndex++;
        if ( mAboutIndex >= mNuggets.Count ) {
            mAboutIndex = mNuggets.Count - 1;
        }
        if ( mAboutIndex < 0 ) mAboutIndex = 0;
        NeedSync = true;
    }

    public void ButtonPrev() 
    {
        if ( mMode != Modes.About ) return;
        mAboutIndex--;
        if ( mAboutIndex < 0 ) {
            mAboutIndex = 0;
        }
        NeedSync = true;
    }

    public void ButtonNewsItem( FNewsItem item ) 
    {
        if ( item.Link != null && item.Link.Length > 0 ) {
            Application.OpenURL( item.Link );
        }
    }

    /// <summary>
    /// Next and prev buttons are shown only in About mode, which also restarts at the first nugget.
    /// </summary>
    public void TurnOn( Modes mode, GameObject recip, string recipMethod ) 
    {        
        NGUITools.SetActive( gameObject, true );

        mMode = mode;
        NeedSync = true;
        if ( mMode != Modes.About ) {
            if ( NextButton != null ) NGUITools.SetActive( NextButton, false );
            if ( PrevButton != null ) NGUITools.SetActive( PrevButton, false );
        } else {
            mAboutIndex = 0;
            if ( NextButton != null ) NGUITools.SetActive( NextButton, true );
            if ( PrevButton != null ) NGUITools.SetActive( PrevButton, true );
        }

        Recipient = recip;
        RecipientMethod = recipMethod;
    }

    public void TurnOff() 
    {
        NGUITools.SetActive( gameObject, false );
    }

    public void TurnOffImmediate()
    {
        NGUITools.SetActive( gameObject, false );
    }
    
    /// <summary>
    /// Fills slots in order until news items or slots run out. A null slot is skipped but still
    /// uses up its index, and the remaining slots are hidden. For example, 25 items and 20 slots
    /// show 20 items and log an error.
    /// </summary>
    protected void SyncNews() 
    {
        if ( mNewsGridItems == null ) return;

        if ( Title != null ) Title.text = "News";

        var newsItems = FNewsManager.NewsItems;
        int index = 0;
        while ( index < newsItems.Count && index < mNewsGridItems.Count ) {
            FNewsPanelItem item = mNewsGridItems[index];
            if ( item == null ) { index++; continue; }
            if ( item.gameObject.activeSelf == false ) NGUITools.SetActive( item.gameObject, true );
            item.SyncNews( newsItems[index], index );
            index++;
            if ( index >= mNewsGridItems.Count && index < newsItems.Count ) {
                Debug.LogError("NewsGrid does not have enough items to show all news items; add more.");
                break;
            }
        }
        for ( ; index < mNewsGridItems.Count; index++ ) {
            NGUITools.SetActive( mNewsGridItems[index].gameObject, false );
        }

		if ( NewsGrid != null ) NewsGrid.Reposition();
		if ( NewsPanel != null ) NewsPanel.ResetPosition();

        // Opening the news list counts as reading it: all current items are marked viewed and
        // player data is saved.
        FNewsManager.SetCurrentItemsAsViewed();
        NeedSync = false;
    }
    
    protected void SyncCredits() 
    {
        if ( Title != null ) Title.text = "The Credits";
        SyncNuggets( FTextNugget.Categories.Credit );
    }

    protected void SyncAbout() 
    {
        if ( Title != null ) Title.text = "About Monster Crew";
        SyncNuggets( FTextNugget.Categories.About, mAboutIndex );
    }

    /// <summary>
    /// A specificIndex of -1 fills slots from 0 onward. Otherwise only that slot is filled and all
    /// others are hidden. For example, index 2 shows nugget 2 in slot 2 and hides slots 0, 1 and 3
    /// onward.
    /// </summary>
    protected void SyncNuggets( FTextNugget.Categories category, int specificIndex = -1 ) 
    {
        if ( mNewsGridItems == null ) return;

        // The reusable list is cleared first so the manager's results replace the previous
        // category's nuggets.
        mNuggets.Clear();
        FApp.TextNuggetManager.GetNuggets( category, mNuggets );

        int index = specificIndex;
        if ( index < 0 ) index = 0;
        while ( index < mNuggets.Count && index < mNewsGridItems.Count ) {
            FNewsPanelItem item = mNewsGridItems[index];
            if ( item == null ) { index++; continue; }
            if ( item.gameObject.activeSelf == false ) NGUITools.SetActive( item.gameObject, true );
            item.SyncNugget( mNuggets[index], index );
            index++;
            if ( index >= mNewsGridItems.Count && index < mNuggets.Count ) {
                Debug.LogError( "NewsGrid does not have enough items to show all Nuggets of category '" + category + "'; allocate more.");
                break;
            }
            if ( specificIndex >= 0 ) break;
        }
        if ( specificIndex >= 0 ) {
            for ( int x = 0; x < mNewsGridItems.Count; x++ ) {
                if ( x != specificIndex ) NGUITools.SetActive( mNewsGridItems[x].gameObject, false );
            }
        } else {
            for ( ; index < mNewsGridItems.Count; index++ ) {
                NGUITools.SetActive( mNewsGridItems[index].gameObject, false );
            }
        }

		if ( NewsGrid != null ) NewsGrid.Reposition();
		if ( NewsPanel != null ) NewsPanel.ResetPosition();
        NeedSync = false;
    }    
}

/*
 * Fills one grid slot from either a news item or a text nugget. It renames the slot with a
 * two-digit index and forwards clicks to its panel only while a news item is held.
 */
using UnityEngine;

public class FNewsPanelItem : MonoBehaviour 
{
    public FNewsPanel NewsPanel;
    public UILabel Title;
    public UILabel Text;
    public GameObject MoreInfoButton;

    protected FNewsItem mNewsItem;

    public void ButtonNewsItem() 
    {
        if ( mNewsItem != null && NewsPanel != null ) {
            NewsPanel.ButtonNewsItem( mNewsItem );
        }
    }    

    public void SyncNews( FNewsItem newsItem, int index ) 
    {
        mNewsItem = newsItem;
        // For example, index 3 gives "NewsItem03".
        name = "NewsItem" + string.Format( "{0:00}", index );
        if ( Title != null ) {
            Title.text = newsItem.Title;
            Title.color = Color.green;
        }
        if ( Text != null ) {
            Text.text = newsItem.Text;
            Text.color = Color.white;
        }
		// Runs after the labels change, so the collider is sized around the new text.
		NGUITools.AddWidgetCollider( gameObject );
        if ( MoreInfoButton != null ) {
            NGUITools.SetActive( MoreInfoButton, newsItem.HasMoreInfo );
        }
    }

    public void SyncNugget( FTextNugget n, int index )
    {
        // Clearing the held item makes ButtonNewsItem do nothing for nugget slots.
        mNewsItem = null;
        name = "Nugget" + string.Format( "{0:00}", index );
        if ( Title != null ) {
            Title.text = n.Title;
            Title.color = n.TitleColor;
        }
        if ( Text != null ) {
            Text.text = n.Text;
            Text.color = n.TextColor;
            // Appends a version line below the nugget text.
            if ( n.AddVersion ) {
                Text.text += "\nVersion:  " + FVersionInfo.GetVersionString();
            }
        }
        if ( MoreInfoButton != null ) {
            NGUITools.SetActive( MoreInfoButton, false );
        }
    }
}

/*
 * One grid row that shows a name, a value text, and either an atlas sprite or a raw texture. It is
 * filled from a stat, a leaderboard score, or a plain message. Each SetData overload chooses the
 * visible image through UseIcon or UseRawTexture, which enable one and disable the other.
 */
using UnityEngine;

public class FStatScreenEntry : MonoBehaviour {
    public UILabel Name;
    public UILabel Text;
    public UISprite Icon;
    public UITexture RawTexture;

    public void SetData(FStat stat)
    {
        if(stat == null) {
            return;
        }
        if(Name != null) {
            Name.text = stat.VisibleName;
        }
        if(Text != null) {
            // Units go before the value with a space when PrependVisibleUnits is set, and after it
            // otherwise. GetValue receives the prefix text by reference. Empty units add nothing.
            string valueText = string.Empty;
            if(stat.PrependVisibleUnits && !string.IsNullOrEmpty(stat.VisibleUnits)) {
                valueText = stat.VisibleUnits + " ";
            }
            stat.GetValue(ref valueText);
            if(!stat.PrependVisibleUnits && !string.IsNullOrEmpty(stat.VisibleUnits)) {
                valueText = valueText + " " + stat.VisibleUnits;
            }

            Text.text = valueText;
        }
        if(Icon != null) {
            UseIcon();
            Icon.spriteName = stat.Icon;
        }
    }


    public void SetData(FScoreEntry entry)
    {
        if(entry == null) {
            return;
        }
        if(Name != null) {
            Name.text = entry.Name;
        }
        if(Text != null) {
            // Scores are stored in hundredths: 12345 shows as "123.45".
            Text.text = (0.01f * entry.Score).ToString("F2");
        }

        // A score with an image shows it on the raw texture; otherwise a fixed default head sprite
        // is shown.
        if(entry.Image != null) {

            UseRawTexture();
            if(RawTexture != null) {
                RawTexture.material.mainTexture = entry.Image;
            }
        }
        else {
            
            UseIcon();
            if(Icon != null) {
                Icon.spriteName = "FrankHead";
            }
        }
    }

    /// <summary>
    /// Message row: the value text is cleared, so only the message and the sprite show.
    /// </summary>
    public void SetData(string text, string spriteName)
    {
        if(Name != null) {
            Name.text = text;
        }
        if(Text != null) {
            Text.text = string.Empty;
        }

        if(Icon != null) {
            UseIcon();
            Icon.spriteName = spriteName;
        }
    }

    protected void UseRawTexture()
    {
        if(Icon != null) {
            NGUITools.SetActive(Icon.gameObject, false);
        }

        if(RawTexture != null) {
            NGUITools.SetActive(RawTexture.gameObject, true);
            RawTexture.color = Color.white;
        }
    }

    protected void UseIcon()
    {
        if(Icon != null) {
            NGUITools.SetActive(Icon.gameObject, true);
            Icon.color = Color.white;
        }

        if(RawTexture != null) {
            NGUITools.SetActive(RawTexture.gameObject, false);
        }
    }
}

// Stands in for NGUI 2.x's widgets: UIWidget (the base) and the UISprite, UIFilledSprite, UILabel and UITexture
// the game uses. A small working replacement that holds what a widget shows: colour and alpha, material (a blank
// one of its own until one is set; a UITexture's picture is its material's main texture), a label's text, a
// sprite's name. Nothing is drawn: there is no geometry, atlas lookup, font, pivot, depth or fill amount.
// MakePixelPerfect rounds the widget's local position to whole pixels.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private Material mMaterial;

    /// <summary>Colour tint of the widget, alpha included.</summary>
    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    /// <summary>The alpha of color.</summary>
    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>Material the widget is drawn with: a blank one of its own until one is set.</summary>
    public Material material
    {
        get
        {
            if (mMaterial == null)
            {
                mMaterial = new Material();
            }
            return mMaterial;
        }
        set { mMaterial = value; }
    }

    /// <summary>Puts the widget on whole pixels (its local position rounded).</summary>
    public void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        transform.localPosition = pos;
    }
}

public class UISprite : UIWidget
{
    [SerializeField] private string mSpriteName;

    /// <summary>Name of the atlas sprite shown.</summary>
    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

public class UIFilledSprite : UISprite
{
}

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }
}

public class UITexture : UIWidget
{
}

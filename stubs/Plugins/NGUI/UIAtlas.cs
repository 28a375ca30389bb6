// Stands in for NGUI 2.x's UIAtlas and UIFont reference assets. Each may point at a replacement (the game swaps SD,
// HD and HD2 atlases and fonts); an atlas's spriteMaterial is the one of its replacement when it has one. There is
// no sprite list, texture packing or glyph data.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] private Material mMaterial;
    [SerializeField] private UIAtlas mReplacement;

    /// <summary>Atlas used instead of this one (null: this one).</summary>
    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value; }
    }

    /// <summary>Material the atlas' sprites are drawn with: its replacement's, if any, else its own (blank until set).</summary>
    public Material spriteMaterial
    {
        get
        {
            if (mReplacement != null)
            {
                return mReplacement.spriteMaterial;
            }
            if (mMaterial == null)
            {
                mMaterial = new Material();
            }
            return mMaterial;
        }
    }
}

public class UIFont : MonoBehaviour
{
    [SerializeField] private UIFont mReplacement;

    /// <summary>Font used instead of this one (null: this one).</summary>
    public UIFont replacement
    {
        get { return mReplacement; }
        set { mReplacement = value; }
    }
}

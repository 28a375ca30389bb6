// Stands in for NGUI 2.x's UIAtlas and UIFont reference assets. Each may point at a replacement (the game swaps SD,
// HD and HD2 atlases and fonts); an atlas's spriteMaterial is the one of its replacement when it has one. There is
// no sprite list, texture packing or glyph data.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    /// <summary>Atlas used instead of this one (null: this one).</summary>
    public UIAtlas replacement;

    [SerializeField] private Material mMaterial;

    /// <summary>Material the atlas' sprites are drawn with: its replacement's, if any, else a blank one of its own.</summary>
    public Material spriteMaterial
    {
        get
        {
            if (replacement != null)
            {
                return replacement.spriteMaterial;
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
    /// <summary>Font used instead of this one (null: this one).</summary>
    public UIFont replacement;
}

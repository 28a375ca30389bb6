/*
 * Picks SD, HD or HD2 UI art when the scene loads by comparing the screen width with two cutoffs.
 * It then points the reference atlas and font at replacements loaded from the matching Resources
 * folder and records the choice in FApp.ResolutionMode. Each Select method also puts a texture
 * built from separate color and alpha images on the reference atlas material. In the editor the
 * selection can be skipped, and the replacements are cleared when the component is destroyed,
 * unless the matching flags are off.
 */
using UnityEngine;

public class FAtlasSelector : MonoBehaviour
{
	/// <summary>
	/// Widths above this, but not above HD2CutoffWidth, get HD.
	/// </summary>
	public int HDCutoffWidth;
	
	public UIAtlas ReferenceAtlasGame;
	public string GameSDAtlas;
	public string GameHDAtlas;
	public string GameHD2Atlas;
	
	public UIFont ReferenceFontGame;
	public string GameSDFont;
	public string GameHDFont;
	public string GameHD2Font;

	protected GameObject ReplacementAtlasGame;
	protected GameObject ReplacementFontGame;
	
    public bool EnableSetInEditor = true;
    public bool EnableClearInEditor = true;
    
    public int HD2CutoffWidth = 1024;

	void Awake()
	{
		if(!EnableSetInEditor && Application.isEditor) { return; }

		int screenWidth = Screen.width;
        // HD2 is tested first, so a width of 1136 with the default cutoff of 1024 gets HD2
        // whatever HDCutoffWidth is; a width equal to a cutoff falls to the lower tier.
        if(screenWidth > HD2CutoffWidth) {
            SelectHD2Atlases();
            FApp.ResolutionMode = FApp.ResolutionModes.HD2;
        } else if (screenWidth > HDCutoffWidth) {
            SelectHDAtlases();
            FApp.ResolutionMode = FApp.ResolutionModes.HD;
        } else {
            SelectSDAtlases();
            FApp.ResolutionMode = FApp.ResolutionModes.SD;
        }
	}
	
	void OnDestroy()
	{
		// Only in the editor: the reference atlas and font lose the replacements set in Awake.
		if(EnableClearInEditor && Application.isEditor) {
			ReferenceAtlasGame.replacement = null;
			ReferenceFontGame.replacement = null;
		}
	}

    public void SelectHD2Atlases() {
        ReplacementAtlasGame = Resources.Load("UI/HD2/" + GameHD2Atlas) as GameObject;
        Debug.Log("AtlasSelection:  Loading HD2 Game Atlas '" + GameHD2Atlas + "'.");

        ReplacementFontGame = Resources.Load("UI/HD2/" + GameHD2Font) as GameObject;
        Debug.Log("FontSelection:  Loading HD2 Game Font '" + GameHD2Font + "'.");

        // The reference assets now draw from the atlas and font components of the loaded prefabs.
        ReferenceAtlasGame.replacement = ReplacementAtlasGame.GetComponent<UIAtlas>();
        ReferenceFontGame.replacement = ReplacementFontGame.GetComponent<UIFont>();

        // FUtil.LoadSplitTexture builds one texture from the color and alpha images, and it
        // replaces the reference atlas material's texture.
        Texture2D uiColorTexture = FUtil.LoadSplitTexture("UI/HD2/GameHD2Color", "UI/HD2/GameHD2Alpha", false);
        ReferenceAtlasGame.spriteMaterial.mainTexture = uiColorTexture;
    }

	public void SelectHDAtlases()
	{
		ReplacementAtlasGame = Resources.Load("UI/HD/" + GameHDAtlas) as GameObject;
        Debug.Log("AtlasSelection:  Loading HD Game Atlas '" + GameHDAtlas + "'.");
		
		ReplacementFontGame = Resources.Load("UI/HD/" + GameHDFont) as GameObject;
        Debug.Log("FontSelection:  Loading HD Game Font '" + GameHDFont + "'.");
				
		ReferenceAtlasGame.replacement = ReplacementAtlasGame.GetComponent<UIAtlas>();
		ReferenceFontGame.replacement = ReplacementFontGame.GetComponent<UIFont>();
        
        Texture2D uiColorTexture = FUtil.LoadSplitTexture("UI/HD/GameHDColor", "UI/HD/GameHDAlpha", false);
        ReferenceAtlasGame.spriteMaterial.mainTexture = uiColorTexture;
	}

	public void SelectSDAtlases()
	{
		ReplacementAtlasGame = Resources.Load("UI/SD/" + GameSDAtlas) as GameObject;
		Debug.Log("AtlasSelection:  Loading SD Game Atlas '" + GameSDAtlas + "'.");
		
		ReplacementFontGame = Resources.Load("UI/SD/" + GameSDFont) as GameObject;	
        Debug.Log("FontSelection:  Loading SD Game Font '" + GameSDFont + "'.");

		ReferenceAtlasGame.replacement = ReplacementAtlasGame.GetComponent<UIAtlas>();
		ReferenceFontGame.replacement = ReplacementFontGame.GetComponent<UIFont>();
		
        Texture2D uiColorTexture = FUtil.LoadSplitTexture("UI/SD/GameSDColor", "UI/SD/GameSDAlpha", false);
        ReferenceAtlasGame.spriteMaterial.mainTexture = uiColorTexture;
	}
	
	/// <summary>
	/// Undoes the replacement without the editor check that OnDestroy applies.
	/// </summary>
	public void ClearAtlases()
	{
		ReferenceAtlasGame.replacement = null;
		ReferenceFontGame.replacement = null;
	}
}

/*
 * Shows one texture from Resources on the first UITexture under this panel. It loads a named,
 * quest or random image and unloads the previous one first. Textures are registered with the HUD
 * when set and released through it when unloaded, or through Resources when there is no HUD.
 * Disabling or destroying the panel releases the current image.
 */
using UnityEngine;

public class FStoryImagePanel : FPanel {

	public string ImageDirectory;
    public string[] RandomImageNames;

    protected UITexture CurrentUITexture;
    protected bool mImageLoaded;
    public bool ImageLoaded { get { return mImageLoaded; } }
    protected string mLastImageName;
    public string LastImageName { get { return mLastImageName; } }

    public void Awake()
    {
        CurrentUITexture = GetComponentInChildren<UITexture>();
    }

    public void UnloadStoryImage()
    {
        if(CurrentUITexture == null) {
            return;
        }
        Texture tex = CurrentUITexture.material.mainTexture;
        CurrentUITexture.material.mainTexture = null;
        if(FApp.HUD != null) {
            FApp.HUD.UnloadTexture(tex);
        }
        else {
            Resources.UnloadAsset(tex);
        }
        mImageLoaded = false;
    }

    public void LoadImage(string imageName)
    {
        if(CurrentUITexture == null) {
            return;
        }
        // The old image is released even when the new name is empty or fails to load, leaving the
        // panel blank.
        UnloadStoryImage();
        if(string.IsNullOrEmpty(imageName)) {
            return;
        }

        Texture tex = (Texture)Resources.Load(imageName, typeof(Texture));
        if(tex == null) {
            return;
        }

        SetTexture(tex, imageName);
    }

    /// <summary>
    /// Assumes CurrentUITexture was found in Awake. It records the name so LastImageName reports
    /// what is shown.
    /// </summary>
    public void SetTexture(Texture imageTexture, string imageName)
    {
        if(FApp.HUD != null) {
            FApp.HUD.LoadedTexture(imageTexture);
        }
        CurrentUITexture.material.mainTexture = imageTexture;
        mImageLoaded = true;
        mLastImageName = imageName;
    }

    public void LoadStoryImage(string imageName)
    {
        LoadImage("QuestImages/" + imageName);
    }


    public void LoadRandomImage()
    {
        if(RandomImageNames == null || RandomImageNames.Length <= 0) {
            return;
        }

        // The path is ImageDirectory, then FApp.ResolutionMode, then a randomly chosen name,
        // joined by slashes.
        string path = ImageDirectory + "/";
        path = path + FApp.ResolutionMode + "/";

        int index = FApp.Random.RangeIntExclusive(0, RandomImageNames.Length);

        path += RandomImageNames[index];

        LoadImage(path);
    }

    public void OnDisable()
    {
        UnloadStoryImage();
    }

    public void OnDestroy()
    {
        UnloadStoryImage();
    }

}

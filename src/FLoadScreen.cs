/*
 * Fills the loading screen's background and logo image panels: a random image at Start and on each
 * TurnOn, and on enable a reload of each panel's last image; panels that already report a loaded
 * image are skipped.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class FLoadScreen : FScreen {
  public FStoryImagePanel Background;
  public FStoryImagePanel Logo;

  public void Start() {
    LoadRandomImage();
  }

  public override void TurnOn() {
    base.TurnOn();
    LoadRandomImage();
  }

  public void LoadRandomImage() {
    if (Background != null && !Background.ImageLoaded) {
      Background.LoadRandomImage();
    }

    if (Logo != null && !Logo.ImageLoaded) {
      Logo.LoadRandomImage();
    }
  }

  public void OnEnable() {
    if (Background != null && !Background.ImageLoaded) {
      Background.LoadImage(Background.LastImageName);
    }

    if (Logo != null && !Logo.ImageLoaded) {
      Logo.LoadImage(Logo.LastImageName);
    }
  }
}

/*
 * Drives the rate prompt dialog: each button reports the user's choice to FAdManager and then
 * closes the panel with a fade.
 */
using UnityEngine;


public class FRatePanel : MonoBehaviour
{
	public FPanel Dialog;
    public FUIScreenFade ScreenFade;
	public UILabel Text;
    public UILabel ButtonYesText;
    public UILabel ButtonNoText;
    public UILabel ButtonNeverText;

    public bool Open
    {
        get { return gameObject.activeInHierarchy; }
    }
		
	void Start ()
	{
	}
	
	void Update ()
	{
        // The Escape key (Android back) counts as declining.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonNo();
        }
	}

    public void ButtonYes()
    {
        FAdManager.UserRateYes();
        TurnOff();
    }
    public void ButtonNo()
    {
        FAdManager.UserRateDeclined();
        TurnOff();
    }
    public void ButtonNever()
    {
        FAdManager.UserRateNever();
        TurnOff();
    }

	public void TurnOn()
	{
		NGUITools.SetActive(gameObject, true);
		if(Dialog != null) Dialog.TurnOn();
        if (ScreenFade != null) ScreenFade.FadeIn();
	}

	public void TurnOff()
	{
        // Passes the name of DialogFadeOutFinish and this object to the dialog, and that method is
        // what deactivates the panel. Without a Dialog, nothing here deactivates the object.
        if (Dialog != null) Dialog.TurnOff("DialogFadeOutFinish", gameObject);
        if (ScreenFade != null) ScreenFade.FadeOut();
	}

	public void TurnOffImmediate()
	{
		NGUITools.SetActive(gameObject, false);
	}
	
	public void DialogFadeOutFinish()
	{
		NGUITools.SetActive(gameObject, false);
	}

}

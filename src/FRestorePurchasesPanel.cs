/*
 * Runs the restore-purchases dialog: TurnOn shows a spinner in a Waiting mode, and ShowResult
 * later swaps it for a result label and an OK button. The dialog closes through a fade that ends
 * in DialogFadeOutFinish.
 */
using UnityEngine;


public class FRestorePurchasesPanel : MonoBehaviour
{
	public FPanel Dialog;
    public FUIScreenFade ScreenFade;
	public UILabel Text;
    public UILabel ResultText;
    public GameObject OkButton;
    public GameObject Spinner;

    public enum Modes
    {
        Waiting,
        Success,
        Failure
    }

    protected Modes mMode;
    public Modes Mode
    {
        get { return mMode; }
    }

    public bool On
    {
        get { return gameObject.activeInHierarchy; }
    }
		
	void Start ()
	{
	}
	
	void Update ()
	{
        // Escape closes the panel in any mode, even while a restore is still Waiting.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonOk();
        }
	}

    public void ButtonOk()
    {
        TurnOff();
    }

	public void TurnOn()
	{
		NGUITools.SetActive(gameObject, true);
		if(Dialog != null) Dialog.TurnOn();
        if (ScreenFade != null) ScreenFade.FadeIn();

        // Every TurnOn hides the previous result and the OK button and shows the spinner again, so
        // reopening starts from a clean Waiting view.
        if(ResultText != null)
        {
            NGUITools.SetActive(ResultText.gameObject, false);
        }
        if(OkButton != null)
        {
            NGUITools.SetActive(OkButton, false);
        }
        if(Spinner != null)
        {
            NGUITools.SetActive(Spinner, true);
        }
        mMode = Modes.Waiting;
	}

	public void TurnOff()
	{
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

    public void ShowResult(bool success)
    {
        // Only the first result after each TurnOn is applied; later calls return until TurnOn
        // resets the mode to Waiting.
        if(mMode != Modes.Waiting)
        {
            return;
        }
        mMode = success ? Modes.Success : Modes.Failure;

        if(Spinner != null)
        {
            NGUITools.SetActive(Spinner, false);
        }

        if(ResultText != null)
        {
            NGUITools.SetActive(ResultText.gameObject, true);
            if(success)
            {
                ResultText.text = "Success!";
            }
            else
            {
                ResultText.text = "Restore Failed";
            }
        }

        if(OkButton != null)
        {
            NGUITools.SetActive(OkButton, true);
        }
    }
}

using UnityEngine;

/// <summary>
/// Shows a text and a spinner while waiting for something to finish, then the success or failure string and an OK button
/// </summary>
public class FWaitPanel : FPanel
{
    public UILabel Text;
    public string SuccessString;
    public string FailureString;
    public GameObject OkButton;
    public GameObject Spinner;

    protected bool mWaiting;

    void Update()
    {
        if (!mWaiting && Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonOk();
        }
    }

    public void ButtonOk()
    {
        if (mWaiting)
        {
            return;
        }
        TurnOff();
    }

    public override void TurnOn()
    {
        base.TurnOn();

        if (OkButton != null)
        {
            NGUITools.SetActive(OkButton, false);
        }
        if (Spinner != null)
        {
            NGUITools.SetActive(Spinner, true);
        }
        mWaiting = true;
    }

    public void ShowResult(bool success)
    {
        if (!mWaiting)
        {
            return;
        }
        mWaiting = false;

        if (Spinner != null)
        {
            NGUITools.SetActive(Spinner, false);
        }

        if (Text != null)
        {
            Text.text = success ? SuccessString : FailureString;
        }

        if (OkButton != null)
        {
            NGUITools.SetActive(OkButton, true);
        }
    }
}

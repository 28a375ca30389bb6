using System;
using UnityEngine;

/// <summary>
/// Message dialog with an OK button, or a question with Yes and No buttons; the pressed button calls back its recipient
/// </summary>
public class FOkPanel : MonoBehaviour
{
    public FPanel Dialog;
    public FUIScreenFade ScreenFade;
    public UILabel Title;
    public UILabel Text;
    public GameObject OkButton;
    public GameObject YesButton;
    public GameObject NoButton;

    // Who gets called back: the OK button uses the yes recipient
    protected GameObject mYesRecipient;
    protected string mYesRecipientMethod;
    protected Action mYesAction;
    protected GameObject mNoRecipient;
    protected string mNoRecipientMethod;
    protected Action mNoAction;

    protected bool mYesNo;
    protected bool mWaitingForAnswer;

    public bool Open
    {
        get { return gameObject.activeInHierarchy; }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mYesNo)
            {
                ButtonNo();
            }
            else
            {
                ButtonOk();
            }
        }
    }

    public void ButtonOk()
    {
        Answer(mYesRecipient, mYesRecipientMethod, mYesAction);
    }

    public void ButtonYes()
    {
        Answer(mYesRecipient, mYesRecipientMethod, mYesAction);
    }

    public void ButtonNo()
    {
        Answer(mNoRecipient, mNoRecipientMethod, mNoAction);
    }

    public void TurnOnOk(string title, string text, GameObject recip, string recipMethod)
    {
        TurnOn(title, text, false, recip, recipMethod, null, null, string.Empty, null);
    }

    public void TurnOnYesNo(string title, string text, GameObject yesRecip, string yesRecipMethod, GameObject noRecip, string noRecipMethod)
    {
        TurnOn(title, text, true, yesRecip, yesRecipMethod, null, noRecip, noRecipMethod, null);
    }

    public void TurnOnYesNo(string title, string text, Action okButtonAction, Action cancelButtonAction)
    {
        TurnOn(title, text, true, null, string.Empty, okButtonAction, null, string.Empty, cancelButtonAction);
    }

    public void TurnOff()
    {
        mWaitingForAnswer = false;
        if (Dialog != null) Dialog.TurnOff("DialogFadeOutFinish", gameObject);
        if (ScreenFade != null) ScreenFade.FadeOut();
    }

    public void TurnOffImmediate()
    {
        mWaitingForAnswer = false;
        NGUITools.SetActive(gameObject, false);
    }

    public void DialogFadeOutFinish()
    {
        NGUITools.SetActive(gameObject, false);
    }

    protected void TurnOn(string title, string text, bool yesNo, GameObject yesRecip, string yesRecipMethod, Action yesAction, GameObject noRecip, string noRecipMethod, Action noAction)
    {
        NGUITools.SetActive(gameObject, true);
        if (Dialog != null) Dialog.TurnOn();
        if (ScreenFade != null) ScreenFade.FadeIn();

        if (Title != null) Title.text = title;
        if (Text != null) Text.text = text;

        if (OkButton != null) NGUITools.SetActive(OkButton, !yesNo);
        if (YesButton != null) NGUITools.SetActive(YesButton, yesNo);
        if (NoButton != null) NGUITools.SetActive(NoButton, yesNo);

        mYesNo = yesNo;
        mYesRecipient = yesRecip;
        mYesRecipientMethod = yesRecipMethod;
        mYesAction = yesAction;
        mNoRecipient = noRecip;
        mNoRecipientMethod = noRecipMethod;
        mNoAction = noAction;
        mWaitingForAnswer = true;
    }

    // Closes the dialog and calls back the recipient of the pressed button (only the first press counts), which may open the next message
    protected void Answer(GameObject recip, string recipMethod, Action action)
    {
        if (!mWaitingForAnswer)
        {
            return;
        }
        mWaitingForAnswer = false;
        TurnOff();

        if (recip != null && !string.IsNullOrEmpty(recipMethod))
        {
            recip.SendMessage(recipMethod, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        if (action != null)
        {
            action();
        }
    }
}

using System;
using UnityEngine;

public class FAdPanel : MonoBehaviour 
{
	public FPanel Dialog;
    public GameObject OkButton;
	public GameObject CloseButton;
    public GameObject Spinner;
    public FUIScreenFade ScreenFade;

    protected UITexture mMainUITexture;
    protected bool mShouldDestroyTexture;
    protected Texture mOriginalTexture;
    protected const float cNoImageAlpha = 0.75f;
    protected FAdPlacementEntry mOwner;

    public bool Open
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

	void Awake()
	{
        mMainUITexture = GetComponentInChildren<UITexture>();
        mOriginalTexture = mMainUITexture.material.mainTexture;
        SetMaterialAlpha(cNoImageAlpha);
	}

	void Start() 
	{
	}
	
	void Update() 
	{
        if (Input.GetKeyDown(KeyCode.Escape))
		{
            ButtonCancel();
		}
	}

    public void ButtonOk()
	{
        if (mOwner != null)
        {
            mOwner.AdPanelTap();
        }
        TurnOff();
	}

	public void ButtonCancel()
	{
        if (mOwner != null)
        {
            mOwner.AdPanelDismiss();
        }
		TurnOff();
	}
	
	public void TurnOn()
	{
        NGUITools.SetActive(gameObject, true);

		if (Dialog != null)
		{
            Dialog.TurnOn();
		}

        if (ScreenFade != null)
        {
            ScreenFade.FadeIn();
        }

        if (Spinner != null)
        {
            NGUITools.SetActive(Spinner, true);
        }
	}



    public void TurnOff()
    {

		if (Dialog != null)
        {
			Dialog.TurnOff("DialogFadeOutFinish", gameObject);
		}

        if (ScreenFade != null)
        {
            ScreenFade.FadeOut();
        }
    }

    public void TurnOffImmediate()
    {
        NGUITools.SetActive(gameObject, false);
        HandleCleanup();
    }

    public void DialogFadeOutFinish()
    {
        NGUITools.SetActive(gameObject, false);
        HandleCleanup();
    }

    public void Setup(FAdPlacementEntry owner)
    {
        HandleCleanup();
        mOwner = owner;
    }

    public void SetMainTexture(Texture2D texture)
    {
        mMainUITexture.material.mainTexture = texture;
        mShouldDestroyTexture = true;
        SetMaterialAlpha(1f);
        if (Spinner != null)
        {
            NGUITools.SetActive(Spinner, false);
        }
    }

    public void SetMaterialAlpha(float alpha)
    {
        Color color = mMainUITexture.material.color;
        color.a = alpha;
        mMainUITexture.material.color = color;
    }

    public void HandleCleanup()
    {
        if (mShouldDestroyTexture)
        {
            UnityEngine.Object.Destroy(mMainUITexture.material.mainTexture);
            mMainUITexture.material.mainTexture = mOriginalTexture;
            mShouldDestroyTexture = false;
            SetMaterialAlpha(cNoImageAlpha);
        }

        if (mOwner != null)
        {
            mOwner.AdPanelClosed();
            mOwner = null;
        }
    }

    public void OnDisable()
    {
        HandleCleanup();
    }

    public void OnDestroy()
    {
        HandleCleanup();
    }
}

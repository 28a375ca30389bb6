using UnityEngine;

/// <summary>
/// Popup for buying a pack or a single item with a non-Money currency. It reports the player's
/// choice to Recipient by SendMessage, then hides itself.
/// </summary>
public class FPOPPanel : MonoBehaviour
{
    // Data 
    public UILabel Text;
    public UILabel BuyText;
    public UILabel CurrencyCost;

    public UISprite CurrencyIcon;

    public GameObject Recipient;			// Who gets called back
    public string RecipientStoreMethod;		// Called when player presses STORE
    public string RecipientBuyMethod;		// Called when player presses BUY
    public string RecipientCancelMethod;	// Called when player presses CANCEL

    public UISprite Icon;

    protected FIAPPack mPack;
    public FIAPPack Pack
    {
        get { return mPack; }
    }

    public bool Open
    {
        get { return gameObject.activeInHierarchy; }
    }

    // Use this for initialization
    void Start()
    {
        // We want this to be null at first
        mPack = null;
    }

    // Update is called once per frame
    void Update()
    {
        // If cancel key hit, bail out of menu
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape counts as Cancel, so the recipient's cancel method runs too. Update only runs
            // while the panel is active.
            ButtonCancel();
        }
    }

    // callback methods

    public void ButtonCancel()
    {
        if ((Recipient != null) && (!string.IsNullOrEmpty(RecipientCancelMethod)))
        {
            // The message is sent before TurnOff, so the receiver can still read Pack from the
            // passed panel. SendMessage runs synchronously. DontRequireReceiver means a misspelled
            // method name fails silently.
            Recipient.SendMessage(RecipientCancelMethod, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        TurnOff();
    }

    public void ButtonBuy()
    {
        if ((Recipient != null) && (!string.IsNullOrEmpty(RecipientBuyMethod)))
        {
            Recipient.SendMessage(RecipientBuyMethod, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        TurnOff();
    }

    public void ButtonStore()
    {
        if ((Recipient != null) && (!string.IsNullOrEmpty(RecipientStoreMethod)))
        {
            Recipient.SendMessage(RecipientStoreMethod, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        TurnOff();
    }

    // Turn ON/OFF methods

    public void TurnOn(string text, FIAPPack pack, GameObject recip, string buyMethod, string storeMethod, string cancelMethod)
    {
        // Not appropriate for these panels...
        if ((pack == null) || (pack.Currency == FPlayerData.Currency.Money))
        {
            // On rejection the panel stays as it was and the previous recipient and methods are
            // kept.
            return;
        }

        NGUITools.SetActive(gameObject, true);

        if (Text != null)
        {
            Text.text = text;
        }

        if (BuyText != null)
        {
            BuyText.text = pack.BuyDetails;
        }

        if (Icon != null)
        {
            NGUITools.SetActive(Icon.gameObject, true);
            Icon.spriteName = pack.Icon;
        }

        // This must be set before CurrencyCost and CurrencyIcon read mPack below.
        mPack = pack;

        if (CurrencyCost != null)
        {
            CurrencyCost.text = mPack.Cost.ToString();
        }

        if (CurrencyIcon != null)
        {
            // Just sanity (should always be turned on)
            NGUITools.SetActive(CurrencyIcon.gameObject, true);

            if (mPack.Currency == FPlayerData.Currency.Coin)
            {
                CurrencyIcon.spriteName = "CoinGold";
            }
            else
            {	// only two x-cur's...which we aren't using, yet
                // Any currency other than Coin, including ones added later, shows this sprite.
                CurrencyIcon.spriteName = "MonsterToken";
            }
        }

        // Callbacks are assigned only after the display is filled. An early return leaves the old
        // ones in place.
        Recipient = recip;
        RecipientBuyMethod = buyMethod;
        RecipientStoreMethod = storeMethod;
        RecipientCancelMethod = cancelMethod;
    }

    // overload to handle non-pack variation, currently just for offering a choice to buy continue for 2gp at Post-Minigame Menu (but could be used by other things, too)
    public void TurnOn(string text, string icon, string buyText, FPlayerData.Currency currencyType, float cost, GameObject recip, string buyMethod, string cancelMethod)
    {
        // Not appropriate for this...
        if (currencyType == FPlayerData.Currency.Money)
        {
            return;
        }

        NGUITools.SetActive(gameObject, true);

        if (Text != null)
        {
            Text.text = text;
        }

        if (BuyText != null)
        {
            BuyText.text = buyText;
        }

        if (Icon != null)
        {
            if (string.IsNullOrEmpty(icon))
            {
                NGUITools.SetActive(Icon.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(Icon.gameObject, true);
                Icon.spriteName = icon;
            }
        }

        if (CurrencyCost != null)
        {
            // The float prints without trailing zeros, e.g. 2 shows "2" and 2.5 shows "2.5", using
            // the current culture's separator.
            CurrencyCost.text = cost.ToString();
        }

        if (CurrencyIcon != null)
        {
            // Just sanity (should always be turned on)
            NGUITools.SetActive(CurrencyIcon.gameObject, true);

            if (currencyType == FPlayerData.Currency.Coin)
            {
                CurrencyIcon.spriteName = "CoinGold";
            }
            else
            {	// only two x-cur's...which we aren't using, yet
                CurrencyIcon.spriteName = "MonsterToken";
            }
        }

        Recipient = recip;
        RecipientBuyMethod = buyMethod;
        // RecipientStoreMethod is not assigned here, so it keeps whatever the last pack call set.
        RecipientCancelMethod = cancelMethod;
    }

    public void TurnOff()
    {
        mPack = null;
        NGUITools.SetActive(gameObject, false);
    }

    public void TurnOffImmediate()
    {
        mPack = null;
        NGUITools.SetActive(gameObject, false);
    }
}

using System.Xml;
using UnityEngine;

public class FAdPlacementEntryIXTENOR : FAdPlacementEntry
{
    public const float cAdCacheTTL = 7 * 24 * 60 * 60F;

    protected bool mAdInCache;
    protected FDownloadEntry mDownloadEntry;
    protected string mClickURL;
    protected bool mReadyOnlyIfCached;
    protected bool mPrecache;
    protected string mTrackingName;

    public string TrackingName
    {
        get
        {
            if (mTrackingName != null)
            {
                return mTrackingName;
            }

            return mProviderPlacement;
        }
    }

    public FAdPlacementEntryIXTENOR()
    {
    }

    public override bool IsReady()
    {
        if (mReadyOnlyIfCached && !mAdInCache)
        {
            return false;
        }

        return true;
    }

    public override void Show()
    {
        if (mDownloadEntry == null)
        {
            mDownloadEntry = FDownloadManager.DownloadURL(mProviderPlacement, true, true, cAdCacheTTL);
        }

        mDownloadEntry.Succeeded += LoadFromCacheSucceeded;
        mDownloadEntry.Failed += LoadFromCacheFailed;

        FApp.HUD.TurnOnAdPanel();
        FApp.HUD.AdPanel.Setup(this);

        FFlurry.LogEvent("IXTENORAd_Show", "TrackingName", TrackingName);
        FGoogleAnalytics.TrackEvent("IXTENORAd", "Show", TrackingName);

    }

    public override void AdPanelTap()
    {
        FPluginRelay.Instance.HandleCustomURL(mClickURL);
        FFlurry.LogEvent("IXTENORAd_Tap", "TrackingName", TrackingName);
        FGoogleAnalytics.TrackEvent("IXTENORAd", "Tap", TrackingName);
    }

    public override void AdPanelDismiss()
    {
        FFlurry.LogEvent("IXTENORAd_Dismiss", "TrackingName", TrackingName);
        FGoogleAnalytics.TrackEvent("IXTENORAd", "Dismiss", TrackingName);
    }

    protected override bool LoadXml(XmlElement root)
    {
        if (!base.LoadXml(root))
        {
            return false;
        }

        mClickURL = root.GetAttribute("ClickURL");

        bool value;
        if (bool.TryParse(root.GetAttribute("Precache"), out value))
        {
            mPrecache = value;
        }
        if (bool.TryParse(root.GetAttribute("ReadyOnlyIfCached"), out value))
        {
            mReadyOnlyIfCached = value;
        }
        mTrackingName = root.GetAttribute("TrackingName");
        if (string.IsNullOrEmpty(mTrackingName))
        {
            mTrackingName = null;
        }

        if (FDownloadManager.IsInCache(mProviderPlacement))
        {
            mAdInCache = true;
        }
        else if (mPrecache)
        {
            mDownloadEntry = FDownloadManager.DownloadURL(mProviderPlacement, true, true, cAdCacheTTL);
            mDownloadEntry.Succeeded += DownloadSucceeded;
        }

        return true;
    }

    public override void AdPanelClosed()
    {
        ClearHandlers();
    }

    protected void ClearHandlers()
    {
        if (mDownloadEntry != null)
        {
            mDownloadEntry.Succeeded -= DownloadSucceeded;
            mDownloadEntry.Succeeded -= LoadFromCacheSucceeded;
            mDownloadEntry.Failed -= LoadFromCacheFailed;
            mDownloadEntry = null;
        }
    }

    protected void LoadFromCacheSucceeded(FDownloadEntry entry)
    {
        Texture2D texture = entry.MakeTexture2D();
        FApp.HUD.AdPanel.SetMainTexture(texture);
        ClearHandlers();
    }

    protected void LoadFromCacheFailed(FDownloadEntry entry, string errorMessage)
    {
        FApp.HUD.AdPanel.TurnOff();
        ClearHandlers();
    }

    protected void DownloadSucceeded(FDownloadEntry entry)
    {
        mAdInCache = true;
        ClearHandlers();
    }
}

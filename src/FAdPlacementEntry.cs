using System.Xml;
using UnityEngine;

public class FAdPlacementEntry
{
    protected string mProviderPlacement;
    protected int mWeight;

    public int Weight { get { return mWeight; } }

    public virtual bool IsReady() 
    {
        return true;
    }

    public virtual void Show() 
    {
    }

    public virtual void AdPanelClosed()
    {
    }

    public virtual void AdPanelDismiss()
    {
    }

    public virtual void AdPanelTap()
    {
    }

    protected static FAdPlacementEntry AllocateEntryForProvider(string provider)
    {
        if (provider == "Chartboost")
        {
            return new FAdPlacementEntryChartboost();
        }
        else if (provider == "IXTENOR")
        {
            return new FAdPlacementEntryIXTENOR();
        }
        return null;
    }

    public static FAdPlacementEntry CreateFromXml(XmlElement root)
    {
        FAdPlacementEntry entry = AllocateEntryForProvider(root.GetAttribute("Provider"));
        if (entry == null)
        {
            return null;
        }

        if (!entry.LoadXml(root))
        {
            return null;
        }

        return entry;
    }

    protected virtual bool LoadXml(XmlElement root)
    {
        int.TryParse(root.GetAttribute("Weight"), out mWeight);

        mProviderPlacement = root.GetAttribute("ProviderPlacement");
        if (string.IsNullOrEmpty(mProviderPlacement))
        {
            return false;
        }

        return true;
    }
}

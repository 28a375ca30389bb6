public class FAdPlacementEntryChartboost : FAdPlacementEntry
{
    public FAdPlacementEntryChartboost()
    {
    }

    public override void Show()
    {
        FChartboost.ShowInterstitial(null);
    }

    public override bool IsReady()
    {
        return FChartboost.HasCachedInterstitial(null);
    }
}

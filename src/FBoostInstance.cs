/// <summary>
/// A boost used in the current run and the card it gave.
/// </summary>
public class FBoostInstance
{
    public FBoost Boost;
    public FUpgrade Upgrade;
}

/// <summary>
/// Where a score entry comes from.
/// </summary>
public enum FScoreEntryTypes
{
	GameCenter,
}

/// <summary>
/// Gameplay types an object can carry (through FTypeInfo); the values are bit indexes in an FTypeArray.
/// Names are also given as strings in data (stat Object filters) and code (FWorld object replacement, FFloor lookups).
/// </summary>
public enum FType
{
	Unknown = 0,
	BreaksWalls,
	TypeFire,
	TypeGhost,
	TypeSpider,
	TypeCopperCoin,
	TypeCrateSmall,
	TypeGhostEnvy,
	TypeGhostGlutton,
	TypeGhostRage,
	TypeFireSpider,
	TypeSkeleton,
	TypeNukeable,
}

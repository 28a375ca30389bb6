/// <summary>
/// Parsing with a fallback value.
/// </summary>
public static class FParse
{
	/// <summary>
	/// The number in the string, or defaultValue when it does not hold one.
	/// </summary>
	public static long Long( string s, long defaultValue )
	{
		long result;
		if( long.TryParse( s, out result ) == false )
		{
			return ( defaultValue );
		}
		return ( result );
	}
}

public class FKeychain
{
	// Is the mobile keychain available on this platform
	public static bool Available
	{
		get
		{
			#if UNITY_EDITOR || UNITY_IOS
			return false;
			#else
			return false;
			#endif
		}
	}

	public static void SetString(string key, string value, bool compressed)
	{
	}

	public static string GetString(string key, bool compressed)
	{
		#if UNITY_EDITOR || UNITY_IOS
		return null;
		#else
		return null;
		#endif
	}
}

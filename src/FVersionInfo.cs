/// <summary>
/// The game's version, taken from the version of the game's assembly.
/// </summary>
public static class FVersionInfo
{
    private static string mVersionString;

    /// <summary>  Reads the version (major.minor.build) of the game's assembly.
    /// </summary>
    public static void Init()
    {
        mVersionString = typeof(FVersionInfo).Assembly.GetName().Version.ToString(3);
    }

    /// <summary>  The version, e.g. "1.0.0"; also available before Init (the log file names it first).
    /// </summary>
    public static string GetVersionString()
    {
        if (mVersionString == null)
        {
            Init();
        }
        return mVersionString;
    }
}

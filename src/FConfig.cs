/*
 * Holds global game settings as static properties and fills them from a text blob of name/value
 * entries. ProcessString splits the text into entries and infers each value's type from its form.
 * It then calls Set, which finds a public property of that name by reflection and assigns the
 * value only on an exact type match. Several properties forward to FAdManager, FComboServer or the
 * sound manager, so a parsed entry can take effect in those systems at once.
 */
using System.Reflection;
using System.Globalization;
using UnityEngine;

internal class FConfig
{
    public static bool UseStompAnims { get; set; }
    public static bool AlwaysShowAds { get; set; }
    public static bool DisableFacebook { get; set; }

    /// <summary>
    /// Starts on. The setter below fades music out when it is switched off, but switching it back
    /// on only stores true and starts no playback here.
    /// </summary>
    private static bool mMusic = true;
    public static bool Music
    {
        get { return mMusic; }
        set
        {
            // Switching off fades the music over one second; the fade is skipped when no sound
            // manager exists yet.
            if (FApp.SoundManager != null && !value)
            {
                FApp.SoundManager.FadeOutMusic(1f);
            }
            mMusic = value;
        }
    }

    public static bool LogFileOn { get; set; }
    public static bool ResetAchievementsWithData { get; set; }
    /// <summary>
    /// These rating and ad timing properties keep no state of their own; reads and writes go
    /// straight to FAdManager's static members, so config text can tune ad pacing by name.
    /// </summary>
    public static float GameTimeBetweenRatingRequests { get { return FAdManager.GameTimeBetweenRatingRequests; } set { FAdManager.GameTimeBetweenRatingRequests = value; } }
    public static float CalendarTimeBetweenRatingRequests { get { return FAdManager.CalendarTimeBetweenRatingRequests; } set { FAdManager.CalendarTimeBetweenRatingRequests = value; } }
    public static float GameTimeToIgnoreSessionCount { get { return FAdManager.GameTimeToIgnoreSessionCount; } set { FAdManager.GameTimeToIgnoreSessionCount = value; } }
    public static int NumSessionsBeforeRatingRequest { get { return FAdManager.NumSessionsBeforeRatingRequest; } set { FAdManager.NumSessionsBeforeRatingRequest = value; } }
    public static float GameTimeBetweenAds { get { return FAdManager.GameTimeBetweenAds; } set { FAdManager.GameTimeBetweenAds = value; } }
    public static float CalendarTimeBetweenAds { get { return FAdManager.CalendarTimeBetweenAds; } set { FAdManager.CalendarTimeBetweenAds = value; } }
    public static float GameTimeBetweenEarlyAds { get { return FAdManager.GameTimeBetweenEarlyAds; } set { FAdManager.GameTimeBetweenEarlyAds = value; } }
    public static float CalendarTimeBetweenEarlyAds { get { return FAdManager.CalendarTimeBetweenEarlyAds; } set { FAdManager.CalendarTimeBetweenEarlyAds = value; } }
    public static float TimeSinceAppStartedBeforeAd { get { return FAdManager.TimeSinceAppStartedBeforeAd; } set { FAdManager.TimeSinceAppStartedBeforeAd = value; } }
    public static float TimeSinceMultitaskToBeNewSession { get { return FAdManager.TimeSinceMultitaskToBeNewSession; } set { FAdManager.TimeSinceMultitaskToBeNewSession = value; } }
    public static float ChartboostMoreGamesWeight { get { return FAdManager.ChartboostMoreGamesWeight; } set { FAdManager.ChartboostMoreGamesWeight = value; } }
    public static int NumSessionsBeforeAds { get { return FAdManager.NumSessionsBeforeAds; } set { FAdManager.NumSessionsBeforeAds = value; } }

    protected static string mServerURL;
    /// <summary>
    /// Setting the URL also updates FComboServer.RootURL. Writing mServerURL directly would leave
    /// the two out of step.
    /// </summary>
    public static string ServerURL { get { return mServerURL; } set { mServerURL = value; FComboServer.RootURL = mServerURL; } }

    public static void ProcessString(string str)
    {
        if (str == null) return;

        // Entries may be separated by newlines or by "|||", so several settings can share one
        // physical line. The index i in the error messages counts these pieces from zero, not text
        // lines.
        string[] lines = str.Split(new string[] { "\r\n", "\n", "|||" }, System.StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {
            string s = lines[i].Trim();
            if (s.Length == 0
                || (s.Length >= 2 && s[0] == '/' && s[1] == '/'))
            {
                continue;
            }

            int eqIdx = s.IndexOf('=');
            if (eqIdx < 0)
            {
                // A bare name is a boolean flag: "Name" sets it true and "-Name" sets it false.
                // Set's result is ignored, so a name that belongs to a non-bool property is left
                // unchanged with no type error.
                bool setTo = true;
                if (s[0] == '-')
                {
                    setTo = false;
                    s = s.Substring(1);
                    s = s.Trim();
                }

                if (s.Length <= 0)
                {
                    Debug.LogError("empty config variable name on line " + i);
                    continue;
                }

                Set<bool>(s, setTo);
            }
            else
            {
                string lhs = s.Substring(0, eqIdx);
                lhs = lhs.Trim();
                if (lhs.Length <= 0)
                {
                    Debug.LogError("empty config variable name on line " + i);
                    continue;
                }

                string rhs = s.Substring(eqIdx + 1);
                rhs = rhs.Trim();
                if (rhs.Length <= 0)
                {
                    Debug.LogError("missing config data on line " + i);
                    continue;
                }

                int intVal = 0;
                float floatVal = 0;
                bool boolVal = false;
                bool foundForSet = false;
                // The value's type is chosen from its form, in this order: quoted text, float,
                // int, bool.
                if (rhs[0] == '"')
                {
                    // string
                    int endIdx;
                    // endIdx is used as a length for Substring. For "abc" in quotes (5 chars) it
                    // is 3, giving abc. With no closing quote, everything after the opening quote
                    // is kept, and a lone quote gives an empty string.
                    if (rhs.Length > 1 && rhs[rhs.Length - 1] == '"')
                    {
                        endIdx = rhs.Length - 2;
                    }
                    else
                    {
                        endIdx = rhs.Length - 1;
                    }
                    rhs = rhs.Substring(1, endIdx);

                    foundForSet = Set<string>(lhs, rhs);
                }
                else if (float.TryParse(rhs, NumberStyles.Float, CultureInfo.InvariantCulture, out floatVal))
                {
                    // float
                    foundForSet = Set<float>(lhs, floatVal);
                    // Any integer text also parses as a float, so "5" first tries a float property
                    // and then falls back to an int one. Numeric text never reaches the bool
                    // branch, so "1" cannot set a bool.
                    if (!foundForSet && int.TryParse(rhs, out intVal))
                    {
                        foundForSet = Set<int>(lhs, intVal);
                    }
                }
                else if (int.TryParse(rhs, out intVal))
                {
                    // int
                    foundForSet = Set<int>(lhs, intVal);
                }
                else if (bool.TryParse(rhs, out boolVal))
                {
                    // bool
                    foundForSet = Set<bool>(lhs, boolVal);
                }

                // Reached when the text matched none of the forms or no attempt fit the property's
                // type. An unknown name gets this message as well as Set's own.
                if (!foundForSet)
                {
                    Debug.LogError("Config for '" + lhs + "' is the wrong type.");
                }
            }
        }
    }

    /// <summary>
    /// Looks up a public FConfig property by exact name and assigns the value only when its runtime
    /// type equals the property type, with no conversion. A null target works because the
    /// properties are static. Returns false silently on a type mismatch, and after logging when the
    /// name is unknown.
    /// </summary>
    public static bool Set<T>(string name, T value)
    {
        PropertyInfo propertyInfo = typeof(FConfig).GetProperty(name);
        if (propertyInfo != null)
        {
            if (propertyInfo.PropertyType == value.GetType())
            {
                propertyInfo.SetValue(null, value, null);
            }
            else
            {
                return false;
            }
        }

        else
        {
            Debug.LogError("'" + name + "' is not a defined config property.");
            return false;
        }

        return true;
    }
}

using System.Collections.Generic;

public static class FDictionaryExtensions
{
    /// <summary>
    /// The value under key as a string (JSON numbers and booleans too), or null when the key is missing.
    /// </summary>
    public static string GetStringValue( this Dictionary<string, object> dict, string key )
    {
        object value;
        if ( !dict.TryGetValue( key, out value ) || value == null )
            return null;
        return value.ToString();
    }
}

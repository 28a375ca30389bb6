/*
 * Static memory-debug helpers. The timer, usage-logging and memory-warning methods do nothing and
 * GetMemUsage reports 0, so only the two dump methods produce output. Each dump scans every object
 * that Resources.FindObjectsOfTypeAll returns and writes a framed report through FApp.Log.
 */
using System.Collections.Generic;
using UnityEngine;

public class FMemDebug
{
	public static void SetLogUsageTimer(float timeInSeconds, bool testFlightLog)
	{
	}

	public static void LogUsage(bool testFlightLog)
	{
	}
	
	// Memory usage is not tracked; always returns 0.
	public static uint GetMemUsage()
	{
		return 0;
	}
	
	public static void SimMemoryWarning()
	{
	}

	//------------------------------------------------------------------------
	// Debug stuff
	
	/// <summary>
	/// Log information on all textures we are aware of.
	/// </summary>
	public static void DumpTextures()
	{
		FApp.Log("=================== TEXTURES ===========================================", false, false);
		Texture2D[] images = Resources.FindObjectsOfTypeAll(typeof(Texture2D)) as Texture2D[];
		int totalPixels = 0;
		foreach(Texture2D img in images)
		{
			FApp.Log("   " + img.width + "x" + img.height + ": " + img.name + " (openglID: " + img.GetNativeTextureID() + ")", false, false);
			totalPixels += img.width * img.height;
		}
		
		// The estimate assumes 4 bytes per pixel: one 1024x1024 texture gives 1048576 pixels, and
		// 1048576 × 4 / 1024 / 1024 is 4 MB.
		FApp.Log("Total pixel count: " + totalPixels + " -- ~" + (totalPixels * 4 / 1024.0f / 1024.0f) + " MB if all uncompressed/no mips", false, false);
		FApp.Log("==================================================================", false, false);
	}
	
	public static void DumpObjectCounts()
	{
		FApp.Log("=================== OBJECT COUNTS ===========================================", false, false);
		Object[] objs = Resources.FindObjectsOfTypeAll(typeof(Object));
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach(Object obj in objs)
		{
			// Counts are keyed by the full runtime type name, so each subclass is tallied apart
			// from its base type.
			string type = (obj.GetType()).ToString();
			if(counts.ContainsKey(type))
				counts[type]++;
			else
				counts[type] = 1;
		}
		
		List<KeyValuePair<string, int>> gcCounts = new List<KeyValuePair<string, int>>(counts);
		gcCounts.Sort(delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
		              {
	    					// The comparison is reversed, so the list sorts by count in descending
	    					// order and the most common type is logged first.
	    					return nextPair.Value.CompareTo(firstPair.Value);
	  					}
		);
		foreach(KeyValuePair<string, int> pair in gcCounts)
		{
			FApp.Log("   " + pair.Key + ": " + pair.Value, false, false);
		}
		
		FApp.Log("==============================================================", false, false);
	}
	
}

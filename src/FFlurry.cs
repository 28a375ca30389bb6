/*
 * Forwards analytics events to the Android Flurry agent through Unity's Java bridge, optionally
 * with string parameters packed into a java.util.HashMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FFlurry
{
    public FFlurry()
    {
    }

	/// <summary>
	/// A single static handle to the Java FlurryAgent class, created on first use of FFlurry.
	/// </summary>
	private static AndroidJavaClass mFlurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent");

	public static void LogEvent(string name)
	{
		mFlurryAgent.CallStatic("logEvent", name);
		FApp.Log("Flurry event: " + name);
	}

	public static void LogEvent(string name, params string[] keysAndValues)
	{
		// Arguments alternate key and value. An odd count logs an error and sends nothing.
		if (keysAndValues.Length % 2 != 0)
		{
			Debug.LogError("LogEvent takes list of keys and values, so should have even length");
			return;
		}

		using (AndroidJavaObject jo = new AndroidJavaObject("java.util.HashMap"))
		{
			// The put method ID is resolved once per call and reused for each pair, with the
			// argument array refilled each time.
			IntPtr putMethodId = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put",
				"(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

			object[] objArgs = new object[2];

			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				// Each Java string is disposed right after put. The map holds its own reference to
				// the stored strings.
				using (AndroidJavaObject key = new AndroidJavaObject("java.lang.String", keysAndValues[i]))
				{
					using (AndroidJavaObject value = new AndroidJavaObject("java.lang.String", keysAndValues[i + 1]))
					{
						objArgs[0] = key;
						objArgs[1] = value;
						AndroidJNI.CallObjectMethod(jo.GetRawObject(), putMethodId, AndroidJNIHelper.CreateJNIArgArray(objArgs));
					}
				}
			}

			// Unlike the single-argument overload, this overload does not write the event to the
			// local log.
			mFlurryAgent.CallStatic("logEvent", name, jo);
		}
	}

	/// <summary>
	/// Same HashMap packing as the params overload, driven by the dictionary's pairs.
	/// </summary>
	public static void LogEvent(string name, Dictionary<string, string> parameters)
	{
		using (AndroidJavaObject jo = new AndroidJavaObject("java.util.HashMap"))
		{
			IntPtr putMethodId = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put",
				"(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

			object[] objArgs = new object[2];

			foreach (KeyValuePair<string, string> item in parameters)
			{
				using (AndroidJavaObject key = new AndroidJavaObject("java.lang.String", item.Key))
				{
					using (AndroidJavaObject value = new AndroidJavaObject("java.lang.String", item.Value))
					{
						objArgs[0] = key;
						objArgs[1] = value;
						AndroidJNI.CallObjectMethod(jo.GetRawObject(), putMethodId, AndroidJNIHelper.CreateJNIArgArray(objArgs));
					}
				}
			}

			mFlurryAgent.CallStatic("logEvent", name, jo);
		}
	}
}

using UnityEngine;



/// <summary>
/// A class with static helpers to runtime set and retrieve 
/// type information for game objects that are in the 
/// game scene or are within actual prefabs.
/// </summary>
public class FTypeManager
{
	/// <summary>
	/// Utility to convert a name selected in the Editor to an FType.
	/// </summary>
	public static FType GetTypeByName(string name)
	{
		// Starts as Unknown, so Unknown is what is returned if EnumTryParse leaves the ref
		// untouched.
		var outType = FType.Unknown;
		FUtil.EnumTryParse<FType>(name, ref outType);
		
		return outType;
	}
	
	/// <summary>
	/// Set the type at runtime.
	/// </summary>	
	public static void SetType(GameObject gameObject, FType type)
	{
		// Get the object's info record
		FTypeInfo info = gameObject.GetComponent<FTypeInfo>();
		
		// If not allocated yet, allocate one.
		if(info == null)
			info = gameObject.AddComponent<FTypeInfo>();
			
		// The component is added only on the first set; later calls reuse the same FTypeInfo.
		info.SetType(type);

	}
	
	/// <summary>
	/// Unset a type from a game object at runtime
	/// </summary>
	public static void UnsetType(GameObject gameObject, FType type)
	{
		FTypeInfo info = gameObject.GetComponent<FTypeInfo>();
		// An object without FTypeInfo holds no types, so nothing is added and the call does
		// nothing.
		if(info == null)
			return;
			
		info.UnsetType(type);
	}
	
	/// <summary>
	/// Returns true if the specified game object has an FType.
	/// </summary>
	public static bool IsType(GameObject gameObject, FType type)
	{
		FTypeInfo info = gameObject.GetComponent<FTypeInfo>();
		// No FTypeInfo means no types, so every query is false.
		if(info == null)
			return false;
			
		return info.IsType(type);
	}
	
	/// <summary>
	/// Returns true if the specified game object has any of the FType matching the FTypeArray.
	/// </summary>
	public static bool MatchesAnyType(GameObject gameObject, FTypeArray other)
	{
		FTypeInfo info = gameObject.GetComponent<FTypeInfo>();
		if(info == null)
			return false;
			
		return info.MatchesAnyType(other);
	}
	
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Use this simple class to notate a gameobject as being valid for loot,
/// and possibly configured with additional loot filtering.  By default,
/// any unrestricted gameobjects can be loot targets as identified by the
/// loot evaluation code.
/// </summary>
public class FLootTargetInfo : MonoBehaviour
{
	public FTypeArray AllowedTypes;
	public List<string> AllowedNames;
	
	/// <summary>
	/// Apply a random offset to the placed loot, bounded by these min/max points.
	/// </summary>
	public Vector3 OffsetMin = Vector3.zero;
	public Vector3 OffsetMax = Vector3.zero;
	public Vector3 OffsetQuantize = Vector3.zero;

	protected bool mHasOffset = false;

	/// <summary>
	/// Enabled internally to speed restriction lookups
	/// </summary>
	protected bool mHasRestrictions = false;
	
	public bool HasRestrictions
	{
		get
		{
			return mHasRestrictions;
		}
	}
	
	// Offsets and quanta at or below this amount are ignored
	private const float cMinQuantum = 0.001f;
	
	private void Awake ()
	{
		if(Mathf.Abs(OffsetMin.x) > cMinQuantum || Mathf.Abs(OffsetMin.y) > cMinQuantum || Mathf.Abs(OffsetMin.z) > cMinQuantum ||
		   Mathf.Abs(OffsetMax.x) > cMinQuantum || Mathf.Abs(OffsetMax.y) > cMinQuantum || Mathf.Abs(OffsetMax.z) > cMinQuantum)
		{
			mHasOffset = true;
		}

		if(AllowedTypes != null || (AllowedNames != null && AllowedNames.Count > 0))
		{
			mHasRestrictions = true;
		}
	}
	
	/// <summary>
	/// Invoked by loot instantiation code, so this isn't real const
	/// </summary>
	public Vector3 GetOffset()
	{
		if(!mHasOffset)
			return Vector3.zero;
		
		Vector3 offset = new Vector3(
			FApp.Random.RangeFloat(OffsetMin.x, OffsetMax.x),
			FApp.Random.RangeFloat(OffsetMin.y, OffsetMax.y),
			FApp.Random.RangeFloat(OffsetMin.z, OffsetMax.z));
		
		if(OffsetQuantize.x > cMinQuantum)
			offset.x = Mathf.Round(offset.x / OffsetQuantize.x) * OffsetQuantize.x;
		if(OffsetQuantize.y > cMinQuantum)
			offset.y = Mathf.Round(offset.y / OffsetQuantize.y) * OffsetQuantize.y;
		if(OffsetQuantize.z > cMinQuantum)
			offset.z = Mathf.Round(offset.z / OffsetQuantize.z) * OffsetQuantize.z;
		
		return offset;
	}

	public bool IsAllowed(GameObject prefab)
	{
		if(!HasRestrictions)
			return true;
		
		if(prefab == null)
			return false;

		if(FTypeManager.MatchesAnyType(prefab, AllowedTypes))
			return true;

		if(AllowedNames.Contains(prefab.name))
			return true;
					
		return false;
	}
}

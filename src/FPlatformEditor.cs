using UnityEngine;

/// <summary>
/// This is a class to be used in structural mode which records level geometry. In play
/// mode it sets the Z-coord of its piece. Its purpose is to allow loading stage data while
/// editing levels as gray-box.
/// </summary>
[ExecuteInEditMode]
public class FPlatformEditor : MonoBehaviour
{
	/// <summary>
	/// The different types of parts that can be placed in a platform scene. This
	/// encodes the Z-coord they should be placed at. See FPlatformTags.cs for
	/// info on why this is important.
	/// </summary>
	public enum PartType
	{
		Platform = 0, // Top-level platform
		
		Wall, // Double (?) wall at Z-coord = 10
		ForegroundItem, // Stuff that appears in the foreground of the platform, at Z-coord < 0
		BackgroundItem, // Stuff that appears behind the platform, at Z-coord > 0
		WallDecoration, // Pieces of wall with Z-coord < 10 so that they render in front of the wall
		ElevatorRoomRight, // Insides of the elevator (lift) being in the background and so rendering behind its robot shell decoration
		FreeZ, // Proper editor should not edit its z coord.
		
		SplitPlatform, // Platform which is named *.Split, but functions as a regular platform
	}
	
	/// <summary>
	/// The type of platform piece, so that we can scoop it up and categorize it for export into
	/// the stage data format.
	/// </summary>
	public PartType Type = PartType.Platform;
	
	// Last recorded position
	protected Vector3 mLastPos;

	#region MonoBehaviour Overrides
	private void Awake()
	{
	}
	
	/// <summary>
	/// In play mode fix up the Z-coord of non-platform pieces; otherwise record the position.
	/// </summary>
	private void Start()
	{
		if (Application.isPlaying)
		{
			if (Type != PartType.Platform)
			{
				FixupZ();
			}
			return;
		}
		mLastPos = gameObject.transform.position;
	}
	#endregion

	#region Methods
	private void SnapToGlobalGrid()
	{
		Vector3 pos = gameObject.transform.position;
		pos.x = 0.25f * Mathf.Round(4.0f*pos.x);
		pos.y = 0.25f * Mathf.Round(4.0f*pos.y);
		gameObject.transform.position = pos;
	}
	
	private static bool checkXYOverlap(Bounds a, Bounds b)
	{
		if (a.min.x > b.max.x-0.001f)
		{
			return false;
		}
		if (b.min.x > a.max.x-0.001f)
		{
			return false;
		}
		if (a.min.y > b.max.y-0.001f)
		{
			return false;
		}
		if (b.min.y > a.max.y-0.001f)
		{
			return false;
		}
		return true;
	}
	
	private GameObject FindLeftmostOverlapping(bool leftOfSelf)
	{
		Bounds selfBounds;
		if (!FUtil.GetBoundsRecursive(gameObject, out selfBounds))
		{
			return null;
		}
		Collider[] overlappingColliders = Physics.OverlapSphere(gameObject.transform.position, selfBounds.extents.magnitude + 6f);
		GameObject closestGameObject = null;
		float closestMinX;
		if (leftOfSelf)
		{
			closestMinX = selfBounds.min.x;
		}
		else
		{
			closestMinX = System.Single.MaxValue;
		}
		foreach (Collider overlappingCollider in overlappingColliders)
		{
			GameObject g = overlappingCollider.gameObject;
			FPlatformEditor pe = g.GetComponent<FPlatformEditor>();
			if (pe == null)
			{
				if (g.transform.parent == null)
				{
					continue;
				}
				g = g.transform.parent.gameObject;
				if (g == null)
				{
					continue;
				}
				pe = g.GetComponent<FPlatformEditor>();
				if (pe == null)
				{
					continue;
				}
			}
			if (pe.Type != PartType.Platform)
			{
				continue;
			}
			if (g == gameObject)
			{
				continue;
			}
			Bounds otherBounds;
			if (!FUtil.GetBoundsRecursive(g, out otherBounds))
			{
				continue;
			}
			float otherMinX = otherBounds.min.x;
			if (otherMinX >= closestMinX)
			{
				continue;
			}
			if (!leftOfSelf)
			{
				if (otherBounds.center.x <= selfBounds.center.x)
				{
					continue;
				}
			}
			if (!checkXYOverlap(selfBounds, otherBounds))
			{
				continue;
			}
			closestMinX = otherMinX;
			closestGameObject = g;
		}
		return closestGameObject;
	}
	
	// Start z at same meaning of platform child z, and increment by 0.01 going right
	private void FixupZGoRight(float z)
	{
		Vector3 pos = gameObject.transform.position;
		pos.z = z;
		gameObject.transform.position = pos;
		GameObject overlapSortedLeftmost = FindLeftmostOverlapping(false);
		if (overlapSortedLeftmost != null)
		{
			overlapSortedLeftmost.GetComponent<FPlatformEditor>().FixupZGoRight(z+0.01f);
		}
	}
	
	private void FixupZ()
	{
		if (Type == PartType.FreeZ) {
			return;
		}
		if (Type == PartType.Platform)
		{
			GameObject overlapSortedLeftmost = FindLeftmostOverlapping(true);
			if (overlapSortedLeftmost == null)
			{
				FixupZGoRight(2);
				return;
			}
			overlapSortedLeftmost.GetComponent<FPlatformEditor>().FixupZ();
		}
		else
		{
			// Default z = 0
			float z = 0f;
			
			// Z = 10
			if (Type == PartType.Wall)
			{
				z = 10f;
			}
			
			// Z = 9.95
			else if (Type == PartType.WallDecoration)
			{
				z = 9.95f;
			}
			
			// Z = 9
			else if (Type == PartType.ElevatorRoomRight)
			{
				z = 9f;
			}
			
			// Z = -1
			else if (Type == PartType.ForegroundItem)
			{
				z = -1f;
			}
			
			// Z = 1.9
			else if (Type == PartType.BackgroundItem)
			{
				z = 1.9f;
			}
			
			// Z = 2
			else if (Type == PartType.SplitPlatform)
			{
				z = 2f;
			}
			
			// Set it
			Vector3 pos = gameObject.transform.position;
			pos.z = z;
			gameObject.transform.position = pos;
		}
	}
	#endregion
}

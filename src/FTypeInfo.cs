using UnityEngine;



/// <summary>
/// FTypeInfo ties an FTypeArray to a GameObject.
/// Game logic can set/get the type of any object at runtime. 
/// </summary>
public class FTypeInfo : MonoBehaviour 
{
	public FTypeArray ProtoTypeArray;			//<-- The type info ich will be using. This is the prototype type array. Shared across multiple instance of an object.

	protected FTypeArray mTypeArray;			//<-- This is our own type array instance which filled in if we change the type of an object. Filled in ahead of time to allow quick type switch at runtime.


	/// <summary>
	/// Returns the current type array (either the proto or our own instance if we've changed type of this object).  
	/// </summary>
	public FTypeArray TypeArray
	{
		get
		{
			if(mTypeArray != null)
				return mTypeArray;
			return ProtoTypeArray;
		}
	}

	public void Awake()
	{
		// Set the copy of the proto array to start so that it's already allocated.
		mTypeArray = ProtoTypeArray;
	}

	/// <summary>
	/// Swaps our TypeArray pointer to the work copy in mTypeArray, in case this pooled object has changed type.
	/// </summary>
	protected void MakeOwnInstance()
	{
		// First time the object goes from its proto-type array to its own (this is lazy instantiation)
		if(mTypeArray == null) 
		{
			mTypeArray = new FTypeArray();
		}
			
		// Copy of the proto instance
		if(System.Object.ReferenceEquals(mTypeArray, ProtoTypeArray))
			mTypeArray = ProtoTypeArray.DeepCopy();
	}

	/// <summary>
	/// Set the type flag for this game object.
	/// </summary>
	public void SetType(FType type)
	{
		if(IsType(type))
			return;
		
		MakeOwnInstance();
		
		mTypeArray.SetType(type);
	}

	/// <summary>
	/// Unsets a type for this game object.
	/// All object default to unknown - so you can not unset that.
	/// </summary>
	public void UnsetType(FType type)
	{
		// If we don't have that type, then trying to unset it
		// is not going to do anything so we can just bail.
		if(!IsType(type))
			return;
		
		MakeOwnInstance();
		
		// Remove the type flag
		mTypeArray.UnsetType(type);
	}

	/// <summary>
	/// Returns true if this game object has a specific FType flag.
	/// </summary>
	public bool IsType(FType type)
	{
		if(TypeArray == null)
			return false;
			
		return TypeArray.IsType(type);
	}
	
	/// <summary>
	/// Returns true if this game object has *any* of the FType flags specified.
	/// </summary>
	public bool MatchesAnyType(FTypeArray other)
	{
		if(other == null || TypeArray == null)
			return false;
		
		return TypeArray.MatchesAnyType(other);
	}
}

using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class FTypeArray : ScriptableObject
{
    [SerializeField] protected List< bool > mTypeList = new List<bool>();
    
    //-----------------------------------------------------------------------------
    /// <summary>
    /// Return a deep copy
    /// </summary>
    public FTypeArray DeepCopy()
    {
        FTypeArray typeArray = FTypeArray.CreateInstance<FTypeArray>();
        typeArray.mTypeList = new List<bool>( mTypeList );
        return typeArray;
    }
    
    //-----------------------------------------------------------------------------
    // Member Methods
    //-----------------------------------------------------------------------------
    
	/// <summary>
	/// Set the specified type's flag explicitly.
    /// This grows the array as needed.
    /// </summary>
	/// <param name='type'>
	/// Type to set the flag for.
	/// </param>
    public void SetType( FType type )
    {
        int index = (int)type;
        if ( index < 0 )
        {
            Debug.LogError( "trying to set invalid type " + (int)type );
            return;
        }

        // expand the list as needed
        while(index >= mTypeList.Count)
        {
            mTypeList.Add( false );
        }

        // set
        mTypeList[ index ] = true;
    }

	/// <summary>
	/// Clear the specified type's flag.
	/// </summary>
	/// <param name='type'>
	/// Type to clear the flag for.
	/// </param>
    public void UnsetType( FType type )
    {
        int index = (int)type;
        if ( index < 0 )
        {
            Debug.LogError( "trying to unset invalid type " + (int)type );
            return;
        }
        
        // can't clear what doesn't exist
        if ( index >= mTypeList.Count )
        {
            return;
        }

        // unset
        mTypeList[ index ] = false;
    }

	/// <summary>
	/// Sets or unsets the specified type's flag explicitly.
	/// </summary>
	/// <param name='type'>
	/// Type to set the flag for.
	/// </param>
	/// <param name='isSet'>
	/// True to set the flag, false to clear the flag.
	/// </param>
    public void SetTypeToValue( FType type, bool isSet )
    {
        if ( isSet )
        {
            SetType( type );
        }
        else
        {
            UnsetType( type );
        }
    }

	/// <summary>
	/// Returns whether the specified type's flag is set.
	/// </summary>
	/// <returns>
	/// True if the specified type's flag is set, false otherwise.
	/// </returns>
	/// <param name='type'>
	/// Type to check the flag for.
	/// </param>
    public bool IsType( FType type )
    {
        int index = (int)type;
        if ( index < 0 )
        {
            Debug.LogError( "trying to test for invalid type " + (int)type );
            return false;
        }

        if ( index >= mTypeList.Count )
        {
            return false;
        }

        return mTypeList[ index ];
    }

    /// <summary>
    /// Returns true if any type set in this array is also set in the other.
    /// </summary>
    public bool MatchesAnyType( FTypeArray other )
    {
        int count = Mathf.Min( mTypeList.Count, other.mTypeList.Count );
        for ( int i = 0; i < count; ++i )
        {
            if ( mTypeList[ i ] && other.mTypeList[ i ] )
            {
                return true;
            }
        }

        return false;
    }
}

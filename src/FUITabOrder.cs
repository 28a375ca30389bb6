using UnityEngine;



/// \ingroup UI
/// @{

//*************************************
///<summary>
///FUITabOrder allows for tab navigation of the UI.
///</summary>
[AddComponentMenu("DordeLin/UI/TabOrder")]
public class FUITabOrder : MonoBehaviour
{
	/// <summary>
	/// Any of the four links may be null; nothing in this class reads them.
	/// </summary>
	public GameObject TabOrderUp;				///< FUITabOrder pointer, representing the next gui component up in the heirarchy.	
	public GameObject TabOrderDown;				///< FUITabOrder pointer, representing the next gui component down in the heirarchy.	
	public GameObject TabOrderLeft;				///< FUITabOrder pointer, representing the next gui component left in the heirarchy.	
	public GameObject TabOrderRight;			///< FUITabOrder pointer, representing the next gui component right in the heirarchy.	

    ///<summary>
    ///Constructor
    ///</summary> 
    public FUITabOrder() { }

    
	//*************************************
	///<summary>
	///Does nothing.
	///</summary>
	/// <param name="key">Input Keycode-key</param>
	void OnKey(KeyCode key)
	{

	}
}

//*************************************
/// @}

/*
 * On Start, fills the assigned label with the next tip, but only once rooms are loaded.
 */
using UnityEngine;

public class FGetTipText : MonoBehaviour
{
	public UILabel Label;
			
	public FGetTipText() { }
		
	public void Start()
	{
		if (Label == null)
		{
			Debug.LogError("No label to put tip text into");
			return;
		}
		
		if (!FApp.RoomsLoaded)
		{
			return;
		}
		
		Label.text = FTipManager.GetNextTip();
	}
}

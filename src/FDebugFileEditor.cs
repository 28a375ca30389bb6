/// <summary>
/// Debug file editor
/// </summary>
public class FDebugFileEditor
{
	/// <summary>
	/// Show the the file editor with the given filename, and the given callbacks
	/// </summary>
	/// <param name="filename">Filename with the text contents</param>
	/// <param name="saveMethod">(Optional: pass null to disable) The method to use to save the file (usually the method the editor puppet uses to save the file)</param>
	/// <param name="cancelMethod">(Optional: pass null to disable) The method to use to cancel saving the file</param>
	public static void Show( string filename, string saveMethod = null, string cancelMethod = null )
	{
	}
}

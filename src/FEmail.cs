/*
 * Email sending stub: SendWithImageAndLog ignores every argument and always returns false, so
 * nothing is sent.
 */
using UnityEngine;

public class FEmail
{
	public static bool SendWithImageAndLog( string recipient, string title, string body, string imageFilename, float jpgCompressionQuality, string logFilename, string sendMethod = null, string cancelMethod = null )
	{
		return false;
	}
}

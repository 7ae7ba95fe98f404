using UnityEngine;


public class UniWebViewHelper {

	/// <summary>
	/// Checks whether the game is running on an iOS device with a screen resolution of "double retina"
	/// </summary>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public static bool RunningOnRetinaIOS ()
	{
		// Always false here, so callers treat every device as non-retina.
		return false;
	}
	
}

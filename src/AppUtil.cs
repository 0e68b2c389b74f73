using UnityEngine;

/// <summary>
/// The app's own version, saved with each game (GameState.pVer) and compared by NBUtils.versionStrToInt.
/// </summary>
public static class AppUtil
{
	public static string VersionString()
	{
		return "1.0.0";
	}
}

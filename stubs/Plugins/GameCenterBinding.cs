// Stand-in for the Game Center sign-in and achievements service.
// The local player is signed in once authenticateLocalPlayer is called; the achievements view is not shown, only printed.
using UnityEngine;

public class GameCenterBinding
{
	private static bool authenticated;

	public static bool isPlayerAuthenticated()
	{
		Debug.Log("GameCenterBinding.isPlayerAuthenticated: " + authenticated);
		return authenticated;
	}

	public static void authenticateLocalPlayer()
	{
		Debug.Log("GameCenterBinding.authenticateLocalPlayer: the local player is signed in");
		authenticated = true;
	}

	public static void showAchievements()
	{
		Debug.Log("GameCenterBinding.showAchievements: the achievements view would open");
	}
}

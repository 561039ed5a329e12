using UnityEngine;

public static class AdjustScreen
{
	// The touch areas are laid out for a 960 pixel wide screen.
	public static float GetGUIRatio()
	{
		return Screen.width / 960f;
	}
}

/*
 * Shows or hides the loading picture when asked.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public void SetDisplay(bool display)
	{
		guiTexture.enabled = display;
	}
}

using UnityEngine;

public class DisplayNumbers : MonoBehaviour
{
	// A negative number clears the display. The text may sit on a child, so that hiding the
	// children hides the number.
	public void UpdateNumber(int number)
	{
		GUIText text = GetComponentInChildren<GUIText>();
		if (text)
			text.text = number >= 0 ? number.ToString() : "";
	}
}

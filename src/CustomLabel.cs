using UnityEngine;

public class CustomLabel : MonoBehaviour
{
	// Shows or hides the label's texture and text together.
	public void LabelEnabled(bool enabled)
	{
		if (guiTexture)
			guiTexture.enabled = enabled;
		if (guiText)
			guiText.enabled = enabled;
	}
}

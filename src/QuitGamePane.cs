/*
 * A quit confirmation pane: its textures and its Yes and No buttons are shown or hidden together.
 * Yes quits the application and No hides the pane again.
 */
using UnityEngine;

public class QuitGamePane : MonoBehaviour
{
	private GUITexture[] guiLabel;
	private GUITextureButton quitYesButton = null;
	private GUITextureButton quitNoButton = null;

	void Start()
	{
		// Taken once here, so textures added later are not toggled; the pane's own texture is
		// included.
		guiLabel = GetComponentsInChildren<GUITexture>();

		quitYesButton = transform.Find("QuitYesButton").gameObject.GetComponent<GUITextureButton>();
		quitNoButton = transform.Find("QuitNoButton").gameObject.GetComponent<GUITextureButton>();
		quitYesButton.buttonEventHandler += OnButtonClick;
		quitNoButton.buttonEventHandler += OnButtonClick;

		// Starts hidden. setDisplay uses the fields filled above, so it needs Start to have run.
		setDisplay(false);
	}

	void OnButtonClick(string buttonName)
	{
		if (buttonName == "Yes")
		{
			Application.Quit();
		}
		else if (buttonName == "No")
		{
			setDisplay(false);
		}
	}

	public void setDisplay(bool display)
	{
		foreach (GUITexture curLabel in guiLabel)
		{
			curLabel.enabled = display;
		}
		quitYesButton.gameObject.active = display;
		quitNoButton.gameObject.active = display;
	}
}

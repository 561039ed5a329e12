/*
 * Shows one achievement's icon and description, visible only while Update finds the factory on the
 * achievement screen; SetAchDisplay fills the slot from the factory's data.
 */
using UnityEngine;

public class AchDisplaySlot : MonoBehaviour
{
	public GUITexture icon;
	public GUITexture desc;

	private StartFactory factoryScript;

	void Start()
	{
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}

	void Update()
	{
		bool shown = factoryScript.GetFactoryState() == StartFactory.FactoryState.Achievement;
		icon.enabled = shown;
		desc.enabled = shown;
	}

	// Shows the achievement, dimmed while it is not achieved.
	public void SetAchDisplay(int id)
	{
		RobotSelection.AchievementProperty achProp = factoryScript.GetAchievementProperty(id);
		// For an id with no property, the slot keeps its previous textures and colours.
		if (achProp == null)
			return;

		icon.texture = achProp.icon;
		desc.texture = achProp.desc;
		float c = factoryScript.GetAchieved(id) ? factoryScript.brightColor : factoryScript.dimColor;
		// The alpha is brightColor in both cases, so only the gray level tells an unachieved one
		// apart.
		icon.color = new Color(c, c, c, factoryScript.brightColor);
		desc.color = new Color(c, c, c, factoryScript.brightColor);
	}
}

/*
 * Each frame, turns its GUITexture on or off to follow StartFactory's screen state, by the
 * selection kind set in the Inspector; SetSubTitleTexture swaps the image it shows.
 */
using UnityEngine;

public class SelectionSlot : MonoBehaviour
{
	public enum SelectionType
	{
		Slot,
		SubTitle,
		SpecTitle,
		Map,
	};

	public SelectionType selectionType;

	private StartFactory factoryScript;

	void Start()
	{
		// The factory is looked up by object name once, in Start, so an object named StartFactory
		// must already be in the scene before Update reads its state every frame.
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}

	// Map slots show while a map is chosen, the others while a part kind is browsed.
	void Update()
	{
		if (selectionType == SelectionType.Map)
			guiTexture.enabled = factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseMap;
		else
			guiTexture.enabled = factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot &&
			                     factoryScript.GetChooseRobotState() > StartFactory.ChooseRobotState.Undefined;
	}

	public SelectionType GetSelectionType()
	{
		return selectionType;
	}

	public void SetSubTitleTexture(Texture texture)
	{
		guiTexture.texture = texture;
	}
}

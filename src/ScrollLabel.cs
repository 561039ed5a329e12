using UnityEngine;

public class ScrollLabel : MonoBehaviour
{
	private StartFactory factoryScript;
	private bool shown = true;

	void Start()
	{
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}

	// The hint to scroll shows while parts or maps are browsed, until they have been scrolled once.
	void Update()
	{
		bool browsing = (factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot &&
		                 factoryScript.GetChooseRobotState() > StartFactory.ChooseRobotState.Undefined) ||
		                factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseMap;
		guiTexture.enabled = shown && browsing;
	}

	public void SetShown(bool shown)
	{
		this.shown = shown;
	}
}

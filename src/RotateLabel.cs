using UnityEngine;

public class RotateLabel : MonoBehaviour
{
	private StartFactory factoryScript;
	private bool shown = true;

	void Start()
	{
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}

	// The hint to rotate the robot shows in the garage until the robot has been rotated once.
	void Update()
	{
		guiTexture.enabled = shown && factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot;
	}

	public void SetShown(bool shown)
	{
		this.shown = shown;
	}
}

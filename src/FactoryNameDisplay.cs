using UnityEngine;

public class FactoryNameDisplay : CustomLabel {
	
	private StartFactory factoryScript;
	
	// Use this for initialization
	void Start () {
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}
	
	// Update is called once per frame
	void Update () {
		// Shown only at the robot overview (no part kind chosen), when the equip button is hidden.
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot 
		&& factoryScript.GetChooseRobotState() == StartFactory.ChooseRobotState.Undefined) {
			LabelEnabled(true);
		}
		else {
			LabelEnabled(false);
		}
	}
}

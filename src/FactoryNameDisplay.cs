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
		// Shown only at the ROBOT step of robot selection, when the equip button is hidden.
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot 
		&& factoryScript.GetChooseRobotState() == StartFactory.RobotSelectionState.ROBOT) {
			LabelEnabled(true);
		}
		else {
			LabelEnabled(false);
		}
	}
}

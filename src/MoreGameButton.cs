/*
 * A touch or mouse button that opens the EGAME "more games" page. It removes itself unless that
 * pay method is in use, and it responds only while the factory is choosing a robot.
 */
using UnityEngine;

public class MoreGameButton : CustomButtonTextures {

	private GUITexture gui;
	private StartFactory factoryScript;
	bool touchBegan;
	
	// Use this for initialization
	void Start () {
		ItemMallManager ims = ItemMallManager.Instance();
		if (ims == null || ims.androidPayMethod != ItemMallManager.AndroidPayMethod.EGAME)
		{
			Destroy (this.gameObject);	// remove this button unless egame is used.
			return;
		}
		
		GameObject gObj = GameObject.Find("StartFactory");
		factoryScript = gObj.GetComponent<StartFactory>();
		
		gui = GetComponent<GUITexture>();
		touchBegan = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (factoryScript == null) {
			return;		// removed in Start; the destroy takes effect at the end of the frame
		}
		if (factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot && 
			factoryScript.GetChooseRobotState() == StartFactory.ChooseRobotState.Undefined) {

			ButtonEnabled(true);
			
			int count = Input.touchCount;
			if (count > 0) {
				// Only the first touch over the button is used; the break after the switch ends
				// the loop.
				for (int i=0; i<count; i++) {
					Touch touch = Input.GetTouch(i);
					if(gui.HitTest(touch.position, Camera.main)) {
						switch (touch.phase) {
						// The action runs only when a touch that began on the button also ends on
						// it; any other phase resets the flag.
						case TouchPhase.Began:
							touchBegan = true;
							break;
						case TouchPhase.Stationary:
						case TouchPhase.Moved:
							break;
						case TouchPhase.Ended:
							if(touchBegan) {
								PerformAction();
							}
							touchBegan = false;
							break;
						default:
							touchBegan = false;
							break;
						}  
						break;
					}
				}
			}
		}
		else {
			// Outside robot selection, the button is disabled and any pending press is cleared.
			ButtonEnabled (false);
			Touched(false);
			touchBegan = false;
		}
	}
	
	void OnMouseDown () {
		PerformAction();
	}
	
	private void PerformAction() {
		EGamePlugin.moreGame();
	}	
}

/*
 * Drives an exit button that works only while the factory is in the Open state. Start deactivates
 * it unless ItemMallManager exists with one of four Android pay methods. Touches are scanned until
 * one is over the button. A touch must begin on it to highlight or fire. PerformAction hands exit
 * to the CM or eGame plugin, or otherwise opens QuitGamePane or quits the application.
 */
using UnityEngine;

public class ExitButton : CustomButtonTextures
{

	private GUITexture gui;
	private StartFactory factoryScript;
	private bool touchBegan;
	
	void Start() {
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
		gui = GetComponent<GUITexture>();
		touchBegan = false;
		
		ItemMallManager imMgr = ItemMallManager.Instance();
		// Deactivating the object also stops its Update and mouse events, so the button only runs
		// under UNICOM_VAC, CM, EGAME or MMPAY_UNICOM_VAC.
		if(imMgr==null ||
		   (imMgr.androidPayMethod != ItemMallManager.AndroidPayMethod.UNICOM_VAC
		   && imMgr.androidPayMethod != ItemMallManager.AndroidPayMethod.CM
		   && imMgr.androidPayMethod != ItemMallManager.AndroidPayMethod.EGAME
		   && imMgr.androidPayMethod != ItemMallManager.AndroidPayMethod.MMPAY_UNICOM_VAC)) {
			
			gameObject.active = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.Open) {
			ButtonEnabled(true);
			int count = Input.touchCount;
				
			// Unlike the other buttons, any number of touches is allowed; the first one over the
			// button is handled and the loop stops.
			for(int i = 0; i < count; i++) {
				Touch touch = Input.GetTouch(i);
				if(gui.HitTest(touch.position, Camera.main)) {
					switch(touch.phase) {
					case TouchPhase.Began:
						touchBegan = true;
						Touched(true);
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						if(touchBegan) {
							Touched(true);
						}
						break;
					case TouchPhase.Ended:
						if(touchBegan) {
							PerformAction();	
						}
						
						touchBegan = false;
						Touched(false);
						break;
					default:
						touchBegan = false;
						Touched(false);
						break;
					}
					break;
				}
				else {
					Touched(false);
				}
			}			
		}
		else {
			ButtonEnabled(false);
			Touched(false);
			// Clearing touchBegan outside Open stops a touch held across a state change from
			// firing on a later Ended.
			touchBegan = false;
		}
	}
	
	void OnMouseDown() {
		PerformAction();
	}
	
	void PerformAction() {
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.Open) {
			PlaySound();
			
			ItemMallManager imMgr = ItemMallManager.Instance();
			if(imMgr!=null && imMgr.androidPayMethod == ItemMallManager.AndroidPayMethod.CM) {
				//call exit game function inside cm plugin
				CMPlugin.exitGame();
			}
			else if(imMgr!=null && imMgr.androidPayMethod == ItemMallManager.AndroidPayMethod.EGAME) {
				//call exit game function inside eGame plugin
				EGamePlugin.exitGame();
			}
			else {
				// Reached for UNICOM_VAC and MMPAY_UNICOM_VAC; the quit pane is preferred, and
				// Application.Quit is used only when no QuitGamePane object or component is found.
				GameObject oPane = GameObject.Find("QuitGamePane");
				QuitGamePane quitGamePane = (oPane != null) ? oPane.GetComponent<QuitGamePane>() : null;
				if(quitGamePane != null)
				{
					quitGamePane.setDisplay(true);
				}
				else
				{
					Application.Quit();
				}
			}
		}
	}
}

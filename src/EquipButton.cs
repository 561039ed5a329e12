/*
 * Drives the equip button on the robot factory screen, equipping the current selection through
 * StartFactory. Each frame it reads the factory state. Once a part kind is chosen and the factory
 * reports a different selection, the button is pressable if that selection is enabled. It instead
 * shows equippedTexture if IsAchItem gives a non-negative result, and is disabled otherwise. A
 * single touch must begin and end on the button to equip, and mouse clicks go straight to
 * PerformAction.
 */
using UnityEngine;

public class EquipButton : CustomButtonTextures {
	public Texture equippedTexture;
	
	private StartFactory factoryScript;
	private GUITexture gui;
	private bool touchBegan;
	
	void Start () {
		GameObject factory = GameObject.Find("StartFactory");
		// Requires an object named StartFactory in the scene; without it Find returns null and
		// this line throws.
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
		
		gui = GetComponent<GUITexture>();
		touchBegan = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Only once a part kind is chosen; FactoryNameDisplay covers the robot overview
		// itself.
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot &&
		   factoryScript.GetChooseRobotState() > StartFactory.ChooseRobotState.Undefined) {
			   
			if( factoryScript.IsDifferentSelection() ) {
				// Clears the pressed look every frame; a touch still over the button sets it again
				// below.
				Touched(false);
				if ( factoryScript.IsEnabled(factoryScript.GetCurSelectionId()) ) {
					//equip button
					ButtonEnabled(true);
					 
					int count = Input.touchCount;
					// Only a single-finger touch is handled; with two or more fingers down the
					// button ignores input that frame.
					if(count == 1) {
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
									Touched(true);
									break;
								case TouchPhase.Ended:
									// A touch that started elsewhere and slid onto the button ends
									// here without equipping.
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
								// Leaves the touch loop once the touch over the button has been
								// handled.
								break;
							}
							else {
								Touched(false);
							}
						}
					}					
				}
				else if (factoryScript.IsAchItem(factoryScript.GetCurSelectionId()) >= 0) {
					//equipped button
					ButtonEnabled(true);
					guiTexture.texture = equippedTexture;
				}
				else {
					//unavailable
					ButtonEnabled(false);
					Touched(false);
				}
				
			}
			else {
				ButtonEnabled(true);
				guiTexture.texture = equippedTexture;
			}
			
			
		}
		else {
			ButtonEnabled(false);
			Touched(false);
		}
		
	}
	
	void OnMouseDown() {
		if( factoryScript.IsDifferentSelection() ) {
			PerformAction();
		}
		else {
			Debug.Log("no action");
		}
	}
	
	
	void PerformAction() {
		// Taps do nothing while EquipPane is displayed.
		if(EquipPane.Instance.IsDisplay)
			return;
		
		// Rechecked here because OnMouseDown reaches this method without going through Update's
		// branches.
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot &&
		   factoryScript.GetChooseRobotState() > StartFactory.ChooseRobotState.Undefined &&
		   factoryScript.IsEnabled(factoryScript.GetCurSelectionId())) {
			   
			   PlaySound();
			   factoryScript.SetEquipId();
		}
		
	}
	
}

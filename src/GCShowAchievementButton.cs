/*
 * Drives a Game Center achievements button that is kept only in non-lite iPhone builds and is
 * destroyed in Start everywhere else. It is enabled while the factory is in the Achievement or
 * Open state. A single touch that begins and ends on it, or a mouse click, runs PerformAction.
 */
using UnityEngine;

public class GCShowAchievementButton : CustomButtonTextures {
	
	private GUITexture gui;
	private StartFactory factoryScript;
	private bool touchBegan;
	
	void Start() {	
		if(Application.platform == RuntimePlatform.IPhonePlayer && !IronSlaysMain.isLite) {
			GameObject factory = GameObject.Find("StartFactory");
			factoryScript = factory.GetComponent("StartFactory") as StartFactory;
			gui = GetComponent<GUITexture>();
			touchBegan = false;
		}
		else {
			Object.Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update() {
		if(factoryScript == null) {
			return;		// removed in Start; the destroy takes effect at the end of the frame
		}
		if(factoryScript.GetFactoryState() == StartFactory.FactoryState.Achievement || factoryScript.GetFactoryState() == StartFactory.FactoryState.Open) {
			ButtonEnabled(true);
			
			int count = Input.touchCount;
			
			// Multi-finger input is ignored; only a lone touch can press the button.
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
							// Ending a touch that did not begin on the button only resets the
							// pressed look.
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
		}
		else {
			ButtonEnabled(false);
			Touched(false);
		}
	}
	
	void OnMouseDown() {
		PerformAction();
	}
	
	void PerformAction() {
		PlaySound();
		if(!IronSlaysMain.isLite) {
			// If the player is not authenticated, a tap only starts authentication; achievements
			// appear on a later tap once authenticated.
			if(GameCenterBinding.isPlayerAuthenticated()) {
				GameCenterBinding.showAchievements();
			}
			else {
				GameCenterBinding.authenticateLocalPlayer();
			}
		}
	}
}

/*
 * Runs the menu scene in which the player picks robot parts and a map before a level loads. A
 * FactoryState machine, changed only through SetFactoryState, moves from the opening screen
 * through a camera rise into part selection, map selection and scene loading. SetChooseRobotState
 * builds selectionArray for one part category from RobotSelection data. UpdateSelectionSlot then
 * redraws the slots, spec icons and prices around curSelectionId, and Display rebuilds the preview
 * robot on the stage. Update turns keys and one tracked touch into steps. Purchases are written to
 * IronSlaysMain, and item-mall results come back through static ItemMallManager events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most public methods read chooseRobotState to decide which RobotSelection array an id indexes. An
/// id means something only together with the category that is currently open.
/// </summary>
public class StartFactory : MonoBehaviour
{
	/// <summary>
	/// Screens of the menu. factoryState starts as Undefined and only SetFactoryState changes it,
	/// running the camera, GUI and loading work for the new state.
	/// </summary>
	public enum FactoryState
	{
		Undefined,
		Story,
		Open,
		Start,
		Achievement,
		MoveCam,
		ChooseRobot,
		ChooseMap,
		ChooseAutoAim,
		EnterGameLevel,
	};

	/// <summary>
	/// Part category being edited. Undefined means no category is open. Several checks use "&gt;
	/// Undefined" to mean "some category is open", so Undefined has to stay the first member.
	/// </summary>
	public enum ChooseRobotState
	{
		Undefined,
		Body,
		Booster,
		MainWeapon,
		SubWeaponA,
		SubWeaponB,
		Core,
	};

	/// <summary>
	/// Count is an end marker, not a map. SetNextMapType wraps between 0 and Count-1, and the
	/// integer value of a map indexes mapTextures and mapTexturesDisable in UpdateMapSlot.
	/// </summary>
	public enum ChooseMapType
	{
		Jungle,
		SeaBase,
		FrontLine,
		Count,
	};

	/// <summary>
	/// While BuyConfirm is set, Update ignores the keys and touches that would change
	/// curSelectionId. In this file only SetBuyState changes it.
	/// </summary>
	public enum BuyState
	{
		Undefined,
		BuyConfirm,
	};
	
	public enum AcquireType
	{
		Free,
		Money,
		Achievement,
		Itemmall,
	};

	/// <summary>
	/// One row per item of the open category, filled by SetChooseRobotState. type1 and type2 choose
	/// which of the three icons in spec row 1 and row 2 is lit. A value v above 0 lights icon (v-1)
	/// % 3, and 0 dims all three; for example type2 = 2 lights the middle icon.
	/// </summary>
	private struct SelectionArray
	{
        /// <summary>
        /// Only element 0 is read, as the image of a selection slot.
        /// </summary>
        public Texture[] slotTextures;
		public Texture subTitleTexture;
		public GameObject displayObject;
		public int type1;
		public int type2;
	};

	public GameObject[] playerPrefabs;
    public GameObject guiLogo;
    public GameObject guiBgScreen;
	
	/// <summary>
	/// Seconds PlayCamera waits before the camera rise. The wait is skipped while ignoreCamWaitTime
	/// is set, which Start does only when returning from a finished game.
	/// </summary>
	public float camWaitTime;
	private bool ignoreCamWaitTime = false;
	/// <summary>
	/// Seconds between starting the rise animations and switching to ChooseRobot.
	/// </summary>
	public float camPlayTime;
	/// <summary>
	/// Vertical touch travel, in screen pixels, needed for one selection or map step. The anchor
	/// moves after each step, so a long drag makes several steps over several frames.
	/// </summary>
	public float scrollLength;
    public GameObject robotSelection;
    /// <summary>
    /// Exactly three slots are used: index 0 shows the previous item, 1 the current one and 2 the
    /// next.
    /// </summary>
    public GUITexture[] selectionSlots;
	public GUITexture selectionSubTitle;
	public GUITexture selectionSpecTitle1;
    /// <summary>
    /// Three icons per row. Their textures come from SpecIcon textures[1..3], and textures[0] goes
    /// to the row title.
    /// </summary>
    public GUITexture[] selectionSpecIcon1;
	public GUITexture selectinoSpecTitle2;
    public GUITexture[] selectionSpecIcon2;
    public GUITexture unlockRobot;
    public GameObject levelDisplay;

    /// <summary>
    /// Map applied each time ChooseMap is entered. The mapType field itself starts as Jungle.
    /// </summary>
    public ChooseMapType tmpMapType = ChooseMapType.Jungle;
    /// <summary>
    /// Indexed by the integer value of ChooseMapType. UpdateMapSlot also wraps using this array's
    /// length, so this array and mapTexturesDisable need one entry per map.
    /// </summary>
    public Texture[] mapTextures;
    public Texture[] mapTexturesDisable;
    public GUITexture[] mapSlots;
	public GUITexture earthIcon;
	public GUITexture earthPoint;
	public GUITexture mapLine;
	/// <summary>
	/// Turntable turned by RotateStage. Its rotation from Awake is restored whenever the category
	/// goes back to Undefined.
	/// </summary>
	public Transform factoryStage;
	/// <summary>
	/// Angle applied per 5-pixel step of horizontal drag in the rotate region.
	/// </summary>
	public float stageRotateAngle;
	private Quaternion oriFactoryStageRotation;
	public AudioClip audioMap;
	public AudioClip audioGear;
	public AudioClip audioMovingCam;
    
    /// <summary>
    /// Slot 1 shows curAchDisplayId and slots 0 and 2 show its wrapped neighbours. Any slots past
    /// index 2 get id 0.
    /// </summary>
    public GameObject[] achDisplaySlots;
    
    /// <summary>
    /// Live preview instances. Each Load method destroys the previous instance before creating the
    /// new one, so at most one of each exists. Attachments are parented to bones of player and are
    /// destroyed along with it.
    /// </summary>
    private GameObject playerPrefab;
    private GameObject player;
    private GameObject booster;
    private GameObject mainWeapon;
    private GameObject sword;
    private GameObject subWeaponA;
    private GameObject subWeaponB;
	private FactoryState factoryState = FactoryState.Undefined;
	private ChooseRobotState chooseRobotState = ChooseRobotState.Undefined;
	private BuyState buyState = BuyState.Undefined;

	private GameObject mainCamera;
	private GameObject movingStage;
	/// <summary>
	/// Anchor position of the tracked finger. It is moved only when a step is taken, so small moves
	/// add up until they pass the threshold.
	/// </summary>
	private Vector2 lastTouchPos;
	
	/// <summary>
	/// Index into selectionArray of the centred slot, or -1 when no category is open. This is the
	/// highlighted item. The equipped item is read from RobotSelection.
	/// </summary>
	private int curSelectionId = -1;
	private SelectionArray[] selectionArray;
	
	private RobotSelection selectScript;
	private ChooseMapType mapType = ChooseMapType.Jungle;
	private USDLabel usdLabel;
	private DisplayNumbers costScript;
	private DisplayNumbers enegyCostScript;
	private DisplayNumbers moneyScript;
	private DisplayNumbers moneyScriptChooseMap;
	private DisplayNumbers enegyScript;
	private DisplayNumbers enegyScriptChooseMap;
	private AchievementCost achCostScript;
	private IronSlaysMain mainScript;
	private bool loadedItem;
    private Loading[] loadingScript;
    private ItemMallManager itemMallScript;
    
    private int curAchDisplayId = -1;
    
    private RotateLabel rotateScript;
    private ScrollLabel scrollScript;
    
    /// <summary>
    /// Read once when ChooseRobot is entered to open the Body category directly, and cleared at
    /// that point.
    /// </summary>
    public static bool _forceChooseRobotBody = false;
    /// <summary>
    /// Static, so it keeps its value across scene reloads in one run and the story is shown only
    /// once.
    /// </summary>
    public static bool _displayedStory = false;
    
    /// <summary>
    /// Set by BuyItem when an item is bought at level 1. Every SetChooseRobotState call clears it.
    /// canPopupEquipPane and equipPaneBtn use it to offer equipping the new item.
    /// </summary>
    static public int _newBuyItemSelectionId = -1;
	
	public float dimColor = 51f;
	public float brightColor = 128f;
	/// <summary>
	/// Id of the single touch being followed, or -1. All touch handlers in Update share it, so one
	/// finger owns the input at a time.
	/// </summary>
	int fingerId = -1;

	void Awake()
	{
		// factoryState is still Undefined here, so this call only clears _newBuyItemSelectionId.
		// The rest of SetChooseRobotState requires ChooseRobot.
		SetChooseRobotState(ChooseRobotState.Undefined);
		movingStage = GameObject.Find("Map_Factory_Stage");
		mainCamera = GameObject.Find("Main Camera");
		// Inspector values are in 0-255 and Color needs 0-1. For example, 51 becomes 0.2 and 128
		// becomes about 0.502.
		dimColor = dimColor / 255f;
		brightColor = brightColor / 255f;
		// Saved so that closing a category undoes any rotation done by keys or touch.
		oriFactoryStageRotation = factoryStage.rotation;
	}

	// Use this for initialization
	void Start ()
	{
        // Keeps the selection object alive across scene loads, so it is still there after
        // EnterGameLevel loads a level.
        DontDestroyOnLoad(robotSelection);	//load robot slots

        selectScript = robotSelection.GetComponent("RobotSelection") as RobotSelection;

		// The price label stays hidden until an item-mall item is centred.
		usdLabel = GameObject.Find("USDLabel").GetComponent<USDLabel>();
		usdLabel.setEnable(false);
	    
		moneyScript = GameObject.Find("Money").GetComponent("DisplayNumbers") as DisplayNumbers;
		moneyScriptChooseMap = GameObject.Find("MoneyChooseMap").GetComponent("DisplayNumbers") as DisplayNumbers;
		enegyScript = GameObject.Find("Enegy").GetComponent("DisplayNumbers") as DisplayNumbers;
		enegyScriptChooseMap = GameObject.Find("EnegyChooseMap").GetComponent("DisplayNumbers") as DisplayNumbers;
     
		costScript = GameObject.Find("BuyCost").GetComponent("DisplayNumbers") as DisplayNumbers;
		
		enegyCostScript = GameObject.Find("EnegyCost").GetComponent("DisplayNumbers") as DisplayNumbers;
        
		achCostScript = GameObject.Find("AchievementCost").GetComponent("AchievementCost") as AchievementCost;
 
		// ProcessSavedList needs both mainScript and selectScript, so it runs only when the
		// IronSlaysMain object exists. It copies saved levels into RobotSelection so that
		// IsEnabled reflects earlier purchases.
		GameObject tmpObjectMain = GameObject.Find("IronSlaysMain");
		if(tmpObjectMain)
        {
			mainScript = tmpObjectMain.GetComponent("IronSlaysMain") as IronSlaysMain;
			
			ProcessSavedList();
		}
		
		// Two fixed entries. Either one stays null if its object is missing, and EnterGameLevel
		// skips null entries.
		loadingScript = new Loading[2];

		GameObject loadingObj = GameObject.Find("LoadingTitle");
		if(loadingObj)
		{
		    loadingScript[0] = loadingObj.GetComponent("Loading") as Loading;
		}
		
		GameObject loadingBgObj = GameObject.Find("LoadingBg");
		if(loadingBgObj)
		{
		    loadingScript[1] = loadingBgObj.GetComponent("Loading") as Loading;
		}

		itemMallScript = ItemMallManager.Instance();
		
        GameObject rotateLabelObj = GameObject.Find("RotateLabel");
		if(rotateLabelObj)
			rotateScript = rotateLabelObj.GetComponent("RotateLabel") as RotateLabel;
		
		GameObject scrollLabelObj = GameObject.Find("ScrollLabel");
		if(scrollLabelObj)
			scrollScript = scrollLabelObj.GetComponent("ScrollLabel") as ScrollLabel;
		
		levelDisplay = GameObject.Find("LevelDisplay");
		
		GameObject tmpUnlockObj = GameObject.Find("UnlockRobot");
		if (tmpUnlockObj != null)
		{
			unlockRobot = tmpUnlockObj.GetComponent <GUITexture>();
		}

		// After a finished game, the opening screen and the camera wait are skipped. Resetting the
		// flag right away works because StartCoroutine runs PlayCamera up to its first yield
		// before returning, so the flag has already been read.
		if (IronSlaysMain.isGameOvered)
		{
			ignoreCamWaitTime = true;
			SetFactoryState(FactoryState.Start);
			IronSlaysMain.isGameOvered = false;
			ignoreCamWaitTime = false; 		//reset
		}
		else
		{ 
			// The story is shown only on the first menu visit of a run, and only when the config
			// enables it.
			if (GameConfig.IS_ENABLE_STORY && !_displayedStory)
			{
				_displayedStory = true;
				SetFactoryState(FactoryState.Story);
			}
			else
			{
				SetFactoryState(FactoryState.Open);
			}
		}

        // No category is open yet, so the preview is built from the equipped ids.
        Display();
		// These are static events. The matching removals in OnDestroy stop a reloaded scene from
		// calling into a destroyed instance.
		ItemMallManager._msgProductPurchasedEvent += MsgProductPurchased;
		ItemMallManager._msgReceiptValidateEvent += MsgReceiptValidate;
		EquipPane.onBtnEvent += equipPaneBtn;
	}
	
	void OnDestroy()
	{
		ItemMallManager._msgProductPurchasedEvent -= MsgProductPurchased;
		ItemMallManager._msgReceiptValidateEvent  -= MsgReceiptValidate;
		EquipPane.onBtnEvent -= equipPaneBtn;
	}

	// Update is called once per frame
	void Update ()
	{
		if(!loadedItem)
		{
		    loadedItem = true;
		}
			     
		if (factoryState == FactoryState.Open)
		{
		}
		else if(factoryState == FactoryState.Start)
		{

		}
		else if (factoryState == FactoryState.ChooseRobot ||
				 factoryState == FactoryState.ChooseMap)
		{
			if (factoryState == FactoryState.ChooseRobot)
			{
				bool isLeftPress = Input.GetKey(KeyCode.LeftArrow);
				if (isLeftPress)
				{
					// A held key turns the stage by a fixed 0.1 per frame, independent of
					// stageRotateAngle.
					RotateStage(true, 0.1f, 1);
					if (rotateScript)
						rotateScript.SetShown(false);
				}
				
				bool isRightPress = Input.GetKey(KeyCode.RightArrow);
				if (isRightPress)
				{
					RotateStage(false, 0.1f, 1);
					if (rotateScript)
						rotateScript.SetShown(false);
				}
			}

			// Up moves to the next item (a higher index) or to the next map. Inside ChooseRobot it
			// does nothing until a category is open, and it is ignored while BuyConfirm is set.
			if (Input.GetKeyDown(KeyCode.UpArrow)) 
			{
				if (factoryState == FactoryState.ChooseRobot && 
					chooseRobotState > ChooseRobotState.Undefined)
				{
					if (GetBuyState() != BuyState.BuyConfirm)
						SetCurSelectionId(true);
				}
				else if (factoryState == FactoryState.ChooseMap)
				{
					SetNextMapType(true);
				}

				// The scroll hint is hidden after the first scroll.
				if (scrollScript)
						scrollScript.SetShown(false);
			}
			
			if (Input.GetKeyDown(KeyCode.DownArrow)) 
			{
				if (factoryState == FactoryState.ChooseRobot && 
					chooseRobotState > ChooseRobotState.Undefined)
				{
					if (GetBuyState() != BuyState.BuyConfirm)
						SetCurSelectionId(false);
				}
				else if (factoryState == FactoryState.ChooseMap)
				{
					SetNextMapType(false);
				}
				if (scrollScript)
					scrollScript.SetShown(false);
					
			}
            
		}
		else if (factoryState == FactoryState.Achievement)
		{
			// Left steps forward through the achievements and right steps back, matching the swipe
			// directions further down.
			if (Input.GetKeyDown(KeyCode.LeftArrow)) 
			{    
			    SetCurAchDisplayId(true);
			}
			
			if (Input.GetKeyDown(KeyCode.RightArrow)) 
			{   
			    SetCurAchDisplayId(false);
			}
        }
	    
        if (factoryState == FactoryState.ChooseRobot)
        {
			// Selection swipe: vertical drags in the right-hand part of the screen, only while a
			// category is open and no purchase is being confirmed.
			if (chooseRobotState > ChooseRobotState.Undefined &&
			    GetBuyState() != BuyState.BuyConfirm)
			{
				int touchCount = Input.touchCount;
				bool isDetectedTouch = false;
				
				if (touchCount>0)
				{
				  for (int i = 0; i < touchCount && !isDetectedTouch; ++i)
				  {
						Touch touch = Input.GetTouch(i);
						
						// Only touches at or past 500 GUI units in x count. At a GUI ratio of 1.5
						// that is 750 pixels.
						if (touch.position.x >= 500f * AdjustScreen.GetGUIRatio())
						{						
							if (fingerId < 0 && touch.phase == TouchPhase.Began)		 //new touch
							{
								 fingerId = touch.fingerId;
								 lastTouchPos = touch.position;
								 isDetectedTouch = true;
							}
							else if (fingerId >= 0 && touch.fingerId == fingerId)		//same as old finger 				
							{
								if (touch.phase == TouchPhase.Moved)
								{
									// A step happens when vertical travel exceeds scrollLength.
									// With scrollLength 40, a drag from y=100 to y=150 moves up
									// one item and sets the anchor to 150.
									if (Mathf.Abs(touch.position.y - lastTouchPos.y) > scrollLength)
									{
										if (touch.position.y - lastTouchPos.y > 0)
										{
											SetCurSelectionId(true);
										}
										else
										{
											SetCurSelectionId(false);
										}
																			
										lastTouchPos = touch.position;
									}
											
									if (scrollScript)
									    scrollScript.SetShown(false);
								}
								else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
								{
									fingerId = -1;
								}
								
								isDetectedTouch = true;
							}
						}
				  }
				} 
				else 
				{
					// When there are no touches at all, the finger is released even if its Ended
					// phase was never seen.
					fingerId = -1;
				}
			}
			
			//is over GUITexture? rotate
			int rotateTouchCount = Input.touchCount;
			// Rotation runs whether or not a category is open, and it shares fingerId with the
			// selection swipe. A finger in the overlap of both regions (x 500 to 855 and y 41 to
			// 250, in GUI units) is handled by both, so one drag can step the selection and turn
			// the stage.
			bool isDetectedRotateTouch = false;
			if (rotateTouchCount > 0)
			{
				for (int i = 0; i < rotateTouchCount && !isDetectedRotateTouch ; ++i)
				{
					Touch touch = Input.GetTouch(i);
					
							if (
								touch.position.x >= (121f * AdjustScreen.GetGUIRatio()) &&
								touch.position.x <= (855f * AdjustScreen.GetGUIRatio()) &&
							    touch.position.y >= (41f * AdjustScreen.GetGUIRatio()) &&
							    touch.position.y <= (250f * AdjustScreen.GetGUIRatio())
								)
							{	
								if (fingerId < 0 && touch.phase == TouchPhase.Began)		 //new touch
								{					
									fingerId = touch.fingerId;
									lastTouchPos = touch.position;
									isDetectedRotateTouch = true;
								}
								else if (fingerId >= 0 && touch.fingerId == fingerId)		//same as old finger 				
								{
									if (touch.phase == TouchPhase.Moved)
									{
										// One rotation step per 5 pixels of horizontal travel. A
										// 23-pixel drag gives (int)(23/5) = 4 steps of
										// stageRotateAngle. The remaining 3 pixels are dropped
										// because lastTouchPos is reset.
										float touchGapX = 5f;
										if (Mathf.Abs(touch.position.x - lastTouchPos.x) >= touchGapX)
										{
											// Dragging right turns by the negative angle and
											// dragging left by the positive angle.
											if (touch.position.x - lastTouchPos.x > 0)
											{
												RotateStage(false, stageRotateAngle, (int)(Mathf.Abs(touch.position.x - lastTouchPos.x) / touchGapX));	
											}
											else
											{
												RotateStage(true, stageRotateAngle, (int)(Mathf.Abs(touch.position.x - lastTouchPos.x) / touchGapX));
											}
											
											lastTouchPos = touch.position;
										}
										
										if (rotateScript)
											rotateScript.SetShown(false);
									}
									else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
									{
										fingerId = -1;
									}
									
									isDetectedRotateTouch = true;
								}
							}
					}
				}
				else
				{
					fingerId = -1;
				}
		}
		else if (factoryState == FactoryState.ChooseMap) {		  
				// Map swipe region: x from 100 to 500 GUI units, vertical drags. Upward steps to
				// the next map and wraps around.
				int touchCount = Input.touchCount;
				bool isDetectedTouch = false;
				
				if (touchCount>0)
				{
				  for (int i = 0; i < touchCount && !isDetectedTouch; ++i)
				  {
						Touch touch = Input.GetTouch(i);
						
						if (touch.position.x >= 100f * AdjustScreen.GetGUIRatio() &&
							touch.position.x <= 500f * AdjustScreen.GetGUIRatio())
						{	
							if (fingerId < 0 && touch.phase == TouchPhase.Began)		 //new touch
							{
								fingerId = touch.fingerId;
								lastTouchPos = touch.position;
								isDetectedTouch = true;
							}
							else if (fingerId >= 0 && touch.fingerId == fingerId)		//same as old finger 				
							{
								if (touch.phase == TouchPhase.Moved)
								{
									if (Mathf.Abs(touch.position.y - lastTouchPos.y) > scrollLength)
									{
										if (touch.position.y - lastTouchPos.y > 0)
											SetNextMapType(true);
										else
											SetNextMapType(false);
									
										lastTouchPos = touch.position;
									}
								}
								else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
								{
									fingerId = -1;
								}
								
								isDetectedTouch = true;
							}
						}
				  }
				} 
				else 
				{
					fingerId = -1;
				}
			
		} else if (factoryState == FactoryState.Achievement) {
				int touchCount = Input.touchCount;
				bool isDetectedTouch = false;

				if (touchCount>0)
				{
				  for (int i = 0; i < touchCount && !isDetectedTouch; ++i)
				  {
						Touch touch = Input.GetTouch(i);
						

						// Band from y 0 to 550 GUI units. Touch y is measured up from the bottom
						// of the screen.
						if (touch.position.y >= 0f * AdjustScreen.GetGUIRatio() &&
							touch.position.y <= 550f * AdjustScreen.GetGUIRatio())
						{	
							if (fingerId < 0 && touch.phase == TouchPhase.Began)		 //new touch
							{
								fingerId = touch.fingerId;
								lastTouchPos = touch.position;
								isDetectedTouch = true;
							}
							else if (fingerId >= 0 && touch.fingerId == fingerId)		//same as old finger 				
							{
								if (touch.phase == TouchPhase.Moved)
								{
									// Uses a fixed 100-pixel horizontal threshold instead of
									// scrollLength. Dragging right steps back and dragging left
									// steps forward.
									if (Mathf.Abs(touch.position.x - lastTouchPos.x) > 100)
									{
										if (touch.position.x - lastTouchPos.x > 0)
											SetCurAchDisplayId(false);
										else
											SetCurAchDisplayId(true);
									
										lastTouchPos = touch.position;
									}
								}
								else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
								{
									fingerId = -1;
								}
								
								isDetectedTouch = true;
							}
						}
				  }
				} 
				else 
				{
					fingerId = -1;
				}
			
		}
	}
	
	/// <summary>
	/// Attachments parented to the body's bones are destroyed with it.
	/// </summary>
	public void RemovePlayer()
	{
		if (player)
			Destroy(player);
	}
	
	/// <summary>
	/// Passing null reuses the last prefab, so LoadPlayer(null) respawns the previous body. The new
	/// body sits at the stage origin with identity rotation and is parented to the stage, so it
	/// follows the stage animations.
	/// </summary>
	public void LoadPlayer(GameObject newPlayerPrefab)
	{
		if (newPlayerPrefab)
			playerPrefab = newPlayerPrefab;
	
		if (playerPrefab)
		{
		    if (player)
		    {
		        Destroy(player);
		        player = null;
		    }
			if (movingStage)
			{
				player = Instantiate(playerPrefab, movingStage.transform.position, Quaternion.identity) as GameObject;				
                player.transform.parent = movingStage.transform;
			}
		}
	}
    
    /// <summary>
    /// Created at the pose of the booster marker bone but parented to the spine, so it follows the
    /// body's animation. It needs a body to exist, which is why Display loads the body first. The
    /// bone paths are fixed names that every body prefab has to contain.
    /// </summary>
    public void LoadBooster(GameObject newBooster)
	{
		if (newBooster)
		{
		    if (booster)
			{
				Destroy(booster);
				booster = null;
			}
			
			if (player)
			{
				Transform parentTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine");
				Transform boostTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Z Booster");
				booster = Instantiate(newBooster, boostTrans.position, boostTrans.rotation) as GameObject;
                booster.transform.parent = parentTrans;
			}
		}
	}
	
	/// <summary>
	/// Placed at the right hand's position with the rotation of the GunTip01 marker, and parented
	/// to the hand. The renderer of the Fire child is switched off for the preview.
	/// </summary>
	public void LoadMainWeapon(GameObject newMainWeapon)
	{
		if (newMainWeapon)
		{
		    if (mainWeapon)
			{
				Destroy(mainWeapon);
				mainWeapon = null;
			}
			
			if (player)
			{
				Transform parentTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
				Transform tipTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/GunTip01");
				mainWeapon = Instantiate(newMainWeapon, parentTrans.position, tipTrans.rotation) as GameObject;
                mainWeapon.transform.parent = parentTrans;
				Transform muzzlePos = mainWeapon.transform.FindChild("Fire");
				if (muzzlePos && 
					muzzlePos.gameObject.renderer)
				{
					muzzlePos.gameObject.renderer.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Mounted on the left forearm with that bone's position and rotation.
	/// </summary>
	public void LoadSword(GameObject newSword)
	{
		if (newSword)
		{
		    if (sword)
			{
				Destroy(sword);
				sword = null;
			}
			
			if (player)
			{
				Transform parentTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm");
				sword = Instantiate(newSword, parentTrans.position, parentTrans.rotation) as GameObject;
                sword.transform.parent = parentTrans;
			}
		}
	}
	
	/// <summary>
	/// Placed at the ShouldergunL marker and parented to the spine. The renderer of the GunFire
	/// child is switched off.
	/// </summary>
	public void LoadSubWeaponA(GameObject newSubWeaponA)
	{
		if (newSubWeaponA)
		{
		    if (subWeaponA)
			{
				Destroy(subWeaponA);
				subWeaponA = null;
			}
			
			if (player)
			{
				Transform parentTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine");
				Transform mountTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/ShouldergunL");
				subWeaponA = Instantiate(newSubWeaponA, mountTrans.position, mountTrans.rotation) as GameObject;
                subWeaponA.transform.parent = parentTrans;
				Transform muzzlePos = subWeaponA.transform.FindChild("GunFire");
				if (muzzlePos && 
					muzzlePos.gameObject.renderer)
				{
					muzzlePos.gameObject.renderer.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Mirror of LoadSubWeaponA, using the ShouldergunR marker.
	/// </summary>
	public void LoadSubWeaponB(GameObject newSubWeaponB)
	{
		if (newSubWeaponB)
		{
		    if (subWeaponB)
			{
				Destroy(subWeaponB);
				subWeaponB = null;
			}
			
			if (player)
			{
				Transform parentTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine");
				Transform mountTrans = player.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/ShouldergunR");
                subWeaponB = Instantiate(newSubWeaponB, mountTrans.position, mountTrans.rotation) as GameObject;
				subWeaponB.transform.parent = parentTrans;
				Transform muzzlePos = subWeaponB.transform.FindChild("GunFire");
				if (muzzlePos && 
					muzzlePos.gameObject.renderer)
				{
					muzzlePos.gameObject.renderer.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Started by SetFactoryState(Start). It waits if needed, plays the rise animations and their
	/// sound, then switches to ChooseRobot after camPlayTime. Each started copy ends in its own
	/// ChooseRobot transition.
	/// </summary>
	IEnumerator PlayCamera(float waitTime)
	{		
		if (!ignoreCamWaitTime)
			yield return new WaitForSeconds(waitTime);

		PlaySound("MovingCam");
		if (mainCamera)
			mainCamera.animation.Play("startcam", PlayMode.StopAll);
		if (movingStage)
			movingStage.animation.Play("map_factory_stage@rise");

		yield return new WaitForSeconds(camPlayTime);
		
		SetFactoryState(FactoryState.ChooseRobot);
	}
	
	/// <summary>
	/// This is the only place factoryState changes. Everything after the assignment sets up the
	/// screen being entered.
	/// </summary>
	public void SetFactoryState(FactoryState newState)
	{
		if (newState == FactoryState.ChooseMap)
		{
		}
		else if (newState == FactoryState.Open && factoryState == FactoryState.ChooseRobot)
		{
			// Must run before the assignment. SetChooseRobotState only acts while factoryState is
			// still ChooseRobot, so calling it afterwards would leave the category and stage
			// rotation as they were.
			SetChooseRobotState(ChooseRobotState.Undefined);
		}
		
		factoryState = newState;
		if (factoryState == FactoryState.Story)
		{
		}
		else if (factoryState == FactoryState.Open)
		{
			// Puts the camera and stage back in their still poses and shows the logo.
			mainCamera.animation.Play("startcam_still");
			movingStage.animation.Play("map_factory_stage@bottom");

		    guiLogo.guiTexture.enabled = true;
		    guiBgScreen.guiTexture.enabled = false;
		}
		else if (factoryState == FactoryState.Start)
		{

			StartCoroutine(PlayCamera(camWaitTime));
            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = false;
		}
		else if (factoryState == FactoryState.Achievement)
		{
            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = true;
            
            // The achievement browser always opens at entry 0.
            SetAchDisplayId(0);

        }
		else if (factoryState == FactoryState.ChooseRobot)
		{
	        // Refreshes the money and energy counters on both screens from IronSlaysMain's static
	        // values.
	        moneyScript.UpdateNumber(IronSlaysMain.money);
	        moneyScriptChooseMap.UpdateNumber(IronSlaysMain.money);
	        enegyScript.UpdateNumber(IronSlaysMain.enegy);
	        enegyScriptChooseMap.UpdateNumber(IronSlaysMain.enegy);

            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = false;
                
			if (_forceChooseRobotBody)
			{
				_forceChooseRobotBody = false;
				SetChooseRobotState(ChooseRobotState.Body);
			}
		}
		else if (factoryState == FactoryState.ChooseMap)
		{			
			// Saves the equipped ids held by RobotSelection, not the highlighted curSelectionId,
			// to IronSlaysMain before the map screen appears.
			mainScript.SetSavedEquip(selectScript.GetBodyId(),
									 selectScript.GetBoosterId(), 
									 selectScript.GetMainWeaponId(), 
									 selectScript.GetSubWeaponAId(), 
									 selectScript.GetSubWeaponBId(), 
									 selectScript.GetCoreId());
            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = true;
			// SetMapType only acts in ChooseMap, so this call has to come after the assignment.
			SetMapType(tmpMapType);
		}
		else if (factoryState == FactoryState.ChooseAutoAim)
		{
            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = true;
		}
		else if (factoryState == FactoryState.EnterGameLevel)
		{
			// Shows the loading overlays before the scene load starts.
			foreach(Loading ld in loadingScript)
			{
				if (ld)
				{
					ld.SetDisplay(true);
				}
			}

            guiLogo.guiTexture.enabled = false;
            guiBgScreen.guiTexture.enabled = false;

			// Each map loads a fixed build index. Any other value falls back to Jungle's index.
			switch (GetMapType())
			{
			case ChooseMapType.Jungle:
				Application.LoadLevel(2);
				break;
			case ChooseMapType.SeaBase:
				Application.LoadLevel(3);
				break;
			case ChooseMapType.FrontLine:
				Application.LoadLevel(4);
				break;
			default:
				Application.LoadLevel(2);
				break;
			}
		}
	}
	
	public FactoryState GetFactoryState() {
        return factoryState;
    }
	
	/// <summary>
	/// Opens or closes a part category. Every call clears _newBuyItemSelectionId. Nothing else
	/// happens unless the screen is ChooseRobot and the category really changes, so choosing the
	/// open category again neither rebuilds the list nor moves the selection.
	/// </summary>
	public void SetChooseRobotState(ChooseRobotState state) {
	    _newBuyItemSelectionId = -1;
    
		if (factoryState == FactoryState.ChooseRobot && chooseRobotState != state)
		{
			curSelectionId = -1;
			chooseRobotState = state;
			
			if (chooseRobotState == ChooseRobotState.Undefined)
			{
				// Closing a category undoes any rotation done by keys or touch.
				factoryStage.rotation = oriFactoryStageRotation;
			}
			
		    if (chooseRobotState > ChooseRobotState.Undefined)
			{
				// Each category's list is expected to hold exactly two spec icon types, one per
				// spec row.
				RobotSelection.SpecIconType[] curSpecIcons;
				switch (chooseRobotState)
				{
				case ChooseRobotState.Body:
					curSpecIcons = selectScript.bodySpecIcons;
					break;
				case ChooseRobotState.Booster:
					curSpecIcons = selectScript.boosterSpecIcons;
					break;
				case ChooseRobotState.MainWeapon:
					curSpecIcons = selectScript.mainWeaponSpecIcons;
					break;
				case ChooseRobotState.SubWeaponA:
					curSpecIcons = selectScript.subWeaponASpecIcons;
					break;
				case ChooseRobotState.SubWeaponB:
					curSpecIcons = selectScript.subWeaponBSpecIcons;
					break;
				case ChooseRobotState.Core:
					curSpecIcons = selectScript.coreSpecIcons;
					break;
				default:
					curSpecIcons = null;
					break;
				}

				RobotSelection.SpecIcon[] specIcons = new RobotSelection.SpecIcon[2];
				int sIconIndex = 0;
				foreach (RobotSelection.SpecIconType sType in curSpecIcons)
				{
					specIcons[sIconIndex] = selectScript.GetSpecIcon(sType);
					sIconIndex++;
				}
				// In every SpecIcon, textures[0] is the row title and textures[1..3] are the three
				// level icons.
				selectionSpecTitle1.texture = specIcons[0].textures[0];
				selectionSpecIcon1[0].texture = specIcons[0].textures[1];
				selectionSpecIcon1[1].texture = specIcons[0].textures[2];
				selectionSpecIcon1[2].texture = specIcons[0].textures[3];
				
				
				selectinoSpecTitle2.texture = specIcons[1].textures[0];
				selectionSpecIcon2[0].texture = specIcons[1].textures[1];
				selectionSpecIcon2[1].texture = specIcons[1].textures[2];
				selectionSpecIcon2[2].texture = specIcons[1].textures[3];
				
		        switch (chooseRobotState)
		        {
		        case ChooseRobotState.Body:
					RobotSelection.AttrBody[] attrBodys = selectScript.GetAttrBodies();
					SelectionArray[] bodySelections = new SelectionArray[attrBodys.Length];
					int bodyIndex = 0;
					foreach (RobotSelection.AttrBody attrData in attrBodys)
					{
				    	bodySelections[bodyIndex].slotTextures = attrData.textures;
					    bodySelections[bodyIndex].subTitleTexture = attrData.subTitleTexture;
					    bodySelections[bodyIndex].displayObject = attrData.displayBody;
					    // Bodies light no spec icons, because both types are 0.
					    bodySelections[bodyIndex].type1 = 0;
					    bodySelections[bodyIndex].type2 = 0;
					    bodyIndex++;
					}
					
					selectionArray = bodySelections;
		            break;
		        case ChooseRobotState.Booster:
					RobotSelection.AttrBooster[] attrBoosters = selectScript.GetAttrBoosters();
					SelectionArray[] boosterSelections = new SelectionArray[attrBoosters.Length];
					int boosterIndex = 0;
					foreach (RobotSelection.AttrBooster attrData in attrBoosters)
					{
				    	boosterSelections[boosterIndex].slotTextures = attrData.textures;
					    boosterSelections[boosterIndex].subTitleTexture = attrData.subTitleTexture;
					    boosterSelections[boosterIndex].displayObject = attrData.booster;
					    boosterSelections[boosterIndex].type1 = 0;
					    // The +1 makes the first enum value light icon 0 instead of meaning
					    // "none".
					    boosterSelections[boosterIndex].type2 = (int) attrData.type + 1;
					    boosterIndex++;
					}
					selectionArray = boosterSelections;
		            break;
		        case ChooseRobotState.MainWeapon: 
				    RobotSelection.AttrMainWeapon[] attrMainWeapons = selectScript.GetAttrMainWeapons();
					SelectionArray[] mainWeaponSelections = new SelectionArray[attrMainWeapons.Length];
					int mainWeaponIndex = 0;
					foreach (RobotSelection.AttrMainWeapon attrData in attrMainWeapons)
					{
				    	mainWeaponSelections[mainWeaponIndex].slotTextures = attrData.textures;
					    mainWeaponSelections[mainWeaponIndex].subTitleTexture = attrData.subTitleTexture;
					    mainWeaponSelections[mainWeaponIndex].displayObject = attrData.gun;
					    // type2 set here is replaced in UpdateSelectionSlot with the weapon's
					    // sword level.
					    mainWeaponSelections[mainWeaponIndex].type1 = (int) attrData.type1;
					    mainWeaponSelections[mainWeaponIndex].type2 = (int) attrData.type2;
					    mainWeaponIndex++;
					}
					selectionArray = mainWeaponSelections;
		            break;
		        case ChooseRobotState.SubWeaponA:
				    RobotSelection.AttrSubWeaponA[] attrSubWeaponAs = selectScript.GetAttrSubWeaponAs();
					SelectionArray[] subWeaponASelections = new SelectionArray[attrSubWeaponAs.Length];
					int subWeaponAIndex = 0;
					foreach (RobotSelection.AttrSubWeaponA attrData in attrSubWeaponAs)
					{
				    	subWeaponASelections[subWeaponAIndex].slotTextures = attrData.textures;
					    subWeaponASelections[subWeaponAIndex].subTitleTexture = attrData.subTitleTexture;
					    subWeaponASelections[subWeaponAIndex].displayObject = attrData.subWeapon;
					    subWeaponASelections[subWeaponAIndex].type1 = (int) attrData.type1;
					    subWeaponASelections[subWeaponAIndex].type2 = (int) attrData.type2;
					    subWeaponAIndex++;
					}
					selectionArray = subWeaponASelections;
		            break;
		        case ChooseRobotState.SubWeaponB:
				    RobotSelection.AttrSubWeaponB[] attrSubWeaponBs = selectScript.GetAttrSubWeaponBs();
					SelectionArray[] subWeaponBSelections = new SelectionArray[attrSubWeaponBs.Length];
					int subWeaponBIndex = 0;
					foreach (RobotSelection.AttrSubWeaponB attrData in attrSubWeaponBs)
					{
				    	subWeaponBSelections[subWeaponBIndex].slotTextures = attrData.textures;
					    subWeaponBSelections[subWeaponBIndex].subTitleTexture = attrData.subTitleTexture;
					    subWeaponBSelections[subWeaponBIndex].displayObject = attrData.subWeapon;
					    subWeaponBSelections[subWeaponBIndex].type1 = (int) attrData.type1;
					    subWeaponBSelections[subWeaponBIndex].type2 = (int) attrData.type2;
					    subWeaponBIndex++;
					}
					selectionArray = subWeaponBSelections;
		            break;
		        case ChooseRobotState.Core: 
				    RobotSelection.AttrCore[] attrCores = selectScript.GetAttrCores();
					SelectionArray[] coreSelections = new SelectionArray[attrCores.Length];
					int coreIndex = 0;
					foreach (RobotSelection.AttrCore attrData in attrCores)
					{
				    	// Core rows get only textures. type1 and type2 stay 0, so both spec rows
				    	// are dimmed, and displayObject stays null.
				    	coreSelections[coreIndex].slotTextures = attrData.textures;
					    coreSelections[coreIndex].subTitleTexture = attrData.subTitleTexture;
					    coreIndex++;
					}
					selectionArray = coreSelections;
		            break;
		        default:
		            break;
		        }
		        
				// Starts at the item already equipped in this category, or at 0 when nothing is
				// equipped.
				int selectedId = selectScript.GetSelectionId(chooseRobotState);
				if (selectedId >= 0)
					curSelectionId = selectedId;
				else
					curSelectionId = 0;
			}
			// Also runs when the category closes. It then only hides the unlock banner and the
			// level number.
			UpdateSelectionSlot();
		}
	}
	
	public ChooseRobotState GetChooseRobotState() {
        return chooseRobotState;
    }
	
	/// <summary>
	/// Waits, then loads build index 1.
	/// </summary>
	IEnumerator Restart(float waitTime)
	{		
		yield return new WaitForSeconds(waitTime);
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Redraws the selection panel from curSelectionId. With a category open and a non-empty list,
	/// it fills the three slots and sets spec icon textures and brightness. It then shows one kind
	/// of price: the level for an owned item, the unlock requirement for a locked body, or
	/// otherwise the money and energy cost, the achievement, or the item-mall price. It ends with
	/// Display so the stage previews the highlighted item.
	/// </summary>
	void UpdateSelectionSlot()
	{
		unlockRobot.enabled = false;
		
		// Deactivating recursively and then reactivating only the root hides the children while
		// the root stays active.
		levelDisplay.SetActiveRecursively(false);
		levelDisplay.active = true;
		
		if (chooseRobotState == ChooseRobotState.Undefined)
			return;
			
	    if (curSelectionId >= 0 && 
	        selectionArray != null && 
	        selectionArray.Length > 0)
	    {
			int[] selectIds = new int[3];
			
			if (curSelectionId < 0)
			    curSelectionId = 0;
			// At index 0 of a 5-item list the ids are {-1,0,1}, and at index 4 they are {3,4,-1}.
			// A slot with id -1 is hidden.
			selectIds[1] = curSelectionId;
			
			if (selectIds[1] - 1 < 0)
				selectIds[0] = -1;
			else
				selectIds[0] = selectIds[1] - 1;
			if (selectIds[1] + 1 >= selectionArray.Length)
				selectIds[2] = -1;
			else
				selectIds[2] = selectIds[1] + 1;

		    for (int i = 0; i < 3; i++)
		    {
                if (selectIds[i] != -1)
                {
		            selectionSlots[i].gameObject.active = true;
				    selectionSlots[i].texture = selectionArray[selectIds[i]].slotTextures[0];
			    }
			    else
			    {
                    selectionSlots[i].gameObject.active = false;
                }
		    }
		    
		    bool isEnabled = IsEnabled(curSelectionId);
		    
			// For boosters, type1 is replaced with the slot count, so the lit icon follows it. For
			// example, a slot count of 2 lights icon 1.
			if (chooseRobotState == ChooseRobotState.Booster)
			{
				RobotSelection.AttrBooster attrBooster = selectScript.GetAttrBooster(curSelectionId);
				if (attrBooster != null)
				{
					selectionArray[curSelectionId].type1 = attrBooster.getSlotCount();
				}
			}
			else if (chooseRobotState == ChooseRobotState.MainWeapon)
			{
				RobotSelection.AttrMainWeapon attrMainWeapon = selectScript.GetAttrMainWeapon(curSelectionId);
				if (attrMainWeapon != null)
				{
					selectionArray[curSelectionId].type2 = attrMainWeapon.getSwordLevel();
					// A higher bullet icon put in a slot below is set back to the slot's own icon first.
					RobotSelection.SpecIcon bulletIcons = selectScript.GetSpecIcon(RobotSelection.SpecIconType.Bullet);
					for (int k = 0; bulletIcons != null && k < 3; k++)
						selectionSpecIcon1[k].texture = bulletIcons.textures[k + 1];
					// A bullet type above 3 puts textures[type1] into the matching icon position.
					// For type1 = 5, icon (5-1) % 3 = 1 gets textures[5].
					if (selectionArray[curSelectionId].type1 > 3)
					{
						int bulletLv = (selectionArray[curSelectionId].type1 - 1) % 3;
						if (bulletIcons != null && 
							bulletIcons.textures.Length > selectionArray[curSelectionId].type1)
						{
							selectionSpecIcon1[bulletLv].texture = bulletIcons.textures[selectionArray[curSelectionId].type1];
						}
					}
				}
			}
		
			UpdateBar(GetChooseRobotState(), selectIds[1]);
			
			// The subtitle image is updated only when the slot component is of SubTitle or
			// SpecTitle type.
			SelectionSlot subTitleSlotScript = selectionSubTitle.GetComponent("SelectionSlot") as SelectionSlot;
			if (subTitleSlotScript)
			{
				if (subTitleSlotScript.GetSelectionType() == SelectionSlot.SelectionType.SubTitle ||
					subTitleSlotScript.GetSelectionType() == SelectionSlot.SelectionType.SpecTitle)
					subTitleSlotScript.SetSubTitleTexture(selectionArray[selectIds[1]].subTitleTexture);
			}
			
			// The lit icon gets brightColor on every channel, and the others get dimColor with the
			// same alpha. For example, type1 = 4 lights icon (4-1) % 3 = 0.
			if (selectionArray[selectIds[1]].type1 > 0)
			{
				for (int j = 0; j < 3; j++)
				{	
					if (j == (selectionArray[selectIds[1]].type1-1) % 3)
					{
					   selectionSpecIcon1[j].color = new Color(brightColor, brightColor, brightColor, brightColor);
					}
					else
					{
					   selectionSpecIcon1[j].color = new Color(dimColor, dimColor, dimColor, brightColor);
					}
				}
			}
			else
			{
				for (int j = 0; j < 3; j++)
				{
					selectionSpecIcon1[j].color = new Color(dimColor, dimColor, dimColor, brightColor);
				}
			}
			
			if (selectionArray[selectIds[1]].type2 > 0)
			{
				for (int j = 0; j < 3; j++)
				{	
					if (j == (selectionArray[selectIds[1]].type2-1) % 3)
					{
					   selectionSpecIcon2[j].color = new Color(brightColor, brightColor, brightColor, brightColor);
					}
					else
					{
					   selectionSpecIcon2[j].color = new Color(dimColor, dimColor, dimColor, brightColor);
					}
				}
			}
			else
			{
				for (int j = 0; j < 3; j++)
				{	
					selectionSpecIcon2[j].color = new Color(dimColor, dimColor, dimColor, brightColor);
				}
			}
			
			// Every cost display is reset here. At most one of the branches below then sets a
			// value.
			enegyCostScript.UpdateNumber(-1);
			costScript.UpdateNumber(-1);
			usdLabel.setEnable(false);
				
			achCostScript.DisableIcon();

			bool isDisplayStage = false;
			// An owned item shows its saved level and no price.
			if (isEnabled)
			{		   		
				levelDisplay.SetActiveRecursively(true);
				DisplayNumbers displayScript = levelDisplay.GetComponent<DisplayNumbers>();
				displayScript.UpdateNumber(getItemLevel(curSelectionId));
				
				isDisplayStage = true;
			}

			// A body whose unlockAttr.unlocked is set, while the required body reqRobotIndex is
			// below reqRobotLevel, shows the unlock texture instead of a price. getItemLevel uses
			// the Body category here, so reqRobotIndex is read as a body index.
			if (!isDisplayStage && !isEnabled && GetChooseRobotState() == ChooseRobotState.Body)
			{
				if (selectScript.GetAttrBody(curSelectionId).unlockAttr.unlocked &&
					 getItemLevel(selectScript.GetAttrBody(curSelectionId).unlockAttr.reqRobotIndex)
				 	 < selectScript.GetAttrBody(curSelectionId).unlockAttr.reqRobotLevel
				   )
				{
					unlockRobot.texture = 
						selectScript.GetAttrBody(curSelectionId).unlockAttr.unlockTexture;
						
					unlockRobot.enabled = true;
					
					isDisplayStage = true;
				}
			}
			
			// Order of checks: a money or energy price first, then an achievement, then the item
			// mall.
			if (!isDisplayStage && !isEnabled)
			{
				int tmpAchId = IsAchItem(curSelectionId);
				int buyItemLevel = getBuyItemLevel(curSelectionId);
				if (IsBuyItem(curSelectionId, buyItemLevel))
				{		
					int money = BuyMoney(curSelectionId, buyItemLevel);
					if (costScript)
						costScript.UpdateNumber(money);
						
					int enegy = BuyEnegy(curSelectionId, buyItemLevel);
					if (enegyCostScript)
						enegyCostScript.UpdateNumber(enegy);
				}
				else if (tmpAchId >= 0 )
				{
					RobotSelection.AchievementProperty achProp = selectScript.GetAchievement(tmpAchId);
					achCostScript.UpdateAch(achProp.icon, achProp.desc);
				}
				else if (IsItemmallItem(curSelectionId))
				{
					int itemMallId = getItemMallId(curSelectionId);
					if (itemMallId != -1)
					{
						// The item-mall price is shown as text from itemmallArray.
						usdLabel.setLabel(selectScript.itemmallArray[itemMallId].requestProductPrice.ToString());
						usdLabel.setEnable(true);	
					}
				}
			}
	    }
	    Display();
	}
	
	public int GetCurSelectionId()
	{
		return curSelectionId;
	}
	
	/// <summary>
	/// Clamps instead of wrapping. At either end the index stays the same, but the gear sound still
	/// plays and the panel is still redrawn.
	/// </summary>
	void SetCurSelectionId(bool next)
	{
	    PlaySound("Gear");
	    if (next)
		{
	        if (selectionArray != null && curSelectionId + 1 < selectionArray.Length)
			{
				curSelectionId++;
			}
	    }
		else
		{
	        if (curSelectionId - 1 >= 0)
			{
				curSelectionId--;
			}
	    }
	    
	    UpdateSelectionSlot();
	}
	
	/// <summary>
	/// Ignored outside ChooseMap. Otherwise it updates the map slots, then the map line, the earth
	/// icon and the earth point for the new map.
	/// </summary>
	public void SetMapType(ChooseMapType newMapType)
	{
		if (factoryState == FactoryState.ChooseMap)
		{
			mapType = newMapType;
			UpdateMapSlot();
			
			MapLine mapLineScript =  mapLine.GetComponent("MapLine") as MapLine;
		    mapLineScript.SetEarthTexture(mapType);
		
		    EarthIcon earthScript =  earthIcon.GetComponent("EarthIcon") as EarthIcon; 
		    earthScript.SetEarthTexture(mapType);
	
		    EarthPoint pointScript = earthPoint.GetComponent("EarthPoint")as EarthPoint;
		    pointScript.SetPos(mapType);
		}
	}
	
	public ChooseMapType GetMapType()
	{
		return mapType;
	}
	
	/// <summary>
	/// Wraps around. With Count = 3, next from FrontLine (2) gives Jungle (0), and previous from
	/// Jungle gives 2.
	/// </summary>
	void SetNextMapType(bool next)
	{
	    PlaySound("Map");
	    int tmpMapType = (int) mapType;
	    if (next)
		{
	        if (tmpMapType < (int) ChooseMapType.Count-1)
			{
				tmpMapType++;
			}
			else
			{
				tmpMapType = 0;
			}
	    }
		else
		{
	        if (tmpMapType > 0)
			{
				tmpMapType--;
			}
			else
			{
				tmpMapType = (int) ChooseMapType.Count-1;
			}
	    }
		
		SetMapType((ChooseMapType) tmpMapType);
	}
	
	/// <summary>
	/// Fills the slots from right to left, ending at the current map, so the last slot shows
	/// mapType and earlier slots show the maps before it, wrapping by mapTextures.Length. With 3
	/// maps, 3 slots and SeaBase (1), showIds becomes {2,0,1}. Locked maps use their disabled
	/// texture.
	/// </summary>
	void UpdateMapSlot()
	{
		int seId = (int) mapType;
            
	    int[] showIds = new int[mapSlots.Length];
	    for (int i = showIds.Length -1; i >= 0; i--)
	    {
	        showIds[i] = seId;
	        if (seId <= 0)
				seId = mapTextures.Length -1;
			else
				seId--;
	    }
	    
	    for (int i = mapSlots.Length - 1; i >= 0; i--)
	    {
			bool unlocked = IsGameLevelUnlocked((ChooseMapType)showIds[i]);
	        mapSlots[i].texture = unlocked ? mapTextures[showIds[i]] : mapTexturesDisable[showIds[i]];
        }
	}
	
	/// <summary>
	/// For each category, the id is curSelectionId when that category is open and an item is
	/// highlighted, and otherwise the equipped id. This lets browsing preview items without
	/// equipping them. Negative or out-of-range ids are skipped, so the previous attachment stays.
	/// The body loads first because replacing it destroys the parts attached to it, which the later
	/// calls recreate. Core has no preview model.
	/// </summary>
	public void Display()
	{
		int bodyId = -1;
		int boosterId = -1;
		int mainWeaponId = -1;
		int subWeaponAId = -1;
		int subWeaponBId = -1;
		
		bodyId = curSelectionId >= 0 && chooseRobotState == ChooseRobotState.Body ?
		                  curSelectionId : selectScript.GetBodyId();
		
		boosterId = curSelectionId >= 0 && chooseRobotState == ChooseRobotState.Booster ?
		                  curSelectionId : selectScript.GetBoosterId();
		
		mainWeaponId = curSelectionId >= 0 && chooseRobotState == ChooseRobotState.MainWeapon ?
		                  curSelectionId : selectScript.GetMainWeaponId();
		
		subWeaponAId = curSelectionId >= 0 && chooseRobotState == ChooseRobotState.SubWeaponA ?
		                  curSelectionId : selectScript.GetSubWeaponAId();
		
		subWeaponBId = curSelectionId >= 0 && chooseRobotState == ChooseRobotState.SubWeaponB ?
		                  curSelectionId : selectScript.GetSubWeaponBId();
		
		
		if (bodyId >= 0 && selectScript.attrBodyArray.Length >= bodyId + 1)
		{
		    GameObject tmpDisplay = selectScript.attrBodyArray[bodyId].GetDisplay();
		    if (tmpDisplay)
		    {
		        LoadPlayer(tmpDisplay);
		    }
 
		}
		if (boosterId >= 0 && selectScript.attrBoosterArray.Length >= boosterId + 1)
		{
		    GameObject tmpDisplay = selectScript.attrBoosterArray[boosterId].GetDisplay();
		    if (tmpDisplay)
		    {
		        LoadBooster(tmpDisplay);
		    }

		}
		if (mainWeaponId >= 0 && selectScript.attrMainWeaponArray.Length >= mainWeaponId + 1)
		{
		    GameObject tmpDisplay = selectScript.attrMainWeaponArray[mainWeaponId].GetDisplay();
		    if (tmpDisplay)
		    {
		        LoadMainWeapon(tmpDisplay);
		    }
		    
		    // The sword comes from the main weapon's sword property and is loaded together with
		    // it.
		    GameObject tmpSword = selectScript.attrMainWeaponArray[mainWeaponId].getSwordProperty().sword;
		    if (tmpSword)
		    {
		        LoadSword(tmpSword);
		    }
		    
		}
				
		if (subWeaponAId >= 0 && selectScript.attrSubWeaponAArray.Length >= subWeaponAId + 1)
		{
		    GameObject tmpDisplay = selectScript.attrSubWeaponAArray[subWeaponAId].GetDisplay();
		    if (tmpDisplay)
		    {
		        LoadSubWeaponA(tmpDisplay);
		    }
		}
		
		if (subWeaponBId >= 0 && selectScript.attrSubWeaponBArray.Length >= subWeaponBId + 1)
		{
		    GameObject tmpDisplay = selectScript.attrSubWeaponBArray[subWeaponBId].GetDisplay();
		    if (tmpDisplay)
		    {
		        LoadSubWeaponB(tmpDisplay);
		    }
		}
	}
	
	/// <summary>
	/// Equipped id for the open category, or -1 when no category is open.
	/// </summary>
	public int GetRobotSelectionCurId()
	{
		int retId =-1 ;
		switch (chooseRobotState)
		{
			case ChooseRobotState.Body:
				retId = selectScript.GetBodyId();
				break;
			case ChooseRobotState.Booster:
				retId = selectScript.GetBoosterId();
				break;
			case ChooseRobotState.MainWeapon:
				retId = selectScript.GetMainWeaponId();
				break;
			case ChooseRobotState.SubWeaponA:
				retId = selectScript.GetSubWeaponAId();
				break;
			case ChooseRobotState.SubWeaponB:
				retId = selectScript.GetSubWeaponBId();
				break;
			case ChooseRobotState.Core:
				retId = selectScript.GetCoreId();
				break;
			default:
				break;
		}
		return retId;
	}
	
	/// <summary>
	/// True when the highlighted item differs from the equipped one.
	/// </summary>
	public bool IsDifferentSelection()
	{
		if (GetCurSelectionId() == GetRobotSelectionCurId())
		{
			if (GetCurSelectionId() == -1 && 		
				IsEnabled(GetCurSelectionId()))
				return true;
				
			return false;
		}
			
		return true;
	}
	
	/// <summary>
	/// Looks up the level row the item would reach. It counts as buyable only if that row exists
	/// and costs money or energy. A row where both are 0 is left to the achievement and item-mall
	/// checks.
	/// </summary>
	public bool IsBuyItem(int id, int level)
	{
		bool ret = false;
		
		if(id >= 0)
		{
			RobotSelection.LevelUpAttr levelUp = null;
			
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				levelUp = selectScript.GetAttrBody(id).getLevelUpAttr(level);
				break;
			case ChooseRobotState.Booster:
				levelUp = selectScript.GetAttrBooster(id).getLevelUpAttr(level);
				break;
			case ChooseRobotState.MainWeapon:
				levelUp = selectScript.GetAttrMainWeapon(id).getLevelUpAttr(level);
				break;
			case ChooseRobotState.SubWeaponA:
				levelUp = selectScript.GetAttrSubWeaponA(id).getLevelUpAttr(level);
				break;
			case ChooseRobotState.SubWeaponB:
				levelUp = selectScript.GetAttrSubWeaponB(id).getLevelUpAttr(level);
				break;
			case ChooseRobotState.Core:
				levelUp = selectScript.GetAttrCore(id).getLevelUpAttr(level);
				break;
			default:
				break;
			}
			
			ret = levelUp != null && (levelUp.reqMoney > 0 || levelUp.reqEnegy > 0);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Every caller in this file first gets true from IsBuyItem for the same id and level, which
	/// guarantees the level row exists.
	/// </summary>
	public int BuyMoney(int id, int level)
	{
		int ret = 0;
		
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				ret = selectScript.GetAttrBody(id).getLevelUpAttr(level).reqMoney;
				break;
			case ChooseRobotState.Booster:
				ret = selectScript.GetAttrBooster(id).getLevelUpAttr(level).reqMoney;
				break;
			case ChooseRobotState.MainWeapon:
				ret = selectScript.GetAttrMainWeapon(id).getLevelUpAttr(level).reqMoney;
				break;
			case ChooseRobotState.SubWeaponA:
				ret = selectScript.GetAttrSubWeaponA(id).getLevelUpAttr(level).reqMoney;
				break;
			case ChooseRobotState.SubWeaponB:
				ret = selectScript.GetAttrSubWeaponB(id).getLevelUpAttr(level).reqMoney;
				break;
			case ChooseRobotState.Core:
				ret = selectScript.GetAttrCore(id).getLevelUpAttr(level).reqMoney;
				break;
			default:
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Energy counterpart of BuyMoney, with the same precondition.
	/// </summary>
	public int BuyEnegy(int id, int level)
	{
		int ret = 0;
		
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				ret = selectScript.GetAttrBody(id).getLevelUpAttr(level).reqEnegy;
				break;
			case ChooseRobotState.Booster:
				ret = selectScript.GetAttrBooster(id).getLevelUpAttr(level).reqEnegy;
				break;
			case ChooseRobotState.MainWeapon:
				ret = selectScript.GetAttrMainWeapon(id).getLevelUpAttr(level).reqEnegy;
				break;
			case ChooseRobotState.SubWeaponA:
				ret = selectScript.GetAttrSubWeaponA(id).getLevelUpAttr(level).reqEnegy;
				break;
			case ChooseRobotState.SubWeaponB:
				ret = selectScript.GetAttrSubWeaponB(id).getLevelUpAttr(level).reqEnegy;
				break;
			case ChooseRobotState.Core:
				ret = selectScript.GetAttrCore(id).getLevelUpAttr(level).reqEnegy;
				break;
			default:
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the achievement id that grants the item, or -1 when no achievement grants it.
	/// </summary>
	public int IsAchItem(int id)
	{
		int achId = -1;
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				if (selectScript.GetAttrBody(id).achievementId >= 0)
					achId = selectScript.GetAttrBody(id).achievementId;
				break;
			case ChooseRobotState.Booster:
				if (selectScript.GetAttrBooster(id).achievementId >= 0)
					achId = selectScript.GetAttrBooster(id).achievementId;
				break;
			case ChooseRobotState.MainWeapon:
				if (selectScript.GetAttrMainWeapon(id).achievementId >= 0)
					achId = selectScript.GetAttrMainWeapon(id).achievementId;
				break;
			case ChooseRobotState.SubWeaponA:
				if (selectScript.GetAttrSubWeaponA(id).achievementId >= 0)
					achId = selectScript.GetAttrSubWeaponA(id).achievementId;
				break;
			case ChooseRobotState.SubWeaponB:
				if (selectScript.GetAttrSubWeaponB(id).achievementId >= 0)
					achId = selectScript.GetAttrSubWeaponB(id).achievementId;
				break;
			case ChooseRobotState.Core:
				if (selectScript.GetAttrCore(id).achievementId >= 0)
					achId = selectScript.GetAttrCore(id).achievementId;
				break;
			default:
				break;
			}
		}
		
		return achId;
	}
	
	/// <summary>
	/// True when the item's itemMallId is a valid index into itemmallArray.
	/// </summary>
	public bool IsItemmallItem(int id)
	{
		bool ret = false;
			
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				ret = selectScript.GetAttrBody(id).itemMallId >= 0 &&
				      selectScript.GetAttrBody(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			case ChooseRobotState.Booster:
				ret = selectScript.GetAttrBooster(id).itemMallId >= 0 &&
				      selectScript.GetAttrBooster(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			case ChooseRobotState.MainWeapon:
				ret = selectScript.GetAttrMainWeapon(id).itemMallId >= 0 &&
				      selectScript.GetAttrMainWeapon(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			case ChooseRobotState.SubWeaponA:
				ret = selectScript.GetAttrSubWeaponA(id).itemMallId >= 0 &&
				      selectScript.GetAttrSubWeaponA(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			case ChooseRobotState.SubWeaponB:
				ret = selectScript.GetAttrSubWeaponB(id).itemMallId >= 0 &&
				      selectScript.GetAttrSubWeaponB(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			case ChooseRobotState.Core:
				ret = selectScript.GetAttrCore(id).itemMallId >= 0 &&
				      selectScript.GetAttrCore(id).itemMallId < selectScript.itemmallArray.Length;
				break;
			default:
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// A buy level of 1 means getItemLevel returned 0, so the item is not owned yet and this would
	/// be a first purchase.
	/// </summary>
	public bool CanBuy(bool ignoreMoneyEnergy = false)
	{
		int curSelectionId = GetCurSelectionId();
		return getBuyItemLevel(curSelectionId) == 1 && CanBuyOrUpgrade(ignoreMoneyEnergy) > 0;
	}

	/// <summary>
	/// A buy level above 1 means the item is owned, so this would be an upgrade.
	/// </summary>
	public bool CanUpgrade(bool ignoreMoneyEnergy = false)
	{
		int curSelectionId = GetCurSelectionId();
		return getBuyItemLevel(curSelectionId) > 1 && CanBuyOrUpgrade(ignoreMoneyEnergy) > 0;
	}
	
	/// <summary>
	/// Result codes: 1 means purchasable, either with money or energy or through the item mall. -1
	/// means nothing to buy or a locked body. -2 means short of both money and energy, -3 short of
	/// money, and -4 short of energy. ignoreMoneyEnergy skips the balance checks. For example, a
	/// cost of 500 money and 0 energy with 300 money gives -3. A cost of 0 never counts as short.
	/// </summary>
	public int CanBuyOrUpgrade(bool ignoreMoneyEnergy = false)
	{
		int curSelectionId = GetCurSelectionId();
		if (curSelectionId >= 0)
		{
			if(chooseRobotState == ChooseRobotState.Body &&
				selectScript.GetAttrBody(curSelectionId).unlockAttr.unlocked &&
			   getItemLevel(selectScript.GetAttrBody(curSelectionId).unlockAttr.reqRobotIndex) 
			     < selectScript.GetAttrBody(curSelectionId).unlockAttr.reqRobotLevel
			   )
		    {
			     return -1;
			 }
						 
			int buyItemLevel = getBuyItemLevel(curSelectionId);
			if (IsBuyItem(curSelectionId, buyItemLevel))
			{
				if (!ignoreMoneyEnergy)
				{
					int money = BuyMoney(curSelectionId, buyItemLevel);
					int enegy = BuyEnegy(curSelectionId, buyItemLevel);
				   
					bool isNotEnoughMoney = money > 0 && mainScript.GetMoney() < money;
					bool isNotEnoughEnegy = enegy > 0 && mainScript.GetEnegy() < enegy;
					if (isNotEnoughMoney && isNotEnoughEnegy)
					{
						return -2;
					}
					else if (isNotEnoughMoney)
					{
						return -3;
					}
					else if (isNotEnoughEnegy)
					{
						return -4;
					}
				}
				
				return 1;
			}
			else if (IsItemmallItem(curSelectionId))
			{
				return 1;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns 0 if the item is not enabled, 1 if it is enabled but missing from the saved list,
	/// and the saved level otherwise. The lookup uses the open category's saved list.
	/// </summary>
	public int getItemLevel(int id)
	{
		if (!IsEnabled(id))
			return 0;
		
		Dictionary<int, int> tmpList = mainScript.GetSavedList(GetSavedType());
		if (tmpList != null && tmpList.ContainsKey(id))
		{
			return tmpList[id];
		}

		return 1;
	}
	
	/// <summary>
	/// Level the next purchase would reach: 1 for an unowned item, 3 when level 2 is owned.
	/// </summary>
	public int getBuyItemLevel(int id)
	{
	    return getItemLevel(id) + 1;
	}
	
	//Level of item from db is different from Level of itemLevelUpAttr[] !!! when purchased
	public bool isItemHasNextLevel(int id)
	{
		// True while the owned level is below the number of level rows. With 3 rows, level 2 gives
		// true and level 3 gives false.
		bool ret = false;
		int itemLevel = getItemLevel(id);
		
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				ret = itemLevel < selectScript.GetAttrBody(id).levelUpAttr.Length;
				break;
			case ChooseRobotState.Booster:
				ret = itemLevel < selectScript.GetAttrBooster(id).levelUpAttr.Length;
				break;
			case ChooseRobotState.MainWeapon:
				ret = itemLevel < selectScript.GetAttrMainWeapon(id).levelUpAttr.Length;
				break;
			case ChooseRobotState.SubWeaponA:
				ret = itemLevel < selectScript.GetAttrSubWeaponA(id).levelUpAttr.Length;
				break;
			case ChooseRobotState.SubWeaponB:
				ret = itemLevel < selectScript.GetAttrSubWeaponB(id).levelUpAttr.Length;
				break;
			case ChooseRobotState.Core:
				ret = itemLevel < selectScript.GetAttrCore(id).levelUpAttr.Length;
				break;
			default:
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// An item counts as owned when its enabledLevel is above 0. ProcessSavedList and
	/// SetItemEnabled set enabledLevel.
	/// </summary>
	public bool IsEnabled(int id)
	{
		bool ret = false;
		
		if(id >= 0)
		{
			switch (chooseRobotState)
			{
			case ChooseRobotState.Body:
				ret = selectScript.GetAttrBody(id).enabledLevel > 0;
				break;
			case ChooseRobotState.Booster:
				ret = selectScript.GetAttrBooster(id).enabledLevel > 0;
				break;
			case ChooseRobotState.MainWeapon:
				ret = selectScript.GetAttrMainWeapon(id).enabledLevel > 0;
				break;
			case ChooseRobotState.SubWeaponA:
				ret = selectScript.GetAttrSubWeaponA(id).enabledLevel > 0;
				break;
			case ChooseRobotState.SubWeaponB:
				ret = selectScript.GetAttrSubWeaponB(id).enabledLevel > 0;
				break;
			case ChooseRobotState.Core:
				ret = selectScript.GetAttrCore(id).enabledLevel > 0;
				break;
			default:
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Equips the highlighted item in the open category, using 0 when nothing is highlighted, and
	/// refreshes the preview.
	/// </summary>
	public void SetEquipId()
	{
		if (curSelectionId < 0 )
		    curSelectionId = 0;
		selectScript.SetSelectionId(chooseRobotState, curSelectionId);
 
		Display();
	}
	
	/// <summary>
	/// Slot count of the equipped booster, or 0 when no booster is equipped.
	/// </summary>
	public int GetSlotCount()
	{
		int boosterId = selectScript.GetBoosterId();
		if (boosterId >= 0)
		{
			RobotSelection.AttrBooster attrBooster = selectScript.GetAttrBooster(boosterId);
			if (attrBooster != null)
			{
				return attrBooster.getSlotCount();
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Applies count separate rotations about Vector3.up. A true dir uses +angle, and a count of 0
	/// leaves the stage as it is.
	/// </summary>
	void RotateStage(bool dir, float angle, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			if (dir)
			{
				factoryStage.RotateAround(Vector3.up, angle);
			}
			else
			{
				factoryStage.RotateAround(Vector3.up, angle * -1);
			}
		}
	}
	
	public void ResetStage()
	{
		movingStage.animation.Play("map_factory_stage");
	}
	
	/// <summary>
	/// Each saved list maps item index to level, and that level becomes the item's enabledLevel.
	/// Only lists that exist and are non-empty are processed.
	/// </summary>
	void ProcessSavedList()
	{
		Dictionary<int, int> bodyList = mainScript.GetSavedList(IronSlaysMain.SavedType.BodyList);
		if (bodyList != null && bodyList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in bodyList)
			{
				selectScript.GetAttrBody(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
		
		Dictionary<int, int> boosterList = mainScript.GetSavedList(IronSlaysMain.SavedType.BoosterList);
		if (boosterList != null && boosterList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in boosterList)
			{
				selectScript.GetAttrBooster(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
		
		Dictionary<int, int> mainWeaponList = mainScript.GetSavedList(IronSlaysMain.SavedType.MainWeaponList);
		if (mainWeaponList != null && mainWeaponList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in mainWeaponList)
			{
				selectScript.GetAttrMainWeapon(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
		
		Dictionary<int, int> subWeaponAList = mainScript.GetSavedList(IronSlaysMain.SavedType.SubWeaponAList);
		if (subWeaponAList != null && subWeaponAList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in subWeaponAList)
			{
				selectScript.GetAttrSubWeaponA(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
		
		Dictionary<int, int> subWeaponBList = mainScript.GetSavedList(IronSlaysMain.SavedType.SubWeaponBList);
		if (subWeaponBList != null && subWeaponBList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in subWeaponBList)
			{
				selectScript.GetAttrSubWeaponB(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
		
		Dictionary<int, int> coreList = mainScript.GetSavedList(IronSlaysMain.SavedType.CoreList);
		if (coreList != null && coreList.Count > 0)
		{
			foreach(KeyValuePair<int, int> pair in coreList)
			{
				selectScript.GetAttrCore(pair.Key).SetEnabledLevel(pair.Value);
			}
		}
	}
	
	public void SetBuyState(BuyState state)
	{
	    buyState = state;
	}
	
	public BuyState GetBuyState()
	{
	    return buyState;
	}
	
	/// <summary>
	/// Checks CanBuyOrUpgrade with balances again, then either pays and records a level or hands
	/// off to the item mall. Money and energy are taken only when a positive cost is covered.
	/// AddToList stores the new level under the open category, and SetItemEnabled mirrors it in
	/// RobotSelection. The counters and panel are then redrawn. For example, with level 2 owned,
	/// buyItemLevel is 3 and the costs come from the level-3 row.
	/// </summary>
	public void BuyItem()
	{
	    int curSelectionId = GetCurSelectionId();
	    if (CanBuyOrUpgrade(false) > 0)
		{
			int buyItemLevel = getBuyItemLevel(curSelectionId);
			if (buyItemLevel > 0)
			{
				if (IsBuyItem(curSelectionId, buyItemLevel))
				{					
					// Only a first purchase is remembered for the equip prompt.
					if (buyItemLevel == 1)
						_newBuyItemSelectionId = curSelectionId;
				
					int money = BuyMoney(curSelectionId, buyItemLevel);
					int enegy = BuyEnegy(curSelectionId, buyItemLevel);
					if (money > 0 && mainScript.GetMoney() >= money)
						mainScript.UpdateMoney(-money);
					if (enegy > 0 && mainScript.GetEnegy() >= enegy)
						mainScript.UpdateEnegy(-enegy);

				    // The saved level, not just the unlocked flag, is what getItemLevel reads
				    // later.
				    mainScript.AddToList(GetSavedType(), curSelectionId, buyItemLevel);
				    
		            moneyScript.UpdateNumber(mainScript.GetMoney());
		            moneyScriptChooseMap.UpdateNumber(mainScript.GetMoney());
		            enegyScript.UpdateNumber(mainScript.GetEnegy());
		            enegyScriptChooseMap.UpdateNumber(mainScript.GetEnegy());

		            selectScript.SetItemEnabled(chooseRobotState, curSelectionId, buyItemLevel);
		            
		            costScript.UpdateNumber(-1);
		            
		            enegyCostScript.UpdateNumber(-1);

	                UpdateSelectionSlot();
				}
			   else if (IsItemmallItem(curSelectionId))
			   {
				   PurchaseProduct(curSelectionId);
			   }
			   else
			   {
				   Debug.Log("BuyItem: IsBuyitem fail");
			   }
			}
			else
			{
				Debug.Log("BuyItem: wrong level");
			}
	    }
		else
		{
			Debug.Log("BuyItem:  CanBuy fail");
		}
	}
	
	/// <summary>
	/// Saved-list key for the open category, or Undefined when no category is open.
	/// </summary>
	IronSlaysMain.SavedType GetSavedType()
	{
		switch (chooseRobotState)
		{
		case ChooseRobotState.Body:
	    	return IronSlaysMain.SavedType.BodyList;
		case ChooseRobotState.Booster:
	    	return IronSlaysMain.SavedType.BoosterList;
		case ChooseRobotState.MainWeapon:
	    	return IronSlaysMain.SavedType.MainWeaponList;
		case ChooseRobotState.SubWeaponA:
	    	return IronSlaysMain.SavedType.SubWeaponAList;
		case ChooseRobotState.SubWeaponB:
	    	return IronSlaysMain.SavedType.SubWeaponBList;
		case ChooseRobotState.Core:
	    	return IronSlaysMain.SavedType.CoreList;
		default:
			break;
		}
		
		return IronSlaysMain.SavedType.Undefined;
	}

	/// <summary>
	/// Same mapping as the private overload, for a category given by the caller.
	/// </summary>
	public IronSlaysMain.SavedType GetSavedType(ChooseRobotState state)
	{
		switch (state)
		{
		case ChooseRobotState.Body:
			return IronSlaysMain.SavedType.BodyList;
		case ChooseRobotState.Booster:
			return IronSlaysMain.SavedType.BoosterList;
		case ChooseRobotState.MainWeapon:
			return IronSlaysMain.SavedType.MainWeaponList;
		case ChooseRobotState.SubWeaponA:
			return IronSlaysMain.SavedType.SubWeaponAList;
		case ChooseRobotState.SubWeaponB:
			return IronSlaysMain.SavedType.SubWeaponBList;
		case ChooseRobotState.Core:
			return IronSlaysMain.SavedType.CoreList;
		default:
			break;
		}
		
		return IronSlaysMain.SavedType.Undefined;
	}
	
	void UpdateBar(ChooseRobotState state, int id)
	{
	}
	
	public void SetAutoAim(bool value)
	{
		selectScript.SetAutoAim(value);
	}
	
	public bool GetAutoAim()
	{
		return selectScript.GetAutoAim();
	}
	
	
	/// <summary>
	/// Returns -1 when there is no ItemMallManager, the id is negative, or the item's itemMallId is
	/// outside itemmallArray.
	/// </summary>
	public int getItemMallId(int selectionId)
	{
		if(itemMallScript)
		{	
			int itemMallId = -1;
			if(selectionId >= 0)
			{
				switch (chooseRobotState)
				{
				case ChooseRobotState.Body:
					itemMallId = selectScript.GetAttrBody(selectionId).itemMallId;
					break;
				case ChooseRobotState.Booster:
					itemMallId = selectScript.GetAttrBooster(selectionId).itemMallId;
					break;
				case ChooseRobotState.MainWeapon:
					itemMallId = selectScript.GetAttrMainWeapon(selectionId).itemMallId;
					break;
				case ChooseRobotState.SubWeaponA:
					itemMallId = selectScript.GetAttrSubWeaponA(selectionId).itemMallId;
					break;
				case ChooseRobotState.SubWeaponB:
					itemMallId = selectScript.GetAttrSubWeaponB(selectionId).itemMallId;
					break;
				case ChooseRobotState.Core:
					itemMallId = selectScript.GetAttrCore(selectionId).itemMallId;
					break;
				default:
					break;
				}
			}
			
			if (itemMallId >= 0 && 
				itemMallId < selectScript.itemmallArray.Length)
			{
				return itemMallId;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Sends the manager the product identifier built from productPrefix plus the item's
	/// identifier. The result arrives later through MsgProductPurchased or MsgReceiptValidate.
	/// Returns false for an empty identifier or an item with no item-mall entry.
	/// </summary>
	public bool PurchaseProduct(int id)
	{
		if(itemMallScript)
		{	
			int itemMallId = -1;
			if(id >= 0)
			{
				itemMallId = getItemMallId(id);
				if (itemMallId >= 0 && 
					itemMallId < selectScript.itemmallArray.Length)
				{
					string prefix = ItemMallManager.productPrefix;
					RobotSelection.ItemMallProductProperty itemmallProp = selectScript.itemmallArray[itemMallId];
					if (itemmallProp.requestProductIdentifier.Length > 0)
					{				    
						string productIdentifier = prefix + itemmallProp.requestProductIdentifier;
						Debug.Log("productionIdentifier: " + productIdentifier);

						itemMallScript.MsgRequestPurchase(productIdentifier);
						return true;
					}
					return false;
				}	
				else
					return false;
			}
			else
				return false;
		}
		
		return false;
	}
	

	
	/// <summary>
	/// The payload is "productId,qty". Messages with fewer than two fields are ignored, fields
	/// after the second are ignored, and a non-numeric qty becomes 0 through TryParse.
	/// </summary>
	public void MsgReceiptValidate(string productIdAndQty)
	{
		char[] separator = {','};
		string[] tmpStrList = productIdAndQty.Split(separator);
		if (tmpStrList.Length >= 2)
		{
			int qty;
			int.TryParse(tmpStrList[1], out qty);
			ProcessProductEffect(tmpStrList[0], qty, true);
		}
	}
	
	/// <summary>
	/// Same parsing as MsgReceiptValidate, but passes false as the validation flag.
	/// </summary>
	public void MsgProductPurchased(string productIdAndQty)
	{
		char[] separator = {','};
		string[] tmpStrList = productIdAndQty.Split(separator);
		if (tmpStrList.Length >= 2)
		{
			int qty;
			int.TryParse(tmpStrList[1], out qty);
			ProcessProductEffect(tmpStrList[0], qty, false);
		}
	}
	
	public void MsgProductRefunded(string productIdAndQty)
	{
	}
	
	/// <summary>
	/// Each known identifier grants its fixed amount once per call and increments the item-mall
	/// count through IronSlaysMain. The counters on both screens are refreshed from the static
	/// values. An unknown identifier changes nothing.
	/// </summary>
	void ProcessProductEffect(string productIdentifier, int qty, bool isValidateReceipt)
	{
		if(productIdentifier == ItemMallManager.productPrefix + "money150000")
		{
			mainScript.UpdateMoney(150000);
			
			moneyScript.UpdateNumber(IronSlaysMain.money);
			moneyScriptChooseMap.UpdateNumber(IronSlaysMain.money);
			
			mainScript.UpdateItemmallCount();
		}
		else if(productIdentifier == ItemMallManager.productPrefix + "enegy15")
		{
			mainScript.UpdateEnegy(15);
			mainScript.UpdateItemmallCount();

			enegyScript.UpdateNumber(IronSlaysMain.enegy);
			enegyScriptChooseMap.UpdateNumber(IronSlaysMain.enegy);
		}
		else if(productIdentifier == ItemMallManager.productPrefix + "enegy10")
		{
			mainScript.UpdateEnegy(10);
			mainScript.UpdateItemmallCount();
			enegyScript.UpdateNumber(IronSlaysMain.enegy);
			enegyScriptChooseMap.UpdateNumber(IronSlaysMain.enegy);
		}
		else if(productIdentifier == ItemMallManager.productPrefix + "moneyenegy")
		{
			// The combined pack grants both currencies in one message.
			mainScript.UpdateEnegy(30);
			mainScript.UpdateMoney(300000);
			mainScript.UpdateItemmallCount();
			
			moneyScript.UpdateNumber(IronSlaysMain.money);
			enegyScript.UpdateNumber(IronSlaysMain.enegy);
			enegyScriptChooseMap.UpdateNumber(IronSlaysMain.enegy);
			moneyScriptChooseMap.UpdateNumber(IronSlaysMain.money);
		}
	}

	/// <summary>
	/// Swaps the clip on the single AudioSource only when it differs, then restarts playback, so a
	/// new sound cuts off the current one. Unknown type strings play nothing.
	/// </summary>
	void PlaySound(string type)
	{
		if (type == "Map")
		{
			if (audio)
			{
				if (audio.clip != audioMap)
				{
					audio.clip = audioMap;
				}
				
				audio.Play();
			}
		}
		else if (type == "Gear")
		{
			if (audio)
			{
				if (audio.clip != audioGear)
				{
					audio.clip = audioGear;
				}
				
				audio.Play();
			}
		}
		else if (type == "MovingCam")
		{
			if (audio)
			{
				if (audio.clip != audioMovingCam)
				{
					audio.clip = audioMovingCam;
				}
				
				audio.Play();
			}
		}
	}
	
	/// <summary>
	/// Saved stage progress for the current map, or 0 for any other value.
	/// </summary>
	public int GetMapSavedStage()
	{
		switch (mapType)
		{
		case ChooseMapType.Jungle:
			return mainScript.getMapSavedStage(RobotSelection.AchMapType.Jungle);
		case ChooseMapType.SeaBase:
			return mainScript.getMapSavedStage(RobotSelection.AchMapType.SeaBase);
		case ChooseMapType.FrontLine:
			return mainScript.getMapSavedStage(RobotSelection.AchMapType.FrontLine);
		default:
			break;
		}
		
		return 0;
	}

	/// <summary>
	/// Only Jungle can qualify: its saved stage must be below 3 and UnlockedStage must be 0.
	/// </summary>
	public bool canGameLevelUnlockByEnergy()
	{
		switch (mapType)
		{
			case ChooseMapType.Jungle:
				return mainScript.getMapSavedStage(RobotSelection.AchMapType.Jungle) < 3 && mainScript.UnlockedStage == 0;
			default:
				break;
		}

		return false;
	}
	
	/// <summary>
	/// The parameter hides the mapType field. Jungle needs a saved stage of at least 1. SeaBase
	/// needs Jungle at 7 or more, and FrontLine needs SeaBase at 7 or more. Debug mode opens both
	/// of those. The default branch handles Count.
	/// </summary>
	public bool IsGameLevelUnlocked(ChooseMapType mapType)
	{
		switch (mapType)
		{
		case ChooseMapType.Jungle:
			return mainScript.getMapSavedStage(RobotSelection.AchMapType.Jungle) >= 1;

		case ChooseMapType.SeaBase:
            if (GameConfig.IS_DEBUG_MODE)
                return true;

			return mainScript.getMapSavedStage(RobotSelection.AchMapType.Jungle) >= 7;
		case ChooseMapType.FrontLine:
            if (GameConfig.IS_DEBUG_MODE)
                return true;

			return mainScript.getMapSavedStage(RobotSelection.AchMapType.SeaBase) >= 7;
		default:
			return mainScript.getMapSavedStage(RobotSelection.AchMapType.Jungle) >= 3;
		}
	}
	
	public bool IsGameLevelUnlocked()
	{
		return IsGameLevelUnlocked(this.mapType);
	}
	
	/// <summary>
	/// Loading is refused while a purchase is pending, even for an unlocked map.
	/// </summary>
	public bool CanLoadGameLevel()
	{
	    if (itemMallScript.IsWaitingPurchase())
		    return false;
		
		    return IsGameLevelUnlocked();
	}
    
    /// <summary>
    /// Ignored outside the Achievement screen.
    /// </summary>
    void SetAchDisplayId(int id)
    {
        if (factoryState == FactoryState.Achievement)
        {
            curAchDisplayId = id;
            UpdateAchDisplaySlot();
        }
    }
    
    /// <summary>
    /// Wraps around. With 10 achievements, next from 9 gives 0 and previous from 0 gives 9.
    /// </summary>
    void SetCurAchDisplayId(bool next)
	{
	    PlaySound("Gear");
	    if (next)
		{
	        if (curAchDisplayId + 1 < selectScript.GetAchievementArray().Length)
			{
				curAchDisplayId++;
			}
			else
			{
			    curAchDisplayId = 0;
			}
	    }
		else
		{
	        if (curAchDisplayId - 1 >= 0)
			{
				curAchDisplayId--;
			}
			else
			{
			    curAchDisplayId = selectScript.GetAchievementArray().Length - 1;
			}
	    }
	    
	    UpdateAchDisplaySlot();
	}
    
    /// <summary>
    /// The neighbours wrap around. With 10 entries and current 0, the three slots show {9,0,1}.
    /// </summary>
    void UpdateAchDisplaySlot()
	{
	    RobotSelection.AchievementProperty[] achArray = selectScript.GetAchievementArray();
		int[] showIds = new int[achDisplaySlots.Length];
		showIds[1] = curAchDisplayId;
		if (showIds[1] - 1 < 0)
			showIds[0] = achArray.Length - 1;
		else
			showIds[0] = showIds[1] - 1;
		if (showIds[1] + 1 >= achArray.Length)
			showIds[2] = 0;
		else
			showIds[2] = curAchDisplayId + 1;

	    for (int i = 0; i < achDisplaySlots.Length; i++)
	    {
	        AchDisplaySlot tmpSlot = achDisplaySlots[i].GetComponent("AchDisplaySlot") as AchDisplaySlot;
	        if (tmpSlot)
	            tmpSlot.SetAchDisplay(showIds[i]);
	    }
	}

    /// <summary>
    /// Returns null when id is at or past the end of the achievement array.
    /// </summary>
    public RobotSelection.AchievementProperty GetAchievementProperty(int id)
    {
        RobotSelection.AchievementProperty[] achArray = selectScript.GetAchievementArray();
        if (id < achArray.Length)
        {
            return achArray[id];
        }
        
        return null;
    }
    
    public bool GetAchieved(int id)
    {
        return mainScript.GetAchieved(id);
    }
    
   
	public void restoreCompleteTransaction()
	{
		if(itemMallScript != null)
		{
			itemMallScript.MsgRestoreCompleteTransaction();
		}
	}

	public void requestPurchase(string productIdentifier)
	{
		if(itemMallScript != null)
		{
			itemMallScript.MsgRequestPurchase(productIdentifier);
		}
	}
    
    /// <summary>
    /// True only after a first-level purchase in the open category, and only while that item is
    /// enabled but not yet equipped.
    /// </summary>
    public bool canPopupEquipPane()
    {
			if (_newBuyItemSelectionId > -1 &&
				selectScript.GetSelectionId(chooseRobotState) != _newBuyItemSelectionId &&
				GetFactoryState() == FactoryState.ChooseRobot &&
				GetChooseRobotState() > ChooseRobotState.Undefined &&
				IsEnabled(_newBuyItemSelectionId)
			   )
			{
				return true;
			}
			
			return false;
    }
    
    /// <summary>
    /// "Yes" equips the new item and closes the category only if canPopupEquipPane still holds, and
    /// otherwise does nothing. Any other answer closes the category without equipping. Closing
    /// resets the stage rotation, and Display then shows the equipped parts again.
    /// </summary>
    void equipPaneBtn(string param)
    {
        if (param == "Yes")
        {
			if (canPopupEquipPane())
			{
				selectScript.SetSelectionId(chooseRobotState, _newBuyItemSelectionId);	
				_newBuyItemSelectionId = -1;
				SetChooseRobotState(StartFactory.ChooseRobotState.Undefined);
				Display();
			}
		} 
		else
		{
			SetChooseRobotState(StartFactory.ChooseRobotState.Undefined);
			Display();
		}
	}
}

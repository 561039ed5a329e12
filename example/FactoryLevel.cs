// Level 1, the factory: every object that the factory's scripts find by name or tag, with the fields they
// read, and placeholder data: three parts of each kind, three maps, three achievements. Art is blank
// placeholders known by their names.
using UnityEngine;

public static class FactoryLevel
{
	// The pay method ItemMallManager gets (--pay); null keeps the field's own default.
	public static ItemMallManager.AndroidPayMethod? payMethod;

	// What a new game starts with: enough money for one part (Body Beta costs 3000 money and 1 energy).
	public const int StartMoney = 5000;
	/// <summary>
	/// Worked example: the start energy of 3 covers Body Beta's 1 energy and leaves 2.
	/// </summary>
	public const int StartEnegy = 3;

	// The buttons, as GUITexture pixelInsets on a 960x640 screen (origin bottom left, transform x,y = 0).
	public static readonly Rect StorySkipRect = new Rect(820, 580, 120, 50);          // StorySkip, in Story
	public static readonly Rect ExitButtonRect = new Rect(20, 20, 120, 60);           // ExitButton, in Open
	public static readonly Rect GCShowAchievementRect = new Rect(820, 20, 120, 60);   // GCShowAchievementButton, Open/Achievement
	public static readonly Rect MoreGameButtonRect = new Rect(20, 570, 120, 50);      // MoreGameButton, robot overview
	public static readonly Rect EquipButtonRect = new Rect(780, 110, 160, 60);        // EquipButton, a part kind chosen
	/// <summary>
	/// The quit pane's inset covers x 280 to 680 and y 240 to 440. Yes spans x 300 to 460 and No
	/// spans x 500 to 660, both at y 250 to 310, so both buttons lie inside the pane with a 40
	/// pixel gap between them.
	/// </summary>
	public static readonly Rect QuitYesRect = new Rect(300, 250, 160, 60);            // QuitGamePane/QuitYesButton
	public static readonly Rect QuitNoRect = new Rect(500, 250, 160, 60);             // QuitGamePane/QuitNoButton
	/// <summary>
	/// EquipPane's inset covers y 320 to 520, so these buttons at y 330 to 390 sit along its lower
	/// edge. They use the same x columns as the quit pane's buttons.
	/// </summary>
	public static readonly Rect EquipPaneYesRect = new Rect(300, 330, 160, 60);       // EquipPane/QuitYesButton
	public static readonly Rect EquipPaneNoRect = new Rect(500, 330, 160, 60);        // EquipPane/QuitNoButton
	/// <summary>
	/// ItemmallBuyPane's inset covers y 160 to 320, so its buttons at y 170 to 230 sit along its
	/// lower edge. The Label at y 240 to 310 sits above them.
	/// </summary>
	public static readonly Rect BuyPaneYesRect = new Rect(300, 170, 160, 60);         // ItemmallBuyPane/YesButton
	public static readonly Rect BuyPaneNoRect = new Rect(500, 170, 160, 60);          // ItemmallBuyPane/NoButton
	// The story page covers the whole screen (StoryButton sets it); a tap outside StorySkip turns the page.

	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// Anim reuses the camera's Animation component, so both clips land on one component:
		// startcam runs 2 seconds and startcam_still runs 1.
		Anim(camera, "startcam", 2f);
		Anim(camera, "startcam_still", 1f);

		GameObject factoryStage = new GameObject("FactoryStage");
		GameObject movingStage = new GameObject("Map_Factory_Stage");
		// The animated stage hangs under FactoryStage. StartFactory receives FactoryStage's
		// transform, so whatever it does to that transform carries the animated stage along.
		movingStage.transform.parent = factoryStage.transform;
		Anim(movingStage, "map_factory_stage", 1f);
		Anim(movingStage, "map_factory_stage@rise", 2f);
		Anim(movingStage, "map_factory_stage@bottom", 1f);

		IronSlaysMain main = new GameObject("IronSlaysMain").AddComponent<IronSlaysMain>();
		// These values are copied onto IronSlaysMain when the level is built. Changing the
		// constants has no effect on an IronSlaysMain that already exists.
		main.startMoney = StartMoney;
		main.startEnegy = StartEnegy;

		ItemMallManager itemMall = new GameObject("ItemMallManager").AddComponent<ItemMallManager>();
		// The component's own default for androidPayMethod stays unless --pay was given before the
		// build.
		if (payMethod.HasValue)
			itemMall.androidPayMethod = payMethod.Value;

		RobotSelection selection = new GameObject("RobotSelection").AddComponent<RobotSelection>();
		// FillSelection fills every part array, spec table, achievement and product on this one
		// RobotSelection. StartFactory later receives this object's GameObject.
		FillSelection(selection);

		// Numbers and labels.
		USDLabel usd = Gui("USDLabel", new Rect(40, 380, 120, 40), 1, null).AddComponent<USDLabel>();
		// The two price textures follow the order of the products in FillSelection: 0.99 first,
		// then 1.99.
		usd.textureArray = new Texture[] { Tex("USD 0.99"), Tex("USD 1.99") };
		// Each of the six objects gets a GUIText and a DisplayNumbers, but no position or parent.
		// Scripts reach them only by these names.
		foreach (string name in new string[] { "Money", "MoneyChooseMap", "Enegy", "EnegyChooseMap", "BuyCost", "EnegyCost" })
		{
			GameObject number = new GameObject(name);
			number.AddComponent<GUIText>();
			number.AddComponent<DisplayNumbers>();
		}
		AchievementCost achCost = new GameObject("AchievementCost").AddComponent<AchievementCost>();
		// The icon and desc fields take the GUITexture components. Their GameObjects are then
		// reparented under AchievementCost.
		achCost.icon = Gui("AchievementCostIcon", new Rect(40, 300, 60, 60), 1, null).guiTexture;
		achCost.desc = Gui("AchievementCostDesc", new Rect(110, 300, 300, 60), 1, null).guiTexture;
		Child(achCost.icon.gameObject, achCost.gameObject);
		Child(achCost.desc.gameObject, achCost.gameObject);
		// LoadingTitle at z 7 sits in front of its background at z 6. Both objects carry a Loading
		// component.
		Gui("LoadingTitle", new Rect(330, 300, 300, 60), 7, Tex("loading")).AddComponent<Loading>();
		// The background is given an empty inset, with a FullScreenTexture added beside its
		// Loading component.
		GameObject loadingBg = Gui("LoadingBg", new Rect(), 6, Tex("loading background"));
		loadingBg.AddComponent<Loading>();
		loadingBg.AddComponent<FullScreenTexture>();
		Gui("RotateLabel", new Rect(380, 260, 200, 40), 1, Tex("rotate hint")).AddComponent<RotateLabel>();
		Gui("ScrollLabel", new Rect(820, 190, 120, 40), 1, Tex("scroll hint")).AddComponent<ScrollLabel>();
		GameObject levelDisplay = new GameObject("LevelDisplay");
		levelDisplay.AddComponent<DisplayNumbers>();
		GameObject levelLabel = Gui("LevelLabel", new Rect(820, 380, 40, 30), 1, Tex("level"));
		levelLabel.guiTexture.enabled = true;
		GameObject levelNumber = new GameObject("LevelNumber");
		levelNumber.AddComponent<GUIText>();
		// LevelLabel and LevelNumber become children of LevelDisplay, which itself has no
		// GUITexture.
		Child(levelLabel, levelDisplay);
		Child(levelNumber, levelDisplay);
		levelLabel.active = false;
		levelNumber.active = false;
		// UnlockRobot gets only an empty, disabled GUITexture and no script.
		Gui("UnlockRobot", new Rect(40, 440, 300, 60), 1, null);

		// The story and its skip button.
		GUITextureButton skip = Button<GUITextureButton>("StorySkip", StorySkipRect, 6);
		// StorySkip at z 6 sits in front of the full-screen Story at z 5, which covers the same
		// corner.
		skip.eventSourceName = "skip";
		StoryButton story = Button<StoryButton>("Story", new Rect(0, 0, 960, 640), 5);
		story.textures = new Texture[] { Tex("story page 1"), Tex("story page 2"), Tex("story page 3") };
		// Button gave Story a texture named after the object; this line replaces the shown texture
		// with page 1 straight away.
		story.guiTexture.texture = story.textures[0];

		// The panes.
		GameObject equipPane = Gui("EquipPane", new Rect(280, 320, 400, 200), 3, Tex("equip pane"));
		equipPane.AddComponent<EquipPane>();
		Child(Gui("EquipRobotLabel", new Rect(300, 400, 360, 100), 4, Tex("equip robot tip")), equipPane);
		// EquipRobotLabel and EquipOtherLabel share one rect, so only one of them can be shown at
		// a time without overlap.
		Child(Gui("EquipOtherLabel", new Rect(300, 400, 360, 100), 4, Tex("equip part tip")), equipPane);
		// The equip pane reuses the quit pane's child names QuitYesButton and QuitNoButton; only
		// their parents tell them apart. Their eventSourceName is "Yes" or "No".
		Child(PaneButton("QuitYesButton", "Yes", EquipPaneYesRect), equipPane);
		Child(PaneButton("QuitNoButton", "No", EquipPaneNoRect), equipPane);

		GameObject buyPane = Gui("ItemmallBuyPane", new Rect(280, 160, 400, 160), 3, Tex("buy pane"));
		ItemmallBuyPane buyPaneScript = buyPane.AddComponent<ItemmallBuyPane>();
		// labelList is in this order: unlock stage at 0, buy energy at 1, buy money at 2.
		buyPaneScript.labelList = new Texture2D[] { Tex("unlock stage tip"), Tex("buy energy tip"), Tex("buy money tip") };
		buyPaneScript.audioClip = new AudioClip[] { new AudioClip("yes sound"), new AudioClip("no sound") };
		// The AudioSource plays the yes and no clips given in audioClip.
		buyPane.AddComponent<AudioSource>();
		Child(Gui("Label", new Rect(300, 240, 360, 70), 4, null), buyPane);
		Child(PaneButton("YesButton", "Yes", BuyPaneYesRect), buyPane);
		Child(PaneButton("NoButton", "No", BuyPaneNoRect), buyPane);

		GameObject quitPane = Gui("QuitGamePane", new Rect(280, 240, 400, 200), 3, Tex("quit game pane"));
		quitPane.AddComponent<QuitGamePane>();
		Child(PaneButton("QuitYesButton", "Yes", QuitYesRect), quitPane);
		Child(PaneButton("QuitNoButton", "No", QuitNoRect), quitPane);

		// The buttons and titles of the factory.
		Button<ExitButton>("ExitButton", ExitButtonRect, 2);
		Button<MoreGameButton>("MoreGameButton", MoreGameButtonRect, 2);
		Button<GCShowAchievementButton>("GCShowAchievementButton", GCShowAchievementRect, 2);
		// EquipButton gets a third texture, equippedTexture, besides the idle and touched pair
		// that Button sets.
		Button<EquipButton>("EquipButton", EquipButtonRect, 2).equippedTexture = Tex("EquipButton equipped");
		Gui("FactoryNameDisplay", new Rect(330, 560, 300, 60), 1, Tex("factory name")).AddComponent<FactoryNameDisplay>();
		Gui("Logo", new Rect(330, 330, 300, 50), 1, Tex("logo name")).AddComponent<logoChineseName>();
		GameObject guiLogo = Gui("GuiLogo", new Rect(230, 390, 500, 200), 1, Tex("title logo"));
		// At z 0 the background screen lies behind every other GUITexture built here.
		GameObject guiBgScreen = Gui("GuiBgScreen", new Rect(), 0, Tex("background screen"));
		guiBgScreen.AddComponent<FullScreenTexture>();

		// The garage: part slots (previous, current, next), title and the two spec rows.
		GUITexture[] slots = new GUITexture[3];
		for (int i = 0; i < 3; i++)
			slots[i] = Slot("SelectionSlot" + i, new Rect(600, 440 - i * 120, 200, 100), SelectionSlot.SelectionType.Slot);
		GUITexture subTitle = Slot("SelectionSubTitle", new Rect(560, 560, 300, 50), SelectionSlot.SelectionType.SubTitle);
		GUITexture specTitle1 = Slot("SpecTitle1", new Rect(40, 560, 120, 40), SelectionSlot.SelectionType.SpecTitle);
		GUITexture specTitle2 = Slot("SpecTitle2", new Rect(40, 510, 120, 40), SelectionSlot.SelectionType.SpecTitle);
		GUITexture[] specIcons1 = new GUITexture[3];
		GUITexture[] specIcons2 = new GUITexture[3];
		for (int i = 0; i < 3; i++)
		{
			// The icons sit at x 170, 215 and 260: 40 wide with 5 pixels between them. Row 1 at y
			// 560 lines up with SpecTitle1, and row 2 at y 510 with SpecTitle2. All are typed
			// SpecTitle.
			specIcons1[i] = Slot("SpecIcon1_" + i, new Rect(170 + i * 45, 560, 40, 40), SelectionSlot.SelectionType.SpecTitle);
			specIcons2[i] = Slot("SpecIcon2_" + i, new Rect(170 + i * 45, 510, 40, 40), SelectionSlot.SelectionType.SpecTitle);
		}

		// The map choice.
		GUITexture[] mapSlots = new GUITexture[3];
		for (int i = 0; i < 3; i++)
			mapSlots[i] = Slot("MapSlot" + i, new Rect(100, 440 - i * 180, 300, 120), SelectionSlot.SelectionType.Map);
		// Index i of every map texture array, and of the earth point positions, refers to maps[i].
		// The order Jungle, SeaBase, FrontLine matches StageLevel's levels 2, 3 and 4.
		string[] maps = { "Jungle", "SeaBase", "FrontLine" };
		EarthIcon earthIcon = Gui("EarthIcon", new Rect(560, 200, 300, 300), 1, null).AddComponent<EarthIcon>();
		// MapTextures names each texture as map plus kind, so this array holds "Jungle earth",
		// "SeaBase earth" and "FrontLine earth".
		earthIcon.textures = MapTextures(maps, "earth");
		EarthPoint earthPoint = Gui("EarthPoint", new Rect(0, 0, 20, 20), 2, Tex("earth point")).AddComponent<EarthPoint>();
		// There is one screen position per map, in the order of maps. The point's own inset is
		// 20x20 from its origin.
		earthPoint.positions = new Vector2[] { new Vector2(650, 300), new Vector2(760, 380), new Vector2(700, 450) };
		MapLine mapLine = Gui("MapLine", new Rect(400, 160, 160, 20), 1, null).AddComponent<MapLine>();
		mapLine.textures = MapTextures(maps, "line");

		// The achievement gallery: previous, current, next.
		GameObject[] achSlots = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			achSlots[i] = new GameObject("AchDisplaySlot" + i);
			AchDisplaySlot achSlot = achSlots[i].AddComponent<AchDisplaySlot>();
			// The gallery slots sit at x 60, 360 and 660. Each description lies 100 pixels below
			// its icon's bottom edge and is 260 wide, so it fits inside the 300 pixel step.
			achSlot.icon = Gui("AchIcon" + i, new Rect(60 + i * 300, 320, 100, 100), 1, null).guiTexture;
			achSlot.desc = Gui("AchDesc" + i, new Rect(60 + i * 300, 220, 260, 80), 1, null).guiTexture;
			Child(achSlot.icon.gameObject, achSlots[i]);
			Child(achSlot.desc.gameObject, achSlots[i]);
		}

		// Made last, so that the labels it uses have started before it.
		GameObject factory = new GameObject("StartFactory");
		factory.AddComponent<AudioSource>();
		StartFactory factoryScript = factory.AddComponent<StartFactory>();
		factoryScript.guiLogo = guiLogo;
		factoryScript.guiBgScreen = guiBgScreen;
		factoryScript.camWaitTime = 0.5f;
		factoryScript.camPlayTime = 2f;
		factoryScript.scrollLength = 30f;
		// robotSelection receives the GameObject rather than the RobotSelection component.
		factoryScript.robotSelection = selection.gameObject;
		factoryScript.selectionSlots = slots;
		factoryScript.selectionSubTitle = subTitle;
		factoryScript.selectionSpecTitle1 = specTitle1;
		factoryScript.selectionSpecIcon1 = specIcons1;
		factoryScript.selectinoSpecTitle2 = specTitle2;
		factoryScript.selectionSpecIcon2 = specIcons2;
		factoryScript.mapTextures = MapTextures(maps, "map");
		// mapTextures and mapTexturesDisable share the map index, giving each map an open look and
		// a locked look.
		factoryScript.mapTexturesDisable = MapTextures(maps, "map locked");
		factoryScript.mapSlots = mapSlots;
		factoryScript.earthIcon = earthIcon.guiTexture;
		factoryScript.earthPoint = earthPoint.guiTexture;
		factoryScript.mapLine = mapLine.guiTexture;
		factoryScript.factoryStage = factoryStage.transform;
		factoryScript.stageRotateAngle = 0.02f;
		factoryScript.audioMap = new AudioClip("map sound");
		factoryScript.audioGear = new AudioClip("gear sound");
		factoryScript.audioMovingCam = new AudioClip("moving camera sound");
		factoryScript.achDisplaySlots = achSlots;
	}

	// The garage's data.
	static void FillSelection(RobotSelection s)
	{
		// Body's arguments are name, enabledLevel, achievementId, itemMallId and costs. Body Alpha
		// has three cost levels, Body Beta two and Body Gamma one.
		s.attrBodyArray = new RobotSelection.AttrBody[] {
			Body("Body Alpha", 1, -1, -1, Costs(0, 0, 2000, 0, 4000, 1)),
			Body("Body Beta", 0, -1, -1, Costs(3000, 1, 5000, 2)),
			Body("Body Gamma", 0, -1, -1, Costs(8000, 2)),
		};
		// Body Gamma is sold once Body Alpha is at level 2.
		s.attrBodyArray[2].unlockAttr.unlocked = true;
		s.attrBodyArray[2].unlockAttr.reqRobotIndex = 0;
		s.attrBodyArray[2].unlockAttr.reqRobotLevel = 2;
		s.attrBodyArray[2].unlockAttr.unlockTexture = Tex("needs Body Alpha level 2");

		// Booster takes no itemMallId. The slot counts 1, 2 and 3 line up with the Slot spec icons
		// "1 slot", "2 slots" and "3 slots".
		s.attrBoosterArray = new RobotSelection.AttrBooster[] {
			Booster("Booster Walk", 1, -1, RobotSelection.BoosterType.Walk, 1, Costs(0, 0, 1500, 0)),
			Booster("Booster Hover", 0, -1, RobotSelection.BoosterType.Hover, 2, Costs(2500, 0)),
			Booster("Booster Jet", 0, 1, RobotSelection.BoosterType.Jet, 3, Costs(0, 0)),
		};

		// The last argument before costs is the sword level: 1, 2 and 3 in row order.
		s.attrMainWeaponArray = new RobotSelection.AttrMainWeapon[] {
			MainWeapon("Machine Gun", 1, -1, -1, Gun.GunType.MachineGun, 1, Costs(0, 0, 1500, 0)),
			MainWeapon("Shot Gun", 0, -1, -1, Gun.GunType.ShotGun, 2, Costs(4000, 1)),
			MainWeapon("Launcher", 0, -1, 0, Gun.GunType.Launcher, 3, Costs(0, 0)),
		};

		// SubWeapon builds both the left array (AttrSubWeaponA) and the right array
		// (AttrSubWeaponB) from the same code.
		s.attrSubWeaponAArray = new RobotSelection.AttrSubWeaponA[] {
			SubWeapon<RobotSelection.AttrSubWeaponA>("Shoulder Gun L", 1, -1, -1, Gun.GunType.MachineGun, Gun.GunDir.Front, Costs(0, 0, 1000, 0)),
			SubWeapon<RobotSelection.AttrSubWeaponA>("Laser L", 0, -1, -1, Gun.GunType.LaserGun, Gun.GunDir.Side, Costs(2000, 0)),
			SubWeapon<RobotSelection.AttrSubWeaponA>("Shot Gun L", 0, 0, -1, Gun.GunType.ShotGun, Gun.GunDir.Side, Costs(0, 0)),
		};
		s.attrSubWeaponBArray = new RobotSelection.AttrSubWeaponB[] {
			SubWeapon<RobotSelection.AttrSubWeaponB>("Shoulder Gun R", 1, -1, -1, Gun.GunType.MachineGun, Gun.GunDir.Front, Costs(0, 0, 1000, 0)),
			SubWeapon<RobotSelection.AttrSubWeaponB>("Shot Gun R", 0, -1, -1, Gun.GunType.ShotGun, Gun.GunDir.Side, Costs(2000, 1)),
			SubWeapon<RobotSelection.AttrSubWeaponB>("Laser R", 0, -1, 1, Gun.GunType.LaserGun, Gun.GunDir.Front, Costs(0, 0)),
		};

		// Cores have no fields beyond the common ones, so Item fills them directly.
		s.attrCoreArray = new RobotSelection.AttrCore[] {
			Item(new RobotSelection.AttrCore(), "Core Basic", 1, -1, -1, Costs(0, 0, 1000, 0)),
			Item(new RobotSelection.AttrCore(), "Core Power", 0, -1, -1, Costs(3500, 0)),
			Item(new RobotSelection.AttrCore(), "Core Hunter", 0, 2, -1, Costs(0, 0)),
		};

		// Every part kind lists exactly two spec icon types, one for each of the two spec rows.
		s.bodySpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Armor, RobotSelection.SpecIconType.Power };
		s.boosterSpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Slot, RobotSelection.SpecIconType.Boost };
		s.mainWeaponSpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Bullet, RobotSelection.SpecIconType.Sword };
		s.subWeaponASpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Bullet, RobotSelection.SpecIconType.Direction };
		s.subWeaponBSpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Bullet, RobotSelection.SpecIconType.Direction };
		s.coreSpecIcons = new RobotSelection.SpecIconType[] { RobotSelection.SpecIconType.Armor, RobotSelection.SpecIconType.Power };
		// Each SpecIcon's textures hold a title first, then the icons. Worked example: Bullet gets
		// 1 + 4 = 5 textures.
		s.specIconArray = new RobotSelection.SpecIcon[] {
			Spec(RobotSelection.SpecIconType.Armor, "armor 1", "armor 2", "armor 3"),
			Spec(RobotSelection.SpecIconType.Power, "power 1", "power 2", "power 3"),
			Spec(RobotSelection.SpecIconType.Slot, "1 slot", "2 slots", "3 slots"),
			Spec(RobotSelection.SpecIconType.Boost, "walk", "hover", "jet"),
			Spec(RobotSelection.SpecIconType.Bullet, "machine gun", "shot gun", "laser gun", "launcher"),
			Spec(RobotSelection.SpecIconType.Sword, "sword 1", "sword 2", "sword 3"),
			Spec(RobotSelection.SpecIconType.Direction, "front", "side", "all round"),
		};

		// Achievement fixes the method to Sword, so only the target type and the count differ
		// between these three.
		s.achievementArray = new RobotSelection.AchievementProperty[] {
			Achievement("10 mobs by sword", RobotSelection.AchTargetType.Mob, 10),
			Achievement("a boss by sword", RobotSelection.AchTargetType.Boss, 1),
			Achievement("50 mobs by sword", RobotSelection.AchTargetType.Mob, 50),
		};

		// The item-mall parts are sold as products ItemMallManager knows.
		s.itemmallArray = new RobotSelection.ItemMallProductProperty[] {
			Product("enegy10", 0.99f),
			Product("moneyenegy", 1.99f),
		};
	}

	// levelUpAttr from pairs of money and energy: the price of level 1, level 2...
	static RobotSelection.LevelUpAttr[] Costs(params int[] moneyEnegy)
	{
		// The arguments are read as money and energy pairs, and integer division drops a trailing
		// odd value. Worked example: Costs(0, 0, 2000, 0, 4000, 1) gives three levels costing 0/0,
		// 2000/0 and 4000/1.
		RobotSelection.LevelUpAttr[] costs = new RobotSelection.LevelUpAttr[moneyEnegy.Length / 2];
		for (int i = 0; i < costs.Length; i++)
		{
			costs[i] = new RobotSelection.LevelUpAttr();
			costs[i].reqMoney = moneyEnegy[i * 2];
			costs[i].reqEnegy = moneyEnegy[i * 2 + 1];
		}
		return costs;
	}

	/// <summary>
	/// Item sets the fields that every part kind shares and returns the same object it was given,
	/// so callers can keep filling that object. Its textures hold a single "&lt;name&gt; slot"
	/// texture.
	/// </summary>
	static T Item<T>(T item, string name, int enabledLevel, int achievementId, int itemMallId, RobotSelection.LevelUpAttr[] costs) where T : RobotSelection.AttrItem
	{
		item.textures = new Texture[] { Tex(name + " slot") };
		item.subTitleTexture = Tex(name + " title");
		item.enabledLevel = enabledLevel;
		item.achievementId = achievementId;
		item.itemMallId = itemMallId;
		item.levelUpAttr = costs;
		return item;
	}

	static RobotSelection.AttrBody Body(string name, int enabledLevel, int achievementId, int itemMallId, RobotSelection.LevelUpAttr[] costs)
	{
		RobotSelection.AttrBody body = Item(new RobotSelection.AttrBody(), name, enabledLevel, achievementId, itemMallId, costs);
		// Only bodies get a displayBody: a bone rig built by BodyPrefab.
		body.displayBody = BodyPrefab(name);
		return body;
	}

	static RobotSelection.AttrBooster Booster(string name, int enabledLevel, int achievementId, RobotSelection.BoosterType type, int slotCount, RobotSelection.LevelUpAttr[] costs)
	{
		// Booster always passes -1 for itemMallId.
		RobotSelection.AttrBooster booster = Item(new RobotSelection.AttrBooster(), name, enabledLevel, achievementId, -1, costs);
		booster.booster = Engine.MakePrefab(new GameObject(name));
		booster.type = type;
		booster.slotCount = slotCount;
		return booster;
	}

	static RobotSelection.AttrMainWeapon MainWeapon(string name, int enabledLevel, int achievementId, int itemMallId, Gun.GunType type, int swordLevel, RobotSelection.LevelUpAttr[] costs)
	{
		RobotSelection.AttrMainWeapon weapon = Item(new RobotSelection.AttrMainWeapon(), name, enabledLevel, achievementId, itemMallId, costs);
		weapon.gun = WeaponPrefab(name, "Fire");
		weapon.type1 = type;
		// A main weapon's direction is always Front, whatever its gun type.
		weapon.type2 = Gun.GunDir.Front;
		weapon.swordProperty.sword = Engine.MakePrefab(new GameObject(name + " sword"));
		weapon.swordProperty.level = swordLevel;
		return weapon;
	}

	/// <summary>
	/// The constraint needs AttrSubWeaponA with a parameterless constructor. AttrSubWeaponB can be
	/// used here only because it satisfies that constraint.
	/// </summary>
	static T SubWeapon<T>(string name, int enabledLevel, int achievementId, int itemMallId, Gun.GunType type, Gun.GunDir dir, RobotSelection.LevelUpAttr[] costs) where T : RobotSelection.AttrSubWeaponA, new()
	{
		T item = Item(new T(), name, enabledLevel, achievementId, itemMallId, costs);
		// A sub-weapon's muzzle child is named "GunFire", while a main weapon's is named "Fire".
		item.subWeapon = WeaponPrefab(name, "GunFire");
		item.type1 = type;
		item.type2 = dir;
		return item;
	}

	static RobotSelection.SpecIcon Spec(RobotSelection.SpecIconType type, params string[] icons)
	{
		RobotSelection.SpecIcon spec = new RobotSelection.SpecIcon();
		spec.type = type;
		spec.textures = new Texture[icons.Length + 1];
		// The title name comes from the enum's name. Worked example: Armor gives "Armor title".
		spec.textures[0] = Tex(type + " title");
		for (int i = 0; i < icons.Length; i++)
			spec.textures[i + 1] = Tex(icons[i]);
		return spec;
	}

	static RobotSelection.AchievementProperty Achievement(string name, RobotSelection.AchTargetType target, int count)
	{
		RobotSelection.AchievementProperty ach = new RobotSelection.AchievementProperty();
		ach.icon = Tex(name + " icon");
		ach.desc = Tex(name + " desc");
		ach.methodType = RobotSelection.AchMethodType.Sword;
		ach.targetType = target;
		ach.count = count;
		return ach;
	}

	static RobotSelection.ItemMallProductProperty Product(string identifier, float price)
	{
		RobotSelection.ItemMallProductProperty product = new RobotSelection.ItemMallProductProperty();
		product.requestProductIdentifier = identifier;
		product.requestProductPrice = price;
		return product;
	}

	// A robot to show: the bones the factory hangs the booster, guns and sword on.
	static GameObject BodyPrefab(string name)
	{
		GameObject body = new GameObject(name);
		// Bones builds Bip001, then Bip001 Pelvis, then Bip001 Spine, and returns the spine; the
		// booster, the shoulder guns and the arms all hang from it.
		GameObject spine = Bones(body, "Bip001", "Bip001 Pelvis", "Bip001 Spine");
		Bones(spine, "Bip001 Z Booster");
		Bones(spine, "ShouldergunL");
		Bones(spine, "ShouldergunR");
		// This creates Bip001 Neck under the spine and the right arm chain under it, ending at
		// GunTip01.
		Bones(spine, "Bip001 Neck", "Bip001 R Clavicle", "Bip001 R UpperArm", "Bip001 R Forearm", "Bip001 R Hand", "GunTip01");
		// The neck must already exist from the line above, or Find returns null and .gameObject
		// throws. The left arm then branches off that same neck.
		Bones(spine.transform.Find("Bip001 Neck").gameObject, "Bip001 L Clavicle", "Bip001 L UpperArm", "Bip001 L Forearm");
		return Engine.MakePrefab(body);
	}

	// A gun with its muzzle flash child (Fire or GunFire), which the factory hides.
	static GameObject WeaponPrefab(string name, string muzzle)
	{
		GameObject gun = new GameObject(name);
		// Bones returns the muzzle child, so the Renderer goes on the muzzle rather than on the
		// gun root.
		Bones(gun, muzzle).AddComponent<Renderer>();
		return Engine.MakePrefab(gun);
	}

	// A chain of children under parent, reusing those that exist; returns the last.
	static GameObject Bones(GameObject parent, params string[] names)
	{
		GameObject cur = parent;
		foreach (string name in names)
		{
			// Find matches a direct child by name. A repeated path therefore reuses the existing
			// nodes instead of adding duplicates.
			Transform found = cur.transform.Find(name);
			GameObject next = found != null ? found.gameObject : new GameObject(name);
			next.transform.parent = cur.transform;
			cur = next;
		}
		return cur;
	}

	static Texture[] MapTextures(string[] maps, string kind)
	{
		Texture[] textures = new Texture[maps.Length];
		for (int i = 0; i < maps.Length; i++)
			textures[i] = Tex(maps[i] + " " + kind);
		return textures;
	}

	static Texture2D Tex(string name)
	{
		return new Texture2D(name);
	}

	static void Anim(GameObject go, string clip, float length)
	{
		// An absent Animation reads as false. Later calls on the same object then add their clips
		// to the component the first call created.
		Animation anim = go.animation ? go.animation : go.AddComponent<Animation>();
		anim.AddClip(clip, length);
	}

	static void Child(GameObject child, GameObject parent)
	{
		child.transform.parent = parent.transform;
	}

	// A GUITexture object, hidden until its script shows it; z orders it for the pointer.
	static GameObject Gui(string name, Rect inset, float z, Texture texture)
	{
		GameObject go = new GameObject(name);
		// x and y stay 0, so the pixelInset alone places the texture on screen.
		go.transform.position = new Vector3(0, 0, z);
		GUITexture gui = go.AddComponent<GUITexture>();
		gui.pixelInset = inset;
		gui.texture = texture;
		// Every GUITexture made here starts disabled, including buttons and panes.
		gui.enabled = false;
		return go;
	}

	static GUITexture Slot(string name, Rect inset, SelectionSlot.SelectionType type)
	{
		GameObject go = Gui(name, inset, 1, null);
		// The SelectionSlot's type is set as it is added, and the caller gets the GUITexture back.
		go.AddComponent<SelectionSlot>().selectionType = type;
		return go.guiTexture;
	}

	// A button: idle and touched looks and a sound.
	static T Button<T>(string name, Rect inset, float z) where T : CustomButtonTextures
	{
		// The idle texture is named after the object, so every button's idle look follows its
		// name.
		GameObject go = Gui(name, inset, z, Tex(name));
		go.AddComponent<AudioSource>().clip = new AudioClip(name + " sound");
		T button = go.AddComponent<T>();
		// Index 0 is the same texture the GUITexture shows, and index 1 is the touched look.
		button.textures = new Texture[] { go.guiTexture.texture, Tex(name + " touched") };
		return button;
	}

	static GameObject PaneButton(string name, string eventSourceName, Rect inset)
	{
		// At z 4, pane buttons sit in front of their panes at z 3.
		GUITextureButton button = Button<GUITextureButton>(name, inset, 4);
		button.eventSourceName = eventSourceName;
		return button.gameObject;
	}
}

/*
 * Xunit tests play level 1 through text commands given to World.Do (wait, tap, click, key, touch,
 * send) and check the listed screen lines, Engine.log and the game's static values. FactoryPlay
 * gathers the shared steps: loading into the garage, browsing a part kind, and reading the screen
 * or the log by line prefix. Every test begins with World.Load, directly or through
 * FactoryPlay.Garage, because money, energy, the log and the sign-in are static and outlive a
 * test. Within a test the order matters: a state change shows on the screen only after a frame
 * runs, so checks of drawn lines follow a "wait".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using FS = StartFactory.FactoryState;
using CRS = StartFactory.ChooseRobotState;
using Pay = ItemMallManager.AndroidPayMethod;

/// <summary>Level 1 driven as a player would: the factory's own scripts, the example's builder, the host's commands.</summary>
static class FactoryPlay
{
	/// <summary>
	/// Each product id is the game identifier plus a suffix, spelled exactly as the purchase
	/// handlers match it. The item mall tests expect Energy to raise enegy by 15 (3 to 18) and
	/// Money to raise money by 150000 (5000 to 155000).
	/// </summary>
	public static readonly string Money = ItemMallManager.gameIdentifier + ".money150000";
	public static readonly string Energy = ItemMallManager.gameIdentifier + ".enegy15";

	/// <summary>
	/// After this the tests expect the ChooseRobot state with money 5000 and enegy 3. A null pay
	/// leaves the pay method to World.Load.
	/// </summary>
	public static void Garage(Pay? pay = null)
	{
		World.Load(1, pay);
		World.ToGarage();
	}

	/// <summary>
	/// Each UpArrow is its own command, so each one is a separate key-down frame and moves the
	/// selection by one. The closing wait lets the new selection draw. For example, Browse("Body",
	/// 1) centres Body Beta, which the garage tests price at 3000 money and 1 energy.
	/// </summary>
	public static void Browse(string kind, int ups)
	{
		World.Do("send StartFactory SetChooseRobotState " + kind);
		for (int i = 0; i < ups; i++) World.Do("key UpArrow");
		World.Do("wait 0.1");
	}

	/// <summary>
	/// This is rebuilt from World.Screen on every read, so a list kept in a local goes stale after
	/// later commands. That is why the tests reassign s after each step.
	/// </summary>
	public static List<string> Screen { get { return World.Screen(); } }
	/// <summary>
	/// Only lines starting with "label: " are kept, joined by newlines, so Assert.Contains matches
	/// a substring of any GUI label drawn. The result is an empty string when no label was drawn.
	/// </summary>
	public static string Labels { get { return string.Join("\n", World.Screen().Where(l => l.StartsWith("label: "))); } }
	public static RobotSelection Selection { get { return World.Find<RobotSelection>("RobotSelection"); } }
	public static IronSlaysMain Main { get { return World.Find<IronSlaysMain>("IronSlaysMain"); } }
	/// <summary>
	/// This is a prefix count. "UnicomVACPlugin.purchase" alone counts every purchase call, while
	/// the same prefix followed by a product id counts only the purchases of that product.
	/// </summary>
	public static int Logged(string start) { return Engine.log.Count(l => l.StartsWith(start)); }
	/// <summary>
	/// Like Logged, this matches by prefix, so "texture Story:" finds that texture whatever its
	/// image name.
	/// </summary>
	public static bool Shows(string start) { return World.Screen().Any(l => l.StartsWith(start)); }
}

public class FactoryTitleTests
{
	[Fact]
	public void StoryPagesTurnByTapAndTheLastPageOpensTheTitle()
	{
		World.Load(1);
		World.Do("wait 0.1");
		Assert.Contains("texture Story: story page 1", FactoryPlay.Screen);
		World.Do("tap 400 300");
		Assert.Contains("texture Story: story page 2", FactoryPlay.Screen);
		World.Do("tap 400 300");
		Assert.Contains("texture Story: story page 3", FactoryPlay.Screen);
		Assert.Equal(FS.Story, World.Factory.GetFactoryState());
		// The tap on page 3 changes the state only once a frame runs, so the wait comes before the
		// state check. The Story and StorySkip objects are then gone from the scene, not just
		// hidden.
		World.Do("tap 400 300", "wait 0.1");
		Assert.Equal(FS.Open, World.Factory.GetFactoryState());
		Assert.Null(GameObject.Find("Story"));
		Assert.Null(GameObject.Find("StorySkip"));
	}

	/// <summary>
	/// Both a tap in the lower right corner and the Escape key must leave the story. The title logo
	/// line proves that the title drew.
	/// </summary>
	[Theory]
	[InlineData("tap 880 600")]
	[InlineData("key Escape")]
	public void SkipOrEscapeLeavesTheStoryForTheTitle(string line)
	{
		World.Load(1);
		World.Do("wait 0.1", line, "wait 0.1");
		Assert.Equal(FS.Open, World.Factory.GetFactoryState());
		Assert.False(FactoryPlay.Shows("texture Story:"));
		Assert.False(FactoryPlay.Shows("texture StorySkip:"));
		Assert.Contains("texture GuiLogo: title logo", FactoryPlay.Screen);
	}

	[Fact]
	public void TheLogoShowsOnlyOnTheTitle()
	{
		World.Load(1);
		World.Do("wait 0.1");
		// During the story the logo is absent. It appears on the title and disappears again in
		// both the Achievement and the Start states.
		Assert.False(FactoryPlay.Shows("texture Logo:"));
		World.Do("key Escape", "wait 0.1");
		Assert.Contains("texture Logo: logo name", FactoryPlay.Screen);
		World.Do("send StartFactory SetFactoryState Achievement", "wait 0.1");
		Assert.False(FactoryPlay.Shows("texture Logo:"));
		World.Do("send StartFactory SetFactoryState Open", "send StartFactory SetFactoryState Start", "wait 0.1");
		Assert.False(FactoryPlay.Shows("texture Logo:"));
	}

	/// <summary>
	/// With these two pay methods the exit button quits at once. The test expects exactly one
	/// exitGame call from the matching plugin and Engine.quit set, with no confirming pane.
	/// </summary>
	[Theory]
	[InlineData(Pay.CM, "CMPlugin.exitGame")]
	[InlineData(Pay.EGAME, "EGamePlugin.exitGame")]
	public void ThePluginsExitQuitsTheGame(Pay pay, string exit)
	{
		World.Load(1, pay);
		World.Do("key Escape", "wait 0.1");
		Assert.Contains("texture ExitButton: ExitButton", FactoryPlay.Screen);
		World.Do("tap 80 50");
		Assert.Equal(1, FactoryPlay.Logged(exit));
		Assert.True(Engine.quit);
	}

	[Theory]
	[InlineData(Pay.UNICOM_VAC)]
	[InlineData(Pay.MMPAY_UNICOM_VAC)]
	public void ExitAsksYesOrNo(Pay pay)
	{
		World.Load(1, pay);
		World.Do("key Escape", "wait 0.1", "tap 80 50");
		Assert.Contains("texture QuitGamePane: quit game pane", FactoryPlay.Screen);
		Assert.False(Engine.quit);
		// A tap at x = 580 on the pane closes it without quitting. The button is then pressed
		// again and x = 380 is tapped, which does quit.
		World.Do("tap 580 280");
		Assert.False(FactoryPlay.Shows("texture QuitGamePane:"));
		Assert.False(FactoryPlay.Shows("texture QuitYesButton:"));
		Assert.False(Engine.quit);
		World.Do("tap 80 50", "tap 380 280");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void OtherPayMethodsHaveNoExitButton()
	{
		// With MMPay no exit button is drawn, so the same tap opens nothing and does not quit.
		World.Load(1, Pay.MMPay);
		World.Do("key Escape", "wait 0.1", "tap 80 50");
		Assert.False(FactoryPlay.Shows("texture ExitButton:"));
		Assert.False(FactoryPlay.Shows("texture QuitGamePane:"));
		Assert.False(Engine.quit);
	}

	[Fact]
	public void GameCenterSignsInFirstThenShowsTheAchievements()
	{
		// The third argument sets the platform to IPhonePlayer for this load. The Game Center
		// button is drawn only then; compare the test below it, which uses the default platform.
		World.Load(1, null, () => Application.platform = RuntimePlatform.IPhonePlayer);
		World.Do("key Escape", "wait 0.1");
		Assert.Contains("texture GCShowAchievementButton: GCShowAchievementButton", FactoryPlay.Screen);
		// The sign-in is the stand-in's static state: a test run before this one may have signed in.
		bool signedIn = GameCenterBinding.isPlayerAuthenticated();
		World.Do("tap 880 50");
		Assert.Equal(signedIn ? 0 : 1, FactoryPlay.Logged("GameCenterBinding.authenticateLocalPlayer"));
		Assert.Equal(signedIn ? 1 : 0, FactoryPlay.Logged("GameCenterBinding.showAchievements"));
		World.Do("tap 880 50");
		Assert.Equal(signedIn ? 2 : 1, FactoryPlay.Logged("GameCenterBinding.showAchievements"));
		// Whether or not the player was already signed in, two taps sign in at most once, and
		// every tap after the sign-in shows the achievements.
		Assert.True(FactoryPlay.Logged("GameCenterBinding.authenticateLocalPlayer") <= 1);
	}

	[Fact]
	public void OffTheIPhoneThereIsNoGameCenterButton()
	{
		World.Load(1);
		World.Do("key Escape", "wait 0.1", "tap 880 50");
		Assert.Null(GameObject.Find("GCShowAchievementButton"));
		Assert.Equal(0, FactoryPlay.Logged("GameCenterBinding."));
	}

	[Theory]
	[InlineData(Pay.EGAME, 1)]
	[InlineData(Pay.CM, 0)]
	public void MoreGamesIsAnEGameButtonOfTheRobotOverview(Pay pay, int opened)
	{
		// Only EGAME draws the more-games button on the robot overview. With EGAME the tap at
		// 80,595 logs moreGame once, and with CM it logs nothing. Choosing a part kind hides the
		// button.
		FactoryPlay.Garage(pay);
		World.Do("wait 0.1");
		Assert.Equal(opened == 1, FactoryPlay.Shows("texture MoreGameButton:"));
		World.Do("tap 80 595");
		Assert.Equal(opened, FactoryPlay.Logged("EGamePlugin.moreGame"));
		World.Do("send StartFactory SetChooseRobotState Body", "wait 0.1");
		Assert.False(FactoryPlay.Shows("texture MoreGameButton:"));
	}
}

public class FactoryGarageTests
{
	[Fact]
	public void StartReachesTheGarageAfterTheCameraMove()
	{
		World.Load(1);
		// Escape first leaves the story, so Start is sent from the title. One second later the
		// state is still Start and startcam still plays, because Animation.IsPlaying is true while
		// the time since Play is under the clip length or the clip loops. After two more seconds
		// the garage is reached.
		World.Do("key Escape", "send StartFactory SetFactoryState Start", "wait 1");
		Assert.Equal(FS.Start, World.Factory.GetFactoryState());
		Assert.True(GameObject.Find("Main Camera").animation.IsPlaying("startcam"));
		World.Do("wait 2");
		Assert.Equal(FS.ChooseRobot, World.Factory.GetFactoryState());
		World.Do("wait 0.1");
		Assert.Contains("text Money: 5000", FactoryPlay.Screen);
		Assert.Contains("text Enegy: 3", FactoryPlay.Screen);
		Assert.Contains("texture FactoryNameDisplay: factory name", FactoryPlay.Screen);
	}

	/// <summary>
	/// eulerAngles.y is in degrees and is folded into the range -180 to 180, so 350 reads as -10
	/// and 10 stays 10.
	/// </summary>
	static float Yaw()
	{
		float y = GameObject.Find("FactoryStage").transform.eulerAngles.y;
		return y > 180f ? y - 360f : (y < -180f ? y + 360f : y);
	}

	[Fact]
	public void ArrowsOrADragTurnTheRobot()
	{
		FactoryPlay.Garage();
		World.Do("wait 0.1");
		Assert.Contains("texture RotateLabel: rotate hint", FactoryPlay.Screen);
		// While the key is held, Input.GetKey is true on every frame, so 0.2 s of frames turns the
		// stage. The left turn must exceed 10 degrees and hides the rotate hint. The right arrow
		// held for the same time brings the yaw back to within half a degree of zero.
		Engine.HoldKey(KeyCode.LeftArrow, true);
		World.Do("wait 0.2");
		Engine.HoldKey(KeyCode.LeftArrow, false);
		float left = Yaw();
		Assert.True(left > 10f, "left arrow turned to " + left);
		Assert.False(FactoryPlay.Shows("texture RotateLabel:"));
		Engine.HoldKey(KeyCode.RightArrow, true);
		World.Do("wait 0.2");
		Engine.HoldKey(KeyCode.RightArrow, false);
		Assert.InRange(Yaw(), -0.5f, 0.5f);
		// 50 pixels to the right in the rotate area: ten steps of stageRotateAngle (0.02 rad) the other way.
		World.Do("touch Began 300 100", "touch Moved 350 100", "touch Ended 350 100");
		// 0.2 rad is about 11.46 degrees, so the drag must leave the yaw near -11.46, give or take
		// half a degree.
		Assert.InRange(Yaw(), -0.2f * Mathf.Rad2Deg - 0.5f, -0.2f * Mathf.Rad2Deg + 0.5f);
		// Opening a part kind and returning to the overview resets the stage turn to zero.
		World.Do("send StartFactory SetChooseRobotState Body", "send StartFactory SetChooseRobotState Undefined");
		Assert.InRange(Yaw(), -0.5f, 0.5f);
	}

	[Fact]
	public void ArrowsAndAVerticalDragBrowseAPartKind()
	{
		FactoryPlay.Garage();
		// With no steps, owned Body Alpha sits in slot 1, with Beta after it in slot 2 and slot 0
		// left empty. An owned part shows its level. After one UpArrow, unowned Beta is centred:
		// it shows a price of 3000 money and 1 energy and no level.
		FactoryPlay.Browse("Body", 0);
		List<string> s = FactoryPlay.Screen;
		Assert.Contains("texture SelectionSubTitle: Body Alpha title", s);
		Assert.Contains("texture SelectionSlot1: Body Alpha slot", s);
		Assert.Contains("texture SelectionSlot2: Body Beta slot", s);
		Assert.DoesNotContain(s, l => l.StartsWith("texture SelectionSlot0:"));
		Assert.Contains("text LevelNumber: 1", s);
		Assert.Contains("texture SpecTitle1: Armor title", s);
		World.Do("key UpArrow", "wait 0.1");
		s = FactoryPlay.Screen;
		Assert.Contains("texture SelectionSlot0: Body Alpha slot", s);
		Assert.Contains("texture SelectionSlot1: Body Beta slot", s);
		Assert.Contains("texture SelectionSlot2: Body Gamma slot", s);
		Assert.Contains("text BuyCost: 3000", s);
		Assert.Contains("text EnegyCost: 1", s);
		Assert.DoesNotContain(s, l => l.StartsWith("text LevelNumber:"));
		World.Do("key DownArrow", "wait 0.1");
		Assert.Contains("texture SelectionSubTitle: Body Alpha title", FactoryPlay.Screen);
		// A drag left of x = 500 does not scroll; one on the right does, a step per 30 pixels.
		World.Do("touch Began 400 300", "touch Moved 400 360", "touch Ended 400 360", "wait 0.1");
		// The 60 pixel drag on the left half leaves the id at 0. On the right half, a 40 pixel
		// drag toward larger y raises the id by one step, and the same drag back lowers it again.
		Assert.Equal(0, World.Factory.GetCurSelectionId());
		World.Do("touch Began 700 300", "touch Moved 700 340", "touch Ended 700 340", "wait 0.1");
		Assert.Equal(1, World.Factory.GetCurSelectionId());
		Assert.Contains("texture SelectionSubTitle: Body Beta title", FactoryPlay.Screen);
		World.Do("touch Began 700 340", "touch Moved 700 300", "touch Ended 700 300", "wait 0.1");
		Assert.Equal(0, World.Factory.GetCurSelectionId());
	}

	/// <summary>
	/// Each row centres a part that money cannot buy. Body Gamma needs Alpha at level 2, the second
	/// booster needs an achievement, and the second main weapon has a USD price. None of them show
	/// a money price or a level.
	/// </summary>
	[Theory]
	[InlineData("Body", 2, "texture UnlockRobot: needs Body Alpha level 2")]
	[InlineData("Booster", 2, "texture AchievementCostIcon: a boss by sword icon")]
	[InlineData("MainWeapon", 2, "texture USDLabel: USD 0.99")]
	public void APartNotForMoneyShowsWhatItTakes(string kind, int ups, string line)
	{
		FactoryPlay.Garage();
		FactoryPlay.Browse(kind, ups);
		Assert.Contains(line, FactoryPlay.Screen);
		Assert.False(FactoryPlay.Shows("text BuyCost:"));
		Assert.False(FactoryPlay.Shows("text LevelNumber:"));
	}

	[Theory]
	[InlineData("tap 860 140")]
	[InlineData("click 860 140")]
	public void TheEquipButtonEquipsTheSelection(string press)
	{
		FactoryPlay.Garage();
		FactoryPlay.Browse("Body", 1);
		// BuyItem makes Beta owned, and only then does the Equip button appear. Both a tap and a
		// click at 860,140 then set the body id to 1, while the booster stays 0.
		Assert.False(FactoryPlay.Shows("texture EquipButton:"));    // not owned: nothing to equip
		World.Do("send StartFactory BuyItem", "wait 0.1");
		Assert.Contains("texture EquipButton: EquipButton", FactoryPlay.Screen);
		Assert.Equal(0, FactoryPlay.Selection.GetBodyId());
		World.Do(press, "wait 0.1");
		Assert.Equal(1, FactoryPlay.Selection.GetBodyId());
		Assert.Equal(0, FactoryPlay.Selection.GetBoosterId());
	}

	[Fact]
	public void BuyingTakesMoneyAndEnergyAndTheEquipPaneEquipsTheNewPart()
	{
		FactoryPlay.Garage();
		FactoryPlay.Browse("Body", 1);
		World.Do("send StartFactory BuyItem", "wait 0.1");
		// Buying Beta takes 5000 - 3000 = 2000 money and 3 - 1 = 2 energy. BodyList[1] becomes 1,
		// meaning owned at level 1.
		Assert.Equal(2000, IronSlaysMain.money);
		Assert.Equal(2, IronSlaysMain.enegy);
		List<string> s = FactoryPlay.Screen;
		Assert.Contains("text Money: 2000", s);
		Assert.Contains("text Enegy: 2", s);
		Assert.Contains("text LevelNumber: 1", s);
		Assert.DoesNotContain(s, l => l.StartsWith("text BuyCost:"));
		Assert.Equal(1, FactoryPlay.Main.GetSavedList(IronSlaysMain.SavedType.BodyList)[1]);
		Assert.Equal(1, FactoryPlay.Selection.GetAttrBody(1).enabledLevel);
		// The EQUIP_ROBOT pane shows only the robot tip. Its button at 380,360 equips Beta,
		// returns to the overview and closes the pane.
		World.Do("send EquipPane popupEquipTips EQUIP_ROBOT", "wait 0.1");
		Assert.Contains("texture EquipRobotLabel: equip robot tip", FactoryPlay.Screen);
		Assert.False(FactoryPlay.Shows("texture EquipOtherLabel:"));
		World.Do("tap 380 360", "wait 0.1");
		Assert.Equal(1, FactoryPlay.Selection.GetBodyId());
		Assert.Equal(CRS.Undefined, World.Factory.GetChooseRobotState());
		Assert.False(FactoryPlay.Shows("texture EquipPane:"));
	}

	/// <summary>
	/// Each row pairs money and energy against Body Beta's price of 3000 and 1. The rows are short
	/// of money only, short of energy only, short of both, then Gamma at 2 steps with plenty of
	/// funds but without the robot it requires, and last exactly enough. The codes are what
	/// CanBuyOrUpgrade must return for each row.
	/// </summary>
	[Theory]
	[InlineData(1, 2999, 3, -3)]
	[InlineData(1, 5000, 0, -4)]
	[InlineData(1, 2999, 0, -2)]
	[InlineData(2, 99999, 99, -1)]
	[InlineData(1, 3000, 1, 1)]
	public void BuyingNeedsTheMoneyTheEnergyAndTheRequiredRobot(int ups, int money, int energy, int expected)
	{
		FactoryPlay.Garage();
		IronSlaysMain.money = money;
		IronSlaysMain.enegy = energy;
		FactoryPlay.Browse("Body", ups);
		Assert.Equal(expected, World.Factory.CanBuyOrUpgrade());
		World.Do("send StartFactory BuyItem");
		bool bought = expected > 0;
		// A refused buy leaves money and energy as set and logs "BuyItem:  CanBuy fail" once, with
		// the two spaces as they are logged. The exact-funds row is left with zero of each.
		Assert.Equal(bought ? 0 : money, IronSlaysMain.money);
		Assert.Equal(bought ? 0 : energy, IronSlaysMain.enegy);
		Assert.Equal(bought ? 1 : 0, FactoryPlay.Selection.GetAttrBody(ups).enabledLevel);
		Assert.Equal(bought ? 0 : 1, FactoryPlay.Logged("BuyItem:  CanBuy fail"));
	}

	[Fact]
	public void UpgradingAnOwnedPartPaysItsLevelTwoPrice()
	{
		FactoryPlay.Garage();
		FactoryPlay.Browse("Body", 0);
		// Alpha is already owned at level 1, so BuyItem upgrades it. Energy stays 3, and
		// BodyList[0] goes from 1 to 2.
		Assert.Equal(1, World.Factory.CanBuyOrUpgrade());
		World.Do("send StartFactory BuyItem", "wait 0.1");
		Assert.Equal(3000, IronSlaysMain.money);     // levelUpAttr[1]: 2000 money, no energy
		Assert.Equal(3, IronSlaysMain.enegy);
		Assert.Equal(2, FactoryPlay.Main.GetSavedList(IronSlaysMain.SavedType.BodyList)[0]);
		Assert.Contains("text LevelNumber: 2", FactoryPlay.Screen);
		// Body Gamma needed Body Alpha at level 2: now it is for sale.
		World.Do("key UpArrow", "key UpArrow", "wait 0.1");
		Assert.False(FactoryPlay.Shows("texture UnlockRobot:"));
		Assert.Contains("text BuyCost: 8000", FactoryPlay.Screen);
		// Gamma costs 8000 and only 3000 is left, so the code is -3, the same as the money-short
		// row above.
		Assert.Equal(-3, World.Factory.CanBuyOrUpgrade());
	}

	[Fact]
	public void LevelOneLoadedAgainKeepsTheOwnedPartsAndTheEquip()
	{
		// Beta is bought and equipped and the garage is left for the first map, whose level 2 is
		// loaded after 0.03 s. GameOver then returns to level 1 within 3 s, and 3 more seconds
		// reach the garage. Ownership, the equipped body and the money are all expected to survive
		// the trip.
		FactoryPlay.Garage();
		FactoryPlay.Browse("Body", 1);
		World.Do("send StartFactory BuyItem", "tap 860 140", "send StartFactory SetChooseRobotState Undefined",
			"send StartFactory SetFactoryState ChooseMap", "send StartFactory SetFactoryState EnterGameLevel", "wait 0.03");
		Assert.Equal(2, Engine.loadedLevel);
		World.Find<StartStage>("StartStage").SetStageState(StartStage.StageState.GameOver);
		World.Do("wait 3");
		Assert.Equal(1, Engine.loadedLevel);
		World.Do("wait 3");
		Assert.Equal(FS.ChooseRobot, World.Factory.GetFactoryState());
		Assert.Equal(1, FactoryPlay.Selection.GetBodyId());
		Assert.Equal(1, FactoryPlay.Selection.GetAttrBody(1).enabledLevel);
		Assert.Equal(2000, IronSlaysMain.money);
		FactoryPlay.Browse("Body", 0);
		// With Beta equipped, browsing Body with no steps now starts at Beta, not Alpha.
		Assert.Contains("texture SelectionSubTitle: Body Beta title", FactoryPlay.Screen);
		Assert.Contains("text LevelNumber: 1", FactoryPlay.Screen);
		// And once more, straight from the title, as a second LoadLevel(1).
		Application.LoadLevel(1);
		World.Do("wait 0.1");
		Assert.Equal(FS.Open, World.Factory.GetFactoryState());
		Assert.Equal(1, FactoryPlay.Selection.GetBodyId());
		Assert.Equal(1, FactoryPlay.Selection.GetAttrBody(1).enabledLevel);
		Assert.Single(Object.FindObjectsOfType(typeof(IronSlaysMain)));
		Assert.Single(Object.FindObjectsOfType(typeof(RobotSelection)));
	}

	[Theory]
	[InlineData("send ItemmallBuyPane buyMoneyOrEnergy true false", "texture ItemmallBuyPane:")]
	[InlineData("send EquipPane popupEquipTips EQUIP_OTHER", "texture EquipPane:")]
	public void PanesCloseAtTheRobotOverview(string open, string pane)
	{
		FactoryPlay.Garage();
		FactoryPlay.Browse("Core", 0);
		World.Do(open, "wait 0.1");
		Assert.True(FactoryPlay.Shows(pane));
		World.Do("send StartFactory SetChooseRobotState Undefined", "wait 0.1");
		Assert.False(FactoryPlay.Shows(pane));
		Assert.False(FactoryPlay.Shows("texture YesButton:"));
	}
}

public class FactoryItemMallTests
{
	[Fact]
	public void AnItemMallPurchaseIsUnpaidUnlessTheServiceSaysPaid()
	{
		// CM logs the purchase call once, and a label reports that no billing service answered.
		// Money and energy change only when onPurchaseOK is called directly.
		FactoryPlay.Garage(Pay.CM);
		World.Do("send StartFactory requestPurchase " + FactoryPlay.Energy, "wait 1");
		Assert.Equal(1, FactoryPlay.Logged("CMPlugin.purchase " + FactoryPlay.Energy));
		Assert.Contains("purchase failed: no billing service here", FactoryPlay.Labels);
		Assert.Equal(3, IronSlaysMain.enegy);
		Assert.Equal(5000, IronSlaysMain.money);
		CMPluginMsgManager.onPurchaseOK(FactoryPlay.Energy);
		World.Do("wait 0.1");
		Assert.Equal(18, IronSlaysMain.enegy);
		Assert.Contains("text Enegy: 18", FactoryPlay.Screen);
		CMPluginMsgManager.onPurchaseOK(FactoryPlay.Money);
		World.Do("wait 0.1");
		Assert.Equal(155000, IronSlaysMain.money);
		Assert.Contains("text Money: 155000", FactoryPlay.Screen);
	}

	[Theory]
	[InlineData(true, false, "buy money tip", ".money150000")]
	[InlineData(false, true, "buy energy tip", ".enegy15")]
	[InlineData(true, true, "buy money tip", ".money150000")]
	public void TheShortfallPaneYesRequestsThePurchase(bool money, bool energy, string tip, string product)
	{
		// When both money and energy are short, the money tip and the money product are used.
		product = ItemMallManager.gameIdentifier + product;
		FactoryPlay.Garage(Pay.UNICOM_VAC);
		FactoryPlay.Browse("Body", 0);
		World.Do("send ItemmallBuyPane buyMoneyOrEnergy " + money + " " + energy, "wait 0.1");
		Assert.Contains("texture Label: " + tip, FactoryPlay.Screen);
		Assert.Contains("texture YesButton: YesButton", FactoryPlay.Screen);
		// The tap at 380,200 (Yes) logs exactly one purchase, for that product, and closes the
		// pane. Money stays 5000 because no purchase is confirmed.
		World.Do("tap 380 200", "wait 1");
		Assert.Equal(1, FactoryPlay.Logged("UnicomVACPlugin.purchase " + product));
		Assert.Equal(1, FactoryPlay.Logged("UnicomVACPlugin.purchase"));
		Assert.False(FactoryPlay.Shows("texture ItemmallBuyPane:"));
		Assert.Equal(5000, IronSlaysMain.money);
	}

	[Fact]
	public void TheShortfallPaneNoRequestsNothing()
	{
		FactoryPlay.Garage(Pay.UNICOM_VAC);
		FactoryPlay.Browse("Body", 0);
		// The tap at 580,200 (No) closes the pane and logs no purchase.
		World.Do("send ItemmallBuyPane buyMoneyOrEnergy true false", "wait 0.1", "tap 580 200", "wait 1");
		Assert.False(FactoryPlay.Shows("texture ItemmallBuyPane:"));
		Assert.Equal(0, FactoryPlay.Logged("UnicomVACPlugin.purchase"));
	}

	[Fact]
	public void ARequestStartsTheConnectionAndIsSentOnceIdle()
	{
		// Five seconds on the title draw no label, because the connection starts only on a
		// request. Of two requests in the same frame only the first is kept. Frames run until the
		// manager is idle, at most ten; the next frame sends the energy purchase, and the money
		// request is never sent.
		World.Load(1, Pay.CM);
		World.Do("key Escape", "wait 5");
		Assert.Equal("", FactoryPlay.Labels);                 // no connection until a purchase is asked for
		ItemMallManager mall = ItemMallManager.Instance();
		mall.MsgRequestPurchase(FactoryPlay.Energy);
		mall.MsgRequestPurchase(FactoryPlay.Money);           // still stopped: not queued
		Engine.Frame();
		Assert.Contains("cannot make payment", FactoryPlay.Labels);
		Assert.Contains("starting In App Billing", FactoryPlay.Labels);
		for (int i = 0; i < 10 && !mall.IsIdle(); i++) Engine.Frame();
		Assert.True(mall.IsIdle());
		Assert.Equal(0, FactoryPlay.Logged("CMPlugin.purchase"));
		Engine.Frame();
		Assert.Equal(1, FactoryPlay.Logged("CMPlugin.purchase " + FactoryPlay.Energy));
		World.Do("wait 1");
		Assert.Equal(1, FactoryPlay.Logged("CMPlugin.purchase"));
		Assert.True(mall.IsIdle());
	}

	[Fact]
	public void ARequestWhileConnectingIsTurnedAway()
	{
		// With MMPay, a second request one frame after the first arrives while connecting and is
		// turned away, so only the energy purchase is logged.
		World.Load(1, Pay.MMPay);
		World.Do("key Escape");
		ItemMallManager.Instance().MsgRequestPurchase(FactoryPlay.Energy);
		Engine.Frame();
		ItemMallManager.Instance().MsgRequestPurchase(FactoryPlay.Money);
		Engine.Frame();
		Assert.Contains("busy connecting to server, please try again later", FactoryPlay.Labels);
		World.Do("wait 1");
		Assert.Equal(1, FactoryPlay.Logged("MMPayPlugin.purchase " + FactoryPlay.Energy));
		Assert.Equal(1, FactoryPlay.Logged("MMPayPlugin.purchase"));
	}

	[Fact]
	public void SendReachesOnlyTheButtonsMessages()
	{
		// send reaches only button messages. Each refused call is logged with the object and
		// method names, and money stays 5000.
		FactoryPlay.Garage(Pay.CM);
		World.Do("send ItemMallManager purchaseSuccessful " + FactoryPlay.Money, "send IronSlaysMain UpdateMoney 100");
		Assert.Contains("send: ItemMallManager.purchaseSuccessful is not a button's message", Engine.log);
		Assert.Contains("send: IronSlaysMain.UpdateMoney is not a button's message", Engine.log);
		Assert.Equal(5000, IronSlaysMain.money);
	}

	[Fact]
	public void AnUnknownProductIsNotForSale()
	{
		// An id unknown to the mall shows a not-for-sale label, logs no purchase and leaves the
		// manager idle again.
		World.Load(1, Pay.EGAME);
		World.Do("key Escape");
		ItemMallManager.Instance().MsgRequestPurchase(ItemMallManager.gameIdentifier + ".nothing");
		World.Do("wait 1");
		Assert.Contains("product is not available for sale", FactoryPlay.Labels);
		Assert.Equal(0, FactoryPlay.Logged("EGamePlugin.purchase"));
		Assert.True(ItemMallManager.Instance().IsIdle());
	}

	[Fact]
	public void TheMarketStopsAtTheMissingLicenceKey()
	{
		// With no pay method given, the test expects exactly one IndexOutOfRangeException in the
		// log and no IABAndroid call. The manager is left neither idle nor waiting, so a later
		// request is turned away as busy, and money is unchanged.
		World.Load(1);
		World.Do("key Escape", "send StartFactory requestPurchase " + FactoryPlay.Money, "wait 5");
		Assert.Equal(1, Engine.log.Count(l => l.Contains("IndexOutOfRangeException")));
		Assert.Equal(0, FactoryPlay.Logged("IABAndroid."));
		Assert.False(ItemMallManager.Instance().IsIdle());
		Assert.False(ItemMallManager.Instance().IsWaitingPurchase());
		World.Do("send StartFactory requestPurchase " + FactoryPlay.Money, "wait 1");
		Assert.Contains("busy connecting to server, please try again later", FactoryPlay.Labels);
		Assert.Equal(0, FactoryPlay.Logged("IABAndroid."));
		Assert.Equal(5000, IronSlaysMain.money);
	}
}

public class FactoryMapTests
{
	[Fact]
	public void MapChoiceCyclesAndShowsLockedMapsDisabled()
	{
		// Jungle starts centred and open, with SeaBase and FrontLine locked. UpArrow moves Jungle
		// to SeaBase to FrontLine, and DownArrow moves the other way. CanLoadGameLevel logs False
		// for a locked map.
		FactoryPlay.Garage();
		World.Do("send StartFactory SetFactoryState ChooseMap", "wait 0.1");
		List<string> s = FactoryPlay.Screen;
		Assert.Contains("texture MapSlot2: Jungle map", s);
		Assert.Contains("texture MapSlot1: FrontLine map locked", s);
		Assert.Contains("texture MapSlot0: SeaBase map locked", s);
		Assert.Contains("texture EarthIcon: Jungle earth", s);
		World.Do("key UpArrow", "wait 0.1");
		Assert.Equal(StartFactory.ChooseMapType.SeaBase, World.Factory.GetMapType());
		Assert.Contains("texture MapSlot2: SeaBase map locked", FactoryPlay.Screen);
		Assert.Contains("texture MapLine: SeaBase line", FactoryPlay.Screen);
		World.Do("send StartFactory CanLoadGameLevel");
		Assert.Equal("StartFactory.CanLoadGameLevel: False", Engine.log.Last());
		World.Do("key DownArrow", "key DownArrow", "wait 0.1");
		Assert.Equal(StartFactory.ChooseMapType.FrontLine, World.Factory.GetMapType());
		Assert.Contains("texture MapSlot2: FrontLine map locked", FactoryPlay.Screen);
		// SeaBase opens at Jungle stage 7.
		FactoryPlay.Main.SetMapSavedStage(RobotSelection.AchMapType.Jungle, 6);
		World.Do("key UpArrow", "key UpArrow", "wait 0.1");
		Assert.Contains("texture MapSlot2: SeaBase map locked", FactoryPlay.Screen);
		FactoryPlay.Main.SetMapSavedStage(RobotSelection.AchMapType.Jungle, 7);
		World.Do("key UpArrow", "key DownArrow", "wait 0.1");
		Assert.Contains("texture MapSlot2: SeaBase map", FactoryPlay.Screen);
		Assert.Contains("texture MapSlot0: FrontLine map locked", FactoryPlay.Screen);
		World.Do("send StartFactory CanLoadGameLevel");
		Assert.Equal("StartFactory.CanLoadGameLevel: True", Engine.log.Last());
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(1, 3)]
	[InlineData(2, 4)]
	public void EnteringAStageLoadsTheChosenMapsLevel(int ups, int level)
	{
		// EnterGameLevel is sent directly, so the rows for locked SeaBase and FrontLine still load
		// their levels: Jungle 2, SeaBase 3, FrontLine 4.
		FactoryPlay.Garage();
		World.Do("send StartFactory SetFactoryState ChooseMap");
		for (int i = 0; i < ups; i++) World.Do("key UpArrow");
		World.Do("send StartFactory SetFactoryState EnterGameLevel");
		Assert.Equal(1, Engine.loadedLevel);	// the frame that asked shows the loading labels
		Assert.Contains("texture LoadingTitle: loading", FactoryPlay.Screen);
		Assert.Contains("texture LoadingBg: loading background", FactoryPlay.Screen);
		World.Do("wait 0.03");
		Assert.Equal(level, Engine.loadedLevel);
		Assert.Contains("level " + level + " loaded", Engine.log);
		Assert.NotNull(GameObject.Find("StartStage"));
		// The saved equip is expected to hold six zeros after the load.
		Assert.Equal(new int[] { 0, 0, 0, 0, 0, 0 }, FactoryPlay.Main.GetSavedEquip());
	}

	[Fact]
	public void TheAchievementGalleryCyclesAndDimsWhatIsNotAchieved()
	{
		// The gallery is entered from the title, after Escape skips the story. Every entry starts
		// dim because nothing has been achieved yet.
		World.Load(1);
		World.Do("key Escape", "send StartFactory SetFactoryState Achievement", "wait 0.1");
		const string dim = " (0.20, 0.20, 0.20, 0.50)";	// dimColor 51 of 255, alpha brightColor
		List<string> s = FactoryPlay.Screen;
		Assert.Contains("texture AchIcon0: 50 mobs by sword icon" + dim, s);
		Assert.Contains("texture AchIcon1: 10 mobs by sword icon" + dim, s);
		Assert.Contains("texture AchDesc1: 10 mobs by sword desc" + dim, s);
		Assert.Contains("texture AchIcon2: a boss by sword icon" + dim, s);
		// 960 by 640 are the Screen width and height, so the background fills the whole screen.
		Assert.Equal(new Rect(0, 0, 960, 640), World.Find<GUITexture>("GuiBgScreen").pixelInset);	// FullScreenTexture sized it
		// LeftArrow moves the boss entry from slot 2 into slot 1. Two RightArrows then bring the
		// 50-mobs entry there, so the three entries wrap around.
		World.Do("key LeftArrow", "wait 0.1");
		Assert.Contains("texture AchIcon1: a boss by sword icon" + dim, FactoryPlay.Screen);
		World.Do("key RightArrow", "key RightArrow", "wait 0.1");
		Assert.Contains("texture AchIcon1: 50 mobs by sword icon" + dim, FactoryPlay.Screen);
		// Ten sword kills of mobs achieve only the 10-mobs entry. One LeftArrow recentres that
		// entry, which is now drawn bright while the 50-mobs entry stays dim.
		for (int i = 0; i < 10; i++) FactoryPlay.Main.AddKill(RobotSelection.AchMethodType.Sword, RobotSelection.AchTargetType.Mob);
		World.Do("key LeftArrow", "wait 0.1");
		Assert.Contains("texture AchIcon1: 10 mobs by sword icon", FactoryPlay.Screen);	// bright: the default grey, no colour shown
		Assert.Contains("texture AchDesc1: 10 mobs by sword desc", FactoryPlay.Screen);
		Assert.Contains("texture AchIcon0: 50 mobs by sword icon" + dim, FactoryPlay.Screen);
	}
}

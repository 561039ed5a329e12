/*
 * Drives the game's levels through World, which reloads a level afresh and runs host command lines
 * such as "wait", "send" and "touch", and then checks the results through StartStage's static
 * counters, objects found by name and the lines of the screen dump. StagePlay holds the shared
 * steps: entering the stage through the factory's states, stepping frames until a condition holds,
 * and building wave data. SetWaves and OneRobot only take effect when passed as World.Load's scene
 * callback, which runs after the stage is built and before it spawns anything. The tests share one
 * static world and run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Steps the stage tests share.</summary>
static class StagePlay
{
	/// <summary>Into the Jungle stage from level 1, so IronSlaysMain and RobotSelection come along.</summary>
	public static IronSlaysMain FromFactory(int savedStage = 1, bool autoAim = false)
	{
		// Reloads the factory level and resets the game statics that World.Load clears, so no
		// earlier test's money or saved stage carries over.
		World.Load(1);
		World.Do("wait 0.1");	// StartFactory.Start must have run before ChooseMap
		// The reference is kept across the move to level 2 and back, because later checks read
		// money and saved stages from this same object.
		IronSlaysMain main = World.Find<IronSlaysMain>("IronSlaysMain");
		// The saved stage becomes the stage played: FromFactory(3) leads to StartStage.stage being
		// 3.
		main.SetMapSavedStage(RobotSelection.AchMapType.Jungle, savedStage);
		// The states are sent in the order the factory walks them; a bool is formatted as "True"
		// or "False" for SetAutoAim, and the short wait lets level 2 finish loading.
		World.Do("send StartFactory SetFactoryState ChooseMap", "send StartFactory SetFactoryState ChooseAutoAim", "send StartFactory SetAutoAim " + autoAim,
			"send StartFactory SetFactoryState EnterGameLevel", "wait 0.03");
		// Stops at once if the factory never reached the stage, instead of failing later on
		// missing objects.
		Assert.Equal(2, Engine.loadedLevel);
		return main;
	}

	/// <summary>Runs frames until the condition holds, at most for the given game time; says whether it held.</summary>
	public static bool Until(Func<bool> done, float seconds)
	{
		// The frame budget is the game time divided by Engine.step, so with a step of 0.1 a limit
		// of 0.5 s allows at most 5 frames; the condition is checked before every frame, so a
		// condition that already holds costs no frames.
		for (int i = 0; i < seconds / Engine.step && !done(); i++) Engine.Frame();
		// The condition is checked once more after the loop, so it must tolerate repeated calls;
		// the predicates below that accumulate totals guard against double counting.
		return done();
	}

	/// <summary>
	/// Builds a new list on every call, so it is a snapshot of the mobs the stage tracks at that
	/// moment.
	/// </summary>
	public static List<Mob01> Mobs() { return StartStage.getMobList().Select(m => m.GetComponent<Mob01>()).ToList(); }

	/// <summary>
	/// Looked up by name on each use, so after a reload it returns the new level's spawn
	/// controller.
	/// </summary>
	public static SceneWaveData Waves { get { return World.Find<SceneWaveData>("SpawnController"); } }

	public static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }

	/// <summary>
	/// Needs an exact line match; the screen lines read as kind, object name, a colon, then the
	/// text or texture name.
	/// </summary>
	public static bool Shows(string line) { return World.Screen().Contains(line); }

	/// <summary>Replaces the stage's wave data as built, before SpawnWave reads it (a World.Load scene edit).</summary>
	public static void SetWaves(int total, int alive, WaveData[] waves, params RandWaveData[] rands)
	{
		// Only the first StageWaveData entry is replaced.
		StageWaveData data = Waves._stageWaveDataArray[0];
		// The stage total: it caps all spawns and is the label's denominator, so a total of 3
		// shows "0/3".
		data._maxSpawnCount = total;
		// The most mobs alive at once; further mobs wait for a death.
		data._maxMobCountInTime = alive;
		data._waveDataArray = waves;
		data._randWaveDataArray = rands;
	}

	public static WaveData Wave(float time, int count, WaveSpawnType type = WaveSpawnType.MOB_NORMAL)
	{
		WaveData wave = new WaveData();
		wave._timeToSpawn = time;
		wave._spawnCount = count;
		wave._spawnType = type;
		return wave;
	}

	/// <summary>A stage of one robot and nothing else (the timed spawner is held by the total).</summary>
	public static void OneRobot() { SetWaves(1, 1, new[] { Wave(0, 1, WaveSpawnType.MOB_ROBOT_LV1) }); }

	/// <summary>
	/// Random batches are always normal mobs; max is the random wave's own spawn cap, and after is
	/// how many mobs must have spawned before it starts.
	/// </summary>
	public static RandWaveData Rand(float interval, int count, int max, int after)
	{
		RandWaveData rand = new RandWaveData();
		rand._spawnType = WaveSpawnType.MOB_NORMAL;
		rand._intervalToSpawn = interval;
		rand._spawnCount = count;
		rand._maxSpawnCount = max;
		rand._afterSpawnedCount = after;
		return rand;
	}
}

/// <summary>One test per job of a battle stage, driven as the program runs it.</summary>
public class StageJobTests
{
	[Fact]
	public void WavesSpawnMobsAtSpawnPointsCountedByTheStage()
	{
		// Level 2 loaded directly plays the Jungle stage at its default stage, with no factory in
		// front.
		World.Load(2);
		World.Do("wait 0.3");

		// Every legal spawn position: the front points plus the single behind point.
		List<Vector3> points = StageLevel.frontPoints.Append(StageLevel.behindPoint).ToList();
		List<Mob01> mobs = StagePlay.Mobs();
		Assert.Equal(2, mobs.Count);	// the first wave: two normal mobs
		Assert.All(mobs, m => Assert.Contains(m.transform.position, points));
		// Two mobs at different points means each spawn point took one mob.
		Assert.NotEqual(mobs[0].transform.position, mobs[1].transform.position);
		Assert.All(mobs, m => Assert.Equal(StagePlay.Waves._mobNormal.GetComponent<Mob01>().lives, m.lives));	// stage 1: no upgrade
		Assert.Equal(2, StartStage.getTotalSpawnedMobCount());
		Assert.True(StagePlay.Shows("text ChangeLabel: 0/" + StageLevel.stageTotal));
		Assert.True(StagePlay.Shows("texture BattleStartBg: battle_start_bg"));
		Assert.Equal(960, World.Find<GUITexture>("BattleStartBg").pixelInset.width);	// BattleStartPane stretched it
	}

	[Fact]
	public void MobContactCostsALifeAndTheHpCellTurnsOff()
	{
		// A wave of four normal mobs at time zero, with an alive cap of four.
		World.Load(2, null, () => StagePlay.SetWaves(StageLevel.stageTotal, 4, new[] { StagePlay.Wave(0, 4) }));	// no robots
		int spawned = 0;
		Assert.True(StagePlay.Until(() => {
			// The count is recorded only while lives are full, so it keeps the value from the last
			// frame before the hit.
			if (Player.lives == StageLevel.lives) spawned = StartStage.getTotalSpawnedMobCount();
			return Player.lives < StageLevel.lives;
		}, 10));

		Assert.Equal(StageLevel.lives - 1, Player.lives);
		// Losing one life switches off the top cell and leaves the one below it lit.
		Assert.True(StagePlay.Shows("texture HpCell6: hp_off"));
		Assert.True(StagePlay.Shows("texture HpCell5: hp_on"));
		// The mob that touched the player is taken off the spawned total.
		Assert.Equal(spawned - 1, StartStage.getTotalSpawnedMobCount());	// the consumed mob gives its spawn back
	}

	[Fact]
	public void SwordKillsTheMobInFrontAndTheLabelCountsIt()
	{
		World.Load(2);
		World.Do("wait 3.5");

		Assert.Equal(1, StartStage.getTotalKilledMobCount());
		// Single also checks that exactly one mob is in its destroyed state at this moment.
		Mob01 dead = StagePlay.Mobs().Single(m => m.GetState() == Mob01.State.Destroyed);
		// Positive z is the front side, where the sword reaches without turning.
		Assert.True(dead.transform.position.z > 0);
		Assert.True(StagePlay.Shows("text ChangeLabel: 1/" + StageLevel.stageTotal));
		Assert.Equal(StageLevel.lives, Player.lives);
	}

	[Fact]
	public void WinningAddsTheScoreToMoneyRaisesTheMapStageAndReturnsToTheGarage()
	{
		// Stage 1, no auto aim.
		IronSlaysMain main = StagePlay.FromFactory();
		int money = main.GetMoney(), score = 0;
		HashSet<Mob01> dying = new HashSet<Mob01>();
		Assert.True(StagePlay.Until(() => {
			foreach (Mob01 m in StagePlay.Mobs())
				if (m.GetState() == Mob01.State.Destroyed && dying.Add(m)) score += m.score;
			// A mob that leaves the destroyed state, as a pooled mob does when reused, is
			// forgotten, so its next death is scored again.
			dying.RemoveWhere(m => m.GetState() != Mob01.State.Destroyed);
			return StartStage.stageState == StartStage.StageState.GameFinished;
		}, 40));
		// Gives the win banner a frame to be drawn.
		World.Do("wait 0.1");
		Assert.True(StagePlay.Shows("texture GameOverLabel: stage_win"));

		Assert.True(StagePlay.Until(() => Engine.loadedLevel == 1, 2.5f));
		Assert.True(score > 0);
		// The money rose by exactly the summed scores of the mobs killed.
		Assert.Equal(money + score, main.GetMoney());
		// Winning raised the Jungle's saved stage from 1 to 2.
		Assert.Equal(2, main.getMapSavedStage(RobotSelection.AchMapType.Jungle));
		World.Do("wait 2.5");
		// Once back in the garage the factory waits in robot selection.
		Assert.Equal(StartFactory.FactoryState.ChooseRobot, World.Factory.GetFactoryState());
	}

	[Fact]
	public void LosingByPlayShowsTheLoseBannerAndReturnsWithMoneyUnchanged()
	{
		IronSlaysMain main = StagePlay.FromFactory(2);	// stage 2 on: robots in every other wave
		// The player loses lives to the stage's mobs and robots until they run out.
		Assert.True(StagePlay.Until(() => StartStage.stageState == StartStage.StageState.GameOver, 40));
		Assert.Equal(0, Player.lives);
		Assert.True(StartStage.getTotalKilledMobCount() > 0);	// there was a score to lose
		World.Do("wait 0.1");
		Assert.True(StagePlay.Shows("texture GameOverLabel: stage_lose"));

		// Checked 1.8 s after the game over: the stage level is still loaded.
		World.Do("wait 1.7");
		Assert.Equal(2, Engine.loadedLevel);	// the banner's two seconds
		World.Do("wait 0.3");
		// After 2.1 s the factory level is back.
		Assert.Equal(1, Engine.loadedLevel);
		// Nothing was added: a lost stage forfeits its score.
		Assert.Equal(FactoryLevel.StartMoney, main.GetMoney());
		// The saved stage is neither raised nor lowered by a loss.
		Assert.Equal(2, main.getMapSavedStage(RobotSelection.AchMapType.Jungle));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AutoAimChosenInTheFactoryTurnsThePlayerToCutMobsFromBehind(bool autoAim)
	{
		StagePlay.FromFactory(1, autoAim);
		// The AutoAim component is present exactly when auto aim was chosen in the factory.
		Assert.Equal(autoAim, StagePlay.Player.GetComponent<AutoAim>() != null);
		bool cutBehind = false, turned = false;
		Assert.True(StagePlay.Until(() => {
			// A mob destroyed at negative z was cut on the behind side.
			cutBehind |= StagePlay.Mobs().Any(m => m.GetState() == Mob01.State.Destroyed && m.transform.position.z < 0);
			// A forward vector with negative z means the player faced backwards at some frame.
			turned |= StagePlay.Player.transform.forward.z < 0;
			// Any state after Start ends the watch, win or game over.
			return StartStage.stageState > StartStage.StageState.Start;
		}, 40));

		Assert.Equal(autoAim, cutBehind);
		Assert.Equal(autoAim, turned);
		// With auto aim the stage must be won; without it either ending is accepted.
		if (autoAim) Assert.Equal(StartStage.StageState.GameFinished, StartStage.stageState);
	}

	[Fact]
	public void RobotShotFliesOnAndCostsTheRobotsPowerWhereItHitsThePlayer()
	{
		// One robot only, with its prefab's power raised to 2 before it spawns.
		World.Load(2, null, () => { StagePlay.OneRobot(); StagePlay.Waves._mobRobotLv1.GetComponent<Mob01>().power = 2; });
		GameObject shot = null;
		// The assignment inside the predicate keeps the bullet once it appears.
		Assert.True(StagePlay.Until(() => (shot = GameObject.Find("RobotBullet")) != null, 10));
		Vector3 from = shot.transform.position, dir = shot.transform.forward;
		World.Do("wait 0.1");
		// The displacement is projected on the bullet's forward direction and compared to one
		// decimal place, so 1 unit in 0.1 s passes.
		Assert.Equal(1, Vector3.Dot(shot.transform.position - from, dir), 1);	// 10 a second
		Assert.Equal(StageLevel.lives, Player.lives);

		// The bullet is put away within a second, on reaching the player.
		Assert.True(StagePlay.Until(() => !shot.active, 1));
		// The hit cost the robot's power, 2 lives, not one.
		Assert.Equal(StageLevel.lives - 2, Player.lives);
		Assert.True(StagePlay.Until(() => shot.active, 2));	// the next shot reuses the bullet
	}

	[Fact]
	public void MissedShotFliesOnUntilTheOutOfBoundBoxPutsItAway()
	{
		// An invincibility time of 100 set in the scene callback keeps the player from being hit
		// again for the rest of the test.
		World.Load(2, null, () => { StagePlay.OneRobot(); World.Find<Player>("Player").invincibleTime = 100; });
		World.Do("wait 0.1");
		// One hit starts the long invincibility, so the robot's shot passes through the player; it
		// costs the single life checked at the end.
		World.Find<Player>("Player").GetHit(null, 1);
		GameObject shot = null;
		Assert.True(StagePlay.Until(() => (shot = GameObject.Find("RobotBullet")) != null, 10));
		GameObject body = shot.transform.GetChild(0).gameObject;
		float far = 0;
		// Keeps the largest distance from the origin the bullet reached before it was switched
		// off.
		Assert.True(StagePlay.Until(() => { far = Mathf.Max(far, shot.transform.position.magnitude); return !shot.active; }, 5));

		Assert.True(far > 15);	// past the player and the spawn points, to the box
		Assert.False(body.active);	// Grenade switches its children with it
		// A put-away bullet is parked at the origin.
		Assert.Equal(Vector3.zero, shot.transform.position);
		Assert.Equal(StageLevel.lives - 1, Player.lives);
	}

	[Fact]
	public void AchievementShowsOnADisplayBoardForItsTime()
	{
		StagePlay.FromFactory();
		Assert.True(StagePlay.Until(() => GameObject.Find("DisplayBoard") != null, 10));	// the first boss the sword kills
		// One more frame so the board's textures are set.
		World.Do("wait 0.03");

		// The board shows the icon and description of the boss-by-sword achievement.
		Assert.True(StagePlay.Shows("texture AchIcon: a boss by sword icon"));
		Assert.True(StagePlay.Shows("texture AchDesc: a boss by sword desc"));
		Animation boardAnimation = GameObject.Find("DisplayBoard").animation;
		Assert.Equal(WrapMode.Loop, boardAnimation.wrapMode);	// DisplayBoardTest loops it
		Assert.True(boardAnimation.IsPlaying("display_board"));
		// The board removes itself within 3.2 s.
		Assert.True(StagePlay.Until(() => GameObject.Find("DisplayBoard") == null, 3.2f));
	}

	[Fact]
	public void FootOnTheGroundSetsTheTerrainAndSpawnsTheFootEffect()
	{
		World.Load(2);
		// One frame is enough for the foot's contact to be seen.
		World.Do("wait 0.03");

		// The terrain static starts Undefined after each World.Load, so Ground here was set by the
		// foot's contact.
		Assert.Equal(HitGround.TerrainType.Ground, HitGround.curTerrain);
		GameObject dust = GameObject.Find("FootDust");
		Assert.True(dust != null);
		// The dust effect spawns exactly at the foot's position.
		Assert.Equal(GameObject.Find("Foot").transform.position, dust.transform.position);
	}

	[Fact]
	public void OutOfBoundBoxDestroysWhatEntersAndPutsAwayAMobThatGivesItsSpawnBack()
	{
		World.Load(2);
		World.Do("wait 0.3");
		GameObject junk = new GameObject("Junk");
		// A plain object with a collider, not a mob, to show that the box destroys anything that
		// is not pooled.
		junk.AddComponent<Collider>().radius = 0.5f;
		junk.transform.position = StageLevel.outOfBoundPoints[0];
		GameObject mob = StartStage.getMobList()[0];
		// A live mob moved into the box's second point.
		mob.transform.position = StageLevel.outOfBoundPoints[1];
		int spawned = StartStage.getTotalSpawnedMobCount();
		World.Do("wait 0.03");

		// A destroyed Unity object compares equal to null.
		Assert.True(junk == null);
		Assert.True(mob != null);
		// The mob still exists but is switched off, put away for reuse rather than destroyed.
		Assert.False(mob.active);
		Assert.DoesNotContain(mob, StartStage.getMobList());
		// The mob's spawn is given back and it is not counted as a kill.
		Assert.Equal(spawned - 1, StartStage.getTotalSpawnedMobCount());
		Assert.Equal(0, StartStage.getTotalKilledMobCount());
	}

	[Fact]
	public void SpawnItemTurnsIntoADropItemAfterItsTimeToLive()
	{
		World.Load(2);
		// At 4.8 s the spawn item exists and no drop item yet.
		World.Do("wait 4.8");
		Assert.True(GameObject.Find("SpawnItem") != null);
		Assert.True(GameObject.Find("ItemMoney") == null && GameObject.Find("ItemEnegy") == null);

		World.Do("wait 0.4");
		Assert.True(GameObject.Find("SpawnItem") == null);
		// The drop is either the money or the energy item, so either name is accepted.
		GameObject item = GameObject.Find("ItemMoney") ?? GameObject.Find("ItemEnegy");
		Assert.True(item != null);
		// The drop item takes the spawn item's fixed place.
		Assert.Equal(new Vector3(2, 0, 2), item.transform.position);
	}

	[Fact]
	public void FpsLabelShowsTheRateAfterItsInterval()
	{
		World.Load(2);
		World.Do("wait 0.4");
		// No FPS line before the label's interval has passed.
		Assert.DoesNotContain(World.Screen(), l => l.StartsWith("text FPSLabel"));
		World.Do("wait 0.2");
		// The rate is exactly 30.00 because frames advance by a fixed step.
		Assert.True(StagePlay.Shows("text FPSLabel: 30.00 FPS"));
	}

	[Fact]
	public void FireStickTouchPressesThePaneAndReleaseRestoresIt()
	{
		World.Load(2);
		// A touch at x 100 is outside the fire stick's area and leaves the pane up.
		World.Do("wait 0.03", "touch Began 100 80");
		Assert.True(StagePlay.Shows("texture FirePane: fire_pane"));	// a touch elsewhere

		// x 880 is inside the fire stick's area.
		World.Do("touch Began 880 80");
		Assert.True(StagePlay.Shows("texture FirePane: fire_pane_pressed"));
		Assert.True(StagePlay.Shows("texture FireStick: fire_stick_touched"));
		// Ending the same touch restores both textures.
		World.Do("touch Ended 880 80");
		Assert.True(StagePlay.Shows("texture FirePane: fire_pane"));
		Assert.True(StagePlay.Shows("texture FireStick: fire_stick"));
	}
}

/// <summary>Spawner's pool and SpawnWave's caps.</summary>
public class SpawnRuleTests
{
	/// <summary>
	/// Counts each OnSpawner(true) message the object receives; false messages are ignored.
	/// </summary>
	class SpawnProbe : MonoBehaviour
	{
		public int spawns;
		void OnSpawner(bool value) { if (value) spawns++; }
	}

	static GameObject Prefab(string name)
	{
		GameObject root = new GameObject(name);
		// A child part lets the tests check that put-away objects switch their children off too.
		new GameObject("Part").transform.parent = root.transform;
		Engine.MakePrefab(root);
		root.AddComponent<SpawnProbe>();
		return root;
	}

	[Fact]
	public void SpawnerReusesAPutAwayInstanceOfTheSamePrefab()
	{
		World.Load(2);
		GameObject prefab = Prefab("Thing"), other = Prefab("Other");
		GameObject a = Spawner.Spawn(prefab, new Vector3(1, 0, 0), Quaternion.identity);
		Assert.Equal(1, a.GetComponent<SpawnProbe>().spawns);

		// Puts the object away instead of destroying it.
		Spawner.Destroy(a);
		World.Do("wait 0.03");
		Assert.True(a != null);
		Assert.False(a.active);
		Assert.False(a.transform.GetChild(0).gameObject.active);
		// Another prefab gets a new object: put-away objects are pooled per prefab.
		Assert.NotSame(a, Spawner.Spawn(other, Vector3.zero, Quaternion.identity));

		GameObject b = Spawner.Spawn(prefab, new Vector3(2, 0, 0), Quaternion.identity);
		Assert.Same(a, b);
		// Reuse switches the object and its child back on.
		Assert.True(b.active && b.transform.GetChild(0).gameObject.active);
		Assert.Equal(new Vector3(2, 0, 0), b.transform.position);
		// The same probe counted both spawns, so reuse sends the spawn message again.
		Assert.Equal(2, b.GetComponent<SpawnProbe>().spawns);
		Assert.NotSame(a, Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity));	// the pool is empty again
		b.active = false;	// switched off by its user, as Mob01 does with a mob's handle
		// An instance switched off by anything also counts as free for reuse.
		Assert.Same(b, Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity));
		// A null prefab gives a null object, not an exception.
		Assert.True(Spawner.Spawn(null, Vector3.zero, Quaternion.identity) == null);
	}

	[Fact]
	public void TimedSpawnerSpawnsAMobAndABossOnTheirTimesWithinTheStageTotal()
	{
		// Total 3, alive cap 10 and no waves, so only the timed spawner spawns.
		World.Load(2, null, () => StagePlay.SetWaves(3, 10, new WaveData[0]));	// no waves: the timed spawner alone
		World.Do("wait 3.9");
		Assert.Equal(0, StartStage.getTotalSpawnedMobCount());	// waiting 3 s, then a mob every 4 s and a boss every 9 s
		// By 4.2 s one normal mob has come.
		World.Do("wait 0.3");
		Assert.Equal(new[] { "Mob" }, StagePlay.Mobs().Select(m => m.name));
		World.Do("wait 5");
		// By 9.2 s the total of 3 is reached, one of them the boss.
		Assert.Equal(3, StartStage.getTotalSpawnedMobCount());
		Assert.Contains("Boss", StagePlay.Mobs().Select(m => m.name));
		// Until returns false: with the total reached nothing more spawns in 8 s.
		Assert.True(StagePlay.Until(() => StartStage.getTotalSpawnedMobCount() > 3, 8) == false);
	}

	[Fact]
	public void MobHandlesAreReusedSoTheyNeverOutnumberTheMobsAlive()
	{
		World.Load(2);
		HashSet<MobHandle> handles = new HashSet<MobHandle>();
		int alive = 0;
		Assert.True(StagePlay.Until(() => {
			// Every handle object seen on any frame is collected, so handles later put away still
			// count.
			foreach (MobHandle h in UnityEngine.Object.FindObjectsOfType(typeof(MobHandle))) handles.Add(h);
			// Keeps the peak number of mobs alive at once.
			alive = Math.Max(alive, StartStage.getCurSpawnedMobCount());
			return StartStage.stageState == StartStage.StageState.GameFinished;
		}, 40));

		Assert.True(handles.Count <= alive, handles.Count + " handles, " + alive + " alive");
		// Far fewer handles than mobs spawned over the stage, so handles were reused.
		Assert.True(handles.Count < StageLevel.stageTotal);
	}

	[Fact]
	public void AliveCapHoldsBackQueuedMobsUntilOneDies()
	{
		// Five mobs at time zero, but at most two alive, within a total of 10.
		World.Load(2, null, () => StagePlay.SetWaves(10, 2, new[] { StagePlay.Wave(0, 5) }));
		World.Do("wait 1");
		Assert.Equal(2, StartStage.getCurSpawnedMobCount());	// three spawn points are free

		Assert.True(StagePlay.Until(() => {
			// The cap is checked on every frame of the wait, not just at the end.
			Assert.True(StartStage.getCurSpawnedMobCount() <= 2);
			// A third spawn can only follow a death, which is checked next.
			return StartStage.getTotalSpawnedMobCount() == 3;
		}, 8));
		Assert.True(StartStage.getTotalKilledMobCount() > 0);
	}

	[Fact]
	public void TotalCapStopsSpawningAtTheStageTotal()
	{
		// A wave of five against a total of three.
		World.Load(2, null, () => StagePlay.SetWaves(3, 10, new[] { StagePlay.Wave(0, 5) }));
		World.Do("wait 1");

		Assert.Equal(3, StartStage.getTotalSpawnedMobCount());
		Assert.True(StagePlay.Shows("text ChangeLabel: 0/3"));
	}

	[Fact]
	public void RandomWaveClampsItsLastBatchToItsMax()
	{
		// Batches of 2 every 0.5 s capped at 3: the first batch spawns 2, the next is cut to 1,
		// and then the wave stops.
		RandWaveData rand = StagePlay.Rand(0.5f, 2, 3, 0);
		World.Load(2, null, () => StagePlay.SetWaves(10, 10, new WaveData[0], rand));
		World.Do("wait 2");

		Assert.Equal(3, rand._curSpawnCount);
		Assert.Equal(3, StartStage.getTotalSpawnedMobCount());
	}

	[Fact]
	public void RandomWaveWaitsForItsAfterSpawnedCount()
	{
		// A fixed wave of 2 at 1 s; the random wave spawns one mob every 0.1 s with no cap (-1),
		// but only once 2 mobs have spawned.
		World.Load(2, null, () => StagePlay.SetWaves(10, 10, new[] { StagePlay.Wave(1, 2) }, StagePlay.Rand(0.1f, 1, -1, 2)));
		World.Do("wait 0.9");
		// At 0.9 s the fixed wave has not come, so the random wave has not started either.
		Assert.Equal(0, StartStage.getTotalSpawnedMobCount());

		World.Do("wait 0.5");
		// By 1.4 s the fixed wave's two have spawned and the random wave has added more.
		Assert.True(StartStage.getTotalSpawnedMobCount() > 2);
	}
}

/// <summary>Mob01's states and upgrade, the player's hits, the gun's spread and the HP cells.</summary>
public class MobRuleTests
{
	[Fact]
	public void MobsIgnoreHitsUntilTheirSpawnPointsTimeThenAttack()
	{
		World.Load(2);
		World.Do("wait 0.3");	// the first wave: one mob at a front point (0.5 s), one behind (4 s)
		List<Mob01> mobs = StagePlay.Mobs();
		// At least one mob stands behind the player.
		Assert.Contains(mobs, m => m.transform.position.z < 0);
		foreach (Mob01 m in mobs) {
			Assert.NotEqual(Mob01.State.Attacking, m.GetState());
			// A hit before the attack time is refused and takes no life; both mobs keep their 2
			// lives.
			Assert.False(m.HitBy(StagePlay.Player, 1, RobotSelection.AchMethodType.Sword));
			Assert.Equal(2, m.lives);
		}

		World.Do("wait 0.5");
		foreach (Mob01 m in mobs)
			Assert.Equal(m.transform.position.z > 0, m.GetState() == Mob01.State.Attacking);
	}

	[Fact]
	public void HitMobRecoversAfterAFifthOfASecondAndDiesAtNoLives()
	{
		World.Load(2);
		World.Do("wait 0.8");
		Mob01 mob = StagePlay.Mobs().First(m => m.GetState() == Mob01.State.Attacking);
		GameObject player = StagePlay.Player;

		// One damage on a 2-life mob: accepted, lives drop to 1.
		Assert.True(mob.HitBy(player, 1, RobotSelection.AchMethodType.Sword));
		Assert.Equal(Mob01.State.BeingHit, mob.GetState());
		Assert.Equal(1, mob.lives);
		World.Do("wait 0.1");
		// Still being hit at 0.1 s.
		Assert.Equal(Mob01.State.BeingHit, mob.GetState());
		World.Do("wait 0.2");
		// Back to attacking by 0.3 s, so the recovery lies between 0.1 s and 0.3 s after the hit.
		Assert.Equal(Mob01.State.Attacking, mob.GetState());

		// Five damage against one life leaves 0, not -4.
		Assert.True(mob.HitBy(player, 5, RobotSelection.AchMethodType.Sword));
		Assert.Equal(0, mob.lives);
		Assert.Equal(Mob01.State.Destroyed, mob.GetState());
		// The dead mob's controller is switched off and it refuses further hits.
		Assert.False(mob.GetComponent<CharacterController>().enabled);
		Assert.False(mob.HitBy(player, 1, RobotSelection.AchMethodType.Sword));
		Assert.Equal(1, StartStage.getTotalKilledMobCount());

		World.Do("wait 0.5");
		Assert.Contains(mob.gameObject, StartStage.getMobList());	// the die animation (0.6 s)
		World.Do("wait 0.2");
		Assert.DoesNotContain(mob.gameObject, StartStage.getMobList());
		// After the die animation the mob is dropped from the list, put away, and its explosion
		// effect is spawned.
		Assert.False(mob.gameObject.active);
		Assert.True(GameObject.Find("ExplodeFx") != null);
	}

	[Fact]
	public void SavedStageUpgradesTheMobsAndAReusedMobIsReset()
	{
		// Saved stage 3, so the mobs are upgraded twice.
		StagePlay.FromFactory(3);
		World.Do("wait 0.3");
		Assert.Equal(3, World.Find<StartStage>("StartStage").stage);
		Mob01 prefab = StagePlay.Waves._mobRobotLv1.GetComponent<Mob01>();	// stage 2 on opens with robots
		Mob01 mob = StagePlay.Mobs().First();
		// Stage 3 is two stages past the first: 1 + 0.5 × 2 = 2 times the prefab's lives and
		// score.
		Assert.Equal(prefab.lives * 2, mob.lives);	// lives and score x0.5 per stage past the first
		Assert.Equal(prefab.score * 2, mob.score);

		Spawner.Destroy(mob.gameObject);
		// Spawning straight from the pool, not through the stage's waves, gives back the same
		// object.
		Assert.Same(mob.gameObject, Spawner.Spawn(prefab.gameObject, Vector3.zero, Quaternion.identity));
		// The reused mob is reset to the prefab's lives and score rather than keeping its upgrade.
		Assert.Equal(prefab.lives, mob.lives);
		Assert.Equal(prefab.score, mob.score);
	}

	[Fact]
	public void PlayerHitsAreIgnoredWhileLoadingOrInvincibleAndZeroLivesEndTheStage()
	{
		World.Load(2);
		Player player = World.Find<Player>("Player");
		// A hit during loading is refused.
		Assert.False(player.GetHit(player.gameObject, 1));
		World.Do("wait 0.1");

		// After 0.1 s hits count.
		Assert.True(player.GetHit(player.gameObject, 1));
		Assert.Equal(StageLevel.lives - 1, Player.lives);
		// An immediate second hit is refused while the player is invincible.
		Assert.False(player.GetHit(player.gameObject, 1));
		Assert.Equal(StageLevel.lives - 1, Player.lives);
		World.Do("wait 1.1");
		// Ten damage leaves 0 lives, not below, and ends the stage in GameOver.
		Assert.True(player.GetHit(player.gameObject, 10));
		Assert.Equal(0, Player.lives);
		Assert.Equal(StartStage.StageState.GameOver, StartStage.stageState);
	}

	[Theory]
	[InlineData(3, 0, 180)]
	[InlineData(3, 200, 180)]
	[InlineData(3, 90, 90)]
	[InlineData(1, 0, 0)]
	public void GunClampsTheSpreadOfMultiBulletGuns(int bullets, float angle, float expected)
	{
		World.Load(2);
		GameObject prefab = Engine.MakePrefab(new GameObject("Gun"));
		Gun gun = prefab.AddComponent<Gun>();
		gun.gunProperty = new Gun.GunProperty();
		gun.gunProperty.bulletNum = bullets;
		gun.gunProperty.angle = angle;

		// The spread is adjusted when the gun is instantiated: with 3 bullets an angle of 0 or 200
		// becomes 180 and 90 stays, while a single bullet gets 0.
		GameObject made = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Assert.Equal(expected, made.GetComponent<Gun>().gunProperty.angle);
	}

	[Theory]
	[InlineData(4, "mid")]
	[InlineData(0, "low")]
	public void HpCellTakesTheFirstThresholdReachedElseTheLastTexture(int lives, string texture)
	{
		World.Load(2);
		GameObject bar = new GameObject("Bar");
		GameObject cell = new GameObject("Cell");
		cell.transform.parent = bar.transform;
		Engine.MakePrefab(bar);
		bar.AddComponent<HpBar>().textures = new Texture[] { new Texture2D("full"), new Texture2D("mid"), new Texture2D("low") };
		cell.AddComponent<GUITexture>();
		// The cell picks the first threshold the lives reach, in array order: 4 lives fails 5 and
		// reaches 3, so it takes "mid"; 0 lives reaches none and takes the last texture, "low".
		cell.AddComponent<HpCell>().thresholds = new int[] { 5, 3, 1 };

		GameObject made = (GameObject)UnityEngine.Object.Instantiate(bar, Vector3.zero, Quaternion.identity);
		HpCell madeCell = made.GetComponentInChildren<HpCell>();
		// The lives are set on the static directly, since no stage play runs here.
		Player.lives = lives;
		madeCell.UpdateHpCellColor();
		Assert.Equal(texture, madeCell.guiTexture.texture.name);
	}
}

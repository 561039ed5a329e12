// Builds a battle stage (levels 2 Jungle, 3 SeaBase, 4 FrontLine): one layout, StartStage naming the map.
// The player stands at the origin facing +z; four spawn points lie in front of it (its sword kills
// what comes from there) and one behind it (its mobs reach the player and cost lives, unless auto-aim
// turns the sword to them); robots shoot from 6 away, and two out-of-bound boxes lie beyond it all.
using UnityEngine;

public static class StageLevel
{
	public const int lives = 6;				// the player's lives, one HP cell each
	public const float swordRange = 3.5f;
	public const int stageTotal = 10;		// mobs to kill to win stage 1
	public const int stageTotal2 = 16;		// and stage 2 on
	/// <summary>
	/// The front points lie 10, about 10.2, about 10.2 and 10 units from the origin. All are well
	/// beyond swordRange 3.5, so mobs have to walk in before the sword reaches them.
	/// </summary>
	public static readonly Vector3[] frontPoints = { new Vector3(-6, 0, 8), new Vector3(-2, 0, 10), new Vector3(2, 0, 10), new Vector3(6, 0, 8) };
	/// <summary>
	/// The behind point is 12 units back along -z.
	/// </summary>
	public static readonly Vector3 behindPoint = new Vector3(0, 0, -12);
	public static readonly Vector3[] outOfBoundPoints = { new Vector3(0, 0, -60), new Vector3(0, 0, 60) };
	/// <summary>
	/// With a radius of 40, the box at z 60 covers z 20 to 100 and the one at -60 covers -100 to
	/// -20. Their nearest edge, at 20, lies beyond every spawn point.
	/// </summary>
	public const float outOfBoundRadius = 40;

	public static void Build(int level)
	{
		// The camera sits 8 up and 10 behind the player.
		GameObject camera = Obj("Main Camera", new Vector3(0, 8, -10), null);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		StartStage stage = Obj("StartStage", Vector3.zero, null).AddComponent<StartStage>();
		// The map index is level - 2: level 2 gives 0, level 3 gives 1 and level 4 gives 2.
		stage.map = (RobotSelection.AchMapType)(level - 2);

		// The player, its foot on the ground.
		GameObject player = Obj("Player", Vector3.zero, null);
		player.tag = "Player";
		Col(player, 1.0f, true);
		Player playerScript = player.AddComponent<Player>();
		playerScript.maxLives = lives;
		playerScript.swordAttackRange = swordRange;
		player.AddComponent<Wielding>().power = 1;
		Gun gun = player.AddComponent<Gun>();
		gun.gunProperty = new Gun.GunProperty();
		gun.gunProperty.gunType = Gun.GunType.MachineGun;
		gun.gunProperty.gunDir = Gun.GunDir.Front;
		gun.gunProperty.power = 1;
		gun.gunProperty.freq = 0.2f;
		gun.gunProperty.bulletNum = 1;
		gun.gunProperty.bullet = Prefab("PlayerBullet");
		// With the player at the origin, the foot sits at world y -1.5.
		GameObject foot = Obj("Foot", new Vector3(0, -1.5f, 0), player);
		foot.AddComponent<HitGround>();
		Col(foot, 0.2f, true);
		GameObject ground = Obj("Ground", new Vector3(0, -2, 0), null);
		ground.tag = "TerrainGround";
		// Worked example: the foot's centre (-1.5) and the ground's centre (-2) lie 0.5 apart,
		// which is less than the combined radii 0.2 + 0.5 = 0.7, so the two colliders overlap from
		// the start.
		Col(ground, 0.5f, false);
		ground.AddComponent<FootEffect>().effect = Prefab("FootDust");

		// The HUD.
		GameObject hpBar = Obj("HpBar", new Vector3(0.02f, 0.9f, 1), null);
		hpBar.AddComponent<HpBar>().textures = new Texture[] { new Texture2D("hp_on"), new Texture2D("hp_off") };
		for (int i = 1; i <= lives; i++) {
			// The cells' insets run from x 36 to 216, each 32 wide with a 4 pixel gap. Cell i is
			// given the thresholds i and 0.
			GameObject cell = Gui("HpCell" + i, "hp_on", new Rect(i * 36, 0, 32, 32), Vector3.zero, true, hpBar);
			cell.AddComponent<HpCell>().thresholds = new int[] { i, 0 };
		}
		GameObject label = Obj("ChangeLabel", new Vector3(0.9f, 0.95f, 1), null);
		label.AddComponent<GUIText>();
		// StartStage receives the ChangeLabel component, not its GameObject.
		stage.mobCountLabel = label.AddComponent<ChangeLabel>();
		GameObject header = Obj("InGameHeader", new Vector3(0.5f, 0.97f, 1), null);
		GameObject fps = Obj("FPSLabel", new Vector3(0.5f, 0.97f, 1), header);
		// The FPS label is a child of the header at the same position, and the header's script
		// holds its GUIText.
		header.AddComponent<InGameHeader>().FPSLabel = fps.AddComponent<GUIText>();
		// x = 1 is the screen's right edge, so an inset starting at -160 with a width of 160 puts
		// the pane flush against that edge.
		GameObject firePane = Gui("FirePane", "fire_pane", new Rect(-160, 0, 160, 160), new Vector3(1, 0, 1), true, null);
		firePane.AddComponent<FirePane>().textures = new Texture[] { new Texture2D("fire_pane"), new Texture2D("fire_pane_pressed") };
		// The stick's inset runs from -140 to -20, 20 pixels inside the pane on each side. At z 2
		// it sits in front of the pane at z 1.
		FireStick stick = Gui("FireStick", "fire_stick", new Rect(-140, 20, 120, 120), new Vector3(1, 0, 2), true, null).AddComponent<FireStick>();
		stick.textures = new Texture[] { new Texture2D("fire_stick"), new Texture2D("fire_stick_touched") };
		stick.pane = firePane;
		// The battle-start background: BattleStartPane stretches it to the screen's width.
		Gui("BattleStartBg", "battle_start_bg", new Rect(0, 260, 0, 120), new Vector3(0, 0, 3), true, null).AddComponent<BattleStartPane>().bg = true;
		// The inset is centred on (0.5, 0.7), running from -200 to 200 across and -50 to 50 up. It
		// starts disabled, and StartStage holds its GUITexture.
		stage.bossWarning = Gui("BossWarning", "boss_warning", new Rect(-200, -50, 400, 100), new Vector3(0.5f, 0.7f, 3), false, null).GetComponent<GUITexture>();

		GameObject gameOver = Obj("GameOverPane", Vector3.zero, null);
		gameOver.AddComponent<AudioSource>().clip = new AudioClip("stage_end");
		GameOverPane pane = gameOver.AddComponent<GameOverPane>();
		pane.win = new Texture2D("stage_win");
		pane.lose = new Texture2D("stage_lose");
		// The background and the label start disabled as children of the pane. The label has no
		// texture of its own.
		Gui("GameOverBg", "gameover_bg", new Rect(0, 220, 960, 200), new Vector3(0, 0, 4), false, gameOver);
		Gui("GameOverLabel", null, new Rect(280, 270, 400, 100), new Vector3(0, 0, 5), false, gameOver);

		GameObject board = Obj("DisplayBoard", new Vector3(0.5f, 0.5f, 6), null);
		DisplayBoard boardScript = board.AddComponent<DisplayBoard>();
		boardScript.TimeToDisplay = 3;
		board.AddComponent<Animation>().AddClip("display_board", 1);
		board.AddComponent<DisplayBoardTest>();
		boardScript.icon = Gui("AchIcon", null, new Rect(-200, -50, 100, 100), new Vector3(0.5f, 0.5f, 6), true, board).GetComponent<GUITexture>();
		// Around the board's centre, the icon spans x -200 to -100 and the description spans -90
		// to 200, leaving a 10 pixel gap.
		boardScript.desc = Gui("AchDesc", null, new Rect(-90, -50, 290, 100), new Vector3(0.5f, 0.5f, 6), true, board).GetComponent<GUITexture>();
		// StartStage receives what MakePrefab returns for the board, children included.
		stage.displayBoard = Engine.MakePrefab(board);

		// Spawn points: the behind one shows its mob later, so fewer come from there.
		GameObject handle = Obj("MobHandle", Vector3.zero, null);
		handle.AddComponent<MobHandle>();
		Gui("MobIcon", null, new Rect(10, 10, 32, 32), new Vector3(0, 0, 1), false, handle).AddComponent<ShowIcon>();
		// The same handle is passed to every SpawnEffect below.
		Engine.MakePrefab(handle);
		for (int i = 0; i < frontPoints.Length; i++) {
			// Each front point's effect spawns its mob after 0.5 seconds.
			SpawnPoint("SpawnPoint" + (i + 1), frontPoints[i], 0.5f, handle);
		}
		// The behind point is the fifth spawn point and waits 4.0 seconds.
		SpawnPoint("SpawnPoint" + (frontPoints.Length + 1), behindPoint, 4.0f, handle);

		// Mobs and the waves.
		GameObject hitFx = Prefab("HitFx");
		GameObject explodeFx = Prefab("ExplodeFx");
		// Mob's numbers are lives, score, power and speed. The boss has 4 lives and 50 score at
		// speed 2.5; the robot is the slowest at 2.0.
		GameObject mob = Mob("Mob", "Mob", "icon_mob", 2, 10, 1, 3.0f, hitFx, explodeFx);
		GameObject mobP = Mob("MobP", "Mob", "icon_mob_p", 3, 15, 1, 3.5f, hitFx, explodeFx);
		GameObject boss = Mob("Boss", "Boss", "icon_boss", 4, 50, 1, 2.5f, hitFx, explodeFx);
		// The robot is tagged "Boss", like the boss.
		GameObject robot = Mob("Robot", "Boss", "icon_robot", 3, 30, 1, 2.0f, hitFx, explodeFx);
		Mob01 robotScript = robot.GetComponent<Mob01>();
		robotScript._mobRobot = true;
		robotScript._mobRobotAttr = new Mob01.MobRobotAttr();
		robotScript._mobRobotAttr._mobRobotShootRange = 6;
		robotScript._mobRobotAttr._mobRobotStationaryRange = 0;	// walks on to the player, into the sword
		MobRobotShooting shooting = robot.AddComponent<MobRobotShooting>();
		shooting.bullet = RobotBullet();
		// The robot fires one shot per second at a range of 6.
		shooting.interval = 1;

		GameObject controller = Obj("SpawnController", Vector3.zero, null);
		GameObject spawnFx = Prefab("SpawnFx");
		controller.AddComponent<SpawnWave>().spawnEffect = spawnFx;
		SceneWaveData waves = controller.AddComponent<SceneWaveData>();
		waves._mobNormal = mob;
		waves._mobNormalP = mobP;
		waves._mobBoss = boss;
		waves._mobRobotLv1 = robot;
		// A single RandWaveData object is shared by both stages, so a change to it affects both.
		RandWaveData rand = new RandWaveData();
		rand._spawnType = WaveSpawnType.MOB_RANDOM_EXCEPT_ROBOT;
		rand._timeToSpawn = 1;
		rand._intervalToSpawn = 2;
		rand._spawnCount = 1;
		rand._maxSpawnCount = -1;
		// Stage 1 times its waves at 0, 2, 4 and 6 and spawns 2 + 1 + 1 + 2 = 6 of its 10 this
		// way, with at most 4 alive. Stage 2 spawns 11 of its 16, with at most 5 alive.
		waves._stageWaveDataArray = new StageWaveData[] {
			Stage(stageTotal, 4, rand,
				Wave(0, 2, WaveSpawnType.MOB_NORMAL),
				Wave(2, 1, WaveSpawnType.MOB_ROBOT_LV1),
				Wave(4, 1, WaveSpawnType.MOB_BOSS),
				Wave(6, 2, WaveSpawnType.MOB_NORMAL_P)),
			// Stage 2 on: more mobs, robots in every other wave.
			Stage(stageTotal2, 5, rand,
				Wave(0, 2, WaveSpawnType.MOB_ROBOT_LV1),
				Wave(2, 2, WaveSpawnType.MOB_NORMAL),
				Wave(4, 2, WaveSpawnType.MOB_ROBOT_LV1),
				Wave(6, 2, WaveSpawnType.MOB_BOSS),
				Wave(8, 3, WaveSpawnType.MOB_ROBOT_LV1)),
		};
		// The timed spawner runs beside the waves, within the stage total.
		SpawnEnemy enemy = controller.AddComponent<SpawnEnemy>();
		// The timed spawner uses only the plain mob and the boss, not MobP or the robot.
		enemy.mobs = new GameObject[] { mob };
		enemy.bosses = new GameObject[] { boss };
		enemy.spawnEffect = spawnFx;
		enemy.waitingTime = 3;
		enemy.mobRespawnTime = 4;
		enemy.bossRespawnTime = 9;
		// Drops come from two prefabs, ItemMoney and ItemEnegy.
		controller.AddComponent<SpawnDropDown>().items = new GameObject[] { Prefab("ItemMoney"), Prefab("ItemEnegy") };

		// SpawnItem sits 2 units right and 2 ahead of the player, with a timeToLive of 5.
		Obj("SpawnItem", new Vector3(2, 0, 2), null).AddComponent<SpawnItem>().timeToLive = 5;
		// Beyond the spawn points on either side, where the robots' missed shots fly on.
		foreach (Vector3 pos in outOfBoundPoints) {
			GameObject outOfBound = Obj("OutOfBoundBox", pos, null);
			// Each box is a trigger sphere with a radius of 40.
			Col(outOfBound, outOfBoundRadius, true);
			outOfBound.AddComponent<OutOfBoundBox>();
		}
	}

	static GameObject Obj(string name, Vector3 pos, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		// An absent parent reads as false, so the object stays at the scene root.
		if (parent) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	static GameObject Gui(string name, string texture, Rect inset, Vector3 pos, bool enabled, GameObject parent)
	{
		GameObject go = Obj(name, pos, parent);
		GUITexture gui = go.AddComponent<GUITexture>();
		// A null texture name leaves the GUITexture empty.
		gui.texture = texture == null ? null : new Texture2D(texture);
		gui.pixelInset = inset;
		// Unlike FactoryLevel's Gui, this one lets the caller choose whether the texture starts
		// enabled.
		gui.enabled = enabled;
		return go;
	}

	static Collider Col(GameObject go, float radius, bool trigger)
	{
		Collider col = go.AddComponent<Collider>();
		col.radius = radius;
		col.isTrigger = trigger;
		return col;
	}

	// A placeholder asset: an effect, a bullet or an item.
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<Renderer>();
		return Engine.MakePrefab(go);
	}

	// A robot's shot: Grenade on the bullet, its collider child tagged "Bullet" flies it (OutOfBoundBox expects this form).
	static GameObject RobotBullet()
	{
		GameObject bullet = new GameObject("RobotBullet");
		bullet.AddComponent<Renderer>();
		GameObject body = Obj("RobotBulletBody", Vector3.zero, bullet);
		// The tag and the collider go on the child, while Grenade goes on the root.
		body.tag = "Bullet";
		Col(body, 0.3f, true);
		body.AddComponent<RobotBullet>().speed = 10;
		bullet.AddComponent<Grenade>();
		return Engine.MakePrefab(bullet);
	}

	static void SpawnPoint(string name, Vector3 pos, float timeToSpawnMob, GameObject mobHandle)
	{
		GameObject point = Obj(name, pos, null);
		// Every spawn point carries the "SpawnPoint" tag.
		point.tag = "SpawnPoint";
		point.AddComponent<SpawnPoint>();
		GameObject fx = Obj("SpawnEffect", pos, point);
		fx.AddComponent<ParticleEmitter>();
		fx.AddComponent<Renderer>();
		SpawnEffect effect = fx.AddComponent<SpawnEffect>();
		effect.timeToSpawnMob = timeToSpawnMob;
		// The effect stops half a second after its mob: at 1.0 seconds for the front points and
		// 4.5 for the behind one.
		effect.timeToStop = timeToSpawnMob + 0.5f;
		effect.mobHandle = mobHandle;
	}

	static GameObject Mob(string name, string tag, string icon, int lives, int score, int power, float speed, GameObject hitFx, GameObject explodeFx)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		// Every mob moves through a CharacterController with a radius of 0.5.
		go.AddComponent<CharacterController>().radius = 0.5f;
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip("run", 1);
		anim.AddClip("idle", 1);
		anim.AddClip("hitted", 0.3f);
		anim.AddClip("die", 0.6f);
		anim.AddClip("Idle", 1);
		anim.AddClip("Hitted", 0.3f);
		anim.AddClip("AttackRunGun_F", 1);
		Mob01 mob = go.AddComponent<Mob01>();
		mob.lives = lives;
		mob.score = score;
		mob.power = power;
		mob.speed = speed;
		// rotationSpeed and gravity are the same for every mob kind.
		mob.rotationSpeed = 6;
		mob.gravity = -0.5f;
		mob.icon = new Texture2D(icon);
		mob.hitEffect = hitFx;
		mob.explodeEffect = explodeFx;
		return Engine.MakePrefab(go);
	}

	static StageWaveData Stage(int total, int alive, RandWaveData rand, params WaveData[] waves)
	{
		StageWaveData data = new StageWaveData();
		// total is the stage's spawn limit, and alive caps how many mobs exist at once.
		data._maxSpawnCount = total;
		data._maxMobCountInTime = alive;
		data._waveDataArray = waves;
		data._randWaveDataArray = new RandWaveData[] { rand };
		data._mobUpgradeData = new MobUpgradeData();
		// Both stages use the same upgrade multipliers, 0.5 for life and 0.5 for score.
		data._mobUpgradeData._lifeMultiplier = 0.5f;
		data._mobUpgradeData._scoreMultiplier = 0.5f;
		return data;
	}

	static WaveData Wave(float time, int count, WaveSpawnType type)
	{
		WaveData wave = new WaveData();
		// A wave's time is measured in the same units as the random wave's _timeToSpawn.
		wave._timeToSpawn = time;
		wave._spawnCount = count;
		wave._spawnType = type;
		return wave;
	}
}

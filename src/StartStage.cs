using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a battle stage: its state, the mobs alive, spawn and kill counts, the score, and the way
/// back to the factory (level 1) once the stage ends.
/// </summary>
public class StartStage : MonoBehaviour {
	
	public enum StageState {
		Loading,
		Start,
		GameFinished,
		GameOver,
	}
	
	public static StageState stageState = StageState.Loading;
	
	public RobotSelection.AchMapType map;	// the map this scene is
	public int stage;						// the map's saved stage, set in Awake
	public ChangeLabel mobCountLabel;		// shows "killed/total"
	public GameObject displayBoard;			// prefab of the board showing a new achievement
	public GUITexture bossWarning;
	public float bossDisplayTime = 3.0f;
	public float timeToLeave = 2.0f;		// seconds from the end of the stage to level 1 (the banner's time)
	
	private static List<GameObject> mobList = new List<GameObject>();	// mobs alive
	private static int totalSpawnedMobCount;
	private static int totalKilledMobCount;
	private static int stageTotalMobCount;
	
	private int score;
	private int mobHitted;
	private int loadingFrames;
	private float bossDisplayStartTime;
	private float endTime;
	private bool left;
	private IronSlaysMain mainScript;
	private RobotSelection selectScript;
	
	void Awake () {
		stageState = StageState.Loading;
		mobList.Clear();
		totalSpawnedMobCount = 0;
		totalKilledMobCount = 0;
		stageTotalMobCount = 0;
		
		// IronSlaysMain and RobotSelection are kept from level 1; a stage loaded directly has neither.
		GameObject gObj = GameObject.Find("IronSlaysMain");
		if (gObj) {
			mainScript = gObj.GetComponent<IronSlaysMain>();
		}
		gObj = GameObject.Find("RobotSelection");
		if (gObj) {
			selectScript = gObj.GetComponent<RobotSelection>();
		}
		
		// Stage 0 (a map not yet reached) plays as stage 1.
		stage = 1;
		if (mainScript) {
			stage = Mathf.Max(1, mainScript.getMapSavedStage(map));
		}
	}
	
	// Update is called once per frame
	void Update () {
		// SpawnWave loads the wave data during a Loading frame; the stage starts on the next one.
		if (stageState == StageState.Loading) {
			if (loadingFrames > 0) {
				SetStageState(StageState.Start);
			}
			loadingFrames++;
		}
		
		if (bossWarning && bossWarning.enabled && Time.time > bossDisplayStartTime + bossDisplayTime) {
			bossWarning.enabled = false;
		}
		
		if ((stageState == StageState.GameFinished || stageState == StageState.GameOver) && !left && Time.time >= endTime + timeToLeave) {
			left = true;
			if (stageState == StageState.GameFinished && mainScript) {
				mainScript.UpdateMoney(score);
				mainScript.SetMapSavedStage(map, stage + 1);
			}
			IronSlaysMain.isGameOvered = true;
			Application.LoadLevel(1);
		}
	}
	
	public StageState GetStageState() {
		return stageState;
	}
	
	public void SetStageState(StageState newState) {
		if (newState != stageState && (newState == StageState.GameFinished || newState == StageState.GameOver)) {
			endTime = Time.time;
		}
		stageState = newState;
	}
	
	public static void AddMob(GameObject mob) {
		mobList.Add(mob);
		totalSpawnedMobCount++;
	}
	
	// A mob leaving without being killed (consumed by its attack, fallen, or put away by the
	// OutOfBoundBox through Spawner.Destroy) gives its spawn back, so the stage total can still be killed.
	public static void RemoveMob(GameObject mob) {
		if (mobList.Remove(mob)) {
			Mob01 mobScript = mob.GetComponent<Mob01>();
			if (mobScript && mobScript.GetState() != Mob01.State.Destroyed) {
				totalSpawnedMobCount--;
			}
		}
	}
	
	public static List<GameObject> getMobList() {
		return mobList;
	}
	
	public static int getTotalSpawnedMobCount() {
		return totalSpawnedMobCount;
	}
	
	public static int getCurSpawnedMobCount() {
		return mobList.Count;
	}
	
	public static int getTotalKilledMobCount() {
		return totalKilledMobCount;
	}
	
	public static bool CanSpawnMob() {
		return stageState == StageState.Start && totalSpawnedMobCount < stageTotalMobCount;
	}
	
	public void setStageTotalMobCount(int count) {
		stageTotalMobCount = count;
		if (mobCountLabel) {
			mobCountLabel.UpdateMaxMobCount(count);
		}
	}
	
	public void UpdateKill(RobotSelection.AchMethodType method, RobotSelection.AchTargetType target, int score) {
		this.score += score;
		totalKilledMobCount++;
		if (mobCountLabel) {
			mobCountLabel.UpdateMobCount(totalKilledMobCount);
		}
		
		if (mainScript) {
			RobotSelection.AchievementProperty[] achArray = selectScript ? selectScript.GetAchievementArray() : new RobotSelection.AchievementProperty[0];
			bool[] achieved = new bool[achArray.Length];
			for (int i = 0; i < achArray.Length; i++) {
				achieved[i] = mainScript.GetAchieved(i);
			}
			
			mainScript.AddKill(method, target);
			
			// Shows each achievement this kill achieved.
			for (int i = 0; i < achArray.Length; i++) {
				if (!achieved[i] && mainScript.GetAchieved(i) && displayBoard) {
					GameObject board = (GameObject)Instantiate(displayBoard, displayBoard.transform.position, displayBoard.transform.rotation);
					board.GetComponent<DisplayBoard>().SetAchItem(achArray[i].icon, achArray[i].desc);
				}
			}
		}
	}
	
	public void updateMobHitted() {
		mobHitted++;
	}
	
	public void BossDisplay() {
		if (bossWarning) {
			bossWarning.enabled = true;
			bossDisplayStartTime = Time.time;
		}
	}
}

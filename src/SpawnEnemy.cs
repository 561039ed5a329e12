/*
 * Spawns enemies on a timer once the stage is in its Start state and waitingTime has passed since
 * Start. Mob and boss spawns run on separate intervals, and each picks a random prefab from its
 * array and a random free SpawnPoint. Spawns happen only while StartStage.CanSpawnMob allows them,
 * and a respawn time of zero or less turns that kind off. Spawn points are the tagged objects
 * collected once in Awake.
 */
using UnityEngine;

public class SpawnEnemy : MonoBehaviour {
	public float waitingTime;
	public float bossRespawnTime;
	public float mobRespawnTime;
	public GameObject[] mobs;
	public GameObject[] bosses;
	public GameObject spawnEffect;
	
	private int spawnPointCount;
	private float bossLastRespawnTime;
	private float mobLastRespawnTime;
	private SpawnPoint[] spawnPointScripts;
	private float startTime;
	
	void Awake () {
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
		spawnPointCount = spawnPoints.Length;
		
		if (spawnPoints.Length > 0) {
			spawnPointScripts = new SpawnPoint[spawnPoints.Length];
			for (int i = 0; i < spawnPoints.Length; i++) {
				spawnPointScripts[i] = spawnPoints[i].GetComponent<SpawnPoint>();
			}
		} else {
			Debug.Log("No spawnPoints!");
		}
	}
	
	// Use this for initialization
	void Start () {
		bossLastRespawnTime = Time.time;
		mobLastRespawnTime = Time.time;
		startTime = Time.time; 
	}
	
	// Update is called once per frame
	void Update () {
		if (StartStage.stageState != StartStage.StageState.Start) {
			return ;
		}
		
		if (startTime+waitingTime < Time.time) {
			if (mobRespawnTime > 0 && Time.time > mobLastRespawnTime + mobRespawnTime
				&& StartStage.CanSpawnMob ()) {	
				SpawnMob();
			}
			
			if (bossRespawnTime > 0 && Time.time > bossLastRespawnTime + bossRespawnTime
				&& StartStage.CanSpawnMob ()) {	
				SpawnBoss();
			}
		}
		
	}
	
	private int SpawnMob() {
		// The timer resets before the free-point check, so an attempt that finds no free point
		// still waits a full interval before the next one.
		mobLastRespawnTime = Time.time;

		if (spawnPointCount > 0 && mobs.Length > 0) {
			int[] freePoint = GetRandomPoint(1);
			int type = Random.Range(0, mobs.Length);

			// GetRandomPoint reports -1 when no point is free; the return value is 1 when a spawn
			// was requested and 0 otherwise.
			if (freePoint[0] >= 0 && spawnPointScripts[freePoint[0]]) {
				spawnPointScripts[freePoint[0]].Use(mobs[type]);
				return 1;
			}
			return 0;
		}
		return 0;
	}
	
	private int SpawnBoss() {
		bossLastRespawnTime = Time.time;

		if (spawnPointCount > 0 && bosses.Length > 0) {
			int[] freePoint = GetRandomPoint(1);
			int type = Random.Range(0, bosses.Length);
			
			if (freePoint[0] >= 0 && spawnPointScripts[freePoint[0]]) {
				spawnPointScripts[freePoint[0]].Use(bosses[type]);
				return 1;
			}
			return 0;
		}
		return 0;
	}
	
	// find available spawnPoint
	private int[] GetRandomPoint(int num) {
		// Picks up to num distinct free point indices without replacement, and slots left unfilled
		// stay -1, e.g. num 2 with one free point gives [k, -1].
		int[] chosen = new int[num];
		for (int j = 0; j < num; j++) {
			chosen[j] = -1;
		}
		
		System.Collections.Generic.List<int> available = new System.Collections.Generic.List<int>(spawnPointCount);
		for (int i = 0; i < spawnPointScripts.Length; i++) {
			if (!spawnPointScripts[i].GetStatus()) {
				available.Add(i);
			}
		}
		
		if (available.Count > 0) {
			for (int j = 0; j < num && available.Count > 0; j++) {
				int index = Random.Range(0, available.Count);
				
				if (index >= 0) {
					chosen[j] = available[index];
					available.RemoveAt(index);
				}
			}
		}

		return chosen;
	}
	
}

/*
 * Runs a stage's scripted and random enemy waves. During Loading it reads the stage's wave data
 * from SceneWaveData and reports the stage's spawn total to StartStage. During Start it turns due
 * waves into a queue of spawn types, and each frame it drains as much of that queue as the
 * on-screen cap, the stage total and the free spawn points allow. Once the killed count reaches
 * the stage total, it switches the stage to GameFinished and spawns nothing more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnWave : MonoBehaviour {

	private int _stage;
	private SceneWaveData _sceneWaveData;
	private StageWaveData _stageWaveData;
	private int _nextProcessWaveIndex;
	private float _lastProcessTime;
	private Queue<int> _pendingSpawnArray;
	
	private StartStage stageScript;
	public GameObject spawnEffect;
	
	private int totalNumOfMobs;
	private SpawnPoint[] spawnPointScripts;
	private List<int> spawnPointAvailableList = new List<int>();
	private List<int> spawnPointChooseList = new List<int>();
	
	void Awake () {
		stageScript = GameObject.Find("StartStage").GetComponent<StartStage>();
		
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");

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
		_pendingSpawnArray = new Queue<int>();
		_nextProcessWaveIndex = 0;
		// _lastProcessTime is the elapsed time in the Start state, summed from Time.deltaTime each
		// frame, and every wave time is measured against it.
		_lastProcessTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if (StartStage.stageState == StartStage.StageState.Loading) {
			// load stage wave data from scene wave data
			if (_stageWaveData == null) {
				if(_sceneWaveData == null) {
					_sceneWaveData = this.GetComponent<SceneWaveData>();
				}
				
				_stage = stageScript.stage;
				
				if (_sceneWaveData != null && _sceneWaveData._stageWaveDataArray.Length > 0) {
					_stageWaveData = _sceneWaveData.getStageWaveData(_stage);
					
					stageScript.setStageTotalMobCount(_stageWaveData._maxSpawnCount);
					Debug.Log("stage" + _stage + ": " + _stageWaveData);
				}
			}
		}
		
		if (StartStage.stageState != StartStage.StageState.Start) {
			return ;
		}
		
		// In debug mode a single kill ends the stage.
		if (StartStage.getTotalKilledMobCount() >= _stageWaveData._maxSpawnCount || (GameConfig.IS_DEBUG_MODE && StartStage.getTotalKilledMobCount() > 0)) {
			if (stageScript.GetStageState() != StartStage.StageState.GameFinished) {
				Debug.Log("Killed Mob Count: " + StartStage.getTotalKilledMobCount());
				Debug.Log("Max Mob Spawn Count: " + _stageWaveData._maxSpawnCount);
				stageScript.SetStageState(StartStage.StageState.GameFinished);
			}
			return;
		}
		
		int arrayLength = 0;
		_lastProcessTime = _lastProcessTime + Time.deltaTime;
		
		if (StartStage.CanSpawnMob()) {
			arrayLength = _stageWaveData._waveDataArray.Length;
			// check the wave group
			for (int i = _nextProcessWaveIndex; i < arrayLength; i++) {
				WaveData currentWaveData = _stageWaveData._waveDataArray[i];
				if (_lastProcessTime >= currentWaveData._timeToSpawn) {
					for (int j = currentWaveData._spawnCount; j > 0; j--) {
						_pendingSpawnArray.Enqueue((int)currentWaveData._spawnType);
					}
					_nextProcessWaveIndex = i + 1;
				}else {
					break;
				}
			}
			
			// check the rand wave group
			arrayLength = _stageWaveData._randWaveDataArray.Length;
			for (int i = 0; i < arrayLength; i++) {
				RandWaveData currentRandWaveData = _stageWaveData._randWaveDataArray[i];
				// A _maxSpawnCount of -1 means this random wave has no cap.
				if (currentRandWaveData._maxSpawnCount != -1 && currentRandWaveData._curSpawnCount >= currentRandWaveData._maxSpawnCount) {
					continue;
				}
				
				// This wave waits until the stage has spawned at least _afterSpawnedCount mobs.
				if (currentRandWaveData._afterSpawnedCount > 0 && StartStage.getTotalSpawnedMobCount() < currentRandWaveData._afterSpawnedCount) {
					continue;
				}
				
				if (_lastProcessTime > currentRandWaveData._timeToSpawn && _lastProcessTime - currentRandWaveData._lastSpawnTime >= currentRandWaveData._intervalToSpawn) {
					int spawnCount = currentRandWaveData._spawnCount;
					
					if (currentRandWaveData._maxSpawnCount != -1) {
						// Trims the last batch to what the cap leaves, e.g. cap 10, 8 already
						// queued and batch 5 gives Clamp(2, 1, 5) = 2.
						spawnCount = Mathf.Clamp(currentRandWaveData._maxSpawnCount - currentRandWaveData._curSpawnCount, 1, currentRandWaveData._spawnCount);
					}
					
					currentRandWaveData._curSpawnCount += spawnCount;
					currentRandWaveData._lastSpawnTime = _lastProcessTime;
					
					for (int j = 0; j < spawnCount; j++) {
						_pendingSpawnArray.Enqueue((int)currentRandWaveData._spawnType);
					}
				}
			}
		}
		
		arrayLength = _pendingSpawnArray.Count;
		// Spawns this frame are bounded by the on-screen room and the stage room, e.g. 7 pending
		// with cap 5 and 3 alive gives 2, and a total cap of 20 with 19 spawned then gives 1.
		arrayLength = Mathf.Min(_stageWaveData._maxMobCountInTime - StartStage.getCurSpawnedMobCount(), arrayLength);
		arrayLength = Mathf.Min(_stageWaveData._maxSpawnCount - StartStage.getTotalSpawnedMobCount(), arrayLength);
		
		if (arrayLength > 0) {
			List<int> freePoints = GetRandomPoint(arrayLength);
			arrayLength = Mathf.Min(freePoints.Count, arrayLength);
			
			for (int i = 0; i < arrayLength; i++) {
				
				// The type is dequeued only after Use returns a mob, so a type that is not placed
				// stays at the head of the queue for a later frame.
				WaveSpawnType _spawnType = (WaveSpawnType)_pendingSpawnArray.Peek();
				GameObject spawnObjectPrefab = _sceneWaveData.getGameObjectOfType(_spawnType);
				if (spawnObjectPrefab != null) {
					if (spawnPointScripts[freePoints[i]]) {
						GameObject spawnedMob = spawnPointScripts[freePoints[i]].Use(spawnObjectPrefab);
						if (spawnedMob != null) {
							Mob01 tempMobScript = spawnedMob.GetComponent<Mob01>();
							if (tempMobScript != null) {
								tempMobScript.stageUpgradeAttr(_stage, _stageWaveData._mobUpgradeData);
							}
							
							_pendingSpawnArray.Dequeue();
						}
						
						if (_spawnType == WaveSpawnType.MOB_ROBOT_LV1 || _spawnType == WaveSpawnType.MOB_ROBOT_LV2) {
							stageScript.BossDisplay();
						}
					} else {
						break;
					}
				}
			}
		}
	}
	
	// find available spawnPoint
	private List<int> GetRandomPoint(int num) {
		// The returned list is a reused field, so the next call replaces its contents.
		spawnPointChooseList.Clear();
		spawnPointAvailableList.Clear();

		for (int i = 0; i < spawnPointScripts.Length; i++) {
			if (!spawnPointScripts[i].GetStatus()) {
				spawnPointAvailableList.Add(i);
			}
		}
		
		if (spawnPointAvailableList.Count > 0) {
			for (int j = 0; j < num && spawnPointAvailableList.Count > 0; j++) {
				int index = Random.Range(0, spawnPointAvailableList.Count);
				
				if (index >= 0) {
					spawnPointChooseList.Add(spawnPointAvailableList[index]);
					spawnPointAvailableList.RemoveAt(index);
				}
			}
		}

		return spawnPointChooseList;
	}
}

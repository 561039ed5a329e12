using UnityEngine;

/// <summary>
/// A scene's wave data, one StageWaveData per stage, and the mob prefab for each WaveSpawnType.
/// </summary>
public class SceneWaveData : MonoBehaviour {
	public StageWaveData[] _stageWaveDataArray;
	
	public GameObject _mobNormal;
	public GameObject _mobNormalP;
	public GameObject _mobBoss;
	public GameObject _mobBossP;
	public GameObject _mobRobotLv1;
	public GameObject _mobRobotLv2;
	
	// Stage 1 is the first entry; stages past the end use the last one.
	public StageWaveData getStageWaveData(int stage) {
		return _stageWaveDataArray[Mathf.Min(stage, _stageWaveDataArray.Length) - 1];
	}
	
	public GameObject getGameObjectOfType(WaveSpawnType type) {
		switch (type) {
		case WaveSpawnType.MOB_NORMAL:
			return _mobNormal;
		case WaveSpawnType.MOB_NORMAL_P:
			return _mobNormalP;
		case WaveSpawnType.MOB_BOSS:
			return _mobBoss;
		case WaveSpawnType.MOB_BOSS_P:
			return _mobBossP;
		case WaveSpawnType.MOB_ROBOT_LV1:
			return _mobRobotLv1;
		case WaveSpawnType.MOB_ROBOT_LV2:
			return _mobRobotLv2;
		case WaveSpawnType.MOB_RANDOM_EXCEPT_ROBOT:
			// One of the non-robot prefabs the scene has.
			System.Collections.Generic.List<GameObject> mobs = new System.Collections.Generic.List<GameObject>();
			foreach (GameObject mob in new GameObject[] { _mobNormal, _mobNormalP, _mobBoss, _mobBossP }) {
				if (mob) {
					mobs.Add(mob);
				}
			}
			return mobs.Count > 0 ? mobs[Random.Range(0, mobs.Count)] : null;
		}
		return null;
	}
}

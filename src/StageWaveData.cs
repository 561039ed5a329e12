/// <summary>
/// One stage's waves: the stage total, the alive cap, timed and random waves, and the mob upgrade.
/// </summary>
[System.Serializable]
public class StageWaveData {
	public int _maxSpawnCount;			// mobs spawned (and to be killed) in the stage
	public int _maxMobCountInTime;		// mobs alive at once
	public WaveData[] _waveDataArray;	// in order of _timeToSpawn
	public RandWaveData[] _randWaveDataArray;
	public MobUpgradeData _mobUpgradeData;
	
	public override string ToString() {
		string text = "total " + _maxSpawnCount + ", alive " + _maxMobCountInTime + ", waves [";
		foreach (WaveData wave in _waveDataArray) {
			text += " " + wave;
		}
		text += " ], random waves [";
		foreach (RandWaveData wave in _randWaveDataArray) {
			text += " " + wave;
		}
		return text + " ], upgrade " + _mobUpgradeData;
	}
}

/// <summary>
/// A timed wave: _spawnCount mobs of _spawnType once _timeToSpawn seconds of play have passed.
/// </summary>
[System.Serializable]
public class WaveData {
	public float _timeToSpawn;
	public int _spawnCount;
	public WaveSpawnType _spawnType;
	
	public override string ToString() {
		return _spawnCount + "x" + _spawnType + "@" + _timeToSpawn + "s";
	}
}

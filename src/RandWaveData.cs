/// <summary>
/// A repeating wave: from _timeToSpawn (and once _afterSpawnedCount mobs were spawned) every
/// _intervalToSpawn seconds _spawnCount mobs, up to _maxSpawnCount in all (-1 unlimited).
/// </summary>
[System.Serializable]
public class RandWaveData {
	public WaveSpawnType _spawnType;
	public float _timeToSpawn;
	public float _intervalToSpawn;
	public int _spawnCount;
	public int _maxSpawnCount;
	public int _afterSpawnedCount;
	public int _curSpawnCount;			// queued so far
	public float _lastSpawnTime;
	
	public override string ToString() {
		return _spawnCount + "x" + _spawnType + " from " + _timeToSpawn + "s every " + _intervalToSpawn + "s, max " + _maxSpawnCount + ", after " + _afterSpawnedCount;
	}
}

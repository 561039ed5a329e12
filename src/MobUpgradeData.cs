/// <summary>
/// How much of a mob's stats is added per stage past the first (see Mob01.stageUpgradeAttr).
/// </summary>
[System.Serializable]
public class MobUpgradeData {
	public float _lifeMultiplier;
	public float _powerMultiplier;
	public float _scoreMultiplier;
	public float _speedMultiplier;
	
	public override string ToString() {
		return "lives x" + _lifeMultiplier + " power x" + _powerMultiplier + " score x" + _scoreMultiplier + " speed x" + _speedMultiplier;
	}
}

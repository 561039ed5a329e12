using UnityEngine;

/// <summary>
/// The player's lives and the short invincibility after a hit; at 0 lives the stage is over.
/// </summary>
public class Player : MonoBehaviour {
	
	public enum State {
		Unknown,
		Invincible,
	}
	
	public static int lives;
	
	public int maxLives = 5;				// lives at the start of a stage
	public float swordAttackRange = 3.5f;
	public float invincibleTime = 1.0f;		// seconds a hit keeps the player from being hit again
	
	private State state;
	private float hitTime;
	private StartStage stageScript;
	
	void Awake () {
		lives = maxLives;
		state = State.Unknown;
		
		// The factory's auto-aim choice, kept in RobotSelection from level 1.
		GameObject gObj = GameObject.Find("RobotSelection");
		if (gObj && gObj.GetComponent<RobotSelection>().GetAutoAim()) {
			gameObject.AddComponent<AutoAim>();
		}
	}
	
	// Use this for initialization
	void Start () {
		GameObject gObj = GameObject.Find("StartStage");
		if (gObj) {
			stageScript = gObj.GetComponent<StartStage>();
		}
		UpdateHpCells();
	}
	
	// Update is called once per frame
	void Update () {
		if (state == State.Invincible && Time.time > hitTime + invincibleTime) {
			state = State.Unknown;
		}
	}
	
	public State GetState() {
		return state;
	}
	
	// Returns false when the hit is ignored: while invincible, or once the stage is not running.
	public bool GetHit(GameObject source, int power) {
		if (state == State.Invincible || StartStage.stageState != StartStage.StageState.Start) {
			return false;
		}
		
		lives = Mathf.Max(0, lives - power);
		state = State.Invincible;
		hitTime = Time.time;
		UpdateHpCells();
		
		if (lives == 0 && stageScript) {
			stageScript.SetStageState(StartStage.StageState.GameOver);
		}
		return true;
	}
	
	// Squared, as Mob01 compares it with squared distances.
	public float GetSwordAttackRange() {
		return swordAttackRange * swordAttackRange;
	}
	
	void UpdateHpCells() {
		foreach (HpCell cell in Object.FindObjectsOfType(typeof(HpCell))) {
			cell.UpdateHpCellColor();
		}
	}
}

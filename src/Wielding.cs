using UnityEngine;

/// <summary>
/// The player's sword: once asked to wield, the next Update swings at every mob of the stage.
/// </summary>
public class Wielding : MonoBehaviour {
	public int power = 1;
	
	private bool canWield;
	private Player playerScript;
	
	void Awake () {
		playerScript = GetComponent<Player>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!canWield) {
			return;
		}
		canWield = false;
		
		// Each mob checks for itself whether it is in front of the player and within range.
		foreach (GameObject mob in StartStage.getMobList()) {
			if (mob && mob.active) {
				Mob01 mobScript = mob.GetComponent<Mob01>();
				if (mobScript) {
					mobScript.PlayerWielding(gameObject, playerScript.GetSwordAttackRange(), power);
				}
			}
		}
	}
	
	public void SetCanWield(bool value) {
		canWield = value;
	}
}

using UnityEngine;

/// <summary>
/// Turns its object toward the nearest mob of the stage and keeps that target until it is gone;
/// once the target is within the sword range it asks Wielding to swing (Mob01 skips its own sword
/// guard while AutoAim is on the player).
/// </summary>
public class AutoAim : MonoBehaviour {
	
	private GameObject target;
	private Player playerScript;
	private Wielding wieldingScript;
	
	// Use this for initialization
	void Start () {
		playerScript = GetComponent<Player>();
		wieldingScript = GetComponent<Wielding>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!target || !target.active) {
			target = null;
			float nearest = float.MaxValue;
			foreach (GameObject mob in StartStage.getMobList()) {
				if (mob && mob.active) {
					float distSqr = Vector3.SqrMagnitude(mob.transform.position - transform.position);
					if (distSqr < nearest) {
						nearest = distSqr;
						target = mob;
					}
				}
			}
		}
		
		if (target) {
			Vector3 dir = target.transform.position - transform.position;
			dir.y = 0;
			if (dir.sqrMagnitude > 0) {
				transform.rotation = Quaternion.LookRotation(dir);
			}
			if (dir.sqrMagnitude < playerScript.GetSwordAttackRange()) {
				wieldingScript.SetCanWield(true);
			}
		}
	}
	
	// Drops the mob as target (it is about to be recycled).
	public void ResetTarget(GameObject mob) {
		if (target == mob) {
			target = null;
		}
	}
}

using UnityEngine;

/// <summary>
/// A robot mob's gun: fires its bullet toward the player at most once per interval.
/// </summary>
public class MobRobotShooting : MonoBehaviour {
	public GameObject bullet;
	public float interval = 1.0f;	// seconds between shots
	
	private float lastShotTime;
	
	// True when a bullet was fired; false while the interval since the last shot has not passed.
	public bool FireBullet() {
		if (Time.time < lastShotTime + interval) {
			return false;
		}
		lastShotTime = Time.time;
		
		Vector3 dir = transform.forward;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player) {
			dir = player.transform.position - transform.position;
		}
		GameObject shot = Spawner.Spawn(bullet, transform.position, Quaternion.LookRotation(dir));
		RobotBullet shotScript = shot ? shot.GetComponentInChildren<RobotBullet>() : null;
		if (shotScript) {
			shotScript.power = GetComponent<Mob01>().getPower();
		}
		return true;
	}
}

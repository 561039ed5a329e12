using UnityEngine;

/// <summary>
/// A robot mob's shot, on the bullet's collider child: flies the bullet on in the direction it was
/// fired, and one that touches the player costs the robot's power and is put away once that hit lands.
/// </summary>
public class RobotBullet : MonoBehaviour {
	public float speed = 10.0f;
	public int power = 1;		// the robot's power, set by MobRobotShooting
	
	// Update is called once per frame
	void Update () {
		Transform bullet = transform.parent;
		bullet.position += bullet.forward * speed * Time.deltaTime;
	}
	
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			Player playerScript = other.GetComponent<Player>();
			if (playerScript && playerScript.GetHit(gameObject, power)) {
				Spawner.Destroy(transform.parent.gameObject);
			}
		}
	}
}

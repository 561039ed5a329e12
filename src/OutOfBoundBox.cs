/*
 * Removes objects that enter the bounding trigger; for a bullet with a parent, the parent object
 * is removed instead.
 */
using UnityEngine;

public class OutOfBoundBox : MonoBehaviour {
	
	void OnTriggerEnter (Collider other) {
		if (other.gameObject.tag == "Bullet" && other.gameObject.transform.parent != null && other.gameObject.transform.parent.gameObject != null) {
			Spawner.Destroy(other.transform.parent.gameObject);
		}
		else {
			Spawner.Destroy (other.gameObject);
		}
	}
}

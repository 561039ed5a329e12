/*
 * Holds one spawn slot: Use spawns through the child SpawnEffect only while the used flag is clear
 * and sets the flag on success, and SpawnEffect clears it once the mob is released.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
	private SpawnEffect childEffect;
	private bool used;
	
	// Use this for initialization
	void Start () {
		childEffect = transform.GetComponentInChildren<SpawnEffect>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public GameObject Use(GameObject spawnObjectPrefab) {
		GameObject spawnedMob = null;

		if (childEffect && !GetStatus()) {
			spawnedMob = childEffect.SetObject(spawnObjectPrefab);
			
			if (spawnedMob != null) {
				SetStatus(true);
			}
		}
		
		return spawnedMob;
	}
	
	public void SetStatus(bool value) {
		used = value;
	}
	
	public bool GetStatus() {
		return used;
	}
}

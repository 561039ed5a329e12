using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools instances by prefab: Spawn hands out an inactive instance it made of that prefab (put
/// away by Destroy, or switched off by its user) before instantiating a new one.
/// </summary>
public static class Spawner {
	private static Dictionary<GameObject, List<GameObject>> made = new Dictionary<GameObject, List<GameObject>>();	// prefab -> its instances
	private static HashSet<GameObject> instances = new HashSet<GameObject>();

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		if (prefab == null) {
			return null;
		}
		
		if (!made.ContainsKey(prefab)) {
			made[prefab] = new List<GameObject>();
		}
		List<GameObject> pool = made[prefab];
		// Instances destroyed meanwhile (e.g. by a level load) compare equal to null and are dropped.
		pool.RemoveAll(o => o == null);
		GameObject obj = pool.Find(o => !o.active);
		
		if (obj != null) {
			obj.transform.position = position;
			obj.transform.rotation = rotation;
		} else {
			obj = (GameObject)Object.Instantiate(prefab, position, rotation);
			instances.Add(obj);
			pool.Add(obj);
		}
		
		obj.SetActiveRecursively(true);
		obj.SendMessage("OnSpawner", true, SendMessageOptions.DontRequireReceiver);
		return obj;
	}
	
	// A mob put away here (e.g. by the OutOfBoundBox) leaves the stage's list and gives its spawn back.
	public static void Destroy(GameObject obj) {
		StartStage.RemoveMob(obj);
		if (instances.Contains(obj)) {
			obj.SetActiveRecursively(false);
		} else {
			Object.Destroy(obj);
		}
	}
}

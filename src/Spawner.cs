using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools instances by prefab: Destroy puts a Spawner-made instance away inactive, and Spawn hands
/// it out again before instantiating a new one.
/// </summary>
public static class Spawner {
	private static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();	// instance -> its prefab
	private static Dictionary<GameObject, List<GameObject>> putAway = new Dictionary<GameObject, List<GameObject>>();

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		if (prefab == null) {
			return null;
		}
		
		GameObject obj = null;
		List<GameObject> pool;
		if (putAway.TryGetValue(prefab, out pool)) {
			// Instances destroyed meanwhile (e.g. by a level load) compare equal to null and are dropped.
			while (pool.Count > 0 && obj == null) {
				obj = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
			}
		}
		
		if (obj != null) {
			obj.transform.position = position;
			obj.transform.rotation = rotation;
		} else {
			obj = (GameObject)Object.Instantiate(prefab, position, rotation);
			prefabOf[obj] = prefab;
		}
		
		obj.SetActiveRecursively(true);
		obj.SendMessage("OnSpawner", true, SendMessageOptions.DontRequireReceiver);
		return obj;
	}
	
	public static void Destroy(GameObject obj) {
		GameObject prefab;
		if (prefabOf.TryGetValue(obj, out prefab)) {
			if (!putAway.ContainsKey(prefab)) {
				putAway[prefab] = new List<GameObject>();
			}
			if (!putAway[prefab].Contains(obj)) {
				putAway[prefab].Add(obj);
			}
			obj.SetActiveRecursively(false);
		} else {
			Object.Destroy(obj);
		}
	}
}

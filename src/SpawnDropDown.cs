using UnityEngine;

/// <summary>
/// The items a SpawnItem may turn into.
/// </summary>
public class SpawnDropDown : MonoBehaviour {
	public GameObject[] items;
	
	public GameObject GetRandomItem() {
		if (items == null || items.Length == 0) {
			return null;
		}
		return items[Random.Range(0, items.Length)];
	}
}

using UnityEngine;

/// <summary>
/// A booster carried by the player; its owner is the top of its hierarchy.
/// </summary>
public class Booster : MonoBehaviour {
	
	public GameObject GetOwner() {
		return transform.root.gameObject;
	}
}

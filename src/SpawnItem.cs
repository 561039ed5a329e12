using UnityEngine;

/// <summary>
/// Turns into a random drop item once timeToLive expires.
/// </summary>
public class SpawnItem : MonoBehaviour {
	public float timeToLive;
	
	private float spawnTime;
	private GameObject item;		// gameobject to be spawned after the item life expires
	
	void Awake() {
		GameObject dropDownController = GameObject.Find("SpawnController");
		// Needs an object named SpawnController with a SpawnDropDown; the item is chosen when this
		// is created.
		SpawnDropDown dropDown = dropDownController.GetComponent("SpawnDropDown") as SpawnDropDown;
		
		SetItem(dropDown.GetRandomItem());
	}
	
	// Use this for initialization
	void Start () {
		spawnTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// A timeToLive of zero or less never expires.
		if (timeToLive > 0 && Time.time > spawnTime + timeToLive) {
			Transform parentTransform = gameObject.transform.parent;
			// Destroy takes effect at the end of the frame, so transform.position is still
			// readable below.
			Destroy(gameObject);
			if (item) {
				GameObject itemInstance = (GameObject)Instantiate(item, transform.position, Quaternion.identity);
				itemInstance.transform.parent = parentTransform;
			}
		}
	}
	
	public void SetTimeToLive(float period) {
		timeToLive = period;
	}
	
	public void SetItem(GameObject target) {
		item = target;
	}
}

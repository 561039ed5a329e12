/*
 * Caches its child objects once and switches them on and off together with its own enable and
 * disable.
 */
using UnityEngine;

public class MobHandle : MonoBehaviour {
	
	private GameObject[] childs;
	
	void Awake () {
		int numChild = transform.GetChildCount();
		// With no children the array stays null, so both toggles return early.
		if (numChild > 0) {
			childs = new GameObject[numChild];
			for (int i=0; i<numChild; ++i) {
				childs[i] = transform.GetChild(i).gameObject;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable () {
		if (childs == null) return;
		foreach(GameObject c in childs) {		
			if (c)
				c.active = true;
		}
	}
	
	void OnDisable () {
		if (childs == null) return;
		foreach(GameObject c in childs) {		
			if (c)
				c.active = false;
		}
	}
	
}

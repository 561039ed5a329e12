using UnityEngine;

/// <summary>
/// Shows a mob's icon while the mob is alive.
/// </summary>
public class ShowIcon : MonoBehaviour {
	
	private GameObject target;
	
	// Update is called once per frame
	void Update () {
		if (!target || !target.active) {
			target = null;
			guiTexture.enabled = false;
		}
	}
	
	public void SetTarget(GameObject newTarget, Texture icon) {
		target = newTarget;
		guiTexture.texture = icon;
		guiTexture.enabled = true;
	}
}
